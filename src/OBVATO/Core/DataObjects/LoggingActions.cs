/*
 * Lists system events for logging, and tags each event with a CoreStrings label key. Values are
 * set explicitly, so reordering or inserting members leaves every existing number unchanged.
 * Generic actions are 0 to 4, and the Jaltetro document actions use 1000 and 10001 to 10007; 10002
 * and 10003 are not used here.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// List of system event
  /// </summary>
  public enum LoggingActions
  {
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
    [LocalizableDescription("HAJaltetroDocUploadNewVersion", typeof(CoreStrings))]
    JaltetroDocUploadNewVersion = 1000,
    [LocalizableDescription("HAJaltetroDocRecover", typeof(CoreStrings))]
    JaltetroDocRecover = 10001,
    [LocalizableDescription("HAJaltetroLock", typeof(CoreStrings))]
    JaltetroLock = 10004,
    [LocalizableDescription("HAJaltetroUnlock", typeof(CoreStrings))]
    JaltetroUnlock = 10005,
    [LocalizableDescription("HAJaltetroDocReplaced", typeof(CoreStrings))]
    JaltetroDocReplaced = 10006,
    [LocalizableDescription("HAJaltetroDocPermanentlyDeleted", typeof(CoreStrings))]
    JaltetroDocPermanentlyDeleted = 10007
  }
}
