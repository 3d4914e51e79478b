using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The credit limits of an office or a branch (amount and time, warning and blocking
	/// thresholds, and the activities created when they are reached), edited through its model.
	/// </summary>
	public class CreditLimitInfoEditView : JCCoreView
	{
		private bool m_ShowUseCreditCheckbox = true;
		private bool m_IsReadOnly;

		public CreditLimitInfoEditView(CreditLimitInfoModel model, Context context = null, JCContainerManager containerManager = null)
			: base(context ?? (model != null ? model.Context : null), containerManager)
		{
			Model = model;
		}

		public CreditLimitInfoModel Model { get; private set; }

		/// <summary>
		/// Whether the choice to use the credit limit or not is offered (hidden where the limits always apply).
		/// </summary>
		public bool ShowUseCreditCheckbox
		{
			get { return m_ShowUseCreditCheckbox; }
			set
			{
				if (m_ShowUseCreditCheckbox != value)
				{
					m_ShowUseCreditCheckbox = value;
					NotifyPropertyChanged("ShowUseCreditCheckbox");
				}
			}
		}

		public bool IsReadOnly
		{
			get { return m_IsReadOnly; }
			set
			{
				if (m_IsReadOnly != value)
				{
					m_IsReadOnly = value;
					NotifyPropertyChanged("IsReadOnly");
				}
			}
		}

		protected override FrameworkElement GetDefaultControl()
		{
			return new CreditLimitInfoEditControl() { DataContext = this };
		}
	}
}
