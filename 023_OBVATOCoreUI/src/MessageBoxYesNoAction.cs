using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Verbs offered on a yes/no message box; each value's label comes from the named UIStrings
    /// resource.
    /// </summary>
    public enum MessageBoxYesNoAction
    {
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))]
        Continue,

        [LocalizableDescription("ActionVerbSave", typeof(UIStrings))]
        Save,

        [LocalizableDescription("ActionVerbApply", typeof(UIStrings))]
        Apply,

        [LocalizableDescription("ActionVerbAssign", typeof(UIStrings))]
        Assign,

        [LocalizableDescription("ActionVerbDelete", typeof(UIStrings))]
        Delete,

        [LocalizableDescription("ActionVerbClose", typeof(UIStrings))]
        Close,

        [LocalizableDescription("ActionVerbConfirm", typeof(UIStrings))]
        Confirm,

        [LocalizableDescription("ActionVerbCancel", typeof(UIStrings))]
        Cancel,

        [LocalizableDescription("ActionVerbAccept", typeof(UIStrings))]
        Accept,

        [LocalizableDescription("ActionVerbConsult", typeof(UIStrings))]
        Consult,

        [LocalizableDescription("ActionVerbCreate", typeof(UIStrings))]
        Create,

        [LocalizableDescription("ActionVerbUse", typeof(UIStrings))]
        Use,

        [LocalizableDescription("ActionVerbVoid", typeof(UIStrings))]
        Void,

        [LocalizableDescription("ActionVerbShow", typeof(UIStrings))]
        Show,

        [LocalizableDescription("ActionVerbRemove", typeof(UIStrings))]
        Remove,

        [LocalizableDescription("ActionVerbAdd", typeof(UIStrings))]
        Add,

        /// <summary>
        /// Keep uses the same label resource as Add, so both display the same text.
        /// </summary>
        [LocalizableDescription("ActionVerbAdd", typeof(UIStrings))]
        Keep,

        [LocalizableDescription("ActionVerbMark", typeof(UIStrings))]
        Mark,

        [LocalizableDescription("ActionVerbRestore", typeof(UIStrings))]
        Restore,

        [LocalizableDescription("ActionVerbImport", typeof(UIStrings))]
        Import,

        [LocalizableDescription("ActionVerbEdit", typeof(UIStrings))]
        Edit,

        [LocalizableDescription("ActionVerbUpdate", typeof(UIStrings))]
        Update,

        [LocalizableDescription("ActionVerbProceed", typeof(UIStrings))]
        Proceed,

        [LocalizableDescription("ActionVerbGiveAccess", typeof(UIStrings))]
        GiveAccess,

        [LocalizableDescription("ActionVerbSee", typeof(UIStrings))]
        See,

        [LocalizableDescription("ActionVerbCopy", typeof(UIStrings))]
        Copy,

        [LocalizableDescription("ActionVerbReplace", typeof(UIStrings))]
        Replace,

        [LocalizableDescription("ActionVerbWrite", typeof(UIStrings))]
        Write,

        [LocalizableDescription("ActionVerbExport", typeof(UIStrings))]
        Export,

        [LocalizableDescription("ActionVerbDeactivate", typeof(UIStrings))]
        Deactivate
    }
}
