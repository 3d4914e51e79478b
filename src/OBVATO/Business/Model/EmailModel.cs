/*
 * Wraps an Email as a bindable model whose setters write through to it and raise a change
 * notification only when the value actually differs. The Email is read lazily from the base Data
 * and cached. DetachData drops that cache, so the next read picks up whatever Data is attached
 * next.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
	public class EmailModel : BusinessObjectModel , IRankableObject
	{
		#region Constructor

		public EmailModel(Email email)
			: base(email)
		{	
		}

		#endregion

		#region Properties

		public string ListTypeName
		{
			get
			{
				return Email.ListTypeName;
			}
		}

		public LocalizableString Type
		{
			get
			{
				return Email.Type;
			}
			set
			{
				if (Email.Type != value)
				{
					Email.Type = value;
					NotifyPropertyChanged("Type");
				}
			}
		}

		public string Address
		{
			get
			{
				return Email.Address;
			}
			set
			{
				if (Email.Address != value)
				{
					Email.Address = value;
					NotifyPropertyChanged("Address");
				}
			}
		}
		#endregion

		#region IRankableObject
		public int Rank
		{
			get
			{
				return Email.Rank;
			}
			set
			{
				if (Email.Rank != value)
				{
					Email.Rank = value;
					NotifyPropertyChanged("Rank");
				}
			}
		}
		#endregion

		#region BusinessObjectModel Members

		protected override void AttachData()
		{
 			base.AttachData();
			NotifyPropertyChanged(null);
		}

		protected override void DetachData()
		{
 			base.DetachData();
			m_Email = null;
		}
		#endregion

		#region protected & internal members

		internal Email Email
		{
			get
			{
				if (m_Email == null)
				{
					// The as cast leaves the cache null if Data is not an Email, so the lookup is
					// retried on every access until it succeeds.
					m_Email = Data as Email;
				}
				return m_Email;
			}
		}
		#endregion

		#region private Members

		private Email m_Email;		

		#endregion
	}
}
