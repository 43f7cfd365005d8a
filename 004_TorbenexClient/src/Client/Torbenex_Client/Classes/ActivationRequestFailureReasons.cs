/*
 * Reasons an activation request can be refused, all of them key checks.
 */
namespace Torbenex
{
    public enum ActivationRequestFailureReasons
    {
        KeyNotFound,
        KeyExpired,
        KeyNotValidForProduct,
        KeyNotValidForRequestedFeaures
    }
}
