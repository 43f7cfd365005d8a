using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CodeActions;
using Microsoft.CodeAnalysis.CodeFixes;
using Microsoft.CodeAnalysis.Text;

namespace RalneRa.ProjectSystem
{
    /// <summary>
    /// The code fixes that Roslyn's features assemblies export for the diagnostics in a span of a document.
    /// </summary>
    internal static class FixerService
    {
        private static readonly Lazy<(CodeFixProvider Provider, string[] Languages)[]> providers = new(() =>
            new[] { "Microsoft.CodeAnalysis.Features", "Microsoft.CodeAnalysis.CSharp.Features", "Microsoft.CodeAnalysis.VisualBasic.Features" }
                .SelectMany(GetTypes)
                .Select(t => (Type: t, Export: t.GetCustomAttribute<ExportCodeFixProviderAttribute>()))
                .Where(t => t.Export != null && !t.Type.IsAbstract && typeof(CodeFixProvider).IsAssignableFrom(t.Type) && t.Type.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => ((CodeFixProvider)Activator.CreateInstance(t.Type), t.Export.Languages))
                .ToArray());

        public static async Task<IEnumerable<FixerAction>> GetFixesAsync(Document document, IEnumerable<Diagnostic> diagnostics, TextSpan span, Func<Project, CancellationToken, Task> applyAsync, CancellationToken cancellationToken)
        {
            var fixes = new List<FixerAction>();
            foreach (var diagnostic in diagnostics.Where(d => d.Location.IsInSource && d.Location.SourceSpan.IntersectsWith(span)))
            {
                foreach (var (provider, _) in providers.Value.Where(p => p.Languages.Contains(document.Project.Language) && p.Provider.FixableDiagnosticIds.Contains(diagnostic.Id)))
                {
                    await provider.RegisterCodeFixesAsync(new CodeFixContext(document, diagnostic,
                        (action, _) => fixes.Add(new FixerAction(action.Title, ct => ApplyAsync(action, document, applyAsync, ct))), cancellationToken));
                }
            }
            return fixes;
        }

        private static async Task ApplyAsync(CodeAction action, Document document, Func<Project, CancellationToken, Task> applyAsync, CancellationToken cancellationToken)
        {
            foreach (var operation in (await action.GetOperationsAsync(cancellationToken)).OfType<ApplyChangesOperation>())
                await applyAsync(operation.ChangedSolution.GetProject(document.Project.Id), cancellationToken);
        }

        private static IEnumerable<Type> GetTypes(string assemblyName)
        {
            try
            {
                return Assembly.Load(assemblyName).GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
            catch (System.IO.FileNotFoundException)
            {
                return Type.EmptyTypes;
            }
        }
    }
}
