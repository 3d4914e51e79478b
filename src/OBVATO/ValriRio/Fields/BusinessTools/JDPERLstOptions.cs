/*
 * Numbers format choices (0–3) and selection choices (4–13), matching JDOptions by name and value
 * up to 12.
 */
namespace OBVATO.ValriRio.Fields.BusinessTools
{
    public enum JDPERLstOptions
    {         
        AddressFormat           = 0,
        NameFormat              = 1,
        DateFormat              = 2,
        NumberFormat            = 3,
        PhoneSelection          = 4,
        AddressSelection        = 5,
        EmailSelection          = 6,
        IDSelection             = 7,
        IntervenorSelection     = 8,
        IntervenorRepSelection  = 9,
        ContactSelection        = 10,
        CorpoTitleSelection     = 11,
        CorpoFunctionSelection  = 12,
        /// <summary>
        /// Takes 13, which JDOptions gives to ClassificationSelection; this enum has no value 14.
        /// </summary>
        MatterCustomTableSelection = 13
    }
}
