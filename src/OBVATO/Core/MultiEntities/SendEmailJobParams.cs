/*
 * Carries everything a scheduled e-mail job needs. That covers the recipient lists as
 * semicolon-separated strings, attachment keys, either an explicit template with its language or a
 * template folder, text replacements, the optional matter, actor and sending entity, and optional
 * iCalendar text. Only the template choice is checked before scheduling. All members are plain
 * auto-properties with no defaults, so the strings, the array, the template and the dictionary
 * start as null and both ids start at 0, the value documented as meaning not used.
 */
using System.Collections.Generic;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Paramters to schedule a SendEmailJob
    /// </summary>
    public class SendEmailJobParams
	{
        /// <summary>
        /// The email address where the message will be send to.
        /// </summary>
        /// <value>
        /// Email address in the following format "&lt;Name&gt; [separator] &lt;Email&gt;" where the name is optional and separator is a semi-colon mark (;). Example: "First User &lt;first.user@example.com&gt;; Second User &lt;second.user@example.com&gt;". Add multiple email address by using the separator.
        /// </value>
        public string To { get; set; }
        /// <summary>
        /// The email address which will receive a copy of the message.
        /// </summary>
        /// <value>
        /// Email address in the following format "&lt;Name&gt; [separator] &lt;Email&gt;" where the name is optional and separator is a semi-colon mark (;). Example: "First User &lt;first.user@example.com&gt;; Second User &lt;second.user@example.com&gt;". Add multiple email address by using the separator.
        /// </value>
        public string CC { get; set; }
        /// <summary>
        /// The email address which will receive a copy of the message without being viewed by the other recipients of the email.
        /// </summary>
        /// <value>
        /// Email address in the following format "&lt;Name&gt; [separator] &lt;Email&gt;" where the name is optional and separator is a semi-colon mark (;). Example: "First User &lt;first.user@example.com&gt;; Second User &lt;second.user@example.com&gt;". Add multiple email address by using the separator.
        /// </value>
        public string BCC { get; set; }
        /// <summary>
        /// Set of attachement that will be send
        /// </summary>
        /// <value>
        /// Array of strings with the key of each attachment that will be included. Keys are fom several Entity parts (Document, DetailVersion, GedVersion, Notice)
        /// </value>
        public string[] Attachements { get; set; }
        /// <summary>
        /// A template to use instead of default template from entity
        /// Language should be filled to use this property.
        /// </summary>
        /// <value>
        /// A instance of the object EmailTemplate with the subject and body overrided
        /// </value>
        public EmailTemplate Template { get; set; }
        /// <summary>
        /// A Template folder to use instead of default from the entity
        /// This property is mutually exclusive of the Template property. If Template Property and TemplateFolder
        /// is fill, Template will be used.
        /// </summary>
        /// <value>
        /// A string containing the template folder. Such as the one filled in the TemplateFolder key of the Config table in the database
        /// </value>
        public string TemplateFolder { get; set; }
        /// <summary>
        /// Key values and they values to replace in the email to be send.
        /// </summary>
        public Dictionary<string, string> Replacements { get; set; }
        /// <summary>
        /// The language of the email to be send
        /// </summary>
        /// <value>The language of the email iso code used in the entity.</value>
        public string Language { get; set; }
        /// <summary>
        /// The matter id.
        /// </summary>
        /// <value>A valid MatterID or 0 if doesn't be used.</value>
        public int MatterId { get; set; }
        /// <summary>
        /// An actor identifier.
        /// </summary>
        /// <value>A linked actor identifier that has an email address. 0 if no one is known.</value>
        public int ActorId { get; set; }
        /// <summary>
        /// The entity name or key.
        /// </summary>
        /// <value>The entity name or key where the email will be send from. If null the entity defined in the context of the engine.</value>
		public string Entity { get; set; }
        /// <summary>
        /// iCalendar text to send with the email. Used to verify if the Calendar is in the body.
        /// </summary>
        /// <value>
        /// Calendar written in iCalendar format.
        /// </value>
        public string ICalendarText { get; set; }
        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
        public bool IsValid()
        {
            // && binds tighter than ||, so the test reads (Language set and Template present) or
            // TemplateFolder set. With Language "fr", a Template and no folder it is true. A
            // Template with a blank Language and no folder gives false. Any non-blank
            // TemplateFolder alone makes it true whatever the other two hold. Recipients,
            // attachments, replacements and the ids take no part, so a job with an empty To still
            // counts as valid.
            return !string.IsNullOrWhiteSpace(Language) && Template != null || !string.IsNullOrWhiteSpace(TemplateFolder);
        }
    }
}
