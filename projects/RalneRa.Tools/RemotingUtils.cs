using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;

namespace RalneRa.Tools
{
    public static class RemotingUtils
    {
        public static void RegisterChannel(string name)
        {
            var properties = new Hashtable { ["name"] = name, ["portName"] = name };
            var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            ChannelServices.RegisterChannel(new IpcChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider), false);
        }

        public static void UnregisterAll()
        {
            foreach (var channel in ChannelServices.RegisteredChannels)
                ChannelServices.UnregisterChannel(channel);
        }
    }
}
