/*
 * Code-table record of an ID, a Code and two descriptions, referenced as a whole object from
 * MaitreAvocat.TypeAvo.
 */
namespace OBVATO.DataImporter
{
    public class MaitreTypeAvocat
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Descr { get; set; }
        public string DescrA { get; set; }
    }
}
