/*
 * Holds one function argument in the manifest: its name, description, CLR type and optional
 * default value. Because HasDefaultValue is stored separately from DefaultValue, a null default
 * can be recorded as distinct from having no default.
 */
namespace RalneRa.Runtime.Client
{
    using System;

    [Serializable]
    public class ArgumentManifestEntry
    {
        public string Name { get; }
        public string Description { get; }
        public Type Type { get; }
        public bool HasDefaultValue { get; }
        public object? DefaultValue { get; }

        public ArgumentManifestEntry(
            string name, 
            string description,
            Type type,
            bool hasDefaultValue,
            object? defaultValue
        )
        {
            Name = name;
            Description = description;
            Type = type;
            HasDefaultValue = hasDefaultValue;
            DefaultValue = defaultValue;
        }
    }
}
