/*
 * Base contract for menu items that run a command when activated.
 */
using System.Windows.Input;

namespace OBVATO.Core.UI
{
    public interface IJCExecutableItem
    {
        ICommand DoCommand { get; set; }
    }
}
