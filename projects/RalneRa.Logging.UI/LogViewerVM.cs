using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jot;
using RalneRa.Apps.Contract;
using Thingie.WPF;

namespace RalneRa.Logging.UI
{
    public class LogViewerVM : ChangeNotifierBase
    {
        private readonly LogCollectorService logCollectorService;
        private LogLevels level;

        public LogViewerVM(string name, LogLevels level, LogCollectorService logCollectorService, ISyncRunner syncRunner, Tracker tracker)
        {
            Name = name;
            this.level = level;
            this.logCollectorService = logCollectorService;
            logCollectorService.LogEventsAdded += (s, e) => syncRunner.Enqueue(() => AddEntries(e.Entries), true);

            tracker.Configure<LogViewerVM>()
                .Id(vm => vm.Name)
                .Property(vm => vm.Level)
                .PersistOn(nameof(PropertyChanged));
            tracker.Track(this);
            Refresh();
        }

        public string Name { get; }

        public ObservableCollection<LogItem> Entries { get; } = new ObservableCollection<LogItem>();

        public IEnumerable<LogLevels> Levels => Enum.GetValues(typeof(LogLevels)).Cast<LogLevels>();

        public LogLevels Level
        {
            get => level;
            set
            {
                level = value;
                OnPropertyChanged(nameof(Level));
                Refresh();
            }
        }

        private void Refresh()
        {
            Entries.Clear();
            AddEntries(logCollectorService.Entries);
        }

        private void AddEntries(IEnumerable<LogItem> items)
        {
            foreach (var item in items.Where(i => i.Level >= (int)level).ToList())
                Entries.Add(item);
        }
    }
}
