/*
 * Flag set choosing which feeds to use: plain packages (1), extensions (2), or both combined as 3.
 */
using System;
using System.ComponentModel;


namespace RalneRa.NuGet
{
    [Flags]
    public enum FeedTypes
    {
        [Description("Nuget Packages")]
        NugetPackages = 1,
        [Description("RalneRa Extensions")]
        RalneRaExtensions = 2,
        [Description("Packages And Extensions")]
        PackagesAndExtensions = NugetPackages | RalneRaExtensions
    }
}
