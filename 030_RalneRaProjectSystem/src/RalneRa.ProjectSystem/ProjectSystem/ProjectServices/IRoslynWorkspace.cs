/*
 * Maps code files to Roslyn documents and back; ModifyProject applies a function that turns the
 * current Roslyn project into a new one.
 */
using Microsoft.CodeAnalysis;
using System;

namespace RalneRa.ProjectSystem.ProjectServices
{
    public interface IRoslynWorkspace
    {
        Project RoslynProject { get; }

        void ModifyProject(Func<Project, Project> modification);

        Document GetDocument(RoslynCodeFile projectItem);

        RoslynCodeFile GetItem(Document document);
    }
}
