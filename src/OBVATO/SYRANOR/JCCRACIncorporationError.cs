/*
 * Holds a section name and its error text as plain strings.
 */
namespace OBVATO.SYRANOR
{
    public class JCCRACIncorporationError
    {
        public string section { get; set; }

        public string errorTxt { get; set; }
    }
}
