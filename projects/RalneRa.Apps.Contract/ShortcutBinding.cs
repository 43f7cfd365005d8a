namespace RalneRa.Apps.Contract
{
    public abstract class ShortcutBinding : ShortcutBindingBase
    {
    }
}
