using OBVATO.Core.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Utilities;

using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
	/// <summary>
	///		Provide a ui for the user to choose an action when a file to be saved already exist (or many files).
	/// </summary>
	public class WebExistingFilePrompt : WebCoreView
	{
		private ICommand m_ReplaceCommand;
		private ICommand m_RenameCommand;
		private ICommand m_NewVersionCommand;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public WebExistingFilePrompt(int fileCount, string fileName, string fileDirectory) : base(null)
		{
			this.FileCount = fileCount;
			this.FileName = fileName;
			this.FileDirectory = fileDirectory;
		}

		/// <summary>
		///		Show the dialog.
		/// </summary>
		public static bool ShowDialog(int fileCount, string fileName, string fileDirectory, out WebExistingFilePrompt model)
		{
			model = new WebExistingFilePrompt(fileCount, fileName, fileDirectory);
			JCEmptyWindow win = new JCEmptyWindow()
			{
				Width = 500,
				Height = 100,
				SizeToContent = SizeToContent.Height,
				JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["DocumentsIcon"] as Style
			};

			return model.ContainerManager.ShowModal(win, BUIStrings.TxtFileAlreadyExists, model.ControlView, model);
		}

		/// <summary>
		///		File count.
		/// </summary>
		public int FileCount { get; set; }

		/// <summary>
		///		File name.
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		///		File directory.
		/// </summary>
		public string FileDirectory { get; set; }

		/// <summary>
		///		Saving method.
		/// </summary>
		public JaltetroDocSavingMethod SavingMethod { get; set; }

		/// <summary>
		///		New version comment.
		/// </summary>
		public string NewVersionComment { get; set; }

		/// <summary>
		///		Header message.
		/// </summary>
		public string HeaderMsg
		{
			get
			{
				// A count of zero or less is shown with the single-file wording.
				if (FileCount <= 1)
				{
					return UIStrings.ExistingFilePromptHeaderSingle;
				}
				else
				{
					return string.Format(UIStrings.ExistingFilePromptMultiple, FileCount);
				}
			}
		}

		/// <summary>
		///		Body message.
		/// </summary>
		public string BodyMsg
		{
			get
			{
				string msg = UIStrings.ExistingFilePromptCurrentFile;
				msg += Environment.NewLine;
				msg += string.Format(UIStrings.ExistingFilePromptFileName, FileName);
				// The directory line is added only when a directory is known; the file name line
				// is always added, even when the name is null.
				if (!string.IsNullOrEmpty(FileDirectory))
				{
					msg += Environment.NewLine;
					msg += string.Format(UIStrings.ExistingFilePromptDirectory, FileDirectory);
				}

				return msg;
			}
		}


		/// <summary>
		///		Replace action.
		/// </summary>
		public ICommand ReplaceCommand
		{
			get
			{
				if (m_ReplaceCommand == null)
				{
					m_ReplaceCommand = new RelayCommand(x => SetSavingMethod(JaltetroDocSavingMethod.Replace));
				}
				return m_ReplaceCommand;
			}
		}

		/// <summary>
		///		Rename action.
		/// </summary>
		public ICommand RenameCommand
		{
			get
			{
				if (m_RenameCommand == null)
				{
					m_RenameCommand = new RelayCommand(x => SetSavingMethod(JaltetroDocSavingMethod.Rename));
				}
				return m_RenameCommand;
			}
		}

		/// <summary>
		///		New version action.
		/// </summary>
		public ICommand NewVersionCommand
		{
			get
			{
				if (m_NewVersionCommand == null)
				{
					m_NewVersionCommand = new RelayCommand(x => SetNewVersion());
				}
				return m_NewVersionCommand;
			}
		}

		/// <summary>
		///		Set SavingMethod.
		/// </summary>
		/// <param name="replace">Replace saving method.</param>
		private void SetSavingMethod(JaltetroDocSavingMethod replace)
		{
			// Setting the method and then closing with true is how the caller receives the chosen
			// action through the out model.
			this.SavingMethod = replace;
			ContainerManager.CloseContainer(true);
		}

		/// <summary>
		///		Set the new version comment.
		/// </summary>
		private void SetNewVersion()
		{
			// The method is set before the comment is asked for, so it stays NewVersion even when
			// the dialog is not closed.
			this.SavingMethod = JaltetroDocSavingMethod.NewVersion;
			string comment = null;
			// The prompt stays open when the input is cancelled or left empty, because a new
			// version requires a non-empty comment.
			if (JCSaveCancelInputDialog.AskInput(ref comment, FileName, UIStrings.TxtComment, null) && !string.IsNullOrEmpty(comment))
			{
				this.NewVersionComment = comment;
				ContainerManager.CloseContainer(true);
			}
		}

		/// <summary>
		/// Gets the control instance.
		/// </summary>
		/// <returns>FrameworkElement instance.</returns>
		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement control = new WebExistingFilePromptControl();
			control.DataContext = this;
			return control;
		}
	}
}
