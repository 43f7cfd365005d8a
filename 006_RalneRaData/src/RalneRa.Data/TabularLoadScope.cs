/*
 * Sets how far ITabular.EnsureLoadedAsync loads: Schema only, or Full.
 */
namespace RalneRa.Data
{
    public enum TabularLoadScope
    {
        Schema = 0,
        Full = 1
    }
}
