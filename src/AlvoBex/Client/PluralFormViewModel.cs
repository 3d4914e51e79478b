/*
 * Four word forms, masculine and feminine in singular and plural, with an Id and an ExtraKey.
 */
namespace AlvoBex.Client
{
    public class PluralFormViewModel
    {
        public PluralFormViewModel()
        {

        }

        public int Id { get; set; }

        public string MasculineSingular { get; set; }

        public string FeminineSingular { get; set; }

        public string MasculinePlural { get; set; }

        public string FemininePlural { get; set; }

        public string ExtraKey { get; set; }
    }

}
