/*
 * Represents one credit note type, stored as an item of the credit note types classification and
 * tied to two GL accounts through classification item links: rank 1 holds the fee account and rank
 * 2 the disbursement account. Save sends an item whose Id is 0 to DoNew, which saves the item,
 * writes its new Id back and then creates both links. Any other Id goes to DoUpdate, which
 * rewrites the name, the links and the item. Delete removes the GL account links before the item.
 * InUse and IsNameUsed are read-only queries that CreditNoteTypeCollectionModel uses during
 * validation, and both account properties load once and then reuse the cached account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
	/// <summary>Business model class which handles the credit note types collection item.</summary>
	public class CreditNoteTypeCollectionItemModel
	{
		/// <summary>
		/// Filled on the first read of CreditFeeAccount and never cleared, so changing CreditFeeId
		/// afterwards still returns the account that was loaded first.
		/// </summary>
		private OBVATO.Core.DataObjects.GLAccount m_CreditFeeAccount;
		private OBVATO.Core.DataObjects.GLAccount m_CreditDisbursmentAccount;
		/// <summary>
		/// Passed to every creator, collection load and save call this item makes.
		/// </summary>
		private OBVATO.Core.DataObjects.Context context = null;

		/// <summary>Initializes a new instance of the <see cref="CreditNoteTypeCollectionItemModel" /> class.</summary>
		/// <param name="pContext">The context.</param>
		public CreditNoteTypeCollectionItemModel(OBVATO.Core.DataObjects.Context pContext)
		{
			context = pContext;
		}

		/// <summary>Gets or sets the id.</summary>
		/// <value>The id.</value>
		public int Id { get; set; }

		/// <summary>Gets or sets the name.</summary>
		/// <value>The name.</value>
		public OBVATO.Core.DataObjects.LocalizableString Name { get; set; }

		/// <summary>Gets or sets the credit fee id.</summary>
		/// <value>The credit fee id.</value>
		public int CreditFeeId { get; set; }

		/// <summary>Gets or sets the credit disbursment id.</summary>
		/// <value>The credit disbursment id.</value>
		public int CreditDisbursmentId { get; set; }
		
		/// <summary>Credit fee gl account.</summary>
		/// <value>OBVATO.Core.DataObjects.GLAccount value</value>
		public OBVATO.Core.DataObjects.GLAccount CreditFeeAccount 
		{
			get
			{
				// A null result from the creator is not cached, so the next read calls the creator
				// again.
				if(m_CreditFeeAccount == null)
				{
					m_CreditFeeAccount = Singleton<OBVATO.Core.DataObjects.GLAccountCreator>.Instance.Create(CreditFeeId, context);					
				}
				return m_CreditFeeAccount;				
			}
		}
		
		/// <summary>Credit Disbursment gl account.</summary>
		/// <value>OBVATO.Core.DataObjects.GLAccount value</value>
		public OBVATO.Core.DataObjects.GLAccount CreditDisbursmentAccount
		{
			get
			{
				// Same lazy pattern as CreditFeeAccount, keyed by CreditDisbursmentId.
				if(m_CreditDisbursmentAccount == null)
				{
					m_CreditDisbursmentAccount = Singleton<OBVATO.Core.DataObjects.GLAccountCreator>.Instance.Create(CreditDisbursmentId, context);
				}
				return m_CreditDisbursmentAccount;				
			}
		}

		/// <summary>Saves this instance.</summary>
		/// <returns></returns>
		public OBVATO.Core.DataObjects.Status Save()
		{
			OBVATO.Core.DataObjects.Status result = OBVATO.Core.DataObjects.Status.OK;
	
			// Id 0 marks an unsaved item. DoNew stores the real Id after the item is saved, so a
			// second Save on the same instance goes through DoUpdate.
			if(Id == 0)
			{
				result = DoNew();
			}
			else
			{
				result = DoUpdate();
			}

			return result;
		}

		/// <summary>Determines whether this instance is in use.</summary>
		/// <returns></returns>		
		public bool InUse()
		{
			bool result = false;
			SubLedgerTransactionCollection subledgertransactions = new OBVATO.Core.DataObjects.SubLedgerTransactionCollection(context);
			OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();

			// Matches sub-ledger transactions whose ClassificationItemId equals this item's Id,
			// limited to sub-ledger id 2. Any match makes ValidateCanDeleteItems list this type as
			// not deletable.
			criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.LedgerEntity.SubLedgerTransaction, OBVATO.Core.DataObjects.SubLedgerTransactionAttributes.SubLedgerId, 2), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
			criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.LedgerEntity.SubLedgerTransaction, OBVATO.Core.DataObjects.SubLedgerTransactionAttributes.ClassificationItemId, Id), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);

			subledgertransactions.Load(criteria);

			result = subledgertransactions.Count() > 0;

			return result;
		}

		/// <summary>
		/// Updates in three steps: the name text, then the GL account links, then the item itself.
		/// Each step returns on the first non-OK status, so steps that ran earlier stay saved. If
		/// no item can be created for Id, nothing is done and OK is returned.
		/// </summary>
		private OBVATO.Core.DataObjects.Status DoUpdate()
		{
			OBVATO.Core.DataObjects.Status result = OBVATO.Core.DataObjects.Status.OK;
			
			OBVATO.Core.DataObjects.ClassificationItem creditnotetype = Singleton<OBVATO.Core.DataObjects.ClassificationItemCreator>.Instance.Create(Id, context);
			if(creditnotetype != null)
			{
				// With no stored value, a fresh string is built and assigned, and it is persisted
				// together with the item at the end. Otherwise the existing string is overwritten
				// and saved under the classification_item_value type name.
				if(creditnotetype.Value == null)
				{
					creditnotetype.Value = CreateNewLocalizableString(context, this.Name);
				}
				else
				{
					result = UpdateLocalizableString(context, this.Name, creditnotetype.Value, "classification_item_value");
					if(result != OBVATO.Core.DataObjects.Status.OK) return result;
				}

				ClassificationItemLinkCollection links = new ClassificationItemLinkCollection(context);
				Criteria criteria = new Criteria();

				// Limits the links to ones from this item to GL accounts, the same filter used by
				// Delete and by the collection's Load.
				criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, creditnotetype.Id), Criteria.LogicalOperartors.And);
				criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.GLAccount))), Criteria.LogicalOperartors.And);

				result = links.Load(criteria);
				if(result != OBVATO.Core.DataObjects.Status.OK) return result;

				if(links.Count > 0)
				{
					foreach(var link in links)
					{
						// Rank 1 takes CreditFeeId and rank 2 takes CreditDisbursmentId. A link
						// with any other rank is saved unchanged.
						if(link.Rank == 1)
						{
							link.ObjectId = CreditFeeId;
						}
						else if(link.Rank == 2)
						{
							link.ObjectId = CreditDisbursmentId;
						}
						result = link.Save();
						if(result != OBVATO.Core.DataObjects.Status.OK) return result;
					}					
				}
				else
				{
					// When no links exist yet, both are created with ranks 1 and 2, the ranks that
					// the collection's Load maps back to the two account ids.
					var creditfee = Singleton<OBVATO.Core.DataObjects.ClassificationItemLinkCreator>.Instance.Create(0, context);
					creditfee.ClassificationItemId = creditnotetype.Id;
					creditfee.ObjectClassId = OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.GLAccount));
					creditfee.ObjectId = CreditFeeId;
					creditfee.Rank = 1;
					result = creditfee.Save();
					if(result != OBVATO.Core.DataObjects.Status.OK) return result;

					OBVATO.Core.DataObjects.ClassificationItemLink creditdisbursment = Singleton<OBVATO.Core.DataObjects.ClassificationItemLinkCreator>.Instance.Create(0, context);
					creditdisbursment.ClassificationItemId = creditnotetype.Id;
					creditdisbursment.ObjectClassId = OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.GLAccount));
					creditdisbursment.ObjectId = CreditDisbursmentId;
					creditdisbursment.Rank = 2;
					result = creditdisbursment.Save();
					if(result != OBVATO.Core.DataObjects.Status.OK) return result;
				}
				result = creditnotetype.Save();
			}
			
			return result;
		}

		/// <summary>Determines whether the name is already used by another credit note type.</summary>
		/// <returns>
		///   <c>true</c> if the name is used; otherwise, <c>false</c>.
		/// </returns>
		public bool IsNameUsed()
		{
			List<KeyValuePair<int, string>> content = new List<KeyValuePair<int, string>>();

			ClassificationDef clazz = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(context, OBVATO.Classes.ClassificationSystemIds.CreditNoteTypes, false);

			// Compares names case-insensitively against every item in the classification tree,
			// skipping the item with this Id so an unchanged name does not match itself. For
			// example, "Refund" against a stored "REFUND" with another Id returns true. If the
			// classification is missing, the result is false.
			return clazz != null && clazz.Items.GetRecursiveList().OrderBy(x => x.Rank).ThenBy(x => x.StringValue).Any(x => x.StringValue.ToLower() == this.Name.Value.ToLower() && x.Id != this.Id);
		}

		/// <summary>Deletes this instance.</summary>
		/// <returns></returns>
		public OBVATO.Core.DataObjects.Status Delete()
		{
			var result = OBVATO.Core.DataObjects.Status.OK;
			var item = new ClassificationItem(Id, context);

			// If the item cannot be loaded, the result stays OK and nothing is deleted. Links go
			// first, then the item.
			if(item.Load() == OBVATO.Core.DataObjects.Status.OK)
			{
				ClassificationItemLinkCollection links = new ClassificationItemLinkCollection(context);
				Criteria criteria = new Criteria();

				criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, item.Id), Criteria.LogicalOperartors.And);
				criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.GLAccount))), Criteria.LogicalOperartors.And);

				result = links.Load(criteria);
				if(result != OBVATO.Core.DataObjects.Status.OK) return result;

				result = links.Delete();
				if(result != OBVATO.Core.DataObjects.Status.OK) return result;

				result = item.Delete();
			}

			return result;
		}

		/// <summary>
		/// Copies the name's language-keyed values into a plain dictionary and creates the item in
		/// the credit note types classification. It saves the item to obtain an Id, then saves the
		/// fee link (rank 1) and the disbursement link (rank 2), both pointing at that item. If the
		/// classification is not found, NotLoaded is returned.
		/// </summary>
		private OBVATO.Core.DataObjects.Status DoNew()
		{
			OBVATO.Core.DataObjects.Status result = OBVATO.Core.DataObjects.Status.OK;

			var localizedStrings = new Dictionary<string, string>
			(
				Name.Values.ToDictionary
				(
					x => x.Key,
					x => x.Value
				)
			);

			ClassificationDef clazz = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(context, OBVATO.Classes.ClassificationSystemIds.CreditNoteTypes, false);
			if(clazz != null)
			{
				OBVATO.Core.DataObjects.ClassificationItem cntitem = OBVATO.Core.BusinessTools.BTClassification.CreateClassificationItem(clazz, localizedStrings, context);
				result = cntitem.Save();
				if(result != OBVATO.Core.DataObjects.Status.OK) return result;
				// Set straight after the item save and before the links are saved. If a link save
				// then fails, Id is already nonzero and a later Save goes through DoUpdate.
				this.Id = cntitem.Id;

				ClassificationItemLink creditfee = Singleton<OBVATO.Core.DataObjects.ClassificationItemLinkCreator>.Instance.Create(0, context);
				creditfee.ClassificationItem = cntitem;
				creditfee.ObjectClassId = OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.GLAccount));
				creditfee.ObjectId = CreditFeeId;
				creditfee.Rank = 1;
				result = creditfee.Save();
				if(result != OBVATO.Core.DataObjects.Status.OK) return result;

				ClassificationItemLink creditdisbursement = Singleton<OBVATO.Core.DataObjects.ClassificationItemLinkCreator>.Instance.Create(0, context);
				creditdisbursement.ClassificationItem = cntitem;
				creditdisbursement.ObjectClassId = OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.GLAccount));
				creditdisbursement.ObjectId = CreditDisbursmentId;
				creditdisbursement.Rank = 2;
				result = creditdisbursement.Save();
				if(result != OBVATO.Core.DataObjects.Status.OK) return result;
			}
			else
			{
				return OBVATO.Core.DataObjects.Status.NotLoaded;
			}
			return result;
		}

		/// <summary>
		/// Every language entry whose value is null takes the first non-empty value from any
		/// language. For example, {en:"Refund", fr:null} becomes {en:"Refund", fr:"Refund"}. An
		/// empty string is kept as it is, and Rank is copied from the form.
		/// </summary>
		private LocalizableString CreateNewLocalizableString(Context context, LocalizableString localizableStringForm)
		{			
			Dictionary<string, String> localizedStrings = new Dictionary<string, string>();
			string refValue = localizableStringForm.Values.Select(x => x.Value).FirstOrDefault(x => !string.IsNullOrEmpty(x));

			foreach(var entry in localizableStringForm.Values)
			{
				localizedStrings.Add(entry.Key, entry.Value ?? refValue);
			}
			
			var result = Singleton<OBVATO.Core.DataObjects.LocalizableStringManager>.Instance.CreateLocalisableString("classification_item_value", localizedStrings, context, false, 0, localizableStringForm.Rank);
			return result;
		}

		/// <summary>
		/// Overwrites each language present in the form, null values included, and copies Rank.
		/// With save set to false, OK is returned and nothing is persisted.
		/// </summary>
		private OBVATO.Core.DataObjects.Status UpdateLocalizableString(Context context, LocalizableString localizableStringForm, LocalizableString localizableString, string typeName, bool save = true)
		{
			foreach(var entry in localizableStringForm.Values)
			{
				localizableString[entry.Key] = entry.Value;
			}
			localizableString.Rank = localizableStringForm.Rank;
			
			if(save)
			{
				return localizableString.Save(context, typeName);
			}
			
			return OBVATO.Core.DataObjects.Status.OK;
		}

    }
}
