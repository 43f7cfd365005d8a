/*
 * Reasons an activation can be refused, from key checks to the activation hook.
 */
namespace Torbenex
{
    public enum ActivationFailureReasons
    {
        KeyNotFound,
        KeyExpired,
        KeyNotValidForProduct,
        KeyNotValidForRequestedFeuatures,
        KeyHasNoSlotsAvailable,
        KeyRetired,
        ActivationHookFailed
    }
}
