using System;
namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Initialize must return true when there is no settings version, and SettingsVersion is null
    /// in that case.
    /// </summary>
    public interface IEditableModule
    {
        /// <summary>
        /// if no version, must returns true
        /// </summary>
        bool Initialize();

        int Id { get; }
        string Name { get; }

        /// <summary>
        /// return null if no Version
        /// </summary>
        Version SettingsVersion { get; }

        Settings Settings { get; }

        Context Context { get; }

        bool IsDevMode { get; set; }
    }
}
