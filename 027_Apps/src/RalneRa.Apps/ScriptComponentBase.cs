namespace RalneRa.Apps
{
    using Jot;

    using RalneRa.Engines;
    using RalneRa.Data;

    public abstract class ScriptComponentBase : ComponentBase
    {
        private IEngineBuilder engineBuilder;
        private IDataContext dataContext;


        public abstract string ConnectionName { get; }
        public abstract bool IncludeHiddenColmns { get; }
        public abstract string Query { get; }
        public abstract string TablesFilterString { get; }

        // Constructor
        public ScriptComponentBase(
            IEngineBuilder engineBuilder,
            IDataContext dataContext)
        {
            this.engineBuilder = engineBuilder;
            this.dataContext = dataContext;
        }
    }
}
