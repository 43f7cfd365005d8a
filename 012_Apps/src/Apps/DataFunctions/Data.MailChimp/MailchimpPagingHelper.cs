/*
 * Collects every item from an offset-paged Mailchimp query by reusing one request object and
 * advancing its Offset by Limit after each full page. Paging stops at the first page shorter than
 * Limit. The async variant also writes progress text to the observer. Both variants leave the
 * request's Offset at the last page read.
 */
using MailChimp.Net.Core;
using RalneRa.Apps.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalneRa.Data.MailChimp
{
    public static class MailchimpPagingHelper
    {
        public static async Task<IEnumerable<T>> ReadAllPagesAsync<T, R>(R request, Func<R, IProgressObserver, Task<IEnumerable<T>>> action, IProgressObserver progressObserver) where R : QueryableBaseRequest
        {
            List<T> items = new List<T>();
            bool moreAvailable = true;
            int offset = 0;
            while (moreAvailable)
            {
                request.Offset = offset;
                // Produces "Loading items..." on the first page and "Loading items... (200
                // loaded)" at offset 200.
                progressObserver.CurrentOperation = "Loading items..." + ((offset > 0) ? $" ({offset} loaded)" : "");
                // ConfigureAwait(false) lets the loop continue without returning to the caller's
                // synchronization context.
                IEnumerable<T> loaded = await action(request, progressObserver).ConfigureAwait(continueOnCapturedContext: false);
                items.AddRange(loaded);
                // A full page means there may be more items. If the total is an exact multiple of
                // Limit, one extra request returns an empty page and ends the loop.
                if (loaded.Count() == request.Limit)
                {
                    offset += request.Limit;
                }
                else
                {
                    moreAvailable = false;
                }
            }
            return items;
        }

        /// <summary>
        /// Runs the same loop as ReadAllPagesAsync, but synchronously and without progress
        /// reporting.
        /// </summary>
        public static IEnumerable<T> ReadAllPages<T, R>(R request, Func<R, IEnumerable<T>> action) where R : QueryableBaseRequest
        {
            List<T> items = new List<T>();
            bool moreAvailable = true;
            int offset = 0;
            while (moreAvailable)
            {
                request.Offset = offset;
                IEnumerable<T> loaded = action(request);
                items.AddRange(loaded);
                if (loaded.Count() == request.Limit)
                {
                    offset += request.Limit;
                }
                else
                {
                    moreAvailable = false;
                }
            }
            return items;
        }
    }
}
