namespace OBVATO.AuthenticationApi.Client.PingID
{
    /// <summary>
    /// One e-mail configuration of the multi-factor service, listed by EmailTemplateList; its type
    /// and locale are what EmailAuthentication names to pick it.
    /// </summary>
    public class EmailTemplate
    {
        public string EmailConfigurationType { get; set; }
        public string Locale { get; set; }
    }
}
