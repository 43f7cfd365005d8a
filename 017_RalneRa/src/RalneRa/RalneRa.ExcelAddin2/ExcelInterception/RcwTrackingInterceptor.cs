/*
 * Interceptor that records each wrapped object whose type is a COM object and, on Dispose, calls
 * Marshal.ReleaseComObject once for each record, duplicates included.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RalneRa.Tools.Excel
{
    public sealed class RcwTrackingInterceptor : CallInterceptorBase, IDisposable
    {
        private List<object> trackedRcws = new List<object>();

        public void Dispose()
        {
            trackedRcws.ForEach(o => Marshal.ReleaseComObject(o));
        }

        public override void OnWrapped(object original)
        {
            base.OnWrapped(original);
            if (original.GetType().IsCOMObject)
            {
                trackedRcws.Add(original);
            }
        }
    }
}
