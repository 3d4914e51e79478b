namespace OBVATO.Utilities.GeoLocalisation
{
    /// <summary>
    /// How precise a geocoded location is, read by name from the service's "location_type" field.
    /// </summary>
    public enum GeocodeLocationType
    {
        ROOFTOP,
        RANGE_INTERPOLATED,
        GEOMETRIC_CENTER,
        APPROXIMATE
    }
}
