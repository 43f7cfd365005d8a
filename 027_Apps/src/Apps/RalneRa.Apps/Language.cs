/*
 * Languages with display names in Description attributes; members start at 1, so the default value
 * 0 is not one of them.
 */
using System.ComponentModel;

namespace RalneRa.Apps
{
    public enum Language
    {
        [Description("C#")] CSharp = 1,
        [Description("VB.NET")] VisualBasic = 2,
    }
}
