/*
 * Reasons an activation transfer can fail: request, key, seat and activation state, or missing
 * required features.
 */
namespace Torbenex
{
    public enum ActivationTransferFailureReasons
    {
        RequestAlreadyFulfilled,
        KeyToConfirmNotFound,
        RequestNotFound,
        SeatNotActive,
        ActivationNotFound,
        ActivationExpired,
        ActivationNotTransferrable,
        KeyDoesNotSupportRequiredFeatures
    }
}
