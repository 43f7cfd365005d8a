/*
 * Callers request a refresh through ScheduleRefresh; each implementation chooses when to raise
 * RefreshRequired.
 */
using System;

namespace RalneRa.Data {
    public interface ISchemaRefreshStrategy {

        event EventHandler RefreshRequired;

        void ScheduleRefresh();
    }
}
