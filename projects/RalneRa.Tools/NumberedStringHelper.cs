using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Tools
{
    public static class NumberedStringHelper
    {
        public static string Next(string template, Func<string, bool> isTaken)
        {
            for (int i = 1; ; i++)
            {
                var candidate = string.Format(template, i);
                if (!isTaken(candidate))
                    return candidate;
            }
        }

        public static string Next(string template, IEnumerable<string> takenValues)
        {
            return Next(template, takenValues.Contains);
        }

        public static string Next(string preferred, string template, IEnumerable<string> takenValues, bool force)
        {
            return !force && !takenValues.Contains(preferred) ? preferred : Next(template, takenValues);
        }
    }
}
