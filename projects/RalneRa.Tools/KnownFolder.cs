namespace RalneRa.Tools
{
    public enum KnownFolder
    {
        Downloads
    }
}
