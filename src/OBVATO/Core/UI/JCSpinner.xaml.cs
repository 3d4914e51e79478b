/*
 * Borderless progress window that overlays its owner window and closes through the system close
 * command. A JCProgressModel data context decides whether closing is allowed and supplies the
 * action to run when the user cancels.
 */
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
    public partial class JCSpinner : JCBorderlessWindow
    {
        public static readonly DependencyProperty SpinnerOwnerProperty = DependencyProperty.Register(nameof(SpinnerOwner), typeof(Window), typeof(JCSpinner), new UIPropertyMetadata(default));

        public JCSpinner()
        {
            InitializeComponent();
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseWindow, OnCanCloseWindow));
            Loaded += JCSpinner_Loaded;
        }

        private void JCSpinner_Loaded(object sender, RoutedEventArgs e)
        {
            // On load, placement is switched to manual and the spinner copies the owner's
            // position, actual size and window state so that it covers the owner exactly.
            WindowStartupLocation = WindowStartupLocation.Manual;
            if (SpinnerOwner != null)
            {
                this.Top = this.SpinnerOwner.Top;
                this.Left = this.SpinnerOwner.Left;
                this.Height = this.SpinnerOwner.ActualHeight;
                this.Width = this.SpinnerOwner.ActualWidth;
                this.WindowState = this.SpinnerOwner.WindowState;
            }
        }

        public Window SpinnerOwner
        {
            get => (Window)GetValue(SpinnerOwnerProperty);
            set => SetValue(SpinnerOwnerProperty, value);
        }

        protected void OnCanCloseWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // Closing is allowed only when the model reports it can cancel. With no data
                // context, CanExecute keeps its default of false.
                e.CanExecute = (this.DataContext as JCProgressModel).CanCancel;
            }
        }

        protected void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // The cancel action runs before the window closes. The window closes whether or
                // not an action is set.
                if ((this.DataContext as JCProgressModel).OnCancelAction != null)
                {
                    (this.DataContext as JCProgressModel).OnCancelAction();;
                }
            }
            SystemCommands.CloseWindow(this);
        }

    }
}
