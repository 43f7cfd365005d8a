using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ICSharpCode.AvalonEdit.Document;
using RalneRa.IDE.Library;
using RalneRa.Lang.Common.AutocompleteFileters;
using RalneRa.Lang.SQLite;
using RalneRa.ProjectSystem;
using RalneRa.Services;
using RalneRa.Tests.UI;
using RalneRa.Tools;
using RalneRa.UI.Main.Commands.EditorCommands;
using RalneRa.UI.Panes.CodeEditor.Behaviors;
using Xunit;

namespace RalneRa.Tests.IDE
{
    // The code editor's behaviours that are logic, on their WPF-free paths (the behaviours themselves hook the WPF editor).
    public class EditorTests
    {
        [Fact]
        public void CompletionFilter_KeepsTheItemsContainingTheTypedWord_IgnoringCase()
        {
            var filter = new DefaultTextItemsFilterFactory().CreateFilter("sel");
            Assert.Equal(new[] { "SELECT", "IsSelected" }, new[] { "SELECT", "IsSelected", "FROM" }.Where(filter.Filter));
            Assert.True(new DefaultTextItemsFilterFactory().CreateFilter("").Filter("FROM"));
        }

        [Fact]
        public void Snippets_AreFoundByShortcut_AmongTheDocumentLanguagesOnly()
        {
            var snippets = new SnippetManager();
            var select = snippets.GetExpandSnippet("sel", new[] { "sql" });
            Assert.Equal("SELECT $columns$ FROM $table$$end$", select.CodeTemplate);
            Assert.Equal(new[] { "columns", "table" }, select.Parameters.Select(p => p.Id));
            Assert.Null(snippets.GetExpandSnippet("prop", new[] { "sql" }));
            Assert.Contains(snippets.GetExpandSnippets(new[] { "csharp" }), s => s.Shortcut == "prop");
        }

        [Fact]
        public async Task MatchingBlock_JumpsBetweenTheSegmentsOfTheBlockUnderTheCaret()
        {
            const string sql = "select (1 + 2), case when 1 then 2 end from customers";
            var groups = await new SQLiteAnalyzer(new Analysis.SqlAnalysisTests.CodeSettings(), "").Analyze(sql, 0, new CatalogItemBase[0]).GetSegmentGroupsAsync();
            Assert.Equal(sql.IndexOf("end"), EditorText.FindMatchingSegment(groups, sql.IndexOf("case"))?.Position);
            Assert.Equal(sql.IndexOf("case"), EditorText.FindMatchingSegment(groups, sql.IndexOf("end") + 1)?.Position);
            Assert.Equal(sql.IndexOf(")"), EditorText.FindMatchingSegment(groups, sql.IndexOf("("))?.Position);
            Assert.Null(EditorText.FindMatchingSegment(groups, sql.IndexOf("from")));
        }

        [Fact]
        public void MoveLines_SwapsTheLinesWithTheLineAboveOrBelow_AndStopsAtTheEdges()
        {
            var document = new TextDocument("one\r\ntwo\r\nthree");
            Assert.True(EditorText.MoveLines(document, 3, 3, up: true));
            Assert.Equal("one\r\nthree\r\ntwo", document.Text);
            Assert.True(EditorText.MoveLines(document, 1, 2, up: false));
            Assert.Equal("two\r\none\r\nthree", document.Text);
            Assert.False(EditorText.MoveLines(document, 1, 1, up: true));
            Assert.False(EditorText.MoveLines(document, 2, 3, up: false));
            Assert.Equal("two\r\none\r\nthree", document.Text);
        }

        [Fact]
        public async Task Navigation_GoesBackAndForwardThroughThePlacesTheCaretWent()
        {
            var events = new EventAggregator();
            var requested = new List<int>();
            events.Subscribe(UIEvents.RequestFocusLineEvent, p => requested.Add(p.Line));
            var navigation = new EditorPositionNavigationService(events);
            var back = new NavigateCommand(navigation, true, new RecordingDialogService());
            var forward = new NavigateCommand(navigation, false, new RecordingDialogService());
            foreach (var line in new[] { 2, 5, 40, 80 })
                events.Send(UIEvents.EditorPositionChangedEvent, new ItemLineData(null, line, 0, false));

            await back.ExecuteAsync();
            await back.ExecuteAsync();
            await forward.ExecuteAsync();
            Assert.Equal(new[] { 40, 5, 40 }, requested);

            events.Send(UIEvents.EditorPositionChangedEvent, new ItemLineData(null, 60, 0, false));
            await forward.ExecuteAsync();
            await back.ExecuteAsync();
            Assert.Equal(new[] { 40, 5, 40, 40 }, requested);
        }
    }
}
