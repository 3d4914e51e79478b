/*
 * Lists the action verbs a yes/no message box can offer. Each member carries a
 * LocalizableDescription that names the UIStrings resource key for its displayed label. The first
 * thirty members take values 0 to 29 from their position. The later members are alternate names
 * that reuse those values by explicit assignment and repeat the key of the member they equal, so
 * either name's attribute gives the same label. Keep is the one distinct verb that borrows another
 * verb's key.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Verbs offered on a yes/no message box; each value's label comes from the named UIStrings
    /// resource.
    /// </summary>
    public enum MessageBoxYesNoAction
    {
        /// <summary>
        /// Continue is 0, the default of this enum, so an unset field or
        /// default(MessageBoxYesNoAction) reads as Continue.
        /// </summary>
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

        /// <summary>
        /// Members up to here are numbered by position, from Continue at 0 to Deactivate at 29.
        /// Inserting or reordering one shifts the value of every later member and of each alias
        /// assigned from it.
        /// </summary>
        [LocalizableDescription("ActionVerbDeactivate", typeof(UIStrings))]
        Deactivate,

        // The other names that callers give these verbs (a plain question, or the verb named
        // after its action); each keeps the label of the verb it stands for.
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] Yes = Continue,
        /// <summary>
        /// Yes and No both equal Continue, so comparing a value against either is also true for the
        /// other. A switch cannot list two of these names, or one of them and Continue, as separate
        /// cases, because duplicate case labels do not compile.
        /// </summary>
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] No = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] YesNo = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] Yes_No_Info = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] YesNoDefaultYes = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] YesIsDefault = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] YesAsDefault = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] DefaultYes = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] DefaultNo = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] DEFAULT_NO = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] NoDefault = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] Default = Continue,
        /// <summary>
        /// Many names share value 0, so Enum.ToString or Enum.GetName of a Continue value may
        /// return any of them. Code that turns the value back into a name to read its attribute
        /// cannot count on getting Continue, though each of these names holds the same key.
        /// </summary>
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] None = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] Ask = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] Question = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] AnswerIsYes = Continue,
        [LocalizableDescription("ActionVerbContinue", typeof(UIStrings))] AllAnswer = Continue,
        /// <summary>
        /// From here each alias equals a specific verb rather than Continue; for example, Unlock is
        /// Proceed's value 22 and MarkAsPaid is Mark's value 17.
        /// </summary>
        [LocalizableDescription("ActionVerbProceed", typeof(UIStrings))] Unlock = Proceed,
        [LocalizableDescription("ActionVerbAccept", typeof(UIStrings))] Action = Accept,
        [LocalizableDescription("ActionVerbCancel", typeof(UIStrings))] AbortWork = Cancel,
        [LocalizableDescription("ActionVerbRestore", typeof(UIStrings))] RestoreOriginalFolder = Restore,
        [LocalizableDescription("ActionVerbReplace", typeof(UIStrings))] ReplaceDocument = Replace,
        [LocalizableDescription("ActionVerbUpdate", typeof(UIStrings))] UpdateTemplates = Update,
        [LocalizableDescription("ActionVerbMark", typeof(UIStrings))] MarkAsPaid = Mark,
        [LocalizableDescription("ActionVerbDeactivate", typeof(UIStrings))] Desactivate = Deactivate,
        [LocalizableDescription("ActionVerbDelete", typeof(UIStrings))] Deleting = Delete,
        /// <summary>
        /// DeleteYesNo, DeleteWall, DeleteConfirm and Deleting all equal Delete, value 4.
        /// </summary>
        [LocalizableDescription("ActionVerbDelete", typeof(UIStrings))] DeleteYesNo = Delete,
        [LocalizableDescription("ActionVerbDelete", typeof(UIStrings))] DeleteWall = Delete,
        [LocalizableDescription("ActionVerbDelete", typeof(UIStrings))] DeleteConfirm = Delete,
        [LocalizableDescription("ActionVerbCreate", typeof(UIStrings))] CreateIntervention = Create,
        [LocalizableDescription("ActionVerbGiveAccess", typeof(UIStrings))] ConfirmActorAccessMatter = GiveAccess,
        /// <summary>
        /// A member added after ClosePeriod without an initializer would get ClosePeriod plus one,
        /// which is 6 and equal to Confirm. A new distinct verb therefore needs an explicit value
        /// or a place before the aliases.
        /// </summary>
        [LocalizableDescription("ActionVerbClose", typeof(UIStrings))] ClosePeriod = Close
    }
}
