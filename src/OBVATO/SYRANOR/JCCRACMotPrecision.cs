/*
 * Holds one precision option as display text, type and value strings.
 */
namespace OBVATO.SYRANOR
{
    public class JCCRACMotPrecision : REQObject
    {
        public string PrecisionText { get; set; }

        public string PrecisionType { get; set; }

        public string PrecisionValue { get; set; }
    }
}
