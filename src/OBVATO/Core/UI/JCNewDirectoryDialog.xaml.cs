using Common;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace OBVATO.Core.UI
{
	/// <summary>
	///  interaction logic of the new directory window, asks for a new directory (to move files for example)
	/// </summary>
	public partial class JCNewDirectoryDialog : JCBorderlessWindow
	{
		/// <summary>
		/// The static method to call to ask to the user to enter a new directory, to move files to for example
		/// </summary>
		/// <param name="finalDirectory">The final direcotry, used to move file for example</param>
		/// <param name="branches">The allowed branches for new directories</param>
		/// <param name="title">The title of the window</param>
		/// <param name="leafNodeText">The text of the leaf node input textbox</param>
		/// <param name="branchNodeText">The text of the branch node combobox</param>
		/// <param name="defaultBranch">The default selected branch</param>
		/// <param name="confirmationText">The text of the confirmation button</param>
		/// <param name="cancellationText">The text of the cancellation button</param>
		/// <param name="parent">The parent window</param>
		/// <returns>A boolean is returned to indicate if the user user entered a value</returns>
		public static bool AskNewDirectory(out string finalDirectory,
			IEnumerable<string> branches,
			string title,
			string leafNodeText, string branchNodeText,
			string defaultBranch = null, string confirmationText = null, string cancellationText = null, Window parent = null)
		{
			// Null button captions fall back to the shared yes/no strings.
			confirmationText = confirmationText ?? UIStrings.BtnYes;
			cancellationText = cancellationText ?? UIStrings.BtnNo;
			var window = new JCNewDirectoryDialog(branches, defaultBranch, leafNodeText, branchNodeText, confirmationText, cancellationText);
			window.Title = title;
			window.Owner = parent ?? JCWindowHelper.GetActiveWndow();
			var result = window.ShowDialog();
			// On confirmation the combined path is returned; otherwise the out value is the empty
			// string, never null.
			if (result.HasValue && result.Value)
			{
				finalDirectory = window.FinalDirectory;
				return true;
			}
			finalDirectory = string.Empty;
			return false;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="branches">ALlowed branches</param>
		/// <param name="defaultBranch">The default branch</param>
		/// <param name="leafNodeText">The text of the leaf node input textbox</param>
		/// <param name="branchNodeText">The text of the branch node combobox</param>
		/// <param name="confirmationText">The text of the confirmation button</param>
		/// <param name="cancellationText">The text of the cancellation button</param>
		public JCNewDirectoryDialog(IEnumerable<string> branches, string defaultBranch,
			string leafNodeText, string branchNodeText,
			string confirmationText, string cancellationText)
		{
			// The selected branch is expected to be one of the branches, since the combo box binds
			// its selection to that list.
			InitializeComponent();

			LeafNodeText = leafNodeText;
			BranchNodeText = branchNodeText;
			Branches = branches;
			// A default branch that is not in the list is not selected by the combo box.
			SelectedBranch = defaultBranch;
			ConfirmationText = confirmationText;
			CancellationText = cancellationText;

			DataContext = this;
		}

		#region Events
		/// <summary>
		/// on s'occupe du clic sur le bouton valider
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// A leaf never typed is null; it becomes empty so the combine below does not fail.
			LeafInput = LeafInput ?? string.Empty;
			// With no branch chosen the leaf text alone is the result, so it may be relative or
			// empty.
			if (string.IsNullOrEmpty(SelectedBranch))
			{
				FinalDirectory = LeafInput;
			}
			else
			{
				// Path.Combine returns the leaf unchanged when it is rooted, e.g. "D:\\Archive",
				// so the branch is dropped. With branch "C:\\Docs" and leaf "2024" the result is
				// "C:\\Docs\\2024".
				FinalDirectory = System.IO.Path.Combine(SelectedBranch, LeafInput);
			}
			// The path is built before DialogResult closes the window, so it is ready when
			// AskNewDirectory reads it.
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
		/// Gets or Sets the final directory
		/// </summary>
		public string FinalDirectory { get; set; }
		/// <summary>
		/// Gets or Sets the text of the leaf node input
		/// </summary>
		public string LeafNodeText { get; set; }

		/// <summary>
		/// Gets or Sets the leaf input
		/// </summary>
		public string LeafInput { get; set; }

		/// <summary>
		/// Gets or Sets the text of the branch node selection
		/// </summary>
		public string BranchNodeText { get; set; }
		/// <summary>
		/// Gets or Sets the selected branch
		/// </summary>
		public string SelectedBranch { get; set; }

		/// <summary>
		/// Gets or Sets the allowed branches
		/// </summary>
		public IEnumerable<string> Branches { get; set; }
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
