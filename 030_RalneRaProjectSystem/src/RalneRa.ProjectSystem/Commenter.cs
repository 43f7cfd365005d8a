/*
 * Toggles line comments on every line touched by a text selection, for languages that differ only
 * in their line comment marker. The text is split into lines, and the first and last selected line
 * indices are found by counting newlines before each selection bound. If every non-blank line in
 * that range already starts with the marker, the markers are removed; otherwise one is inserted at
 * the range's smallest indentation. The lines are rejoined with Environment.NewLine, and the
 * returned selection spans whole lines from the start of the first to the end of the last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools;
using System.Text.RegularExpressions;

namespace RalneRa.ProjectSystem;

public abstract class Commenter
{
    public abstract string LineCommentSymbol { get; }

    public CommenterResult ToggleSelectionLineComment(string text, int selectionStart, int selectionLength)
    {
        var documentLines = text.Split(new[]
            {
                "\r\n", "\n"
            }, StringSplitOptions.None)
            .ToList();

        var startLineNumber = text.Substring(0, selectionStart).Count(c => c == '\n');

        var endLineNumber = text.Substring(0, selectionStart + selectionLength).Count(c => c == '\n');

        if (IsSelectionLineCommented(documentLines, startLineNumber, endLineNumber))
        {
            RemoveLineComments(documentLines, startLineNumber, endLineNumber);
        }
        else
        {
            AddLineComments(documentLines, startLineNumber, endLineNumber);
        }

        // Joining with Environment.NewLine can change the input's line endings, and the offsets
        // below assume that same separator length.
        var newText = string.Join(Environment.NewLine, documentLines);

        var caretPosition = GetLineStartOffset(documentLines, startLineNumber);
        var selectionLengthResult = GetLineEndOffset(documentLines, endLineNumber) - caretPosition;

        return new CommenterResult(newText, caretPosition, selectionLengthResult);
    }

    protected virtual void AddLineComments(List<string> documentLines, int startLineNumber, int endLineNumber)
    {
        // This is a column, not a character index: each tab counts as four columns.
        var lineCommentSymbolOffset = GetSelectionCommentSymbolOffset(documentLines, startLineNumber, endLineNumber);

        for (var lineNumber = startLineNumber; lineNumber <= endLineNumber; lineNumber++)
        {
            var targetOffset = lineCommentSymbolOffset;

            var line = documentLines[lineNumber];

            if (string.IsNullOrEmpty(line.Trim()))
            {
                continue;
            }

            var leadingWhitespace = line.TakeWhile(char.IsWhiteSpace);

            // Turns the column back into a character index for lines whose indent is no wider than
            // the target, by taking 3 off per tab; with target 4 and line "\tx", the marker goes
            // at index 1, after the tab.
            if (leadingWhitespace.Count() <= targetOffset)
            {
                leadingWhitespace
                    .Where(t => t == '\t')
                    .ForEach(x => RemoveTabLength(ref targetOffset)
                    );
            }

            documentLines[lineNumber] = line.Insert(targetOffset, $"{LineCommentSymbol} ");
        }
        return;

        // The guard keeps the offset from going below zero.
        void RemoveTabLength(ref int x)
        {
            if (x >= 3)
            {
                x -= 3;
            }
        }
    }

    protected virtual void RemoveLineComments(List<string> documentLines, int startLineNumber, int endLineNumber)
    {
        for (var lineNumber = startLineNumber; lineNumber <= endLineNumber; lineNumber++)
        {
            // $1 keeps the indentation; the marker and at most one following space-like character,
            // but not a tab, are dropped. Lines without the marker are unchanged.
            documentLines[lineNumber] = Regex.Replace(documentLines[lineNumber], @"^(\s*)" + LineCommentSymbol + @"[^\S\t\n\r]?", "$1");
        }
    }

    /// <summary>
    /// Blank lines are skipped, so a range of only blank lines counts as commented and is sent to
    /// removal, which leaves it as it is.
    /// </summary>
    protected bool IsSelectionLineCommented(List<string> lines, int startLineNumber, int endLineNumber)
    {
        for (var lineNumber = startLineNumber; lineNumber <= endLineNumber; lineNumber++)
        {
            var line = lines[lineNumber];

            if (!string.IsNullOrEmpty(line.Trim()) && !line.Trim().StartsWith(LineCommentSymbol))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the smallest indentation width, where each tab adds 3 to its single character, so
    /// "\t  x" gives 6. It returns -1 only when every line is blank, and then AddLineComments
    /// inserts nothing.
    /// </summary>
    protected int GetSelectionCommentSymbolOffset(List<string> lines, int startLineNumber, int endLineNumber)
    {
        var result = -1;

        for (var lineNumber = startLineNumber; lineNumber <= endLineNumber; lineNumber++)
        {
            var line = lines[lineNumber];

            if (string.IsNullOrEmpty(line.Trim()))
            {
                continue;
            }

            var leadingWhitespace = line.TakeWhile(char.IsWhiteSpace);
            var whiteSpaceCountDefault = leadingWhitespace.Count();

            leadingWhitespace
                .Where(t => t == '\t')
                .ForEach(x => AddTabLength(ref whiteSpaceCountDefault)
                );

            if (result == -1 || whiteSpaceCountDefault < result)
            {
                result = whiteSpaceCountDefault;
            }
        }

        void AddTabLength(ref int x)
        {
            x = x + 3;
        }
        return result;
    }

    /// <summary>
    /// Sums each earlier line's length plus one Environment.NewLine, which matches how the text was
    /// rejoined.
    /// </summary>
    private int GetLineStartOffset(List<string> lines, int lineNumber)
    {
        var result = 0;

        if (lineNumber == 0)
        {
            return result;
        }

        for (var i = 0; i < lineNumber; i++)
        {
            result += lines[i].Length + Environment.NewLine.Length;
        }

        return result;
    }

    private int GetLineEndOffset(List<string> lines, int lineNumber)
    {
        return GetLineStartOffset(lines, lineNumber) + lines[lineNumber].Length;
    }
}

/// <summary>
/// Carries the rewritten text and the whole-line selection to apply after a toggle.
/// </summary>
public class CommenterResult
{

    public CommenterResult(string text, int selectionStart, int selectionLength)
    {
        Text = text;
        SelectionStart = selectionStart;
        SelectionLength = selectionLength;
    }

    public string Text { get; set; }

    public int SelectionStart { get; set; }

    public int SelectionLength { get; set; }
}
public class CSharpCommenter : Commenter
{
    private CSharpCommenter()
    {
    }

    /// <summary>
    /// Each read builds a new instance, and the object keeps no state between calls.
    /// </summary>
    public static CSharpCommenter Instance => new CSharpCommenter();

    public override string LineCommentSymbol => "//";
}

public class SQLCommenter : Commenter
{
    private SQLCommenter()
    {
    }

    public static SQLCommenter Instance => new SQLCommenter();

    public override string LineCommentSymbol => "--";
}

public class VBCommenter : Commenter
{
    private VBCommenter()
    {
    }

    public static VBCommenter Instance => new VBCommenter();

    public override string LineCommentSymbol => "'";
}
