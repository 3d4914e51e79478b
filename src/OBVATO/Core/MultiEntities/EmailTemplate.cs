namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// An e-mail template of the multi-entities configuration: its name (EmailTemplateConst) and
    /// the folder that holds its files. It travels in the SendEmailJob parameters.
    /// </summary>
    public class EmailTemplate
    {
        public string Name { get; set; }

        public string TemplatesFolderPath { get; set; }
    }
}
