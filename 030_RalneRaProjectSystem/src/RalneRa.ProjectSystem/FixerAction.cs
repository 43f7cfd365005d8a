/*
 * Pairs a display title with a delegate; ApplyAsync passes its cancellation token to that delegate
 * and awaits it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.ProjectSystem;

public class FixerAction(string title, Func<CancellationToken, Task> applyAsync)
{
    public string Title { get; } = title;


    public async Task ApplyAsync(CancellationToken cancellationToken = default)
    {
        await applyAsync(cancellationToken);
    }
}
