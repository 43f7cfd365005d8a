using System;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Excel.InMemory;
using RalneRa.Apps;
using RalneRa.ProjectSystem;
using RalneRa.Tests.ProjectSystem;
using Xunit;

namespace RalneRa.Tests.Analysis
{
    // Code files and scripts of an extension project, analysed as the IDE's editor asks for it (C# and VB files in the project's Roslyn workspace).
    [Collection("AppData")]
    public class CodeFileAnalysisTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "analysis-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        private const string CalculatorCode = "namespace Calc { public class Calculator { public int Twice(int a, int b) => a * 2; public int Use() { return Twice(1, 2) + undefined + this.; } } }";

        private ExtensionsProject NewProject(string name = "Calc", Language language = Language.CSharp) => ProjectSystemTests.NewContainer(Path.Combine(root, "Modules")).NewProject(name, language);

        private static CsFileItem AddFile(ExtensionsProject project, string name, string contents)
        {
            var file = (CsFileItem)project.AddClassFile("", name);
            file.Contents = contents;
            return file;
        }

        [Fact]
        public void CSharpClassFile_HasErrorsCompletionsInsightAndFixes()
        {
            var file = AddFile(NewProject(), "Calculator", CalculatorCode);

            file.SelectionStart = CalculatorCode.IndexOf("this.") + 5;
            var analysis = file.AnalyzeAsync(default).Result;
            Assert.Contains(analysis.GetErrorsAsync(default).Result, e => e.Position == CalculatorCode.IndexOf("undefined") && e.Length == 9 && e.Severity == ErrorSeverity.Error);
            Assert.Contains(analysis.GetCodeCompletionsAsync(default).Result, c => c.DisplayText == "Twice" && c.Type == SymbolType.MethodPublic);
            Assert.Contains(analysis.GetSymbolsAsync(default).Result, s => s.Text == "Twice" && s.StartIndex == CalculatorCode.IndexOf("Twice"));

            file.SelectionStart = CalculatorCode.IndexOf("Twice(1, ") + 9;
            var insight = file.AnalyzeAsync(default).Result.GetInsightInfoAsync(default).Result;
            Assert.Equal(new[] { "a", "b" }, insight.Functions.Single().Parameters.Select(p => p.Name));
            Assert.Equal(1, insight.CurrentParameterIndex);

            var fix = analysis.GetFixerActionsAsync(CalculatorCode.IndexOf("undefined"), 0, default).Result.First(f => f.Title.Contains("'undefined'") && f.Title.Contains("local"));
            fix.ApplyAsync().Wait();
            Assert.DoesNotContain(file.AnalyzeAsync(default).Result.GetErrorsAsync(default).Result, e => e.Message.Contains("'undefined'"));
        }

        [Fact]
        public void RenameAndGoToDefinition_ReachAcrossTheProjectsFiles()
        {
            var project = NewProject();
            var calculator = AddFile(project, "Calculator", CalculatorCode);
            var user = AddFile(project, "User", "namespace Calc { class User { int M() => new Calculator().Twice(3, 4); } }");

            user.SelectionStart = user.Contents.IndexOf("Twice");
            var definition = user.FindCurrentSymbolDefinitionAsync().Result;
            Assert.Same(calculator, definition.Item);
            Assert.Equal(CalculatorCode.IndexOf("Twice"), definition.CharIndex);

            user.RenameSymbolAsync("Double").Wait();
            Assert.Contains("new Calculator().Double(3, 4)", user.Contents);
            Assert.Contains("public int Double(int a, int b)", calculator.Contents);
            Assert.Contains("return Double(1, 2)", calculator.Contents);
        }

        [Fact]
        public void ToggleLineComment_CommentsAndUncommentsTheSelectedLines_InTheFilesLanguage()
        {
            var nl = Environment.NewLine;
            var file = AddFile(NewProject(), "Lines", $"class A{nl}{{{nl}    int x;{nl}}}");
            file.SelectionStart = file.Contents.IndexOf("{");
            file.SelectionLength = file.Contents.IndexOf("int") - file.SelectionStart;
            file.ToggleLineComment();
            Assert.Equal($"class A{nl}// {{{nl}//     int x;{nl}}}", file.Contents);
            file.ToggleLineComment();
            Assert.Equal($"class A{nl}{{{nl}    int x;{nl}}}", file.Contents);

            var vb = NewProject("Vb", Language.VisualBasic).GetItem<VbFileItem>("Class1.vb");
            vb.SelectionStart = 0;
            vb.ToggleLineComment();
            Assert.StartsWith("' ", vb.Contents);

            var sql = NewProject("Sql").NewSQLiteScript();
            sql.Contents = $"select 1{nl}from t";
            sql.SelectionStart = sql.Contents.Length;
            sql.ToggleLineComment();
            Assert.Equal($"select 1{nl}-- from t", sql.Contents);
        }

        [Fact]
        public void CSharpScript_OverTheWorkbook_HasErrorsCompletionsAndInsight_AndRenames()
        {
            var script = ProjectSystemTests.NewProjectOverPeople(new InMemoryApplication().Workbooks.Add(), Path.Combine(root, "Modules")).NewCSScript();
            script.ConnectAsync().Wait();
            script.Contents = "var n = \"abc\".Substring(1, 2);\nn.Length + undefined + People.";

            script.SelectionStart = script.Contents.Length;
            var analysis = script.AnalyzeAsync(default).Result;
            Assert.Contains(analysis.GetErrorsAsync(default).Result, e => e.Position == script.Contents.IndexOf("undefined") && e.Length == 9);
            Assert.Contains(analysis.GetCodeCompletionsAsync(default).Result, c => c.DisplayText == "AddRow" && c.Type == SymbolType.MethodPublic);

            script.SelectionStart = script.Contents.IndexOf("(1, ") + 4;
            var insight = script.AnalyzeAsync(default).Result.GetInsightInfoAsync(default).Result;
            Assert.Contains(insight.Functions, f => f.Parameters.Count == 2);
            Assert.Equal(1, insight.CurrentParameterIndex);

            script.SelectionStart = script.Contents.IndexOf("n.Length");
            script.RenameSymbolAsync("name", default).Wait();
            Assert.Equal("var name = \"abc\".Substring(1, 2);\nname.Length + undefined + People.", script.Contents);
        }

        [Fact]
        public void SQLiteScript_AnalysesAgainstItsCatalog()
        {
            var script = ProjectSystemTests.NewProjectOverPeople(new InMemoryApplication().Workbooks.Add(), Path.Combine(root, "Modules"), new RalneRa.Engines.CredentialsResolutionStrategy(null, null)).NewSQLiteScript();
            script.ConnectAsync().Wait();
            using var disconnect = new Scripts.ScriptTests.Disconnecting(script);
            script.Contents = "select p. from People p";
            script.SelectionStart = script.Contents.IndexOf(".") + 1;

            var completions = script.AnalyzeAsync(default).Result.GetCodeCompletionsAsync(default).Result;
            Assert.Equal(new[] { "Age", "Name" }, completions.Where(c => c.Type == SymbolType.Column).Select(c => c.DisplayText).OrderBy(n => n));
            script.Contents = "select count(*), max(Age), substr(Name, 1, 1) from People";
            Assert.Empty(script.AnalyzeAsync(default).Result.GetErrorsAsync(default).Result);
        }
    }
}
