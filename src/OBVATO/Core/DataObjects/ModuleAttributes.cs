/*
 * Names a module's name, its settings version and the time its settings were modified.
 */
namespace OBVATO.Core.DataObjects
{
  public enum ModuleAttributes
  {
    Name,
    SettingsVersion,
    SettingsModifiedOn
  }
}
