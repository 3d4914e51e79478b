/*
 * Shows a preview of a general-ledger account: it builds a GLAccountPreviewControl bound to this
 * view and exposes the model as a GLAccountModel, cast once and cached. Detaching clears that
 * cache so a newly attached model is cast again.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
	public class GLAccountPreviewView : BusinessObjectEditView
	{
		protected override void AttachModel()
		{
			base.AttachModel();
			// A null property name conventionally tells bindings to refresh every property.
			NotifyPropertyChanged(null);
		}

		protected override void DetachModel()
		{
			base.DetachModel();
			// The getter recasts only while the field is null, so without this reset a stale
			// account would outlive a model swap.
			m_Account = null;
		}

        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
			System.Windows.FrameworkElement control = new GLAccountPreviewControl();
			control.DataContext = this;
			return control;
		}

		protected GLAccountModel Account
		{
			get
			{
				if (m_Account == null)
				{
					// A model of another type casts to null, leaving the field empty and retrying
					// on each read.
					m_Account = this.Model as GLAccountModel;
				}
				return m_Account;
			}
		}

		public GLAccountPreviewView(GLAccountModel account, Context context = null, JCContainerManager containerManager = null)
			:base(account, context, containerManager)
		{
		}

		private GLAccountModel m_Account;
	}
}
