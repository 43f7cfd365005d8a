/*
 * Declares a geocoder that turns a location string into coordinates, synchronously or async with
 * cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Data.Monday;

public interface IGeoCodingService
{
    GeoCoordinates Geocode(string location);
    Task<GeoCoordinates> GeocodeAsync(string location, CancellationToken cancellationToken);
}
