/*
 * Gets a remoting proxy to a debugger that listens on a named IPC channel.
 */
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Client;
using RalneRa.XLL.Logging;
using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace RalneRa.XLL.Services
{
    internal class DebuggerAccessor
    {
        private IRalneRaLogger logger;

        public DebuggerAccessor(BackgroundLogManager runtimeLogManager)
        {
            this.logger = runtimeLogManager.GetLogger(nameof(DebuggerAccessor));
        }

        public IDebuggerAPI GetDebugger(string channel)
        {
            logger.Trace("Fetching debugger, channel=" + channel);         
            var proxy = Activator.GetObject(typeof(IDebuggerAPI), $"ipc://{channel}/{nameof(IDebuggerAPI)}");
            return (IDebuggerAPI)proxy;
        }
    }
}
