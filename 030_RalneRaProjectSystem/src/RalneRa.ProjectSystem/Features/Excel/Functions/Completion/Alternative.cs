/*
 * Describes one completion choice that replaces a span of source text, starting at StartPosition,
 * with replacement text. The replacement text and the description both come from delegates that
 * run each time they are read. Equality and hashing look only at DisplayText, so choices that
 * differ in type or position but share display text compare equal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using RalneRa.Apps;

namespace RalneRa.ProjectSystem
{
	public struct Alternative : ICompletionOption
	{
		public SymbolType Type { get; private set; }
		public int StartPosition { get; private set; }
		public string DisplayText { get; set; }
		public string ReferencedText { get; private set; }
		public string ReplacementText => _getReplacementText();

		public string Description => _getDescription();

		public int CaretOffset { get; set; }

		public IEnumerable<SourceTextChangeInfo> Changes
		{
			get
			{
				// The replaced length is that of ReferencedText. For example, a start of 5 and
				// "SU" with replacement "SUM" yield one change at 5, length 2, inserting "SUM".
				yield return new SourceTextChangeInfo(StartPosition, ReferencedText.Length, ReplacementText);
			}
		}

		public Alternative(SymbolType type, int startPosition, string displayText, string textToReplace, string description = null)
			: this(type, startPosition, displayText, textToReplace, () => displayText, 0, description)
		{
		}

		public Alternative(SymbolType type, int startPosition, string displayText, string textToReplace, Func<string> getReplacementText, int caretOffset, Func<string> getDescription)
		{
			Type = type;
			StartPosition = startPosition;
			DisplayText = displayText;
			ReferencedText = textToReplace;
			_getReplacementText = getReplacementText;
			CaretOffset = caretOffset;
			_getDescription = getDescription;
		}

		public Alternative(SymbolType type, int startPosition, string displayText, string textToReplace, Func<string> getReplacementText, int caretOffset = 0, string description = null)
			: this(type, startPosition, displayText, textToReplace, getReplacementText, caretOffset, () => description)
		{
		}

		public override bool Equals(object obj)
		{
			return obj is Alternative && ((Alternative)obj).DisplayText == DisplayText;
		}

		public override int GetHashCode()
		{
			return DisplayText.GetHashCode();
		}

		public override string ToString()
		{
			return $"{DisplayText} [{Type}]";
		}

		private readonly Func<string> _getDescription;
		private readonly Func<string> _getReplacementText;
	}

}
