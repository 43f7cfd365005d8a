/*
 * Wraps another engine so that its state-changing operations run one at a time, guarded by a
 * single-slot SemaphoreSlim shared by the synchronous and asynchronous paths. Every serialized
 * call waits up to MaxWait for the slot and throws TimeoutException if it cannot get it. Otherwise
 * it runs the inner call and frees the slot in a finally block, logging trace messages tagged with
 * a fresh GUID. Disconnect, Dispose, GetVariable, the properties and the event go straight to the
 * inner engine without waiting. The slot is not reentrant, so a serialized call made from inside
 * another one waits until MaxWait expires.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using RalneRa.Data;
using IVariable = RalneRa.Data.IVariable;

namespace RalneRa.Engines;

public class SerialEngine : IEngineWrapper
{

    private readonly ILogger logger;
    /// <summary>
    /// Read on every wait, so a change affects later calls; the default is 30 seconds.
    /// </summary>
    public TimeSpan MaxWait { get; set; } = new TimeSpan(0, 0, 30);
    private readonly SemaphoreSlim semaphore;

    public SerialEngine(IEngine innerEngine)
    {
        InnerEngine = innerEngine;
        logger = LogManager.GetLogger(nameof(SerialEngine));
        // An initial and maximum count of 1 means the slot works as a mutex.
        semaphore = new SemaphoreSlim(1, 1);
    }

    public IEngine InnerEngine { get; }

    public bool IsConnected => InnerEngine.IsConnected;

    public Dictionary<string, ITabular> Tables => InnerEngine.Tables;

    public IReadOnlyCollection<IVariable> Variables => InnerEngine.Variables;


    public virtual void AddTable(ITabular data)
    {
        SerialExecute($"Adding table {data.Name}", () => { InnerEngine.AddTable(data); });
    }

    public virtual Task AddTableAsync(ITabular data, CancellationToken cancellationToken)
    {
        return SerialExecuteAsync($"Adding table {data.Name}", async () =>
        {
            try
            {
                await InnerEngine.AddTableAsync(data, cancellationToken);
            }
            catch (Exception ex)
            {
                // Only this operation logs its failure before rethrowing; the other wrapped calls
                // let exceptions pass through unlogged.
                logger.Error(ex, $"Failed to add table {data.Name}");
                throw;
            }
        });
    }

    public virtual void Connect()
    {
        SerialExecute("Connecting", () => { InnerEngine.Connect(); });
    }

    public virtual async Task ConnectAsync(CancellationToken cancellationToken)
    {
        await SerialExecuteAsync("Connecting", () => { return InnerEngine.ConnectAsync(cancellationToken); });
    }

    public virtual void Disconnect() => InnerEngine.Disconnect();

    public virtual void Dispose() => InnerEngine.Dispose();

    public virtual ITabular Execute(string query) =>
        SerialExecute($"Executing {query}", () => InnerEngine.Execute(query));

    public virtual Task<ITabular> ExecuteAsync(string query, CancellationToken cancellationToken) =>
        SerialExecuteAsync($"Executing {query}", () => InnerEngine.ExecuteAsync(query, cancellationToken));

    public IVariable GetVariable(string name) => InnerEngine.GetVariable(name);

    public void RemoveTable(string name) => SerialExecute($"Removing table {name}", () => InnerEngine.RemoveTable(name));

    public Task RemoveTableAsync(string name, CancellationToken cancellationToken) =>
        SerialExecuteAsync($"Removing table {name}", () => InnerEngine.RemoveTableAsync(name, cancellationToken));

    public void RemoveVariable(string variableName) =>
        SerialExecute($"Removing variable {variableName}", () => InnerEngine.RemoveVariable(variableName));

    public void SetVariable(IVariable variable)
    {
        SerialExecute($"Setting variable {variable.Name}", () => InnerEngine.SetVariable(variable));
    }

    private async Task SerialExecuteAsync(string purpose, Func<Task> task)
    {
        var id = Guid.NewGuid();
        logger.Trace(
            $"Acquiring lock (Thread: {Thread.CurrentThread.Name} [{Thread.CurrentThread.ManagedThreadId}]) - {purpose} - {id}");
        // When the wait times out, the slot was never taken, so the exception is thrown before the
        // try block and nothing is released.
        if (!await semaphore.WaitAsync(MaxWait))
            throw new TimeoutException($"Timed out acquiring lock - {purpose} - {id}");
        try
        {
            logger.Trace($"Lock acquired [{Thread.CurrentThread.ManagedThreadId}] - {id}");
            // The slot stays held until the inner task completes, not just until it starts, so
            // async operations do not overlap.
            await task();
        }
        finally
        {
            logger.Trace($"Lock released [{Thread.CurrentThread.ManagedThreadId}] - {id}");
            semaphore.Release();
        }
    }
    
    private async Task<T> SerialExecuteAsync<T>(string purpose,Func<Task<T>> task)
    {
        var id = Guid.NewGuid();
        logger.Trace(
            $"Acquiring lock (Thread: {Thread.CurrentThread.Name} [{Thread.CurrentThread.ManagedThreadId}]) - {purpose} - {id}");
        if (!await semaphore.WaitAsync(MaxWait))
            throw new TimeoutException($"Timed out acquiring lock - {purpose} - {id}");
        try
        {
            logger.Trace($"Lock acquired [{Thread.CurrentThread.ManagedThreadId}] - {id}");
            return await task();
        }
        finally
        {
            logger.Trace($"Lock released [{Thread.CurrentThread.ManagedThreadId}] - {id}");
            semaphore.Release();
        }
    }
    
    private void SerialExecute(string purpose,Action task)
    {
        var id = Guid.NewGuid();
        logger.Trace(
            $"Acquiring lock (Thread: {Thread.CurrentThread.Name} [{Thread.CurrentThread.ManagedThreadId}]) - {purpose} - {id}");
        if (!semaphore.Wait(MaxWait))
            throw new TimeoutException($"Timed out acquiring lock - {purpose} - {id}");
        try
        {
            logger.Trace($"Lock acquired [{Thread.CurrentThread.ManagedThreadId}] - {id}");
            task();
        }
        finally
        {
            logger.Trace($"Lock released [{Thread.CurrentThread.ManagedThreadId}] - {id}");
            semaphore.Release();
        }
    }
    
    private T  SerialExecute<T>(string purpose,Func<T> task)
    {
        var id = Guid.NewGuid();
        logger.Trace(
            $"Acquiring lock (Thread: {Thread.CurrentThread.Name} [{Thread.CurrentThread.ManagedThreadId}]) - {purpose} - {id}");
        if (!semaphore.Wait(MaxWait))
            throw new TimeoutException($"Timed out acquiring lock - {purpose} - {id}");
        try
        {
            logger.Trace($"Lock acquired [{Thread.CurrentThread.ManagedThreadId}] - {id}");
            return task();
        }
        finally
        {
            logger.Trace($"Lock released [{Thread.CurrentThread.ManagedThreadId}] - {id}");
            semaphore.Release();
        }
    }

    /// <summary>
    /// Waits for the slot and frees it at once, so it returns after any operation in progress has
    /// finished. It does not keep later operations from starting.
    /// </summary>
    public async Task WaitForReadyAsync()
    {
        logger.Trace("Waiting for pending operations to complete");
        await semaphore.WaitAsync(MaxWait);
        logger.Trace("Operations completed");
        semaphore.Release();
    }

    public void WaitForReady()
    {
        logger.Trace("Waiting for pending operations to complete");
        semaphore.Wait(MaxWait);
        logger.Trace("Operations completed");
        semaphore.Release();
    }

    public string DisplayName => InnerEngine.DisplayName;
    /// <summary>
    /// Handlers are attached to the inner engine itself, so the sender is whatever the inner engine
    /// passes.
    /// </summary>
    public event EventHandler Disconnected
    {
        add => InnerEngine.Disconnected +=value;
        remove => InnerEngine.Disconnected -=value;
    }

    public bool IncludeHiddenColumns
    {
        get => InnerEngine.IncludeHiddenColumns;
        set => InnerEngine.IncludeHiddenColumns = value;
    }
    

    public System.Data.Common.DbConnection Connection => InnerEngine.Connection;
}
