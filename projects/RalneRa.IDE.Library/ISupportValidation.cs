namespace RalneRa.UI.Dialogs
{
    /// <summary>A settings object that checks its values before the settings dialog accepts them.</summary>
    public interface ISupportValidation
    {
        (bool IsValid, string Message) Validate();
    }
}
