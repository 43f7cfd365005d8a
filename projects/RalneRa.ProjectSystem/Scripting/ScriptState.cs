namespace RalneRa.ProjectSystem
{
    /// <summary>
    /// Where an interactive script is in its connect and run cycle, as the IDE's script commands see it.
    /// </summary>
    public class ScriptState
    {
        public static readonly ScriptState Disconnected = new ScriptState(nameof(Disconnected)) { IsDisconnected = true, CanConnect = true };
        public static readonly ScriptState Connecting = new ScriptState(nameof(Connecting));
        public static readonly ScriptState Ready = new ScriptState(nameof(Ready)) { IsLoaded = true, CanStartRun = true };
        public static readonly ScriptState Running = new ScriptState(nameof(Running)) { IsLoaded = true, CanCancel = true };

        private readonly string name;

        private ScriptState(string name)
        {
            this.name = name;
        }

        public bool IsDisconnected { get; private set; }

        public bool IsLoaded { get; private set; }

        public bool CanStartRun { get; private set; }

        public bool CanCancel { get; private set; }

        public bool CanConnect { get; private set; }

        public override string ToString() => name;
    }
}
