/*
 * Provides find and replace for an AvalonEdit TextEditor through a panel hosted in an adorner over
 * the editor. SearchPanel2 catches shortcut keys from the editor and the adorner to show, hide and
 * drive a ReplaceVM. ReplaceVM builds a Regex from the search text and options and turns its
 * matches in the whole text or in the selection into segments. It hands those segments to a
 * caller-supplied highlight action and moves the editor selection between them.
 * EditorSearchHistory holds recent search strings, persisted by Jot whenever it raises
 * CollectionChanged, plus the last SearchInfo that F3 replays. Attach must run before any key
 * arrives, because the handlers use the adorner and view model it creates.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Jot;
using Jot.Configuration;
using RalneRa.Tools;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;
using RalneRa.ProjectSystem;
using Thingie.WPF;

namespace RalneRa.UI.Panes.CodeEditor
{
	public partial class SearchPanel2
	{
		TextEditor _textEditor;
		SearchPanelAdorner2 _adorner;
		AdornerLayer adornerLayer;
		ReplaceVM _vm;
		/// <summary>
		/// Guards AddSearchPanelAdorner so the adorner is added to the layer at most once.
		/// </summary>
		bool _isLoaded;

		public SearchPanel2()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The editor's KeyDown handler is attached here, so a keystroke before the rest of Attach
		/// finishes would reach a null _vm.
		/// </summary>
		public void Attach(TextEditor textEditor, Action<IEnumerable<Segment>> highlightSegmentsAction, Tracker jot, EditorSearchHistory sharedSearches)
		{
			this._textEditor = textEditor;
			this._textEditor.KeyDown += textEditor_KeyDown;
			this._adorner = new SearchPanelAdorner2(_textEditor, this);
			// The panel's visual parent is the adorner, not the editor, so keys typed in the
			// panel's own text boxes reach this handler through the adorner.
			this._adorner.KeyDown += textEditor_KeyDown;
			// GetAdornerLayer returns null when the editor has no adorner layer above it yet;
			// AddSearchPanelAdorner then skips adding the adorner.
			this.adornerLayer = AdornerLayer.GetAdornerLayer(_textEditor);

			AddSearchPanelAdorner();

			// The view model becomes the DataContext so the panel's XAML bindings read and write
			// its Search, Replacement and option properties.
			_vm = new ReplaceVM(textEditor, highlightSegmentsAction, jot, sharedSearches);
			DataContext = _vm;
		}

		void AddSearchPanelAdorner()
		{
			// _isLoaded is set even when the layer was null, so a later call does not retry the
			// add.
			if (!_isLoaded)
			{
				_adorner.Visibility = Visibility.Collapsed;
				if (adornerLayer != null)
				{
					adornerLayer.Add(_adorner);
				}

				_isLoaded = true;
			}
		}

		void Display()
		{
			// IsOpen is set first so that the Search and SearchInSelection assignments below
			// recompute and highlight matches at once instead of only marking them stale.
			_vm.IsOpen = true;

			_adorner.Visibility = Visibility.Visible;

			HideOtherPanels();

			// A search-in-selection setting survives reopening only while the editor still has a
			// non-empty selection; otherwise it is switched off.
			if (_vm.SearchInSelection)
			{
				_vm.SearchInSelection = _textEditor.SelectionLength > 0;
			}

			// if in editor is selected some text, set it as search value
			if (_textEditor.TextArea.IsFocused)
				_vm.Search= _textEditor.SelectedText;

			// Focus is queued on the dispatcher rather than set directly, so it runs after the
			// current key event has been processed and the adorner has been made visible.
			if (_vm.Search.Length > 0 && _vm.ShowReplace)
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					txtReplace.Focus();
				}));
			}
			else
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					txtFind.Focus();
				}));
			}
		}

		void Hide()
		{
			// Highlights are removed before IsOpen becomes false; ClearHighlights calls the action
			// whatever IsOpen is.
			_vm.ClearHighlights();

			_vm.IsOpen = false;
			_textEditor.Focus();
			_adorner.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Collapses every other adorner on the same editor, so only this panel is visible while it
		/// is open.
		/// </summary>
		void HideOtherPanels()
		{
			foreach (var a in adornerLayer.GetAdorners(_textEditor))
			{
				if (a != _adorner)
				{
					a.Visibility = Visibility.Collapsed;
				}
			}
		}

		void textEditor_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+F opens the find-only panel and Ctrl+H opens it with the replace row; Escape
			// closes it from the editor or the panel.
			if ((e.Key == Key.H || e.Key == Key.F) && Keyboard.Modifiers == ModifierKeys.Control)
			{
				_vm.ShowReplace = e.Key == Key.H;
				Display();
			}
			else if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
			{
				Hide();
			}
			else if (e.Key == Key.Enter && txtFind.IsKeyboardFocusWithin)
			{
				_vm.Find();
				e.Handled = true;
			}
			else if (e.Key == Key.F3 && Keyboard.Modifiers == ModifierKeys.None)
			{
				_vm.FindNext();
				e.Handled = true;
			}
			else if (e.Key == Key.F3 && Keyboard.Modifiers == ModifierKeys.Shift)
			{
				_vm.FindPrev();
				e.Handled = true;
			}
			else if (e.Key == Key.F3 && Keyboard.Modifiers == ModifierKeys.Control)
			{
				// Do a normal string search for the selected text
				_vm.Search = _textEditor.SelectedText;
				// Assigning Search and then UseRegex can each trigger UpdateAll; Find then moves
				// to the next match and stores these options as LastSearch for plain F3.
				_vm.UseRegex = false;

				_vm.Find();
				e.Handled = true;
			}
		}

		void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Hide();
		}
	}

	/// <summary>
	/// Immutable snapshot of one search's text and options, stored in
	/// EditorSearchHistory.LastSearch and replayed by ReplaceVM.FindNext.
	/// </summary>
	public class SearchInfo
	{
		public SearchInfo(string search, bool matchCase, bool useRegex, bool searchInSelection, bool matchWholeWord)
		{
			Search = search;
			MatchCase = matchCase;
			UseRegex = useRegex;
			SearchInSelection = searchInSelection;
			MatchWholeWord = matchWholeWord;
		}

		public string Search { get; }
		public bool MatchCase { get;  }
		public bool UseRegex { get; }
		public bool SearchInSelection { get; }
		public bool MatchWholeWord { get; }
	}

	/// <summary>
	/// Wraps a plain string list and raises CollectionChanged for Add, Insert, Remove, RemoveAt and
	/// Clear, so both bound controls and Jot see those changes.
	/// </summary>
	public class EditorSearchHistory : IList<string>, INotifyCollectionChanged, ITrackingAware
	{
		IList<string> searchItems;

		/// <summary>
		/// Last used search options
		/// </summary>
		public SearchInfo LastSearch { get; set; }

		private IList<string> SearchItems
		{
			// Created on first use, so reads never see null whether or not a saved list was
			// assigned through the setter.
			get { return searchItems ?? (searchItems = new List<string>()); }
			set { searchItems = value; }
		}

		/// <summary>Notifies when the collection has changed.</summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Raises the collection change event.
		/// </summary>
		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			var collectionChanged = CollectionChanged;
			if (collectionChanged != null)
			{
				collectionChanged(this, e);
			}
		}

		public void ConfigureTracking(TrackingConfiguration configuration)
		{
			// Jot saves SearchItems each time CollectionChanged fires, so every notifying mutation
			// is persisted.
			configuration.AsGeneric<EditorSearchHistory>().Property(s => SearchItems).PersistOn("CollectionChanged");
		}


		public void Add(string item)
		{
			SearchItems.Add(item);

			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, SearchItems.IndexOf(item)));
		}

		public void Clear()
		{
			SearchItems.Clear();

			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public bool Contains(string item)
		{
			return SearchItems.Contains(item);
		}

		public void CopyTo(string[] array, int arrayIndex)
		{
			SearchItems.CopyTo(array, arrayIndex);
		}

		public bool Remove(string item)
		{
			// The index is read before removal because the Remove event needs the item's old
			// position.
			int index = SearchItems.IndexOf(item);
			var removed = SearchItems.Remove(item);

			if (removed)
			{
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
			}

			return removed;
		}

		public IEnumerator<string> GetEnumerator()
		{
			return SearchItems.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return SearchItems.GetEnumerator();
		}

		public void RemoveAt(int index)
		{
			// The item is read before RemoveAt so it can be reported in the Remove event.
			string removedItem = this[index];
			SearchItems.RemoveAt(index);

			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItem, index));
		}

		public int IndexOf(string item)
		{
			return SearchItems.IndexOf(item);
		}

		public void Insert(int index, string item)
		{
			SearchItems.Insert(index, item);

			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		public int Count
		{
			get { return SearchItems.Count; }
		}

		public bool IsReadOnly
		{
            get { return SearchItems.IsReadOnly; }
		}

		public string this[int index]
		{
            get { return SearchItems[index]; }
			set { SearchItems[index] = value; }
		}
	}

	/// <summary>
	/// Adorner whose only visual child is the search panel, letting the panel draw over the editor
	/// without being part of the editor's own visual tree.
	/// </summary>
	class SearchPanelAdorner2 : Adorner
	{
		readonly SearchPanel2 panel;

		public SearchPanelAdorner2(TextEditor textEditor, SearchPanel2 panel) : base(textEditor)
		{
			this.panel = panel;

			base.AddVisualChild(panel);
		}

		protected override int VisualChildrenCount
		{
			get { return 1; }
		}

		protected override Visual GetVisualChild(int index)
		{
			if (index != 0)
				throw new System.ArgumentOutOfRangeException();

			return panel;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			// The panel is arranged from the adorner's top-left over the whole final size, and the
			// adorner reports the panel's actual size back.
			panel.Arrange(new Rect(new Point(0.0, 0.0), finalSize));

			return new Size(panel.ActualWidth, panel.ActualHeight);
		}

		public void Remove()
		{
			base.RemoveVisualChild(panel);
		}
	}

	/// <summary>
	/// View model for the panel: each option or search setter that changes a value calls UpdateAll,
	/// which recomputes matches right away when the panel is open or marks them stale when it is
	/// closed.
	/// </summary>
	class ReplaceVM : ChangeNotifierBase
	{
		string _search = string.Empty;
		string _replacement = string.Empty;
		/// <summary>
		/// Set when the text or options changed while the panel was closed; Find and FindPrev then
		/// rebuild _segments before using them.
		/// </summary>
		bool _segmentNeedUpdating;
		bool _ShowReplace;
		bool _matchCase;
		bool _searchInSelection;
		bool _matchWholeWord;
		bool _useRegex;
		readonly ICSharpCode.AvalonEdit.TextEditor _editor;
		/// <summary>
		/// Absolute document offsets and lengths of the current non-empty matches, in the ascending
		/// order the Regex returns them.
		/// </summary>
		readonly List<Segment> _segments = new List<Segment>();
		readonly Action<IEnumerable<Segment>> _highlightAction;
		const int SEARCH_LIST_SIZE = 20;

		/// <summary>
		/// Plain property without change notification; it gates whether edits and option changes
		/// recompute matches immediately.
		/// </summary>
		public bool IsOpen { get; set; }

		public bool ShowReplace
		{
			get { return _ShowReplace; }
			set { _ShowReplace = value; OnPropertyChanged("ShowReplace"); }
		}

		public bool MatchCase
		{
			get { return _matchCase; }
			set
			{
				if (_matchCase == value) return;

				_matchCase = value;
				OnPropertyChanged(() => MatchCase);

				UpdateAll();
			}
		}

		public bool SearchInSelection
		{
			get { return _searchInSelection; }
			set
			{
				if (_searchInSelection == value) return;

				_searchInSelection = value;
				OnPropertyChanged(() => SearchInSelection);

				UpdateAll();
			}
		}

		public bool MatchWholeWord
		{
			get { return _matchWholeWord; }
			set
			{
				if (_matchWholeWord == value) return;

				_matchWholeWord = value;
				OnPropertyChanged(() => MatchWholeWord);

				UpdateAll();
			}
		}

		public bool UseRegex
		{
			get { return _useRegex; }
			set
			{
				if (_useRegex == value) return;

				_useRegex = value;
				OnPropertyChanged(() => UseRegex);

				UpdateAll();
			}
		}

		public string Search
		{
			get { return _search; }
			set
			{
				if (_search == value) return;	
				_search = value; 
				OnPropertyChanged(() => Search);

				UpdateAll();
			}
		}

		public string Replacement
		{
			get { return _replacement; }
			set
			{
				_replacement = value;
				OnPropertyChanged(() => Replacement);
			}
		}

		public EditorSearchHistory SharedSearches { get; }

		public ReplaceVM(ICSharpCode.AvalonEdit.TextEditor editor, Action<IEnumerable<Segment>> highlightAction, Tracker jot, EditorSearchHistory sharedSearches)
		{
			_editor = editor;
			SharedSearches = sharedSearches;

			_editor.TextChanged += (s, e) =>
			{
				// Any edit marks the matches stale; while the panel is open they are rebuilt and
				// re-highlighted at once, but the selection is not moved.
				_segmentNeedUpdating = true;

				if (IsOpen)
				{
					UpdateSegments();
					UpdateHighlights();
				}
			};

			_highlightAction = highlightAction;

			// Only these three options are persisted by Jot; search text and search-in-selection
			// start fresh.
			jot.Configure<ReplaceVM>().Properties(vm => new { vm.UseRegex, vm.MatchWholeWord, vm.MatchCase });

			jot.Track(this);
		}

		public void ClearHighlights()
		{
			_highlightAction(Array.Empty<Segment>());
		}

		/// <summary>
		/// F3 replays the last stored search; each assignment may recompute matches, and with no
		/// LastSearch nothing happens.
		/// </summary>
		public void FindNext()
		{
			if (SharedSearches.LastSearch == null)
				return;

			Search = SharedSearches.LastSearch.Search;
			MatchWholeWord = SharedSearches.LastSearch.MatchWholeWord;
			MatchCase = SharedSearches.LastSearch.MatchCase;
			SearchInSelection = SharedSearches.LastSearch.SearchInSelection;
			UseRegex = SharedSearches.LastSearch.UseRegex;

			Find();
		}

		/// <summary>
		/// With no matches the selection is collapsed; the search is still written to history
		/// either way.
		/// </summary>
		public void Find()
		{
			if (_segmentNeedUpdating) UpdateSegments();

			if (_segments.Count > 0)
				GetNextSegment().Do(SelectSegment);
			else
				_editor.SelectionLength = 0;

			AddToSearchHistory();
		}

		/// <summary>
		/// Picks the first match starting strictly after SelectionStart, so repeated Find steps
		/// forward, and wraps to the first match at the end. Example: matches at 5, 20 and 40 with
		/// SelectionStart 20 select 40; with SelectionStart 40 nothing qualifies and 5 is chosen.
		/// </summary>
		Option<Segment> GetNextSegment()
		{
			var result = _segments
				.Where(s => s.Position > _editor.SelectionStart)
				.OrderBy(s => s.Position + s.Length)
				.FirstOptional();

			if (result.HasValue)
				return result.Reduce();

			return _segments.FirstOptional();
		}

		void SelectSegment(Segment segment)
		{
            _editor.SelectionStart = segment.Position;
			_editor.SelectionLength = segment.Length;

			// Scrolls by line and column so the selected match is brought into view.
			var loc = _editor.Document.GetLocation(_editor.SelectionStart);
			_editor.ScrollTo(loc.Line, loc.Column);

			_editor.CaretOffset = segment.Position;
		}

		/// <summary>
		/// Mirror of GetNextSegment: the last match starting strictly before SelectionStart,
		/// wrapping to the final match. Example: matches at 5, 20 and 40 with SelectionStart 5
		/// select 40. Unlike Find, this does not write history.
		/// </summary>
		public void FindPrev()
		{
			if (_segmentNeedUpdating) UpdateSegments();

			if (_segments.Count > 0)
			{
				var result = _segments
					.Where(s => s.Position < _editor.SelectionStart)
					.OrderBy(s => s.Position)
					.LastOptional()
					.Reduce(() => _segments.Last());

				SelectSegment(result);
			}
		}

		public bool HasMatches()
		{
			return _segments.Count > 0;
		}

		public void ReplaceNext()
		{
			if (string.IsNullOrEmpty(Search))
				return;

			var search = GetSegmentToSearch();
			var searchText = search.Get(_editor.Text);

			var closest = GetClosestOrNextMatch();

			// The single replacement starts scanning at the selection, relative to the searched
			// range, when the closest match lies at or after it, else at the range start. Example:
			// text "a a a", search "a", selection at 2 gives offset 2, so the middle "a" is
			// replaced.
			int caretOffset = closest.HasValue && closest.Reduce().Position >= _editor.SelectionStart ? _editor.SelectionStart - search.Position : 0;

			string prefix = _editor.Document.Text.Substring(0, search.Position);
			string postfix = _editor.Document.Text.Substring(search.Position + search.Length);
			
			var replaced = GetRegex().Replace(searchText, Replacement, 1, caretOffset);

			// Rebuilding the whole document text raises TextChanged, which refreshes the matches
			// while the panel is open before the selection is restored below.
			_editor.Document.Text = $"{prefix}{replaced}{postfix}";

			if (closest.HasValue)
				_editor.SelectionStart = closest.Reduce().Position;

			MoveCaretToClosestMatch();

			AddToSearchHistory();
		}

		public void ReplaceAll()
		{
			if (string.IsNullOrEmpty(Search))
				return;

			var search = GetSegmentToSearch();
			var searchText = search.Get(_editor.Text);

			// All matches inside the searched range are replaced in one document assignment,
			// leaving text outside the selection untouched.
			_editor.Document.Text = $"{_editor.Document.Text.Substring(0, search.Position)}{GetRegex().Replace(searchText, Replacement)}{_editor.Document.Text.Substring(search.Position + search.Length)}";

			AddToSearchHistory();
		}

		void AddToSearchHistory()
		{
			// LastSearch is recorded even for an empty search, but only a non-empty one enters the
			// list.
			SharedSearches.LastSearch = new SearchInfo(Search, MatchCase, UseRegex, SearchInSelection, MatchWholeWord);

			if (string.IsNullOrEmpty(Search))
				return;

			var existing = Search;
			// Removing before inserting at index 0 moves a repeated search to the front instead of
			// duplicating it.
			SharedSearches.Remove(existing);
			SharedSearches.Insert(0, existing);
			Search = existing;

			// Trims to SEARCH_LIST_SIZE entries by repeatedly dropping the item at index 20, the
			// oldest beyond the limit.
			while (SharedSearches.Count() > SEARCH_LIST_SIZE)
				SharedSearches.RemoveAt(SEARCH_LIST_SIZE);
		}

		void UpdateSegments()
		{
			var regex = GetRegex();
			var search = GetSegmentToSearch();
			_segments.Clear();

			// Match indexes are relative to the searched text, so the range start is added; a
			// match at 3 inside a selection starting at 10 becomes offset 13. Zero-length matches,
			// such as those from "x*", are skipped.
			foreach (Match match in regex.Matches(search.Get(_editor.Text)))
				if(match.Length>0) _segments.Add(new Segment(search.Position + match.Index, match.Length));

			_segmentNeedUpdating = false;
		}

		void UpdateHighlights()
		{
			if (IsOpen)
				_highlightAction(_segments);
		}

		void MoveCaretToClosestMatch()
		{
			var closest = GetClosestOrNextMatch();
			closest.Do(s =>
			{
				SelectSegment(s);
			});
		}

		Option<Segment> GetClosestOrNextMatch()
		{
			// Prefers the match where IsInPosition holds for SelectionStart, falling back to
			// GetNextSegment through ??.
			return _segments.SingleOptional(s => s.IsInPosition(_editor.SelectionStart)) ?? GetNextSegment();
		}

		void UpdateAll()
		{
			if (IsOpen)
			{
				UpdateSegments();
				UpdateHighlights();
				MoveCaretToClosestMatch();
			}
			else
				_segmentNeedUpdating = true;
		}

		Regex GetRegex()
		{
			try
			{
				// Singleline lets "." match newlines; case is ignored unless MatchCase is set, and
				// non-regex text is escaped so it matches literally.
				var option = RegexOptions.Singleline;
				if (!MatchCase) option |= RegexOptions.IgnoreCase;
				var search = UseRegex ? Search : Regex.Escape(Search);
				// Whole-word mode wraps the pattern in \b word boundaries, also around a user
				// regex.
				if (MatchWholeWord) search = $@"\b{search}\b";

				return new Regex(search, option, TimeSpan.FromSeconds(2));
			}
			catch
			{
				// An invalid pattern, such as an unbalanced "(", yields "$^", which can only
				// produce empty matches that UpdateSegments drops.
				return new Regex("$^");
			}
		}

		Segment GetSegmentToSearch()
		{
			// Searches the current selection range when SearchInSelection is set, otherwise the
			// whole text from offset 0.
			var position = SearchInSelection ? _editor.SelectionStart : 0;
			var length = SearchInSelection ? _editor.SelectionLength : _editor.Text.Length;
			return new Segment(position, length);
		}
	}

	/// <summary>
	/// Recolors the text of every selection segment that overlaps each visual line, clipping the
	/// segment to that line's columns.
	/// </summary>
	class SelectionColorizerWithBackground : ICSharpCode.AvalonEdit.Rendering.ColorizingTransformer
	{
		readonly TextArea _textArea;

		public SelectionColorizerWithBackground(TextArea textArea)
		{
			if (textArea == null)
				throw new ArgumentNullException("textArea");
			this._textArea = textArea;
		}

		protected override void Colorize(ITextRunConstructionContext context)
		{
			var lineStartOffset = context.VisualLine.FirstDocumentLine.Offset;
			var lineEndOffset = context.VisualLine.LastDocumentLine.Offset + context.VisualLine.LastDocumentLine.TotalLength;

			foreach (var segment in _textArea.Selection.Segments)
			{
				int segmentStart = segment.StartOffset;
				if (segmentStart >= lineEndOffset)
					continue;
				int segmentEnd = segment.EndOffset;
				if (segmentEnd <= lineStartOffset)
					continue;
				int startColumn;
				if (segmentStart < lineStartOffset)
				{
					// A segment that began on an earlier line starts at column 0 of this line.
					startColumn = 0;
				}
				else
				{
					startColumn = context.VisualLine.ValidateVisualColumn(segment.StartOffset, segment.StartVisualColumn, _textArea.Selection.EnableVirtualSpace);
				}

				int endColumn;
				if (segmentEnd > lineEndOffset)
					endColumn = _textArea.Selection.EnableVirtualSpace ? int.MaxValue : context.VisualLine.VisualLengthWithEndOfLineMarker;
				else
					endColumn = context.VisualLine.ValidateVisualColumn(segment.EndOffset, segment.EndVisualColumn, _textArea.Selection.EnableVirtualSpace);

				ChangeVisualElements(startColumn, endColumn,
									 element =>
									 {
										 // Only the foreground is changed, and only when a
										 // selection foreground brush is set; otherwise the text
										 // keeps its normal colours.
										 if (_textArea.SelectionForeground != null)
										 {
											 element.TextRunProperties.SetForegroundBrush(_textArea.SelectionForeground);
										 }
									 });
			}
		}
	}
}
