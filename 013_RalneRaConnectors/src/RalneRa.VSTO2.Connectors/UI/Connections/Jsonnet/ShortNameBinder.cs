/*
 * Maps types to bare class names and back for JSON type handling, using the known types list as
 * the lookup table.
 */
namespace RalneRa.Connectors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using RalneRa.Apps.Contract;

    class ShortNameBinder : ISerializationBinder
    {
        private Lazy<IDictionary<string, Type>> knownTypes;

        public ShortNameBinder(KnownTypesList knownTypesList)
        {
            knownTypes = new Lazy<IDictionary<string, Type>>(() => knownTypesList.Get().ToDictionary(t => t.Name, t => t));
        }

        public Type BindToType(string assemblyName, string typeName)
        {
            if (knownTypes.Value.TryGetValue(typeName, out var type))
                return type;

            throw new InvalidOperationException($"Unknown type: {typeName}");
        }

        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            var name = serializedType.Name;

            // Serializing a type adds it to the lookup under its short name so it can be read back
            // later; a second type with the same name is refused rather than overwriting the
            // first.
            if (knownTypes.Value.ContainsKey(name) && knownTypes.Value[name] != serializedType)
                throw new InvalidOperationException($"Duplicate short name detected: {name}");

            knownTypes.Value[name] = serializedType;

            assemblyName = null;
            typeName = name;
        }
    }
}
