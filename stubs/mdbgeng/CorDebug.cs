// Stand-in for the MDbg sample's ICorDebug wrappers (CorModule, CorFrame), its native-API enum and its symbol-store method:
// the members that the engine and RalneRa.Utils call, over the described debuggee of MDbgProcess.cs.
using Microsoft.Samples.Debugging.CorDebug.NativeApi;
using Microsoft.Samples.Debugging.MdbgEngine;
using System.Collections.Generic;
using System.Diagnostics.SymbolStore;

namespace Microsoft.Samples.Debugging.CorDebug
{
    public class CorModule
    {
        internal CorModule(string name)
        {
            Name = name;
        }

        public string Name { get; }
        internal bool JmcStatus { get; private set; }

        // stepping into a function stops there only while its module is marked as user code
        public void SetJmcStatus(bool isJustMyCode, int[] tokens)
        {
            JmcStatus = isJustMyCode;
        }
    }

    public class CorFrame
    {
        private readonly uint ip;

        internal CorFrame(uint ip)
        {
            this.ip = ip;
        }

        public void GetIP(out uint offset, out CorDebugMappingResult mappingResult)
        {
            offset = ip;
            mappingResult = CorDebugMappingResult.MAPPING_EXACT;
        }
    }
}

namespace Microsoft.Samples.Debugging.CorDebug.NativeApi
{
    public enum CorDebugMappingResult
    {
        MAPPING_EXACT = 0x10
    }
}

namespace Microsoft.Samples.Debugging.CorSymbolStore
{
    // the sequence points of a function whose module has symbols (documents are not filled); each one's offset is its index
    public class SymMethod
    {
        private readonly List<Statement> statements;

        internal SymMethod(List<Statement> statements)
        {
            this.statements = statements;
        }

        public int SequencePointCount => statements.Count;

        public void GetSequencePoints(int[] offsets, ISymbolDocument[] documents, int[] lines, int[] columns, int[] endLines, int[] endColumns)
        {
            for (var i = 0; i < statements.Count; i++)
            {
                offsets[i] = i;
                lines[i] = endLines[i] = statements[i].Line;
                columns[i] = statements[i].Column;
                endColumns[i] = statements[i].EndColumn;
            }
        }
    }
}
