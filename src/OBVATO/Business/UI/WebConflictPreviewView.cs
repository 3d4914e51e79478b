using OBVATO.Core.UI;
using AlvoBex.Client;
using System.Windows;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Web conflict report preview.
	/// </summary>
	public class WebConflictPreviewView : WebCoreView
	{
		private ConflictReportItemViewModel m_Conflict;

		/// <summary>
		/// Conflict preview constructor.
		/// </summary>
		/// <param name="conflict">ConflictReportItemViewModel instance.</param>
		/// <param name="containerManager">Container manager.</param>
		public WebConflictPreviewView(ConflictReportItemViewModel conflict, JCContainerManager containerManager = null)
			: base(null, containerManager)
		{
			// The setter is bypassed here, so no change notification is raised before a control is
			// bound.
			m_Conflict = conflict;
		}

		/// <summary>
		/// Gets the control instance.
		/// </summary>
		/// <returns>FrameworkElement instance.</returns>
		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement control = new WebConflictPreviewControl();
			control.DataContext = this;
			return control;
		}

		/// <summary>
		///		Conflict property.
		/// </summary>
		public ConflictReportItemViewModel Conflict
		{
			get
			{
				return m_Conflict;
			}
			set
			{
				if (m_Conflict != value)
				{
					m_Conflict = value;
					NotifyPropertyChanged();
				}
			}
		}
	}
}
