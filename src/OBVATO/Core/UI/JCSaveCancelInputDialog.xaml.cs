using Common;
using OBVATO.Core.UI.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	/// <summary>
	///  interaction logic of the input window, asks to the user to enter a string value
	/// </summary>
	public partial class JCSaveCancelInputDialog : JCBorderlessWindow
	{
		/// <summary>
		/// The static method to call to ask to the user to enter a string
		/// </summary>
		/// <param name="input">Initial string, and the result updated by this method</param>
		/// <param name="title">The title of the window</param>
		/// <param name="question">The question</param>
		/// <param name="parent">The parent window</param>
		/// <returns>A boolean is returned to indicate if the user user entered a value</returns>
		public static bool AskInput(ref string input, string title, string question, Window parent = null, ICSRHandler csrHandler = null)
		{
			// This variant has fixed save and cancel captions and closes through commands instead
			// of click handlers.
			var window = new JCSaveCancelInputDialog(question, input);
			window.Title = title;
			// The handler is only stored on the window and is not used by this code.
			window.CSRHandler = csrHandler;
			window.Owner = parent ?? JCWindowHelper.GetActiveWndow();
			var result = window.ShowDialog();
			// The caller's string is replaced only on a true result; cancel or closing the window
			// leaves it as it was.
			if (result.HasValue && result.Value)
			{
				// Because the text box updates on every keystroke, this is the exact text shown
				// when save was pressed, possibly empty.
				input = window.NewInput;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The text box is focused once the window has loaded so the user can type straight away.
		/// </summary>
		private void wnd_Loaded(object sender, RoutedEventArgs e)
		{
			PART_firstFocus.Focus();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="question">Question of the window</param>
		/// <param name="input">Selected string of the window</param>
		public JCSaveCancelInputDialog(string question, string input)
		{
			InitializeComponent();

			QuestionText = question;
			NewInput = input;
			DataContext = this;

			Loaded += new RoutedEventHandler(wnd_Loaded);
		}

		#region Commands
		#region SaveCommand
		/// <summary>
		/// Gets the 'SaveCommand' command
		/// </summary>
		public ICommand SaveCommand
		{
			get
			{
				if (m_SaveCommand == null)
					m_SaveCommand = new NamedRelayCommand("", ExecuteSaveCommand, CanExecuteSaveCommand);
				return m_SaveCommand;
			}
		}

		private void ExecuteSaveCommand(object parameter)
		{
			// Setting DialogResult closes the modal window and makes ShowDialog return this value.
			DialogResult = true;
		}

		private bool CanExecuteSaveCommand(object parameter)
		{
			return true;
		}

		private ICommand m_SaveCommand;
		#endregion
		#region CancelCommand
		/// <summary>
		/// Gets the 'CancelCommand' command
		/// </summary>
		public ICommand CancelCommand
		{
			get
			{
				if (m_CancelCommand == null)
					m_CancelCommand = new NamedRelayCommand("", ExecuteCancelCommand, CanExecuteCancelCommand);
				return m_CancelCommand;
			}
		}

		private void ExecuteCancelCommand(object parameter)
		{
			DialogResult = false;
		}

		private bool CanExecuteCancelCommand(object parameter)
		{
			return true;
		}

		private ICommand m_CancelCommand;
		#endregion
		#endregion
		#region Properties
		/// <summary>
		/// Gets or Sets the new input
		/// </summary>
		public string NewInput { get; set; }

		/// <summary>
		/// Gets or Sets the questiontext
		/// </summary>
		public string QuestionText { get; set; }

		/// <summary>
		/// Gets or Sets the CSR provider
		/// </summary>
		public ICSRHandler CSRHandler { get; set; }
		#endregion
	}
}
