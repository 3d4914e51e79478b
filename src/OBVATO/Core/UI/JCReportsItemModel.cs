/*
 * Toolbar entry that offers report commands. The constructor drops null commands and builds the
 * control once from what is left. Two or more commands give a JCDropDownButton that lists
 * ReportCommands and runs the first command through DoCommand. Exactly one gives a standard
 * print-preview toolbar button, and none gives no control. The control is chosen only at
 * construction, so later changes to ReportCommands do not switch its kind.
 */
using System.Linq;
using OBVATO.Utilities.Extensions;
using System.Windows;
using System.Windows.Data;
using System.Collections.ObjectModel;

namespace OBVATO.Core.UI
{
    public class JCReportsItemModel : JCCoreView, IJCToolbarItem, IJCExecutableItem
    {
        private ObservableCollection<NamedRelayCommand> m_ReportCommands;

        #region Construcors

        public JCReportsItemModel(params NamedRelayCommand[] commands)
            : base(null, null)
        {
            ReportCommands = new ObservableCollection<NamedRelayCommand>(commands.Where(x => x != null));
            ToolBarItemControl = CreateControl();
        }

        #endregion

        #region IJCToolbarItem

        public FrameworkElement ToolBarItemControl
        {
            get;
            set;
        }

        public System.Windows.Input.ICommand DoCommand
        {
            // DoCommand is the first report command, or null when there are none. Assigned values
            // are ignored.
            get { return ReportCommands.FirstOrDefault(); }
            set
            {
            }
        }

        #endregion

        #region Command binding

        public ObservableCollection<NamedRelayCommand> ReportCommands
        {
            get
            {
                // Creating the collection lazily means the getter never returns null, even before
                // the constructor assigns it.
                if (m_ReportCommands == null) { m_ReportCommands = new ObservableCollection<NamedRelayCommand>(); }
                return m_ReportCommands;
            }
            set
            {
                if (m_ReportCommands != value)
                {
                    m_ReportCommands = value;
                    NotifyPropertyChanged("ReportCommands");
                }
            }
        }

        #endregion

        #region DropDownButton creation

        protected FrameworkElement CreateControl()
        {
            if (ReportCommands.Count > 1)
            {
                JCDropDownButton dropdownButton = new JCDropDownButton();
                Binding binding = new Binding("DoCommand");
                dropdownButton.SetBinding(JCDropDownButton.CommandProperty, binding);

                Binding binding2 = new Binding("ReportCommands");
                dropdownButton.SetBinding(JCDropDownButton.CommandListProperty, binding2);

                dropdownButton.SetValue(FrameworkElement.ToolTipProperty, "Rapports");
                // Resource references are looked up dynamically, so the button picks up these
                // styles from the resources in scope.
                dropdownButton.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "PrintPreviewButton");
                dropdownButton.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
                dropdownButton.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));
                // The DataContext is this model, so the DoCommand and ReportCommands bindings
                // above resolve against it.
                dropdownButton.DataContext = this;

                return dropdownButton;
            }
            else if (ReportCommands.Count == 1)
            {
                // The standard toolbar item is built only for its control, which gets the
                // print-preview style, the single command and that command's Name.
                return new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary[("PrintPreviewButton")] as Style, ReportCommands[0], ReportCommands[0].Name, null).ToolBarItemControl;
            }

            return null;
        }
        #endregion
    }
}
