namespace RalneRa.Apps.Contract
{
    public enum ProgressDialogMode
    {
        Minimal,
        Cancelable,
        NonblockingModal
    }
}
