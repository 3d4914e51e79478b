/*
 * Contract for a step-by-step wizard: an observable list of steps, the element showing the current
 * step and the general information, and a command with a tooltip that advances to the next step.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
    public interface IJCWizardMenu
    {
        ObservableCollection<JCStandardWizardItemModel> Steps { get; }
        FrameworkElement DisplayedStep { get; set; }
        FrameworkElement DisplayedGeneralInfos { get; }
        ICommand NextStepCommand { get; }
        string NextStepCommandToolTip { get; }
    }
}
