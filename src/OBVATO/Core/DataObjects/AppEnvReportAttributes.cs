/*
 * Numbers the attributes of an application environment report, from AppEnvKey at 0 to InfraWebApi
 * at 7.
 */
namespace OBVATO.Core.DataObjects
{
    public enum AppEnvReportAttributes
    {
        AppEnvKey = 0,
        Name = 1,
        RunningState = 2,
        AppVersion = 3,
        SupportScheduledUpdates = 4,
        InfraName = 5,
        InfraKey = 6,
        InfraWebApi = 7
    }
}
