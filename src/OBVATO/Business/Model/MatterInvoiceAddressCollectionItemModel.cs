/*
 * Wraps one matter invoice address row for editing. The chosen intervenor and address are kept
 * only as ids on the row, and the intervenor, its currently alive addresses and the chosen address
 * are loaded lazily and cached. Changing IntervenorId drops all three caches, while changing
 * AddressId drops only the address, so the next read resolves them again. Ids that no longer
 * resolve are reset to 0 on the row during that read. The AddressId validation rule reports an
 * error whenever no address resolves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Classes;

namespace OBVATO.Business.Model
{
	public class MatterInvoiceAddressCollectionItemModel : ValidableObjectModel
	{
		private IEnumerable<Address> m_AvailableAddresses;
        private Intervenor m_Intervenor;
		private Address m_Address;
        private FeeImposition m_FeeImposition;

		public MatterInvoiceAddressCollectionItemModel(Context context, MatterInvoiceAddress invoiceAddress)
		{
			InvoiceAddress = invoiceAddress;
			Context = context;
		}

		public Context Context { get; set; }

		/// <summary>
		/// Clearing the caches does not clear the row's AddressId. The next Address read looks that
		/// id up among the new intervenor's addresses and resets it to 0 if it is not there.
		/// </summary>
		public int? IntervenorId 
		{
			get { return InvoiceAddress.IntervenorId; }
			set 
			{
				if (InvoiceAddress.IntervenorId != value)
				{
					InvoiceAddress.IntervenorId = value;
					m_Intervenor = null;
					m_AvailableAddresses = null;
					m_Address = null;
					NotifyPropertyChanged();
					NotifyPropertyChanged("AvailableAddresses");
					NotifyPropertyChanged("FormatedAddress");
				}
			}
		}

		public string IntervenorName
		{
			get { return Intervenor != null && Intervenor.Actor != null ? Intervenor.Actor.DisplayName : string.Empty; }
		}

		public int? AddressId 
		{
			get { return InvoiceAddress.AddressId; }
			set 
			{
				if (InvoiceAddress.AddressId != value)
				{
					InvoiceAddress.AddressId = value;
					m_Address = null;
					NotifyPropertyChanged("AddressId");
					NotifyPropertyChanged("FormatedAddress");
				}
			}
		}

		public string FormatedAddress
		{
			get { return Address != null ? Address.FormatedAddress : string.Empty; }
		}

		public IEnumerable<Address> AvailableAddresses
		{
			get
			{
				if (m_AvailableAddresses == null && Intervenor != null && Intervenor.Actor != null)
				{
					// Where is deferred, so IsAlive is tested against the clock at each
					// enumeration, not once when the cache is filled.
					m_AvailableAddresses = Intervenor.Actor.Addresses.Where(x => x.IsAlive(DateTime.Now));
				}

				return m_AvailableAddresses;
			}
		}

		public bool IsIntervenorValid()
		{
            // The roles that the collection's AvailableIntervenors offers count here.
            return Intervenor != null && Intervenor.Classifications.Any(x => x.ClassificationItem != null && (x.ClassificationItem.SystemId == IntervenorRoleSystemIds.Client || x.ClassificationItem.SystemId == IntervenorRoleSystemIds.Supplier || x.ClassificationItem.SystemId == IntervenorRoleSystemIds.ClientRespondant || x.ClassificationItem.SystemId == IntervenorRoleSystemIds.FacturedToPerson));
		}

		internal MatterInvoiceAddress InvoiceAddress { get; set; }

       /// <summary>
       /// A null or 0 id means no intervenor. If the creator returns null, the id is written back
       /// as 0 directly on the row, without change notification, so later reads stop retrying.
       /// </summary>
       protected Intervenor Intervenor
        {
            get
            {
                if (m_Intervenor == null && InvoiceAddress.IntervenorId.HasValue && InvoiceAddress.IntervenorId.Value != 0)
                {
                    m_Intervenor = Singleton<IntervenorCreator>.Instance.Create(InvoiceAddress.IntervenorId.Value, Context);

                    if (m_Intervenor == null)
                    {
                        InvoiceAddress.IntervenorId = 0;
                    }
                }

                return m_Intervenor;
            }
        }

		protected Address Address
		{
			get
			{
				// Example: AddressId 12 with alive addresses 10 and 11 gives null, so AddressId
				// becomes 0, which ValidateAddress then reports as an error.
				if (m_Address == null && InvoiceAddress.AddressId.HasValue && InvoiceAddress.AddressId.Value != 0)
				{
					m_Address = AvailableAddresses != null ? AvailableAddresses.FirstOrDefault(x => x.Id == InvoiceAddress.AddressId.Value) : null;

					if (m_Address == null)
					{
						InvoiceAddress.AddressId = 0;
					}
				}

				return m_Address;
			}
		}

		protected override void InitializeValidationManager()
		{
			base.InitializeValidationManager();

            ValidationManager.Register("AddressId", this.ValidateAddress);
		}

		private void ValidateAddress(ValidationResult result)
		{
			if (Address == null)
			{
				result.ErrorMessage = CoreStrings.ErrorAddressNotDefined;
			}
		}

	}
}
