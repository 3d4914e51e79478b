using System;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// An invitation e-mail to a person (to an entity's site or to a shared file): who is invited
    /// (e-mail, title, names, language), by whom, to what (the entity's name, the site), with
    /// comments, until when, and when to send it when not at once.
    /// </summary>
    public class InvitationInfo
    {
        public string Email { get; set; }
        public string LanguageIsoCode { get; set; }
        public string ToTitle { get; set; }
        public string ToFirstName { get; set; }
        public string ToLastName { get; set; }
        public string FromTitle { get; set; }
        public string FromFirstName { get; set; }
        public string FromLastName { get; set; }
        public string EntityName { get; set; }
        public string SiteUrl { get; set; }
        public string Comments { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public DateTime? ScheduleLaterDateTime { get; set; }

        /// <summary>
        /// An invitation needs the e-mail it goes to.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(Email);
        }
    }
}
