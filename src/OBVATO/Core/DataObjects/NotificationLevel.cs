/*
 * Lists notification severities as Info = 0, Warning = 1 and Error = 2, and tags each with a
 * CoreStrings label key.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
  public enum NotificationLevel
  {
    [LocalizableDescription("NotificationInfoLevel", typeof(CoreStrings))]
    Info,
    [LocalizableDescription("NotificationWarningLevel", typeof(CoreStrings))]
    Warning,
    [LocalizableDescription("NotificationErrorLevel", typeof(CoreStrings))]
    Error
  }
}
