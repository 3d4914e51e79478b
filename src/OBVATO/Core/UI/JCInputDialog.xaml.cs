using Common;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
	/// <summary>
	///  interaction logic of the input window, asks to the user to enter a string value
	/// </summary>
	public partial class JCInputDialog : JCBorderlessWindow
	{
		/// <summary>
		/// The static method to call to ask to the user to enter a string
		/// </summary>
		/// <param name="input">Initial string, and the result updated by this method</param>
		/// <param name="title">The title of the window</param>
		/// <param name="question">The question</param>
		/// <param name="confirmationText">The text of the confirmation button</param>
		/// <param name="cancellationText">The text of the cancellation button</param>
		/// <param name="parent">The parent window</param>
		/// <returns>A boolean is returned to indicate if the user user entered a value</returns>
		public static bool AskInput(ref string input, string title, string question = null, 
			string confirmationText = null, string cancellationText = null, Window parent = null, ICSRHandler csrHandler = null)
		{
			// Null button captions fall back to the shared yes/no strings.
			confirmationText = confirmationText ?? UIStrings.BtnYes;
			cancellationText = cancellationText ?? UIStrings.BtnNo;

			var window = new JCInputDialog(question, input, confirmationText, cancellationText);
			window.Title = title;
			// The handler is only stored on the window and is not used by this code.
			window.CSRHandler = csrHandler;
			// Without an explicit parent the dialog is owned by the active window, which it
			// centres on.
			window.Owner = parent ?? JCWindowHelper.GetActiveWndow();
			var result = window.ShowDialog();
			// ShowDialog gives null or false on cancel or close; the ref string is replaced only
			// on confirmation.
			if (result.HasValue && result.Value)
			{
				// The text box updates NewInput on every keystroke, so this can be an empty
				// string; it is not trimmed or validated.
				input = window.NewInput;
				return true;
			}
			return false;
		}

		private void wnd_Loaded(object sender, RoutedEventArgs e)
		{
			// The text box is focused as soon as the window loads so the user can type straight
			// away.
			PART_firstFocus.Focus();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="question">Question of the window</param>
		/// <param name="input">Selected string of the window</param>
		/// <param name="confirmationText">The text of the confirmation button</param>
		/// <param name="cancellationText">The text of the cancellation button</param>
		public JCInputDialog(string question, string input,
			string confirmationText, string cancellationText)
		{
			InitializeComponent();

			QuestionText = question;
			ConfirmationText = confirmationText;
			CancellationText = cancellationText;
			// Seeds the text box so confirming without edits returns the original string.
			NewInput = input;
			DataContext = this;

			Loaded += new RoutedEventHandler(wnd_Loaded);
		}

		#region Events
		/// <summary>
		/// on s'occupe du clic sur le bouton valider
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		/// <summary>
		/// on s'occupe du clic sur le bouton annuler
		/// </summary>
		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}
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
		/// Gets or sets the text of the confirmation button
		/// </summary>
		public string ConfirmationText { get; set; }

		/// <summary>
		/// Gets or sets the text of the cancellation button
		/// </summary>
		public string CancellationText { get; set; }
		
		/// <summary>
		/// Gets or sets the CSR Handler
		/// </summary>
		public ICSRHandler CSRHandler { get; set; }
		#endregion
	}
}
