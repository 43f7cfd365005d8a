namespace RalneRa.Apps.Contract
{
    public interface ILicensingService
    {
        void EnsureAccess(byte featureFlag, string featureName);
    }
}
