namespace RalneRa.ProjectSystem.Scopes
{
    /// <summary>
    /// A level of nested queries in the SQL analysis: the sources a symbol can see are those of its own scope and the scopes around it.
    /// </summary>
    public class NameScope
    {
        public NameScope(NameScope parent)
        {
            Parent = parent;
            Level = parent == null ? 0 : parent.Level + 1;
        }

        public NameScope Parent { get; }

        public int Level { get; }
    }
}
