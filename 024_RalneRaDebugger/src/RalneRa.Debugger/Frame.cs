/*
 * Describes one stack frame by its thread id and index, with its method name and source position.
 * It gets its local variables by passing that thread id and index to the debugger engine.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalneRa.Debugger
{
    public class Frame
    {
        private readonly DebuggerEngine engine;


        public Frame(int threadId, int index, string methodName, SourcePosition position, DebuggerEngine engine)
        {
            ThreadId = threadId;
            Index = index;
            MethodName = methodName;
            Position = position;
            this.engine = engine;
        }

        public int ThreadId { get; }
        public int Index { get; }
        public string MethodName { get; }
        public SourcePosition Position { get; }


        /// <summary>
        /// Blocking variant; GetLocalsAsync asks the same engine for the same thread and frame.
        /// </summary>
        public IReadOnlyCollection<VarValue> GetLocals()
        {
            return this.engine.GetLocals(ThreadId, Index);
        }

        public Task<IReadOnlyCollection<VarValue>> GetLocalsAsync()
        {
            return engine.GetLocalsAsync(ThreadId, Index);
        }
    }
}
