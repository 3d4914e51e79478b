/*
 * Window subclass used as the base for the application's dialogs. The constructor wires the system
 * caption commands (close, maximize, minimize, restore) to handlers here. It picks an owner,
 * either the one passed in or the active window from JCWindowHelper. It then centres the dialog on
 * that owner or on the screen and applies the requested size. A left-button press anywhere on the
 * window drags it.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Net.Cache;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Wrapper class for the multitude of dialog boxes
    /// there are in this application. 
    /// </summary>
    public partial class JCDialog : JCCoreWindow
    {
        #region Instances

        /// <summary>
        /// Passes a null owner, so the active-window lookup decides the owner, and keeps the
        /// default 800 by 600 size.
        /// </summary>
        public JCDialog() : this(null) { }

        public JCDialog(Window owner, double width = 800.0, double height = 600.0)
        {
            //Attach default style
            DefaultStyleKey = typeof(JCDialog);
            
            //Set dialog controls binding
            CommandBindings.Add(new CommandBinding(
                SystemCommands.CloseWindowCommand,
                OnCloseWindow,
                OnCanCloseWindow));
            // Maximize and Restore share OnCanResizeWindow, so both are enabled only for CanResize
            // and CanResizeWithGrip; Minimize uses its own, looser rule.
            CommandBindings.Add(new CommandBinding(
                SystemCommands.MaximizeWindowCommand,
                OnMaximizeWindow,
                OnCanResizeWindow));
            CommandBindings.Add(new CommandBinding(
                SystemCommands.MinimizeWindowCommand,
                OnMinimizeWindow,
                OnCanMinimizeWindow));
            CommandBindings.Add(new CommandBinding(
                SystemCommands.RestoreWindowCommand,
                OnRestoreWindow,
                OnCanResizeWindow));
            
            InitializeComponent();

            //Check owner- if non, create
            owner = (owner != null) ? owner : JCWindowHelper.GetActiveWndow();

            //Load popup postion
            Owner = owner;

            // Reached with null only when no owner was passed and no active window was found; the
            // dialog then centres on the screen.
            if (owner != null)
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            else
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            //Appearance
            this.Width = width;
            this.Height = height;

            //Allow drag 
            this.MouseLeftButtonDown += new MouseButtonEventHandler(JCDialog_MouseLeftButtonDown);
        }

        void JCDialog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be down, so the press is checked before calling
            // it.
            if (e.ButtonState == MouseButtonState.Pressed)
                this.DragMove();
        }
        #endregion

        #region Dialog Control Bindings
        /// <summary>
        /// Virtual so a derived dialog can refuse to close; the base dialog always allows it.
        /// </summary>
        protected virtual void OnCanCloseWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OnCanResizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (this.ResizeMode == ResizeMode.CanResize) || (this.ResizeMode == ResizeMode.CanResizeWithGrip);
        }

        private void OnCanMinimizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            // Unlike maximize and restore, minimizing is also allowed under
            // ResizeMode.CanMinimize.
            e.CanExecute = (this.ResizeMode != ResizeMode.NoResize);
        }

        private void OnMaximizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        private void OnMinimizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void OnRestoreWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        /// <summary>
        /// Virtual so a derived dialog can run its own logic before or instead of the system close.
        /// </summary>
        protected virtual void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
        #endregion
    }
}
