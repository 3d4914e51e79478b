/*
 * Running state of an application environment; Undefined is the zero default.
 */
namespace OBVATO.Core.DataObjects
{
    #region AppEnvState

    public enum AppEnvState
    {
        Undefined = 0,
        Running = 1,
        Stopped = 2,
        InMaintenance = 3
    }
    #endregion
}
