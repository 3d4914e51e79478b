/*
 * View models for one transferror and one certificate of a multi-transfer. Setting Model
 * subscribes to the Changed event of the new model's child collection and unsubscribes from the
 * previous model, so a replaced model no longer drives updates. On each change they ask the
 * transfer model to recompute its new certificates. The certificate view also adds and removes
 * assignees and exposes a filtered list of shareholders that can still be assigned.
 */
namespace OBVATO.Business.UI
{
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Data;

	using OBVATO.Business.Model;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.UI;
	using OBVATO.Utilities;

	public class STMultiTransferTransferrorView : JCBaseModel
	{
		public STMultiTransferTransferrorView( Context context = null )
		{
			Context = context;
		}

		public Context Context { get; set; }

		private STMultiTransferTransferror m_Model;

		public STMultiTransferTransferror Model
		{
			get
			{
				return m_Model;
			}
			set
			{
				// The reference check stops a repeated assignment of the same model from attaching
				// the handler a second time.
				if ( !ReferenceEquals( m_Model, value ) )
				{
					if ( m_Model != null )
					{
						m_Model.Certificates.Changed -= Certificates_Changed;
					}

					m_Model = value;

					if ( m_Model != null )
					{
						m_Model.Certificates.Changed += Certificates_Changed;
					}

					NotifyPropertyChanged( "Model" );
				}
			}
		}

		private void Certificates_Changed( object sender, System.EventArgs e )
		{
			if ( Model != null && Model.TransferInversed != null )
			{
				Model.TransferInversed.UpdateNewCertificates();
			}
		}
	}

	public class STMultiTransferCertificateView : JCBaseModel
	{
		public STMultiTransferCertificateView( Context context = null )
		{
			Context = context;
		}

		public void AddItem( int shareholderId )
		{
			if ( Model != null )
			{
				// The new assignee is created with this certificate as its owner and the chosen
				// shareholder id.
				Model.Assignees.Add( new STMultiTransferAssignee( Model ) { AssigneeId = shareholderId } );
			}
		}

		public Context Context { get; set; }

		private STMultiTransferCertificate m_Model;

		public STMultiTransferCertificate Model
		{
			get
			{
				return m_Model;
			}
			set
			{
				if ( !ReferenceEquals( m_Model, value ) )
				{
					if ( m_Model != null )
					{
						m_Model.Assignees.Changed -= Assignees_Changed;
					}

					m_Model = value;

					if ( m_Model != null )
					{
						m_Model.Assignees.Changed += Assignees_Changed;
					}

					NotifyPropertyChanged( "Model" );
				}
			}
		}

		private void Assignees_Changed( object sender, System.EventArgs e )
		{
			if ( Model != null && Model.TranferModel != null )
			{
				Model.TranferModel.UpdateNewCertificates();
			}

			// Refresh reruns the filter, so an assignee just added leaves the available list and a
			// removed one returns.
			AvailableAssignees.Refresh();
		}

		private System.Windows.Input.ICommand m_RemoveItemCommand;

		public System.Windows.Input.ICommand RemoveItemCommand
		{
			get
			{
				if ( m_RemoveItemCommand == null )
				{
					m_RemoveItemCommand = new RelayCommand( RemoveItem );
				}

				return m_RemoveItemCommand;
			}
		}

		private void RemoveItem( object obj )
		{
			if ( obj != null && obj is STMultiTransferAssignee && Model != null )
			{
				Model.Assignees.Remove( obj as STMultiTransferAssignee );
			}
		}

		private ICollectionView m_AvailableAssignees;

		public ICollectionView AvailableAssignees
		{
			get
			{
				if ( m_AvailableAssignees == null )
				{
					// Built on first read from the transfer model's shareholders, so Model and its
					// transfer model must be set before this is bound.
					m_AvailableAssignees = new ListCollectionView( Model.TranferModel.AvailableShareholders );
					m_AvailableAssignees.Filter = ( x ) =>
					{
						// Each item is a Tuple whose first value is the shareholder id. A
						// shareholder is hidden when it is already assigned on this certificate or
						// is the transferror.
						var assigneeId = ( x as Tuple<int, string> ).Item1;

						return !Model.Assignees.Any( y => y.AssigneeId == assigneeId ) && assigneeId != Model.TranferModel.TransferrorId;
					};
				}

				return m_AvailableAssignees;
			}
		}
	}
}
