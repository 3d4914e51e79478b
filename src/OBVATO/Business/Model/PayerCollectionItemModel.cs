/*
 * Wraps one matter intervenor as a payer row: its actor name, its share of the ledger as a percent
 * or amount, whether it is included, its chosen address and an optional respondent actor. Ledger
 * values live in per-intervenor metadata, which MetaData loads lazily and, when missing, creates
 * with the billing address. Several derived values (addresses, formatted address, respondent actor
 * and reference, client flag) are cached in fields and cleared when what they depend on changes.
 * DetachData drops the intervenor and metadata caches so they are read again from new data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Errors;
using OBVATO.Core.MetaData;

using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
	public class PayerCollectionItemModel : BusinessObjectModel
	{
		private IEnumerable<Address> m_AvailableAddresses;
		private Address m_CorrespondingAddressRef;
		private string m_CorrespondingAddressValue;
		private string m_RepondantReferenceNumber;
		private Actor m_RepondantActorRef;
		private bool? m_IsClient;
		private string m_ReferenceNumber;
		private Intervenor m_Intetevenor;
		private IntervenorLedgerBaseMetaData m_MetaData;

		public PayerCollectionItemModel(Intervenor intervenor)
			: base(intervenor)
		{
		}

		/// <summary>
		/// Sort order for payers: clients come first, then display name within each group, e.g.
		/// client "Zed" sorts before non-client "Abe".
		/// </summary>
		public static int CompareMethod(PayerCollectionItemModel x, PayerCollectionItemModel y)
		{
			bool xIsClient = x.Intervenor.HasRole(IntervenorRoleSystemIds.Client);
			bool yIsClient = y.Intervenor.HasRole(IntervenorRoleSystemIds.Client);

			// string.CompareTo compares using the current culture.
			if (xIsClient == yIsClient) return x.Name.CompareTo(y.Name);

			return xIsClient ? -1 : 1;
		}

		public void RefreshActor()
		{
			Actor theActor = Intervenor.Actor;
			if (theActor != null)
			{
				theActor.Refresh();
				// Refreshing the actor may change its display name, so listeners are told to
				// re-read Name.
				this.NotifyPropertyChanged("Name");
			}
		}

		public string Name
		{
			get
			{
				Actor theActor = Intervenor.Actor;

				return theActor != null ? theActor.DisplayName : string.Empty;
			}
		}

		public int ActorId
		{
			get { return Intervenor.ActorId; }
			set
			{
				if (Intervenor.ActorId != value)
				{
					Intervenor.ActorId = value;
					// A different actor has different addresses, so the cached list is dropped and
					// rebuilt on the next read.
					m_AvailableAddresses = null;
					NotifyPropertyChanged("AvailableAddresses");
					NotifyPropertyChanged("ActorId");
					NotifyPropertyChanged("Name");

				}
			}
		}

		public decimal? LedgerPercentValue
		{
			get { return MetaData.InvoicePercentValue; }
			set
			{
				if (MetaData.InvoicePercentValue != value)
				{
					MetaData.InvoicePercentValue = value;
					NotifyPropertyChanged("LedgerPercentValue");
				}
			}
		}

		public decimal? LedgerAmountValue
		{
			get { return MetaData.InvoiceAmountValue; }
			set
			{
				if (MetaData.InvoiceAmountValue != value)
				{
					MetaData.InvoiceAmountValue = value;
					NotifyPropertyChanged("LedgerAmountValue");
				}
			}
		}

		public bool IsIncluded
		{
			get
			{
				return MetaData.IsIncluded; ;
			}
			set
			{
				if (MetaData.IsIncluded != value)
				{
					MetaData.IsIncluded = value;
					NotifyPropertyChanged("IsIncluded");
				}
			}
		}

		public IEnumerable<Address> AvailableAddresses
		{
			get
			{

                if (m_AvailableAddresses == null)
                {
                    // The LINQ query is deferred, so the expiry filter runs each time the sequence
                    // is enumerated, not once when it is cached.
                    m_AvailableAddresses =  Intervenor.Actor.Addresses.Where(x => !x.IsExpired);
                }
				return m_AvailableAddresses;
			}
		}

		public Address CorrespondingAddressRef
		{
			get { return m_CorrespondingAddressRef; }
			set
			{
				if (m_CorrespondingAddressRef != value)
				{
					m_CorrespondingAddressRef = value;
					NotifyPropertyChanged("CorrespondingAddressRef");
					// Clears the cached formatted text so CorrespondingAddress rebuilds it. The
					// choice is then mirrored into the metadata as an address id, with 0 for none.
					m_CorrespondingAddressValue = null;
					NotifyPropertyChanged("CorrespondingAddress");
					// Before the metadata is loaded, only the model field changes; MetaData later
					// sets it from the stored AddressId while the field is still null.
					if (m_MetaData != null)
					{
						if (value != null) m_MetaData.AddressId = value.Id;
						else m_MetaData.AddressId = 0;
					}

				}
			}
		}

		public string CorrespondingAddress
		{
			get
			{
				// A null reference leaves the cache null, so the lookup is retried on each read
				// until an address is chosen.
				if (m_CorrespondingAddressValue == null)
				{
					if (CorrespondingAddressRef != null)
					{
						m_CorrespondingAddressValue = CorrespondingAddressRef.FormatedAddress;
					}
				}

				return m_CorrespondingAddressValue;
			}
		}

		public int? RepondantActorId
		{
			get { return MetaData.RepondantActorId; }
			set
			{
				if (MetaData.RepondantActorId != value)
				{
					MetaData.RepondantActorId = value;
					// Drops the cached actor and reference number so they are loaded again for the new id.
					m_RepondantActorRef = null;
					m_RepondantReferenceNumber = null;
					this.NotifyPropertyChanged("RepondantActorId");

				}
			}
		}

		public string RepondantActorName
		{
			get { return RepondantActorRef != null ? RepondantActorRef.DisplayName : null; }
		}

		public string RepondantReferenceNumber
		{
			get
			{
				// The reference number is looked up once and then cached until RepondantActorId
				// changes.
				if (Intervenor != null && string.IsNullOrEmpty(m_RepondantReferenceNumber) && RepondantActorId.HasValue)
				{
					m_RepondantReferenceNumber = BTIntervenor.GetIntervenorReferenceNumber(Context, RepondantActorId.Value, Intervenor.MatterId);
				}

				return m_RepondantReferenceNumber;
			}
		}

		public Actor RepondantActorRef
		{
			get
			{
				if (m_RepondantActorRef == null && RepondantActorId.HasValue)
				{
					m_RepondantActorRef = Singleton<ActorCreator>.Instance.Create(RepondantActorId.Value, Context);
				}

				return m_RepondantActorRef;
			}
		}

		public bool IsClient
		{
			get
			{
				if (Intervenor != null && !m_IsClient.HasValue)
				{
					m_IsClient = Intervenor.HasRole(IntervenorRoleSystemIds.Client);
				}

				// With no intervenor the flag stays unset and false is returned.
				return m_IsClient.GetValueOrDefault();
			}
		}

        public string ReferenceNumber
        {
            get
            {
                // An empty reference is re-read from the intervenor on every access; a non-empty
                // one is cached.
                if (Intervenor != null && string.IsNullOrEmpty(m_ReferenceNumber))
                {
                    m_ReferenceNumber = Intervenor.ReferenceNumber;
                }
                return m_ReferenceNumber;
            }
        }

		protected override void AttachData()
		{
			base.AttachData();
			// A null property name is the usual signal that every property may have changed, which
			// fits because all values now come from new data.
			this.NotifyPropertyChanged(null);
		}

		protected override void DetachData()
		{
			base.DetachData();
			// The caches are cleared here because Intervenor and MetaData reload only when their
			// fields are null.
			m_Intetevenor = null;
			m_MetaData = null;
		}

		protected override void InitializeValidationManager()
		{
		}

		protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
		{
			base.FillErrorMsg(errors, errorLevel);
		}

		public override bool IsValid()
		{
			bool isValid = base.IsValid();

			return isValid;
		}

		internal Intervenor Intervenor
		{
			get
			{
				if (m_Intetevenor == null)
				{
					// Data is cast on first access; if it is not an Intervenor, the field stays
					// null and the cast is tried again next time.
					m_Intetevenor  = Data as Intervenor;
				}
				return m_Intetevenor;
			}
		}

		protected IntervenorLedgerBaseMetaData MetaData
		{
			get
			{
				if (m_MetaData == null)
				{
					if (Intervenor.IntervenorLedgerMetaData == null)
					{
                        // Create a default metadata object for clients/legal/favour and guaranteed
                        Intervenor.MetaDataCollection.SetMetaData<IntervenorLedgerBaseMetaData>(CreateMetaData());
					}

					// After creation, the metadata is read back from the intervenor, so both paths
					// use the same stored object.
					m_MetaData = (Intervenor.IntervenorLedgerMetaData.MetaDataObject as IntervenorLedgerBaseMetaData);

					if (CorrespondingAddressRef == null && m_MetaData.AddressId != 0)
					{
						// Restores the chosen address from the stored id. An id not found among
						// the non-expired addresses gives null, so the setter does nothing and the
						// stored id is kept.
						CorrespondingAddressRef = m_MetaData.AddressId != 0 ? AvailableAddresses.FirstOrDefault(x => x.Id == m_MetaData.AddressId) : null;
					}
				}

                return m_MetaData;
			}
		}

		private MetaData CreateMetaData()
		{
			// Builds metadata tied to this intervenor by id and class, defaulting the address to
			// the intervenor's billing address, or 0 when it has none.
			MetaData metaData = new MetaData(Context);
			metaData.ObjectId = Id;
			metaData.ObjectClassId = ClassId;

            Address address = BTIntervenor.GetIntervenorBillingAddress(Intervenor);
			metaData.MetaDataObject = new IntervenorLedgerBaseMetaData() { AddressId = address != null ? address.Id : 0 };

			// m_MetaData is still null at this point, so setting the reference only updates the
			// model; the id is already in the new metadata.
			if (address != null && CorrespondingAddressRef == null)
			{
				CorrespondingAddressRef = address;
			}

			return metaData;
		}
	}
}
