/*
 * Defines the licensing modes as a plain enum with implicit values.
 */
namespace OBVATO.Licensing {
    public enum LicensingMode1_0 {
        /// <summary>
        /// Buy is 0, so an unset LicensingMode1_0 reads as Buy.
        /// </summary>
        Buy,
        Service,
        Rent,
        Demo,
    }
}
