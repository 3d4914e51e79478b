/*
 * Defines the codes of the actions that a history entry records, each with the key of its
 * localized label, and the columns of the history report that lists those entries by object,
 * action, user and time.
 */
using OBVATO.Utilities;
using OBVATO.Core.Common;

namespace OBVATO.Core.DataObjects
{
    public enum HistoryActions
    {
        /// <summary>
        /// Undefined is 0, the value that an action code reads as when it was never set.
        /// </summary>
        [LocalizableDescription("HAUndifined", typeof(CoreStrings))]
        Undefined = 0,
        [LocalizableDescription("HAGenericCreate", typeof(CoreStrings))]
        GenericCreate = 1,
        [LocalizableDescription("HAGenericRead", typeof(CoreStrings))]
        GenericRead = 2,
        [LocalizableDescription("HAGenericUpdate", typeof(CoreStrings))]
        GenericUpdate = 3,
        [LocalizableDescription("HAGenericDelete", typeof(CoreStrings))]
        GenericDelete = 4,

        //JaltetroDoc History value
        [LocalizableDescription("HAJaltetroDocUploadNewVersion", typeof(CoreStrings))]
        JaltetroDocUploadNewVersion = 1000,
        [LocalizableDescription("HAJaltetroDocRecover", typeof(CoreStrings))]
        JaltetroDocRecover = 10001,
        [LocalizableDescription("HAJaltetroRename", typeof(CoreStrings))]
        JaltetroRename = 10002,
        [LocalizableDescription("HAJaltetroChangeFolder", typeof(CoreStrings))]
        JaltetroChangeFolder = 10003,
        [LocalizableDescription("HAJaltetroLock", typeof(CoreStrings))]
        JaltetroLock = 10004,
        [LocalizableDescription("HAJaltetroUnlock", typeof(CoreStrings))]
        JaltetroUnlock = 10005,
}

    /// <summary>
    /// Columns of a history report row: the object acted on, its label and its parent's class and
    /// code, followed by the action, the user name and the time of the action.
    /// </summary>
    public enum HistoryReportAttributes
    {
        Id,
        ObjectClassId,
        ObjectId,
        ObjectLabel,
        ObjectParentClassId,
        ObjectParentCode,

        ActionId,
        UserName,
        ActionTimestamp
    }
}
