/*
 * Reasons an activation by key can fail, from request to slots.
 */
namespace Torbenex
{
    public enum ActivateByKeyFailureReasons
    {
        RequestNotFound,
        RequestAlreadyFulfilled,
        KeyNotFound,
        KeyExpired,
        KeyHasNoAvailableSlots
    }
}
