/*
 * Identifies a package by a name and a version string. Equality needs both strings to match
 * exactly, which is ordinal and case-sensitive. ToString writes the "Name, Version" form that
 * Parse reads back.
 */
using RalneRa.Tools;
// ReSharper disable UnusedAutoPropertyAccessor.Global

namespace RalneRa.NuGet.Pack
{
    public class PackageId
    {
        public PackageId(string name, string version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; }
        public string Version { get; }

        public override bool Equals(object obj)
        {
            return obj is PackageId other
                   && other.Name == Name
                   && other.Version == Version;
        }

        public static bool operator ==(PackageId a, PackageId b)
        {
            // True when both are null, or when the left side is non-null and Equals agrees. A null
            // left with a non-null right gives false, and a null right fails the type test in
            // Equals.
            return ReferenceEquals(a, null) && ReferenceEquals(b, null)
                   || !ReferenceEquals(a, null) && a.Equals(b);
        }

        public static bool operator !=(PackageId a, PackageId b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return HashHelper.GetCompositeHashCode(GetType(), Name, Version);
        }

        public static PackageId Parse(string nameAndVersionString)
        {

            // Example: "Foo, 1.2.0" splits into "Foo" and " 1.2.0", which trim to Name Foo and
            // Version 1.2.0. Input without a comma throws IndexOutOfRangeException, and any text
            // after a second comma is dropped.
            var parts = nameAndVersionString.Split(',');
            return new PackageId(parts[0].Trim(), parts[1].Trim());
        }

        public override string ToString()
        {
            return $"{Name}, {Version}";
        }
    }

}
