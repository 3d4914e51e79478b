/*
 * Wraps one matter invoice e-mail row for editing. The intervenor and e-mail are stored as ids on
 * the row and resolved lazily, with the e-mail chosen from all of the intervenor's actor's
 * e-mails. The To, CC and IsJZNotification flags pass straight through to the row and raise a
 * change only when the value differs. Setting IntervenorId drops the intervenor, e-mail list and
 * e-mail caches, and reads that fail to resolve reset the matching id on the row to 0. Only the
 * To/CC rule is registered here; the EmailId rule is attached by the owning collection, which
 * needs the sibling items.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.Types;
using OBVATO.Classes;

namespace OBVATO.Business.Model
{
	public class MatterInvoiceEmailCollectionItemModel : ValidableObjectModel
	{
		private IEnumerable<Email> m_AvailableEmails;
        private Intervenor m_Intervenor;
		private Email m_Email;
		private FeeImposition m_FeeImposition;

		public MatterInvoiceEmailCollectionItemModel(Context context, MatterInvoiceEmail invoiceAddress)
		{
			InvoiceEmail = invoiceAddress;
			Context = context;
		}

		public Context Context { get; set; }

		public int? IntervenorId 
		{
			get { return InvoiceEmail.IntervenorId; }
			set 
			{
				if (InvoiceEmail.IntervenorId != value)
				{
					InvoiceEmail.IntervenorId = value;
					m_Intervenor = null;
					m_AvailableEmails = null;
					m_Email = null;
					NotifyPropertyChanged();
					NotifyPropertyChanged("EmailAddress");
				}
			}
		}

		public string IntervenorName
		{
			get { return Intervenor != null && Intervenor.Actor != null ? Intervenor.Actor.DisplayName : string.Empty; }
		}

		public int? EmailId
		{
			get { return InvoiceEmail.EmailId; }
			set
			{
				if (InvoiceEmail.EmailId != value)
				{
					InvoiceEmail.EmailId = value;
					m_Email = null;
					NotifyPropertyChanged("EmailId");
					NotifyPropertyChanged("EmailAddress");
				}
			}
		}

		public string EmailAddress
		{
			get { return Email != null ? Email.Address : string.Empty; }
		}

		public IEnumerable<Email> AvailableEmails
		{
			get
			{
				if (m_AvailableEmails == null && Intervenor != null && Intervenor.Actor != null)
				{
					// Unlike the address model, no date filter is applied, so every e-mail of the
					// actor can be chosen.
					m_AvailableEmails = Intervenor.Actor.Emails;
				}

				return m_AvailableEmails;
			}
		}

		public bool IsTo
		{
			get { return InvoiceEmail.IsTo; }
			set 
			{
				if (this.InvoiceEmail.IsTo != value)
				{
					InvoiceEmail.IsTo = value;
					NotifyPropertyChanged("IsTo");
				}
			}
		}

		public bool IsCC
		{
			get { return InvoiceEmail.IsCC; }
			set
			{
				if (this.InvoiceEmail.IsCC != value)
				{
					InvoiceEmail.IsCC = value;
					NotifyPropertyChanged("IsCC");
				}
			}
		}

		public bool IsJZNotification
		{
			get { return InvoiceEmail.IsJZNotification; }
			set
			{
				if (this.InvoiceEmail.IsJZNotification != value)
				{
					InvoiceEmail.IsJZNotification = value;
					NotifyPropertyChanged("IsJZNotification");
				}
			}
		}

		public bool IsIntervenorValid()
		{
			// Any intervenor with at least one classification that has an item passes, whatever
			// the role.
			return Intervenor != null && Intervenor.Classifications.Any(x => x.ClassificationItem != null);
		}

		internal MatterInvoiceEmail InvoiceEmail { get; set; }

       protected Intervenor Intervenor
        {
            get
            {
                if (m_Intervenor == null && InvoiceEmail.IntervenorId.HasValue && InvoiceEmail.IntervenorId.Value != 0)
                {
                    m_Intervenor = Singleton<IntervenorCreator>.Instance.Create(InvoiceEmail.IntervenorId.Value, Context);

                    if (m_Intervenor == null)
                    {
                        InvoiceEmail.IntervenorId = 0;
                    }
                }

                return m_Intervenor;
            }
        }

		internal Email Email
		{
			get
			{
				// This is internal so the collection's duplicate check can test whether the e-mail
				// resolved. An EmailId that is not among AvailableEmails is reset to 0 here,
				// without notification.
				if (m_Email == null && InvoiceEmail.EmailId.HasValue && InvoiceEmail.EmailId.Value != 0)
				{
					m_Email = AvailableEmails != null ? AvailableEmails.FirstOrDefault(x => x.Id == InvoiceEmail.EmailId.Value) : null;

					if (m_Email == null)
					{
						InvoiceEmail.EmailId = 0;
					}
				}

				return m_Email;
			}
		}

		protected override void InitializeValidationManager()
		{
			base.InitializeValidationManager();

            ValidationManager.Register("IsTo", this.ValidateIsToORCC);
		}

		private void ValidateIsToORCC(ValidationResult result)
		{
			// When the licence check passes, a row with neither To nor CC is accepted; otherwise
			// at least one of them must be set.
			if (!AllowJurisZone)
			{
				if ((!this.IsTo) && (!this.IsCC))
				{
					result.ErrorMessage = CoreStrings.ErrorEmailToAndCCNotSpecified;
				}
			}
		}

		private bool AllowJurisZone
		{
			get
			{
				// The validator is looked up in the Context on each read, so nothing is cached. A
				// missing or differently typed entry counts as not registered.
				var validator = Context["LicencingValidator"] as ILicencingValidator;
				return (validator != null && validator.IsRegistered("PBLSHDOC"));
			}
		}
	}
}
