// Stand-in for MDbg's MDbgThread and MDbgFrame: a thread of a described debuggee (MDbgProcess.cs) and the calls on its stack,
// each at one statement of its function (the statement's index serves as its IL offset).
using Microsoft.Samples.Debugging.CorDebug;
using System.Collections.Generic;

namespace Microsoft.Samples.Debugging.MdbgEngine
{
    public class MDbgThread
    {
        internal MDbgThread(int id, MDbgFunction entry)
        {
            Id = id;
            Entry = entry;
        }

        public int Id { get; }
        internal MDbgFunction Entry { get; }
        public MDbgFrame CurrentFrame { get; internal set; }
        public bool HaveCurrentFrame => CurrentFrame != null;
        public MDbgValue CurrentException { get; internal set; }

        public IEnumerable<MDbgFrame> Frames
        {
            get
            {
                for (var frame = CurrentFrame; frame != null; frame = frame.NextUp)
                {
                    yield return frame;
                }
            }
        }
    }

    public class MDbgFrame
    {
        internal MDbgFrame(MDbgThread thread, MDbgFunction function, MDbgFrame nextUp)
        {
            Thread = thread;
            Function = function;
            NextUp = nextUp;
        }

        public MDbgThread Thread { get; }
        public MDbgFunction Function { get; }
        public MDbgFrame NextUp { get; }
        public bool IsManaged => true;
        public MDbgSourcePosition SourcePosition => Function.GetSourcePositionFromIP((uint)Index);
        public CorFrame CorFrame => new CorFrame((uint)Index);
        internal int Index { get; set; }
        internal Statement Statement => Function.Statements[Index];
    }
}
