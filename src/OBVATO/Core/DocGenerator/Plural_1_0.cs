/*
 * Holds the four gendered singular and plural forms of a word, plus an extra key string.
 */
namespace OBVATO.Core.DocGenerator
{
    public class Plural_1_0
    {
        public string MasculineSingular { get;  set; }

        public string MasculinePlural { get; set; }

        public string FeminineSingular { get; set; }

        public string FemininePlural { get; set; }

        public string ExtraKey { get; set; }
    }
}
