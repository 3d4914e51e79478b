using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The bank deposit (GL transaction of type GL_Deposit): its date, the bank account, the
	/// payments deposited (cash and checks) with their totals and a note, saved as one deposit.
	/// </summary>
	public class GLDepositView : BusinessObjectEditView
	{
		private GLDepotCheckCollectionView m_PaymentsView;

		public GLDepositView(GLDepositModel deposit, Context context = null, JCContainerManager containerManager = null)
			: base(deposit, context, containerManager)
		{
		}

		/// <summary>
		/// Modal: true when the deposit was saved.
		/// </summary>
		public bool ShowDialog()
		{
			var window = new JCEmptyWindow { Width = 800, Height = 600 };
			ContainerManager.CanCloseParentWindow = true;
			return ContainerManager.ShowModal(window, CoreStrings.TransactionTypeDeposit, ControlView, this);
		}

		public GLDepositModel Deposit
		{
			get { return Model as GLDepositModel; }
		}

		/// <summary>
		/// The payments that the deposit holds, as a list.
		/// </summary>
		public GLDepotCheckCollectionView PaymentsView
		{
			get
			{
				if (m_PaymentsView == null && Deposit != null && Deposit.Payments != null)
					m_PaymentsView = new GLDepotCheckCollectionView(Deposit.Payments, Context, ContainerManager);
				return m_PaymentsView;
			}
		}

		protected override void DetachModel()
		{
			base.DetachModel();
			m_PaymentsView = null;
		}

		protected override FrameworkElement GetDefaultControl()
		{
			return new GLDepositEditControl { DataContext = this };
		}
	}
}
