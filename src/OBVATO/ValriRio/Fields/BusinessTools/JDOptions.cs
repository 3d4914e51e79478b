/*
 * Numbers four format choices (0–3) and then eleven selection choices (4–14), with each value set
 * explicitly.
 */
namespace OBVATO.ValriRio.Fields.BusinessTools
{
    public enum JDOptions
    {
        AddressFormat   = 0,
        NameFormat      = 1,
        DateFormat      = 2,
        NumberFormat    = 3,
        PhoneSelection   = 4,
        AddressSelection = 5,
        EmailSelection   = 6,
        IDSelection      = 7,
        IntervenorSelection     = 8,
        IntervenorRepSelection  = 9,
        ContactSelection        = 10,
        CorpoTitleSelection     = 11,
        CorpoFunctionSelection  = 12,
        /// <summary>
        /// Up to 12 the values match JDPERLstOptions, but 13 differs there, so an integer cast
        /// between the enums changes meaning.
        /// </summary>
        ClassificationSelection = 13,
        MatterCustomSelection = 14
    }
}
