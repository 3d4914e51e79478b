/*
 * Executable wizard step that has a name and a selection flag.
 */
namespace OBVATO.Core.UI
{
    public interface IJCWizardItem : IJCExecutableItem
    {
        string Name { get; set; }
        bool IsSelected { get; set; }
    }
}
