namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Marks the Settings classes that handle one module's settings at one version. Each one has a
    /// public static bool CanHandle(Module, Version) and a constructor (Module, Version, string
    /// keyPassword, Context); Settings.CreateInstance finds them by this interface.
    /// </summary>
    public interface ISettingsHandler
    {
    }
}
