using Common;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
	/// <summary>
	///  interaction logic of the input window, asks to the user to enter a decimal value
	/// </summary>
	public partial class JCAmountDialog : JCBorderlessWindow
	{
		/// <summary>
		/// The static method to call to ask to the user to enter a decimal
		/// </summary>
		/// <param name="input">Initial decimal, and the result updated by this method</param>
		/// <param name="title">The title of the window</param>
		/// <param name="question">The question</param>
		/// <param name="confirmationText">The text of the confirmation button</param>
		/// <param name="cancellationText">The text of the cancellation button</param>
		/// <param name="parent">The parent window</param>
		/// <returns>A boolean is returned to indicate if the user user entered a value</returns>
		public static bool AskAmount(ref decimal input, string title, string question,
			string confirmationText = null, string cancellationText = null, Window parent = null)
		{
			// Null button captions fall back to the shared yes/no strings.
			confirmationText = confirmationText ?? UIStrings.BtnYes;
			cancellationText = cancellationText ?? UIStrings.BtnNo;

			var window = new JCAmountDialog(question, input, confirmationText, cancellationText);
			window.Title = title;
			// Without an explicit parent the dialog is owned by the active window, which it
			// centres on.
			window.Owner = parent ?? JCWindowHelper.GetActiveWndow();
			var result = window.ShowDialog();
			// ShowDialog returns null or false on cancel or close; the caller's value is replaced
			// only on confirmation.
			if (result.HasValue && result.Value)
			{
				// NewInput holds what the two-way binding pushed from the decimal box.
				input = window.NewInput;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Focus is set after a 200 ms delay and marshalled back to the UI thread, because focusing
		/// directly in Loaded does not take.
		/// </summary>
		private void wnd_Loaded(object sender, RoutedEventArgs e)
		{
			// si on le met imédiatement, ça ne marche pas
			JCUIDispatcher.ContinueWithUI(
				TaskFactoryExtension.Delay(Task.Factory, 200),
				() =>
				{
					PART_firstFocus.Focus();
				});
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="question">Question of the window</param>
		/// <param name="input">Selected decimal of the window</param>
		/// <param name="confirmationText">The text of the confirmation button</param>
		/// <param name="cancellationText">The text of the cancellation button</param>
		public JCAmountDialog(string question, decimal input,
			string confirmationText, string cancellationText)
		{
			InitializeComponent();

			QuestionText = question;
			ConfirmationText = confirmationText;
			CancellationText = cancellationText;
			// Seeds the box with the caller's current amount so confirming without typing returns
			// it unchanged.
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
		public decimal NewInput
		{
			get { return m_NewInput; }
			set { m_NewInput = value; }
		}
		private decimal m_NewInput;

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
		#endregion
	}
}
