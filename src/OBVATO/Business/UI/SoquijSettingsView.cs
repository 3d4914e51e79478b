/*
 * Edits the SOQUIJ user name and password of every employee in a 700 by 600 modal window.
 * GetDefaultControl builds a header row and then one row per employee. Each row is bound to its
 * own SoquijUserSettingsModel, created from the employee's ActorId, so values go to those models
 * as they are entered. No save step runs when the window closes, and OK only closes it with true.
 * CreateRow lays out the header and the employee rows alike in three equal columns.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The SOQUIJ user names and passwords of the employees, one row an employee
    /// (SoquijUserSettingsModel, which keeps them in the module's settings as they are typed).
    /// </summary>
    public class SoquijSettingsView : JCCoreView
    {
        private ICommand m_CloseCommand;

        public SoquijSettingsView(Context context) : base(context)
        {
            Title = BUIStrings.EditSoquijSettings;
        }

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow() { Width = 700, Height = 600 };
            return ContainerManager.ShowModal(window, Title, ControlView, this);
        }

        public ICommand CloseCommand
        {
            get
            {
                if (m_CloseCommand == null)
                {
                    m_CloseCommand = new RelayCommand(x => ContainerManager.CloseContainer(true));
                }
                return m_CloseCommand;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            StackPanel rows = new StackPanel();
            Grid header = CreateRow(new TextBlock() { Text = JCSoquijStrings.ConsultationImportDialogEmployeesExpender }, new TextBlock() { Text = JCSoquijStrings.LoginUserNameText }, new TextBlock() { Text = JCSoquijStrings.LoginPasswordText });
            rows.Children.Add(header);

            // A null collection leaves only the header row. Employees are ordered by their display
            // text, the same text shown in the first column.
            EmployeeCollection employees = BTEmployee.GetEmployees(null, EmployeeViewType.All, Context);
            if (employees != null)
            {
                foreach (Employee employee in employees.OrderBy(x => x.ToString()))
                {
                    SoquijUserSettingsModel settings = new SoquijUserSettingsModel(Context, employee.ActorId);
                    TextBox userName = new TextBox();
                    // The user name reaches the settings model when the box loses focus, not on
                    // each keystroke.
                    userName.SetBinding(TextBox.TextProperty, new Binding("UserName") { Source = settings, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
                    // The password cell is a JCSoquijUserSettingsRow that takes the same settings
                    // model as its data context, rather than a plain bound TextBox.
                    rows.Children.Add(CreateRow(new TextBlock() { Text = employee.ToString() }, userName, new JCSoquijUserSettingsRow() { DataContext = settings }));
                }
            }

            DockPanel panel = new DockPanel() { DataContext = this };
            Button close = new Button() { Content = JCSoquijStrings.OkButton, Command = CloseCommand, HorizontalAlignment = HorizontalAlignment.Right };
            DockPanel.SetDock(close, Dock.Bottom);
            panel.Children.Add(close);
            // The rows sit in a ScrollViewer, so a long employee list scrolls while the OK button,
            // docked at the bottom, stays visible.
            panel.Children.Add(new ScrollViewer() { Content = rows });
            return panel;
        }

        private static Grid CreateRow(FrameworkElement name, FrameworkElement userName, FrameworkElement password)
        {
            Grid row = new Grid();
            // Three columns with the default star width share the row equally. The name keeps
            // column 0, the default, so only the other two cells are placed.
            for (int i = 0; i < 3; i++)
            {
                row.ColumnDefinitions.Add(new ColumnDefinition());
            }
            Grid.SetColumn(userName, 1);
            Grid.SetColumn(password, 2);
            row.Children.Add(name);
            row.Children.Add(userName);
            row.Children.Add(password);
            return row;
        }
    }
}
