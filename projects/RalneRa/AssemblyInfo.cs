using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("RalneRa.Tests")]
