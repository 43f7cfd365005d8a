// Stand-in for the Jot library (not served here): marks a property that is tracked whenever its object is tracked.
using System;

namespace Jot.Configuration.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TrackableAttribute : Attribute
    {
    }
}
