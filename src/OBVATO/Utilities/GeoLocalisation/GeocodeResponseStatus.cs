namespace OBVATO.Utilities.GeoLocalisation
{
    /// <summary>
    /// The status of a geocoding reply, read by name from the service's "status" field.
    /// </summary>
    public enum GeocodeResponseStatus
    {
        OK,
        ZERO_RESULTS,
        OVER_DAILY_LIMIT,
        OVER_QUERY_LIMIT,
        REQUEST_DENIED,
        INVALID_REQUEST,
        UNKNOWN_ERROR
    }
}
