namespace OBVATO.Web.CoreContext
{
    /// <summary>
    /// A colour theme of the user interface: its system id, the identifier the screens store as
    /// the user's choice, and its name in English and French.
    /// </summary>
    public class UITheme
    {
        public int SystemId { get; set; }

        public string Identifiant { get; set; }

        public string NameEN { get; set; }

        public string NameFR { get; set; }
    }
}
