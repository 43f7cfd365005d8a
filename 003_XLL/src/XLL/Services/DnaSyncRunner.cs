/*
 * Sync runner that queues work through Excel-DNA's QueueAsMacro; while Enabled is false, enqueued
 * actions are dropped rather than kept for later.
 */
using ExcelDna.Integration;
using RalneRa.Tools.Sync;
using System;

namespace RalneRa.XLL.Services
{
    class DnaSyncRunner : SyncRunnerBase
    {
        public bool Enabled { get; set; } = true;

        public DnaSyncRunner(int? mainThreadId = null) : base(mainThreadId)
        {
        }

        protected override void Enqueue(Action a)
        {
            if (!Enabled) return;
            ExcelAsyncUtil.QueueAsMacro(() =>
            {
                a();
            });
        }
    }
}
