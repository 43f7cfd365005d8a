/*
 * Defers schema refreshes: ScheduleRefresh only sets a flag, and RefreshRequired is raised later,
 * when PerformPending is called and finds that flag set.
 */
using System;

namespace RalneRa.Data {
    public class ExplicitSchemaUpdateStrategy : ISchemaRefreshStrategy {

        private bool shouldFire = false;
        public event EventHandler RefreshRequired;

        public void ScheduleRefresh() {
            this.shouldFire = true;
        }

        public void PerformPending() {
            if (this.shouldFire)
                RefreshRequired?.Invoke(this, EventArgs.Empty);
        }
    }
}
