namespace RalneRa.UI.Undocked
{
    /// <summary>How the docked IDE lies in Excel: along the bottom (horizontal) or the right side (vertical).</summary>
    public enum TaskPaneOrientation
    {
        Horizontal,
        Vertical
    }
}
