/*
 * Lists native and managed references and signals when they change; GetReferences takes one flag
 * per source, and project bin DLLs are left out unless requested.
 */
using System.Collections.Generic;

namespace RalneRa.ProjectSystem.ProjectServices
{
    public interface IReferencesCollection
    {
        event System.EventHandler ReferencesChanged;

        IEnumerable<NativeReference> GetNativeReferences();

        IEnumerable<ManagedReference> GetReferences(bool includeRalneRaReferences, bool includeLocalReferences, bool includeFrameworkReferences, bool includeNugetReferences, bool includeProjectLibReferences, bool includeProjectBinDlls = false);
    }
}
