namespace Torbenex
{
    using System;

    /// <summary>
    /// Provides current time according to machines local time
    /// </summary>
    public class LocalDateTimeProvider : IDateTimeProvider
    {
        /// <summary>
        /// Gets current time according to local time
        /// </summary>
        public DateTimeOffset Now()
        {
            return DateTimeOffset.Now;
        }
    }
}
