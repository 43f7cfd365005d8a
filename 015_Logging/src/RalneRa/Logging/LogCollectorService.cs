/*
 * Collects LogItem entries from any thread, groups them into 100 ms batches and adds each batch to
 * an observable collection through an invoker supplied by the caller. AddEntry pushes into a
 * Reactive Extensions subject, and the buffered pipeline calls ProcessEvents. ProcessEvents raises
 * LogEventAdding and LogEventAdded for each entry and LogEventsAdded once per batch, all inside
 * the invoker. Clear also runs through the invoker.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System;

namespace RalneRa.Logging
{
    public class LogCollectorService : ILogListener
    {
        public event EventHandler<LogEventEventArgs> LogEventAdding;
        public event EventHandler<LogEventEventArgs> LogEventAdded;
        public event EventHandler<LogEventsAddedEventArgs> LogEventsAdded; 
        
        private System.Lazy<Subject<LogItem>> addEntrySubject;
        
        private ObservableCollection<LogItem> entries;
        
        private readonly System.Action<System.Action> syncInvoker;

        public LogCollectorService(System.Action<System.Action> syncInvoker)
        {
            entries = new ObservableCollection<LogItem>();
            // The subject and its buffer subscription are created only on the first AddEntry call.
            addEntrySubject = new System.Lazy<Subject<LogItem>>(() =>
            {
                var subject = new Subject<LogItem>();

                subject.Buffer(System.TimeSpan.FromMilliseconds(100))
                    .Where(x => x.Count > 0)
                    .Subscribe(x => { ProcessEvents(x); });

                return subject;
            });
            this.syncInvoker = syncInvoker;
        }

        public IEnumerable<LogItem> Entries => entries;
        
        public void AddEntry(LogItem e)
        {
            addEntrySubject.Value.OnNext(e);
        }

        public void Clear()
        {
            syncInvoker.Invoke(entries.Clear);
        }

        private void ProcessEvents(IList<LogItem> entriesInBuffer)
        {
            var entriesInBufferList = entriesInBuffer.ToList();
            try
            {
                syncInvoker.Invoke(() =>
                {
                    foreach (var l in entriesInBufferList)
                    {
                        var eventArgs = new LogEventEventArgs(l);
                        LogEventAdding?.Invoke(this, eventArgs);
                        // The entry stored is the one carried by the arguments passed to
                        // LogEventAdding handlers.
                        entries.Add(eventArgs.Entry);
                        LogEventAdded?.Invoke(this, new LogEventEventArgs(l));
                    }
                    LogEventsAdded?.Invoke(this, new LogEventsAddedEventArgs(entriesInBuffer));
                });    
            }
            catch
            {
                // An exception that escapes the invoker is only written to Trace. Entries in the
                // batch after the one that failed are not added.
                Trace.WriteLine("Error while processing events");
            }
        }
    }
}
