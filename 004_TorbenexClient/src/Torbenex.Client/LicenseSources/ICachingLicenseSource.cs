/*
 * Declares an interface with no members, usable only as a type marker.
 */
namespace Torbenex.Client.LicenseSource
{
    public interface ICachingLicenseSource
    {
    }
}
