namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Names of the e-mail templates that the account jobs ask the configuration for; the same
    /// names as EmailTemplateConst.
    /// </summary>
    public static class EmailTemplateEnum
    {
        public const string AccountActivationTemplate = EmailTemplateConst.c_AccountActivationTemplateName;
        public const string ResetPasswordTemplate = EmailTemplateConst.c_ResetPasswordTemplateName;
        public const string ChangeUserNameTemplate = EmailTemplateConst.c_ChangeUserNameTemplateName;
        public const string ChangeUsernameTemplateCurrent = EmailTemplateConst.c_ChangeUserNameTemplateNameCurrent;
        public const string ChangeUsernameTemplateAskedBy = EmailTemplateConst.c_ChangeUserNameTemplateNameAskedBy;
    }
}
