/*
 * Holds the editable list of credit note types and a separate list of types marked for deletion.
 * Load builds one item model for each item of the credit note types classification and reads its
 * GL account ids from the links by rank. Save persists all items first, then deletes the marked
 * ones, stopping at the first non-OK status. Validation runs through a ValidationManager holding
 * ValidateCanDeleteItems and ValidateNames, and each public validation call builds and runs a new
 * manager.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
	/// <summary>Business model class which handles the credit note types collection.</summary>
	public class CreditNoteTypeCollectionModel
	{
		/// <summary>
		/// Load appends to this list without clearing it first.
		/// </summary>
		private List<CreditNoteTypeCollectionItemModel> m_Items;
		/// <summary>
		/// Entries are deleted only in Save, after every entry of Items has saved successfully.
		/// </summary>
		private List<CreditNoteTypeCollectionItemModel> m_ItemsToDelete;
		private OBVATO.Core.DataObjects.Context context = null;

		/// <summary>Initializes a new instance of the <see cref="CreditNoteTypeCollectionModel" /> class.</summary>
		/// <param name="pContext">The context.</param>
		public CreditNoteTypeCollectionModel(OBVATO.Core.DataObjects.Context pContext)
		{
			context = pContext;
			m_Items = new List<CreditNoteTypeCollectionItemModel>();
			m_ItemsToDelete = new List<CreditNoteTypeCollectionItemModel>();
		}

		/// <summary>List of items in the collection.</summary>
		/// <value>
		///   <see cref="List{CreditNoteTypeCollectionItemModel}"/>.
		/// </value>
		public List<CreditNoteTypeCollectionItemModel> Items
		{
			get
			{
				return m_Items;
			}
		}

		/// <summary>List of credit note types to delete.</summary>
		/// <value>
		///   <see cref="List{CreditNoteTypeCollectionItemModel}"/>.
		/// </value>
		public List<CreditNoteTypeCollectionItemModel> ItemsToDelete
		{
			get {
				return m_ItemsToDelete;
			}
		}

		/// <summary>Loads this instance.</summary>
		public void Load()
		{
			ClassificationDef clazz = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(context, OBVATO.Classes.ClassificationSystemIds.CreditNoteTypes, false);
			// A missing classification yields null here, and Load returns with Items unchanged.
			List<ClassificationItem> items = clazz?.Items.GetRecursiveList();
			if(items == null) return;

			foreach(var item in items)
			{
				ClassificationItemLinkCollection links = new ClassificationItemLinkCollection(context);
				OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();

				criteria.Add(new Criterion(OBVATO.Core.DataObjects.ListEntity.ClassificationItemLink, OBVATO.Core.DataObjects.ClassificationItemLinkAttributes.ClassificationItemId, item.Id), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
				criteria.Add(new Criterion(OBVATO.Core.DataObjects.ListEntity.ClassificationItemLink, OBVATO.Core.DataObjects.ClassificationItemLinkAttributes.ObjectClassId, OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.GLAccount))), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);

				// An item whose link query fails is skipped. An item with no GL links still gets a
				// model, with both account ids left at 0.
				if(links.Load(criteria) == Status.OK)
				{
					CreditNoteTypeCollectionItemModel cnt = new CreditNoteTypeCollectionItemModel(context);
					cnt.Id = item.Id;
					cnt.Name = item.Value;

					foreach(var link in links)
					{
						// Rank 1 maps to the fee account and rank 2 to the disbursement account.
						// Other ranks are ignored, and when two links share a rank the last one
						// read wins.
						if(link.Rank == 1)
						{
							cnt.CreditFeeId = link.ObjectId;
						}
						else if(link.Rank == 2)
						{
							cnt.CreditDisbursmentId = link.ObjectId;
						}
					}
					this.Items.Add(cnt);
				}
			}
		}

		/// <summary>Saves this instance.</summary>
		/// <returns></returns>
		public OBVATO.Core.DataObjects.Status Save()
		{
			OBVATO.Core.DataObjects.Status result = OBVATO.Core.DataObjects.Status.OK;
			foreach(var cnt in Items)
			{
				// The first failure ends Save, so the remaining items and all deletions are left
				// undone.
				result = cnt.Save();
				if(result != OBVATO.Core.DataObjects.Status.OK) return result;
			}

			foreach(var cnt in ItemsToDelete)
			{
				result = cnt.Delete();
				if(result != OBVATO.Core.DataObjects.Status.OK) return result;
			}

			return result;
		}

		/// <summary>Determines whether this instance is empty.</summary>
		/// <returns>
		///   <c>true</c> if this instance is empty; otherwise, <c>false</c>.
		/// </returns>
		public bool IsEmpty()
		{
			return Items.Count == 0;
		}

		/// <summary>Determines whether this instance is valid.</summary>
		/// <param name="warningHasError">if set to <c>true</c> [warning has error].</param>
		/// <returns>
		///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
		/// </returns>
		public bool IsValid(bool warningHasError = false)
		{
			ValidationResult result = new ValidationResult();

			var validationManager = InitialiseValidationManager();
			bool manager = validationManager.Validate(true);

			// With warningHasError false, a failed Validate still counts as valid when the manager
			// reports no errors.
			if(warningHasError) return manager;
			else return manager || !validationManager.HasErrors;
		}

		/// <summary>Gets the warning messages.</summary>
		/// <returns>
		///   <c>string[]</c>.
		/// </returns>
		public string[] GetWarningMessages()
		{
			ValidationManager val = InitialiseValidationManager();
			val.Validate(true);
			return val.GetWarningMessages();
		}

		/// <summary>Gets the error messages.</summary>
		/// <returns>
		///   <c>string[]</c>.
		/// </returns>
		public string[] GetErrorMessages(bool? ppa = null)
		{
			ValidationManager val = InitialiseValidationManager();

			// Returns null rather than an empty array when validation passes.
			if(!val.Validate(true)) return val.GetErrorMessages();
			else return null;
		}

		/// <summary>Validates the can delete items.</summary>
		/// <param name="result">The result.</param>
		public void ValidateCanDeleteItems(ValidationResult result)
		{
			string errorMessage = "";

			// Lists the name of each marked item that InUse reports as referenced, each on its own
			// indented line, under one error message. If none is in use, no message is set.
			if(ItemsToDelete != null && ItemsToDelete.Count > 0)
			{
				string marginedErrorMessage = "          - ";
				foreach(CreditNoteTypeCollectionItemModel item in ItemsToDelete)
				{
					if(item.InUse())
					{
						errorMessage += Environment.NewLine + marginedErrorMessage + item.Name.Value;
					}
				}
				if(!string.IsNullOrEmpty(errorMessage))
				{
					result.ErrorMessage = ModelStrings.ErrCantDeleteCreditTypes + errorMessage;
				}				
			}				
		}

		/// <summary>Validates the names.</summary>
		/// <param name="result">The result.</param>
		public void ValidateNames(ValidationResult result)
		{
			if(Items != null && !IsEmpty())
			{
				string marginedErrorMessage = "          - ";
				string errorMessage = "";

				foreach(CreditNoteTypeCollectionItemModel item in Items)
				{
					// An empty name sets the no-name error and stops the loop. A name-used list
					// gathered from earlier items still replaces that message below.
					if(string.IsNullOrEmpty(item.Name.Value))
					{
						result.ErrorMessage = ModelStrings.ErrNoNameCreditTypes;
						break;
					}

					if (item.IsNameUsed())
					{
						errorMessage += Environment.NewLine + marginedErrorMessage + item.Name.Value;
					}
				}
				if(!string.IsNullOrEmpty(errorMessage))
				{
					result.ErrorMessage = ModelStrings.ErrNameUsedCreditTypes + errorMessage;
				}
			}
		}

		/// <summary>
		/// Every public validation method calls this, so each call runs the InUse and IsNameUsed
		/// queries again.
		/// </summary>
		private ValidationManager InitialiseValidationManager(ValidationManager manager = null)
		{
			if(manager == null) manager = new ValidationManager();

			manager.Register("ValidateCanDeleteItems", ValidateCanDeleteItems);
			manager.Register("ValidateNames", ValidateNames);

			return manager;
		}
	}
}
