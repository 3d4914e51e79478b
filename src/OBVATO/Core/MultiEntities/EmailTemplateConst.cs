/*
 * Collects the string constants used to build emails: template names, brace-delimited placeholder
 * tokens for message text, and the file names of a template's sender, recipient, subject and body
 * parts.
 */
namespace OBVATO.Core.MultiEntities
{
    public static class EmailTemplateConst
    {
        /// <summary>
        /// Names are matched as exact strings, and the values don't always follow the constant
        /// names; for example, c_ChangeUserNameTemplateNameCurrent holds
        /// ChangeUsernameTemplateCurrent, and the appointment value keeps its Name suffix.
        /// </summary>
        public const string c_AccountActivationTemplateName = "AccountActivationTemplate";
        public const string c_AccountActivationTemplateNameZone = "AccountActivationTemplateZone";
        public const string c_InvitationTemplateName = "InvitationTemplate";
        public const string c_ResetPasswordTemplateName = "ResetPasswordTemplate";
        public const string c_ResetPasswordTemplateNameZone = "ResetPasswordTemplateZone";
        public const string c_EntityActivationTemplateName = "EntityActivationTemplate";
        public const string c_CreateAccountTemplateName = "CreateAccountTemplate";
        public const string c_NoAccountTemplateName = "NoAccountTemplate";
        public const string c_ChangeUserNameTemplateName = "ChangeUserNameTemplate";
        public const string c_ChangeUserNameTemplateNameCurrent = "ChangeUsernameTemplateCurrent";
        public const string c_WelcomeEntityTemplateNameCurrent = "WelcomeEntityTemplate";
        public const string c_EntityAcademyTemplateName = "EntityAcademyTemplate";
        public const string c_ChangeUserNameTemplateNameAskedBy = "ChangeUsernameTemplateAskedBy";
        public const string c_EntityExpirationNotificationTemplateName = "EntityExpirationNotificationTemplate";
        public const string c_ShareExpirationTemplate = "ShareExpirationTemplate";
        public const string c_AppointmentConfirmationTemplateName = "AppointmentConfirmationTemplateName";

        /// <summary>
        /// Each token includes its braces; c_AskedByLasName holds {ASKED_BY_LAST_NAME}.
        /// </summary>
        public const string c_ActionUrl = "{ACTION_URL}";
        public const string c_Title = "{TITLE}";
        public const string c_FirstName = "{FIRST_NAME}";
        public const string c_LastName = "{LAST_NAME}";
        public const string c_EntityName = "{ENTITY_NAME}";
        public const string c_FromTitle = "{FROM_TITLE}";
        public const string c_FromFirstName = "{FROM_FIRST_NAME}";
        public const string c_FromLastName = "{FROM_LAST_NAME}";
        public const string c_Email = "{EMAIL}";
        public const string c_CurrentEmail = "{CURRENT_EMAIL}";
        public const string c_NewEmail = "{NEW_EMAIL}";
        public const string c_AskedByFirstName = "{ASKED_BY_FIRST_NAME}";
        public const string c_AskedByLasName = "{ASKED_BY_LAST_NAME}";
        public const string c_ExpirationDate = "{EXPIRATION_DATE}";
        public const string c_ActivityDateStart = "{ACTIVITY_START}";
        public const string c_ActivityDateEnd = "{ACTIVITY_END}";
        public const string c_Comments = "{COMMENTS}";

        /// <summary>
        /// File names of a template's parts; the French and English subjects have fixed names.
        /// </summary>
        public const string c_From = "from.txt";
        public const string c_To = "to.txt";
        public const string c_CC = "cc.txt";
        public const string c_BCC = "bcc.txt";
        public const string c_SubjectFR = "subject_fr.txt";
        public const string c_SubjectEn = "subject_en.txt";
        public const string c_HtmlBodyFR = "body_fr.html";
        public const string c_HtmlMailFR = "mail_fr.html";
        /// <summary>
        /// Composite format strings with two slots: {0} fills the part after body_ or mail_, and
        /// {1} fills the extension. For example, string.Format(c_BodyNameFormat, "fr", "html")
        /// gives body_fr.html, the same as c_HtmlBodyFR.
        /// </summary>
        public const string c_BodyNameFormat = "body_{0}.{1}";
        public const string c_MailNameFormat = "mail_{0}.{1}";
    }
}
