using Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
	/// <summary>
	///  interaction logic of the input window, asks to the user to enter a date
	/// </summary>
	public partial class JCAskDateDialog : JCBorderlessWindow
	{
		/// <summary>
		/// The static method to call to ask to the user to enter a date
		/// </summary>
		/// <param name="title">The title of the window</param>
		/// <param name="question">The question</param>
		/// <param name="selecteddate">the date selected by the user</param>
		/// <param name="parent">The parent window</param>
		/// <returns>A boolean is returned to indicate if the user entered a value</returns>
		public static bool AskDate(string title, string question, ref DateTime selecteddate, Window parent = null)
		{

			// The date passed in is the initial selection and is replaced only when the user
			// confirms.
			var window = new JCAskDateDialog(question, selecteddate);
			window.Title = title;
			window.Owner = parent ?? JCWindowHelper.GetActiveWndow();
			var result = window.ShowDialog();
			// A null or false result means cancel or closed window, and the caller's date is left
			// untouched.
			if (result.HasValue && result.Value)
			{
				selecteddate = window.NewDate;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="question">Question of the window</param>
		/// <param name="selecteddate">selected date of the window</param>
		public JCAskDateDialog(string question, DateTime selecteddate)
		{
			InitializeComponent();

			QuestionText = question;
			// The two-way binding writes the user's pick back here; that value is what AskDate
			// returns.
			NewDate = selecteddate;
			DataContext = this;

			// Focus is set when the date control itself has loaded, not when the window loads.
			m_DateCtrl.Loaded += new RoutedEventHandler(m_DateCtrl_Loaded);
		}

		void m_DateCtrl_Loaded(object sender, RoutedEventArgs e)
		{
			m_DateCtrl.Focus();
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
		/// Gets or Sets the new date
		/// </summary>
		public DateTime NewDate { get; set; }

		/// <summary>
		/// Gets or Sets the questiontext
		/// </summary>
		public string QuestionText { get; set; }
		#endregion
	}
}
