// Stand-in for MDbg's MDbgModule, MDbgFunction and MDbgSourcePosition. A test adds functions to a module of its described
// debuggee, each with its source file and one Statement per sequence point (line and columns; a Statement may call another
// function, jump back to a line or throw), and sets the argument and local values its frames show. A function without
// statements runs as one step; a module without a symbol file gives no source positions and takes no breakpoints.
using Microsoft.Samples.Debugging.CorDebug;
using Microsoft.Samples.Debugging.CorSymbolStore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Samples.Debugging.MdbgEngine
{
    public class MDbgModule
    {
        internal MDbgModule(string name, string symbolFilename)
        {
            CorModule = new CorModule(name);
            SymbolFilename = symbolFilename;
        }

        public string SymbolFilename { get; }
        public CorModule CorModule { get; }
        internal List<MDbgFunction> Functions { get; } = new List<MDbgFunction>();

        public MDbgFunction AddFunction(string fullName, string sourcePath, params Statement[] statements)
        {
            var function = new MDbgFunction(this, fullName, sourcePath, statements.ToList());
            Functions.Add(function);
            return function;
        }
    }

    public class MDbgFunction
    {
        internal MDbgFunction(MDbgModule module, string fullName, string sourcePath, List<Statement> statements)
        {
            Module = module;
            FullName = fullName;
            SourcePath = sourcePath;
            Statements = statements;
        }

        public MDbgModule Module { get; }
        public string FullName { get; }
        public List<MDbgValue> Arguments { get; } = new List<MDbgValue>();
        public List<MDbgValue> Locals { get; } = new List<MDbgValue>();
        public SymMethod SymMethod => Module.SymbolFilename == null ? null : new SymMethod(Statements);
        internal string SourcePath { get; }
        internal List<Statement> Statements { get; }

        public MDbgValue[] GetArguments(MDbgFrame frame)
        {
            return Arguments.ToArray();
        }

        public MDbgValue[] GetActiveLocalVars(MDbgFrame frame)
        {
            return Locals.ToArray();
        }

        public MDbgSourcePosition GetSourcePositionFromIP(uint ip)
        {
            if (Module.SymbolFilename == null || ip >= Statements.Count)
            {
                return null;
            }
            var statement = Statements[(int)ip];
            return new MDbgSourcePosition(SourcePath, statement.Line, statement.Column, statement.EndColumn);
        }
    }

    public class MDbgSourcePosition
    {
        internal MDbgSourcePosition(string path, int line, int startColumn, int endColumn)
        {
            Path = path;
            Line = line;
            StartColumn = startColumn;
            EndColumn = endColumn;
        }

        public string Path { get; }
        public int Line { get; }
        public int StartLine => Line;
        public int EndLine => Line;
        public int StartColumn { get; }
        public int EndColumn { get; }
    }

    public class Statement
    {
        public Statement(int line, int column, int endColumn)
        {
            Line = line;
            Column = column;
            EndColumn = endColumn;
        }

        public int Line { get; }
        public int Column { get; }
        public int EndColumn { get; }
        public MDbgFunction Calls { get; set; }
        public int? JumpsTo { get; set; }
        public Exception Throws { get; set; }
        public bool Caught { get; set; }
    }
}
