/*
 * Bundles a Roslyn project with byte arrays for its compiled assembly, debug symbols and
 * documentation, storing each array as given.
 */
using Microsoft.CodeAnalysis;

namespace RalneRa.ProjectSystem;

public class CompilationResult
{
    public CompilationResult(Project project, byte[] dllBytes, byte[] pdbBytes, byte[] docsByts)
    {
        Project = project;
        DllBytes = dllBytes;
        PdbBytes = pdbBytes;
        DocsBytes = docsByts;
    }

    public Project Project { get; }

    public byte[] DllBytes { get; }

    public byte[] PdbBytes { get; }

    public byte[] DocsBytes { get; }
}
