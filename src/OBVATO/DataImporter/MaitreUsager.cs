namespace OBVATO.DataImporter
{
    /// <summary>
    /// A user of the source program: name, code, initials, whether active, e-mail address.
    /// </summary>
    public class MaitreUsager
    {
        public int ID { get; set; }
        public string Nom { get; set; }
        public string Code { get; set; }
        public string Initiales { get; set; }
        public bool Actif { get; set; }
        public string AdresseEmail { get; set; }
    }
}
