/*
 * Exposes a supplier record and its owning actor as a bindable model for editing. Most properties
 * read and write the SupplierBO held in the base Data and raise change notifications. Lookups such
 * as names, address text, currency, tax classification, emails and classifications are built
 * lazily and cached in private fields, some of which DetachData clears. The number switches
 * between a manual value and automatic numbering previewed through PeekNumber. Tax registration
 * numbers live in a dictionary on the supplier and in an observable list; list edits are written
 * back to the dictionary, and choosing a tax group classification rebuilds both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using System.Collections.ObjectModel;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
	public class SupplierModel : BusinessObjectModel, IActorMatterCard
	{
		#region Constructor

		public SupplierModel(SupplierBO supplierMetaData, Actor actor)
			: base(supplierMetaData)
		{
			// The actor is required: ActorName, ActorAddresses, Emails and AllowDelete all read it
			// without a null check.
			Debug.Assert(actor != null);
			m_Actor = actor;
			
			//Initialisation TaxesAndNumbers
			m_TaxesAndNumbers = new ObservableItemCollection<TaxAndNumber>();
			// Stored numbers are keyed by tax id; each key is turned into a Tax, and entries for
			// the no-tax system id stay in the dictionary but are not added to the list.
			if (Supplier.TaxesAndNumbers.Count > 0)
			{
				foreach (var item in Supplier.TaxesAndNumbers)
				{
					TaxAndNumber taxAndNumber = new TaxAndNumber();
					taxAndNumber.Tax = (Tax)Singleton<TaxCreator>.Instance.Create(item.Key, Context);
					taxAndNumber.Number = item.Value;
					if (taxAndNumber.Tax.SystemId != TaxSystemId.NoTax) this.TaxesAndNumbers.Add(taxAndNumber);
				}
				// The list built above was assigned straight to the field, so the handler is
				// attached here; in the else branch it is attached by the TaxesAndNumbers setter
				// inside ResetTaxesAndNumbers.
				this.TaxesAndNumbers.CollectionItemModified += new CollectionItemModifiedEventHandler(m_TaxesAndNumbers_CollectionItemModified);
			}
			else
				ResetTaxesAndNumbers();

			//Initialisation du numéro
			if (String.IsNullOrEmpty(supplierMetaData.Number))
				AutomaticNumbering = true;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Obtient le nom du fournisseur. 
		/// </summary>
		/// <value>Le nom du fournisseur.</value>
		public string ActorName
		{
			get { return Actor.DisplayName; }
		}

		public IEnumerable<Address> ActorAddresses
		{
			// Keeps the addresses with no end value, plus the one currently chosen as
			// corresponding address even if it has ended, so an existing choice still appears.
			get { return from x in m_Actor.Addresses where x.Id == Supplier.CorrespondingAddressId || !x.End.HasValue select x; }
		}

		public string Number
		{
			get
			{
				// With no stored number the getter shows the previewed next number instead.
				if (String.IsNullOrEmpty(Supplier.Number))
					return PeekNumber;
				return Supplier.Number;
			}
			set
			{
				if (Supplier.Number != value)
				{
					// Clearing the field or typing the previewed value both mean automatic
					// numbering. For example, with a preview of 12, typing 12 stores null and sets
					// AutomaticNumbering, while the getter keeps showing 12.
					if (String.IsNullOrEmpty(value) || value == PeekNumber)
					{
						Supplier.Number = null;
						AutomaticNumbering = true;
					}
					else
					{
						Supplier.Number = value;
						AutomaticNumbering = false;
					}

					NotifyPropertyChanged("Number");
				}
			}
		}

		public string PeekNumber
		{
			get
			{
				// Fetched once for unsaved data and cached; for saved data it stays null unless
				// assigned.
				if (m_PeekNumber == null && Data.IsNew)
				{
					m_PeekNumber = BTNumberExpression.Get("Fournisseur", Context, null).PeekNextNumber();
				}
				return m_PeekNumber;
			}
			set
			{
				if (m_PeekNumber != value)
				{
					m_PeekNumber = value;
					NotifyPropertyChanged("PeekNumber");

					// When no number is stored, the getter returns the preview, so this test is
					// true. Assigning null then goes through the Number setter, which stores null
					// and marks automatic numbering if a different value was stored.
					if (Number == PeekNumber)
					{
						Number = null;
					}
				}
			}
		}

		public bool AutomaticNumbering
		{
			get
			{
				return m_AutomaticNumbering;
			}
			set
			{
				if (m_AutomaticNumbering != value)
				{
					m_AutomaticNumbering = value;
					NotifyPropertyChanged("AutomaticNumbering");
				}
			}
		}

		public int? ResponsibleId
		{
			get
			{
				return Supplier.ResponsibleId;
			}
			set
			{
				if (Supplier.ResponsibleId != value)
				{
					Supplier.ResponsibleId = value;
					// Dropping the cached name makes the next ResponsibleName read look up the new
					// actor. Both properties are announced so bindings refresh.
					m_ResponsibleName = null;
					NotifyPropertyChanged("ResponsibleId");
					NotifyPropertyChanged("ResponsibleName");
				}
			}
		}

		public string ResponsibleName
		{
			get
			{
				// An id of 0 is treated like no responsible. A lookup returning null leaves the
				// cache null, so it is retried on the next read.
				if (m_ResponsibleName == null && ResponsibleId.HasValue && ResponsibleId.Value != 0)
				{
					Actor responsibleActor = Singleton<ActorCreator>.Instance.Create(ResponsibleId.Value, Context);
					if (responsibleActor != null)
					{
						m_ResponsibleName = responsibleActor.DisplayName;
					}
				}
				return m_ResponsibleName;
			}
			set
			{
				if (m_ResponsibleName != value)
				{
					m_ResponsibleName = value;
					NotifyPropertyChanged("ResponsibleName");
				}
			}
		}

		public int? ResponsibleEmployeeId
		{
			get
			{
				if (ResponsibleId == null)
					return null;

				// A lookup result of 0 is mapped to null, the same as having no responsible at
				// all.
				int employeeId = BTEmployee.GetEmployeeIdFromActorId(ResponsibleId.Value, Context);
				if (employeeId == 0)
					return null;

				return employeeId;
			}
		}

		public int? RespondentId
		{
			get
			{
				return Supplier.RespondentId;
			}
			set
			{
				if (Supplier.RespondentId != value)
				{
					Supplier.RespondentId = value;
					// Same cache reset as for the responsible, so RespondentName is looked up
					// again.
					m_RespondentName = null;
					NotifyPropertyChanged("RespondentId");
					NotifyPropertyChanged("RespondentName");
				}
			}
		}

		public string RespondentName
		{
			get
			{
				if (m_RespondentName == null && RespondentId.HasValue && RespondentId.Value != 0)
				{
					Actor respondentActor = Singleton<ActorCreator>.Instance.Create(RespondentId.Value, Context);
					if (respondentActor != null)
					{
						m_RespondentName = respondentActor.DisplayName;
					}
				}
				return m_RespondentName;
			}
			set
			{
				if (m_RespondentName != value)
				{
					m_RespondentName = value;
					NotifyPropertyChanged("RespondentName");
				}
			}
		}

		public Address CorrespondingAddressRef
		{
			get
			{
				if (Supplier.CorrespondingAddressRef == null)
				{
					// Resolved from the filtered address list and stored on the supplier. If the
					// id matches no address, it stays null and the search reruns on each read.
					Supplier.CorrespondingAddressRef = ActorAddresses.FirstOrDefault(x => x.Id == Supplier.CorrespondingAddressId);
				}

				return Supplier.CorrespondingAddressRef;
			}
			set
			{
				if (Supplier.CorrespondingAddressRef != value)
				{
					// The id and reference are kept in step, the cached address text is dropped,
					// and the data object is told its metadata changed.
					Supplier.CorrespondingAddressId = value == null ? (int?) null : value.Id;
					Supplier.CorrespondingAddressRef = value;
					NotifyPropertyChanged("CorrespondingAddressRef");

					m_CorrespondingAddressValue = null;
					NotifyPropertyChanged("CorrespondingAddress");

					Data.NotifyPropertyChanged("MetaDataObject");

					NotifyPropertyChanged("CanSelectTaxGroupClassification");
				}
			}
		}

		public string CorrespondingAddress
		{
			get
			{
				if (m_CorrespondingAddressValue == null)
				{
					if (CorrespondingAddressRef != null)
					{
						// The text stays null while no address is chosen, so it is recomputed on
						// every read until one is.
						m_CorrespondingAddressValue = CorrespondingAddressRef.FormatedAddress;
					}
				}
				return m_CorrespondingAddressValue;
			}
		}

		public EmailRefCollectionModel Emails
		{
			get
			{
				if (m_Emails == null)
				{
					// Built once per supplier: stored ids are matched against the actor's emails,
					// and ids with no match are dropped without notice.
					if (Supplier.EmailsRef == null)
					{
						if (Supplier.EmailIds != null)
						{
							ObservableCollection<Email> emails = new ObservableCollection<Email>();
							foreach (int emailId in Supplier.EmailIds)
							{
								Email email = Actor.Emails.FirstOrDefault( x => x.Id == emailId);
								if(email != null)
								{
									emails.Add(email);
								}
							}
							Supplier.EmailsRef = emails;
						}
						else
						{
							Supplier.EmailsRef = new ObservableCollection<Email>();
						}

						// Attached only when the list is first built; any later change to it marks
						// the supplier metadata as changed.
						Supplier.EmailsRef.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(emailIds_CollectionChanged);
					}

					// The actor's emails are the source, so an email removed from the actor also
					// leaves this list.
					m_Emails = new EmailRefCollectionModel(Supplier.EmailsRef, Actor.Emails);
				}
				return m_Emails;
			}
		}

		void emailIds_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			Data.NotifyPropertyChanged("MetaDataObject");
		}

		public List<ClassificationItem> TaxGroupClassificationAvailable
		{
			get
			{
				// Loaded using the classification id at first read; later changes to that id do
				// not refresh this list.
				if (m_TaxGroupClassificationAvailable == null) m_TaxGroupClassificationAvailable = BTTax.GetAvailableTaxGroupClassification(Context, TaxGroupClassificationId);
				return m_TaxGroupClassificationAvailable;
			}
		}

		public ClassificationItem TaxGroupClassificationSelected
		{
			get
			{
				// TaxGroupClassificationId > 0 is false for null, so a missing id leaves the
				// selection null.
				if (m_TaxGroupClassificationSelected == null && TaxGroupClassificationId > 0)
					m_TaxGroupClassificationSelected = Singleton<ClassificationItemCreator>.Instance.Create(TaxGroupClassificationId.Value, Context);

				return m_TaxGroupClassificationSelected;
			}
			set
			{
				if (m_TaxGroupClassificationSelected != value)
				{
					m_TaxGroupClassificationSelected = value;
					// Writes the id and, for a non-null choice, rebuilds the tax numbers before
					// the selection change is raised.
					UpdateTaxGroupClassification(value);
					NotifyPropertyChanged("TaxGroupClassificationSelected");
				}
			}
		}

		public int? TaxGroupClassificationId
		{
			get
			{
				return Supplier.TaxGroupClassificationItemId;
			}
		}

		public bool UseOfficeTax
		{
			get
			{
				return Supplier.UseOfficeTax;
			}
			set
			{
				if (Supplier.UseOfficeTax != value)
				{
					Supplier.UseOfficeTax = value;
					NotifyPropertyChanged("UseOfficeTax");
				}
			}
		}

		public ObservableItemCollection<TaxAndNumber> TaxesAndNumbers
		{
			get
			{
				// Assigning through the setter makes sure the modification handler is attached to
				// the new list.
				if (m_TaxesAndNumbers == null) TaxesAndNumbers = new ObservableItemCollection<TaxAndNumber>();
				return m_TaxesAndNumbers;
			}
			set
			{
				if (m_TaxesAndNumbers != value)
				{
					// Unsubscribing from the old list first keeps edits in a replaced list from
					// being written back.
					if (m_TaxesAndNumbers != null) m_TaxesAndNumbers.CollectionItemModified -= m_TaxesAndNumbers_CollectionItemModified;
					m_TaxesAndNumbers = value;
					if (m_TaxesAndNumbers != null) m_TaxesAndNumbers.CollectionItemModified += m_TaxesAndNumbers_CollectionItemModified;
					NotifyPropertyChanged("TaxesAndNumbers");
				}
			}
		}

		private void m_TaxesAndNumbers_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
		{
			TaxAndNumber modifiedItem = e.ModifiedItem as TaxAndNumber;
			if (modifiedItem != null)
			{
				// The dictionary entry is found by the edited item's tax id and its number
				// replaced before the metadata change is raised.
				KeyValuePair<int, string> taxAndNumber = Supplier.TaxesAndNumbers.FirstOrDefault(x => x.Key == modifiedItem.Tax.Id);

				Supplier.TaxesAndNumbers[taxAndNumber.Key] = modifiedItem.Number;

				Data.NotifyPropertyChanged("MetaDataObject");
			}
		}

		public CurrencyCollection Currencies
		{
			get
			{
				if (m_Currencies == null)
				{
					m_Currencies = new CurrencyCollection(Context);
					// Only active currencies are loaded, once per model.
					m_Currencies.Load(new Criterion(BusinessEntity.Currency, CurrencyAttributes.IsActive, true, Criterion.Operators.Equal));
				}
				return m_Currencies;
			}
		}

		public Currency CurrencyRef
		{
			get
			{
				// CurrencyId > 0 is false for null, so a supplier without a currency id gets no
				// reference; a found one is cached.
				if (m_CurrencyRef == null && Supplier.CurrencyId > 0)
					m_CurrencyRef = Singleton<CurrencyCreator>.Instance.Create(Supplier.CurrencyId.Value, Context);

				return m_CurrencyRef;
			}
			set
			{
				if (m_CurrencyRef != value)
				{
					m_CurrencyRef = value;
					NotifyPropertyChanged("CurrencyRef");

					// The cached reference and the stored id are kept in step; clearing the
					// reference also clears the id.
					if (m_CurrencyRef != null)
						Supplier.CurrencyId = m_CurrencyRef.Id;
					else
						Supplier.CurrencyId = null;
				}
			}
		}

		public GLAccount GLAccountRef
		{
			get
			{
				// Not cached: each read creates the account again, and GLAccountDescription reads
				// it twice.
				if (!Supplier.GLAccountId.HasValue) return null;
				else return Singleton<GLAccountCreator>.Instance.Create(Supplier.GLAccountId.Value, Context);
			}
		}

		public string GLAccountNumber
		{
			get
			{
				// Both text properties return an empty string when no account id is set.
				return Supplier.GLAccountId.HasValue ? GLAccountRef.Number : String.Empty;
			}
		}

		public string GLAccountDescription
		{
			get
			{
				return Supplier.GLAccountId.HasValue ? GLAccountRef.Number + " - " + GLAccountRef.Name : String.Empty;
			}
		}

		public int? GLAccountId
		{
			get
			{
				return Supplier.GLAccountId;
			}

			set
			{
				if (Supplier.GLAccountId != value)
				{
					Supplier.GLAccountId = value;
					// Only the derived text properties are announced; GLAccountId itself raises no
					// change notification.
					NotifyPropertyChanged("GLAccountNumber");
					NotifyPropertyChanged("GLAccountDescription");
				}
			}
		}

		public string PaymentReference
		{
			get
			{
				return Supplier.PaymentReference;
			}
			set
			{
				if (Supplier.PaymentReference != value)
				{
					Supplier.PaymentReference = value;
					NotifyPropertyChanged("PaymentReference");
				}
			}
		}

		public bool CanSelectTaxGroupClassification
		{
			get { return true; }
		}


		public bool AllowDelete
		{
			get
			{
				if (m_AllowDelete == null)
				{
					// A new supplier can always be deleted. Otherwise, indexed matters linked to
					// the actor are counted using criteria from
					// BuildIndexedMatterIncludeTypeCriteria with the argument 14. Deletion is
					// allowed only when the count is zero, and the result is cached for the
					// model's life.
					if (IsNew) m_AllowDelete = true;
					else
					{
						IndexedMatterCollection indexedMatters = new IndexedMatterCollection(Context);
						Criteria criteria = new Criteria();
						criteria.Add(new Criterion(IndexedDataEntity.IndexedMatter, IndexedMatterAttributes.ActorId, m_Actor.Id));
						ICriteria includeCriteria = BTMatter.BuildIndexedMatterIncludeTypeCriteria(criteria, Context, 14);

						m_AllowDelete = ((BusinessObjectCollection<IndexedObject<Matter>>)indexedMatters).QueryCount(includeCriteria) == 0;
					}
				}

				return m_AllowDelete.GetValueOrDefault();
			}
		}

		public bool AllowChangeNumber
		{
			// The number may be changed under exactly the same condition as deletion.
			get { return this.AllowDelete; }
		}

		public ClassificationItemLinkCollectionModel Classifications
		{
			get
			{
				if (m_Classifications == null)
				{
					m_Classifications = new ClassificationItemLinkCollectionModel(Supplier.Classifications);
				}
				return m_Classifications;
			}
		}

		#endregion

		#region BusinessObjectModel Members

		protected override void AttachData()
		{
			base.AttachData();
			// A null property name signals that every property changed, so bindings re-read all
			// values once new data is attached.
			NotifyPropertyChanged(null);
		}

		protected override void DetachData()
		{
			base.DetachData();			

			// Only the name, address text and email caches are cleared; the other cached lookups
			// survive detaching.
			m_ResponsibleName = null;
			m_RespondentName = null;
			m_CorrespondingAddressValue = null;
			m_Emails = null;		
		}

		public override Status Save()
		{
			// Reading Emails builds the list if needed; the stored ids then follow its current
			// content and order.
			Supplier.EmailIds = (from x in this.Emails select x.Id).ToList();

			Status saveStatus = base.Save();
			return saveStatus;
		}

		public override Status Delete()
		{
			Status deleteStatus = base.Delete();
			return deleteStatus;
		}

		protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
		{
			// Classification errors are appended after the base errors, each prefixed with this
			// bullet indentation.
			string indentation = "      • ";

			base.FillErrorMsg(errors, errorLevel);

			errors.Add(Classifications.GetCollectionErrorMsg(Classifications.Name, indentation, errorLevel));
		}

		public override bool IsValid()
		{
			bool isValid = base.IsValid();

			// The classifications are checked even when the base validation has already failed.
			if (!Classifications.IsValid()) { isValid = false; }

			return isValid;
		}
		#endregion

		protected override void InitializeValidationManager()
		{
			// Number is the only registered field, and its check is delegated to the supplier data
			// object.
			ValidationManager.Register("Number", ValidateNumber);
		}

		private void ValidateNumber(ValidationResult result)
		{
			Supplier.ValidateNumber(result);
		}

		#region Protected Members

		protected SupplierBO Supplier
		{
			get
			{
				return this.Data as SupplierBO;
			}
		}

		protected Actor Actor
		{
			get
			{
				return m_Actor;
			}
		}

		protected TaxGroup TaxGroup
		{
			get
			{
				if (TaxGroupClassificationSelected == null) return null;
				return BTTax.GetTaxGroup(TaxGroupClassificationSelected, GetTaxGroupDivision(), Context);
			}
		}

		private void ResetTaxesAndNumbers()
		{
			// The old dictionary is kept so numbers already entered carry over for taxes that
			// remain in the new group.
			var OldTaxesAndNumbers = Supplier.TaxesAndNumbers;
			Supplier.TaxesAndNumbers = new Dictionary<int, string>();

			//Test si Category est selectionne
			if (TaxGroupClassificationSelected == null)
			{
				// With no classification selected, the list is emptied and the dictionary stays
				// empty.
				TaxesAndNumbers = new ObservableItemCollection<TaxAndNumber>();
			}
			else
			{
				ObservableItemCollection<TaxAndNumber> taxes = new ObservableItemCollection<TaxAndNumber>();
				if (TaxGroup != null)
				{
					foreach (var tax in TaxGroup.Taxes.Where(x => x.Tax.SystemId != TaxSystemId.NoTax))
					{
						string number = "";
						// TryGetValue sets number to null when the tax had no earlier entry, so
						// new taxes start with a null number.
						OldTaxesAndNumbers.TryGetValue(tax.Tax.Id, out number);
						taxes.Add(new TaxAndNumber() { Tax = tax.Tax, Number = number });
						Supplier.TaxesAndNumbers.Add(tax.Tax.Id, number);
					}
				}
				// Assigning through the property moves the modification handler onto the new list.
				TaxesAndNumbers = taxes;
			}
		}

		private void UpdateTaxGroupClassification(ClassificationItem newClassification)
		{
			if (newClassification == null)
			{
				// Clearing the selection only clears the id; the existing tax numbers are left
				// unchanged.
				Supplier.TaxGroupClassificationItemId = null;
			}
			else
			{
				Supplier.TaxGroupClassificationItemId = newClassification.Id;
				NotifyPropertyChanged("TaxGroup");
				ResetTaxesAndNumbers();
			}
		}

		private Division GetTaxGroupDivision()
		{
			Division taxGroupDivision = null;
			// Unless office tax is chosen, the division comes from the corresponding address if it
			// is North American, else from the actor's first North American address.
			if (!UseOfficeTax) //Taux du donneur d'ordre - correspondance
			{
				if (Supplier.CorrespondingAddressRef != null && Supplier.CorrespondingAddressRef is NorthAmericanAddress)
				{
					taxGroupDivision = (Supplier.CorrespondingAddressRef as NorthAmericanAddress).Division;
				}
				if (taxGroupDivision == null && Supplier.Actor != null && Supplier.Actor.Addresses.OfType<NorthAmericanAddress>().Any())
				{
					taxGroupDivision = Supplier.Actor.Addresses.OfType<NorthAmericanAddress>().FirstOrDefault().Division;
				}
			}

			bool isNotTaxableInUS = false;
			// A US division, or none found, falls back to the office division from GetTaxDivision.
			// For example, with UseOfficeTax true the division stays null here, so the office
			// division is always used.
			if (taxGroupDivision != null && taxGroupDivision.Country.Abbreviation == "US") isNotTaxableInUS = true;
			if (taxGroupDivision == null) isNotTaxableInUS = true;

			if (isNotTaxableInUS) //Taux provincial du bureau
			{
				taxGroupDivision = BTTax.GetTaxDivision(Context, null);
			}

			return taxGroupDivision;
		}
		#endregion

		#region Private members
		private string m_PeekNumber;
		private bool m_AutomaticNumbering;

		private List<ClassificationItem> m_TaxGroupClassificationAvailable;
		private ClassificationItem m_TaxGroupClassificationSelected;

		private ObservableItemCollection<TaxAndNumber> m_TaxesAndNumbers;

		private CurrencyCollection m_Currencies;
		private Currency m_CurrencyRef;

		/// <summary>
		/// Null means deletion has not been checked yet.
		/// </summary>
		private bool? m_AllowDelete;

		private ClassificationItemLinkCollectionModel m_Classifications;

		private Actor m_Actor;
		private EmailRefCollectionModel m_Emails;
		private string m_ResponsibleName;
		private string m_RespondentName;

		private string m_CorrespondingAddressValue;

		#endregion
	}
}
