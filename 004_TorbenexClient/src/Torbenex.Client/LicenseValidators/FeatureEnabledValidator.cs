/*
 * Declares a class with only an empty constructor and no behavior.
 */
namespace Torbenex.Client.LicenseValidators
{
    internal class FeatureEnabledValidator
    {
        public FeatureEnabledValidator()
        {
        }
    }
}
