/*
 * Plain holder for a shareholder's name and additional information text.
 */
namespace OBVATO.RENBEDOR
{
    public class JCESCCCOVRShareholders
    {
        public string Name { get; set; }
        public string AdditionalInformation { get; set; }
    }
}
