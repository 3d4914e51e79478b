using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The user's own settings shown on an employee's matter (MatterParametersMenuView): content
	/// size, time format, activities calendar and colour theme, saved with SaveCommand while they
	/// have changes.
	/// </summary>
	public class EmployeeParametersEditView : JCCoreView
	{
		private ICommand m_SaveCommand;

		public EmployeeParametersEditView(EmployeeParametersModel model, Context context = null, JCContainerManager containerManager = null)
			: base(context, containerManager)
		{
			Model = model;
		}

		public EmployeeParametersModel Model { get; private set; }

		public ICommand SaveCommand
		{
			get
			{
				if (m_SaveCommand == null)
					m_SaveCommand = new RelayCommand(x => ExecuteSaveCommand(), x => Model != null && Model.CanEdit && Model.IsDirty);
				return m_SaveCommand;
			}
		}

		/// <summary>
		/// Saves the settings; a failure is told to the user and the changes stay pending.
		/// </summary>
		private void ExecuteSaveCommand()
		{
			Status status = Model.Save();
			if (status != Status.Ok)
				JCMsgBox.ShowError(string.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(status)));
		}

		protected override FrameworkElement GetDefaultControl()
		{
			return new EmployeeParametersEditControl() { DataContext = this };
		}
	}
}
