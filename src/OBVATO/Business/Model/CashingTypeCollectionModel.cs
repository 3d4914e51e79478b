/*
 * Manages the cashing types shown in interfaces. Each type is a classification item in the
 * AdjustmentTypes classification system, tied to one general-ledger account through a
 * ClassificationItemLink whose object class is GLAccount. The collection model loads a fixed entry
 * with Id -1 and then the stored items. Callers edit Items and move entries into ItemsToDelete,
 * validate, then call Save. Save writes every item except Id -1 before deleting the queued ones,
 * and stops at the first non-Ok status. Validation goes through a ValidationManager on which two
 * rules are registered: name checks and deletability checks.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.CAIJ.StructureCaij;
using OBVATO.Core.Caij.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;
using System;

namespace OBVATO.Business.Model
{
	/// <summary>
	/// Une représentation des types d'encaissements pour les interfaces.
	/// </summary>
	public class CashingTypeCollectionItemModel
	{
		#region Declarations
		
		/// <summary>
		/// Context passed to every creator, load, save and delete this item performs.
		/// </summary>
		private Context context = null;

		/// <summary>
		/// Cache for Account, filled on the first read from the AccountId value at that moment;
		/// later changes to AccountId do not refresh it.
		/// </summary>
		private GLAccount m_Account = null;

		#endregion

		#region Constructors

		public CashingTypeCollectionItemModel(Context pContext)
		{
			this.context = pContext;
		}

		#endregion

		#region public_methods

		/// <summary>
		/// 0 means not yet stored, -1 is the fixed entry built by the collection's Load, and any
		/// other value is a classification item id.
		/// </summary>
		public int Id { get; set; }

		public LocalizableString Name { get; set; }

		/// <summary>
		/// Id of the GL account written into the link's ObjectId on save.
		/// </summary>
		public int AccountId { get; set; }

		public GLAccount Account 
		{ 
			get 
			{ 
				if (m_Account == null)
				{
					m_Account = Singleton<GLAccountCreator>.Instance.Create(AccountId, context);
				}
				return m_Account; 
			} 
		}

		/// <summary>
		/// Sauvegarde les changements à la collection des types d'encaissement.
		/// </summary>
		/// <returns>Le statut du résultat de la sauvegarde.</returns>
		public Status Save()
		{
			Status status = Status.Ok;
			// An Id of 0 goes to DoNew, which stores the item and its link and then assigns Id;
			// any other Id goes to DoUpdate.
			if (this.Id == 0)
			{
				status = this.DoNew();
			}
			else
			{
				status = this.DoUpdate();
			}
			return status;
		}
		
		/// <summary>
		/// Returns true when at least one sub-ledger transaction of the Collection kind carries
		/// this item's Id as its classification item; ValidateCanDeleteItems uses this to refuse
		/// deletions.
		/// </summary>
		public bool InUse()
		{
			bool res = false;
			SubLedgerTransactionCollection sLedgerTransColl = new SubLedgerTransactionCollection(context);
			Criteria stlCriterias = new Criteria();
			stlCriterias.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.SubLedgerKind, (int)SubLedgerTransaction.SubLedgerKinds.Collection, Criterion.Operators.EQUAL));
			stlCriterias.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.ClassificationItemId, Id, Criterion.Operators.EQUAL));
			// The matching transactions are loaded in full and only their count is used.
			sLedgerTransColl.Load(stlCriterias);
			res = sLedgerTransColl.Count() > 0;
			return res;
		}

		#endregion

		#region private_methods

		/// <summary>
		/// Sauvegarde les changement pour un type d'encaissement deja setté.
		/// </summary>
		/// <returns>Le statut du résultat de la sauvegarde.</returns>
		private Status DoUpdate()
		{
			Status status = Status.Ok;
			// If the creator returns null, nothing is written and the initial Ok is returned.
			ClassificationItem    classificationItem = Singleton<ClassificationItemCreator>.Instance.Create(this.Id, context);
			if(classificationItem != null)
			{
                // A missing stored value gets a new one built from Name; an existing value is
                // overwritten and saved at once, and a failure there returns before the link is
                // touched.
                if (classificationItem.Value == null)
                {
					classificationItem.Value = CreateNewLocalizableString(context, Name);
                } else { 
					status = UpdateLocalizableString(context, Name, classificationItem.Value, "classification_item_value");
					if(status != 0)
					{
						return status;
					}
				}
	
				// Looks up this item's link to a GL account; an Id above 0 after Load means one
				// exists, and only its ObjectId is repointed to AccountId.
				ClassificationItemLink classificationItemLink = new ClassificationItemLink(context);
				Criteria stlCriterias = new Criteria();
				
				stlCriterias.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, classificationItem.Id, Criterion.Operators.EQUAL));
                stlCriterias.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(GLAccount)), Criterion.Operators.EQUAL));
				status = classificationItemLink.Load(stlCriterias);
				if(status != 0)
				{
					return status;
				}
				if(classificationItemLink.Id > 0)
				{
					classificationItemLink.ObjectId = AccountId;
					
					status = classificationItemLink.Save();
					
					if(status != 0)
					{
						return status;
					}
				}
				else
				{
                    // No link found, so a new one is built exactly as DoNew builds it, with rank
                    // 1.
                    classificationItemLink = Singleton<ClassificationItemLinkCreator>.Instance.Create(0, context);
                    classificationItemLink.ClassificationItemId = classificationItem.Id;
					classificationItemLink.ObjectClassId = ClassIds.Get(typeof(GLAccount));
                    classificationItemLink.ObjectId = AccountId;
					classificationItemLink.Rank	= 1;
					status = classificationItemLink.Save();
					
					if(status != 0)
					{
						return status;
					}
				}
				// The classification item is saved last, which also stores a Value newly assigned
				// above.
				status = classificationItem.Save(); 
			}
			return status;
		}

		/// <summary>
		/// Determine si le nom est deja une valeur dans les items.
		/// </summary>
		/// <returns>True si le nom est déjà utilisé.</returns>
		public bool IsNameUsed()
		{
			// Any item other than the -1 entry counts as a duplicate when its name matches the
			// built-in overpaid-undistributed error text, compared after ToLower.
			if (this.Id != -1 && this.Name.Value.ToLower() == Core.CoreStrings.AmountOverpaidUndistributedError.ToLower()) return true;
			ClassificationDef classificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.AdjustmentTypes);
			// Every item in the AdjustmentTypes tree is checked recursively. The sort order does
			// not change the result. The item sharing this Id is skipped, so an item never
			// collides with itself: stored item 12 renamed from "Cash" to "CASH" passes, while a
			// new item (Id 0) named "cash" fails.
			var sortedItems = classificationDef?.Items.GetRecursiveList().OrderBy(x => x.Rank).ThenBy(x => x.StringValue);

			if (sortedItems != null)
			{
				foreach (ClassificationItem classificationItem in sortedItems)
				{
					if (classificationItem.StringValue.ToLower() == this.Name.Value.ToLower() && classificationItem.Id != this.Id) return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Supprime un type d'encaissement dans le système de classification.
		/// </summary>
		/// <returns>Le statut du résultat de la suppression.</returns>
		public Status Delete()
		{
			Status status = Status.Ok;
			// If the item cannot be loaded, the load status is returned and nothing is deleted.
			ClassificationItem classificationItem = new ClassificationItem(Id, context);
			status = classificationItem.Load();
			if (status == Status.Ok)
			{
				// Links to GL accounts are deleted before the item; if that fails, the item is
				// kept.
				ClassificationItemLinkCollection colLinks = new ClassificationItemLinkCollection(context);
				Criteria stlCriterias = new Criteria();
                stlCriterias.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, classificationItem.Id, Criterion.Operators.EQUAL));
                stlCriterias.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(GLAccount)), Criterion.Operators.EQUAL));
				status = colLinks.Load(stlCriterias);
				if(status != 0)
				{
					return status;
				}
				status = colLinks.Delete();
				
				if(status != 0)
				{
					return status;
				}
				status = classificationItem.Delete();
			}
			return status;
		}

		/// <summary>
		/// Sauvegarde les changement pour un tout nouveau type d'encaissement 
		/// </summary>
		/// <returns>Le statut du résultat de la sauvegarde.</returns>
		private Status DoNew()
		{
			Status status = Status.Ok;
			// On obtient une copie du nom affiché
			Dictionary<string, string> dicValues = Name.Values.ToDictionary(x => x.Key, x => x.Value);

			// Without the AdjustmentTypes definition, nothing is written and ValidationFailed is
			// returned.
			ClassificationDef classificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.AdjustmentTypes);
			if (classificationDef != null)
			{
				ClassificationItem newClassificationItem = BTClassification.CreateClassificationItem(classificationDef, dicValues, context);
				status = newClassificationItem.Save();
				if (status != Status.Ok)
				{
					return status;
				}
				// Id is set as soon as the item is stored. If the link save below fails, a later
				// Save takes the DoUpdate path, which creates the missing link.
				Id = newClassificationItem.Id;

				ClassificationItemLink newClassificationItemLink = Singleton<ClassificationItemLinkCreator>.Instance.Create(0, context);
				newClassificationItemLink.ClassificationItem = newClassificationItem;
				newClassificationItemLink.ObjectClassId = ClassIds.Get(typeof(GLAccount));
				newClassificationItemLink.ObjectId = AccountId;
				newClassificationItemLink.Rank = 1;
				status = newClassificationItemLink.Save();
				if (status != Status.Ok)
				{
					return status;
				}
			}
			else
			{
				return Status.ValidationFailed;
			}
			return status;
		}

		/// <summary>
		/// Crée une une nouvelle instance de type LocalizableString à partir du paramètre localizableStringForm
		/// </summary>
		/// <param name="context">Le contexte de l'objet.</param>
		/// <param name="localizableStringForm">Le nom du type a ajouter.</param>
		/// <returns>Le nouveau type avec les valeurs pour le nom.</returns>
		private LocalizableString CreateNewLocalizableString(Context context, LocalizableString localizableStringForm)
		{
			Dictionary<string, string> dictionnary = new Dictionary<string, string>();
			// Null translations are replaced by the first non-empty translation, while empty
			// strings are kept because only null triggers the fallback. For example, {fr:"Chèque",
			// en:null} becomes {fr:"Chèque", en:"Chèque"}; if no translation is non-empty, nulls
			// stay null.
			string firstNotNullOrEmptyValue = localizableStringForm.Values.Select(x => x.Value).FirstOrDefault(x => !string.IsNullOrEmpty(x));
			foreach (KeyValuePair<string, string> keyValuePair in localizableStringForm.Values)
			{
				dictionnary.Add(keyValuePair.Key, keyValuePair.Value ?? firstNotNullOrEmptyValue);
			}
			// Uses the same "classification_item_value" type name that DoUpdate saves under, and
			// carries over the form's Rank.
			LocalizableString localizableString = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_item_value", dictionnary, context, false, 0, localizableStringForm.Rank);
			return localizableString;
		}

		/// <summary>
		/// Met à jour une instance localizableString de base.
		/// </summary>
		/// <param name="context">Le contexte de l'objet.</param>
		/// <param name="localizableStringForm">La nouvelle valeur de localizableString</param>
		/// <param name="localizableString">L'objet a remplacer</param>
		/// <param name="typeName">Le nom de la table.</param>
		/// <param name="save">Determine si l'instance de LocalizableString mise à jour doit etre sauvegardee.</param>
		/// <returns>Le résultat du status de la sauvegarde.</returns>
		private Status UpdateLocalizableString(Context context, LocalizableString localizableStringForm, LocalizableString localizableString, string typeName, bool save = true)
		{
			// Only languages present in the form are overwritten; others keep their stored text,
			// and null values are assigned as they are, with no fallback.
			foreach (KeyValuePair<string, string> keyValuePair in localizableStringForm.Values)
			{
				localizableString[keyValuePair.Key] = keyValuePair.Value;
			}
			localizableString.Rank = localizableStringForm.Rank;

			// DoUpdate relies on the default true, so the value is saved here.
			if (save)
			{
				return localizableString.Save(context, typeName);
			}

			return Status.Ok;
		}

		#endregion
	}

	/// <summary>
	/// Une représentation des types d'encaissements pour les interfaces.
	/// </summary>
	public class CashingTypeCollectionModel
	{
		#region Declarations
		
		private Context context = null;

		/// <summary>
		/// Entries shown and saved, in load order, starting with the -1 entry.
		/// </summary>
		private List<CashingTypeCollectionItemModel> m_Items = null;

		/// <summary>
		/// Entries the caller has removed; Save deletes them after all saves succeed, and
		/// ValidateCanDeleteItems checks them first.
		/// </summary>
		private List<CashingTypeCollectionItemModel> m_ItemsToDelete = null;

		#endregion

		#region Constructors

		public CashingTypeCollectionModel(Context pContext)
		{
			this.context = pContext;
			// Both lists are created here, so the Items and ItemsToDelete getters never return
			// null.
			this.m_Items = new List<CashingTypeCollectionItemModel>();
			this.m_ItemsToDelete = new List<CashingTypeCollectionItemModel>();
		}

		#endregion

		#region public_methods

		public List<CashingTypeCollectionItemModel> Items
		{
			get { return m_Items; }
		}

		public List<CashingTypeCollectionItemModel> ItemsToDelete
		{
			get { return m_ItemsToDelete; }
		}

		/// <summary>
		/// Charge une collection des types d'encaissement existant
		/// </summary>
		public void Load()
		{
			// Load appends without clearing, so calling it twice duplicates every entry. The first
			// entry has Id -1, fixed French and English names, and an account taken from
			// BTGL.GetSystemAccountId rather than from a link; Save skips it, so it is never
			// stored.
			CashingTypeCollectionItemModel newItem = new CashingTypeCollectionItemModel(context);
			newItem.Id = -1;
			newItem.Name = new LocalizableString();
			Dictionary<string, string> dicValues = new Dictionary<string, string>();
			dicValues.Add("fr", "Montant non distribué");
			dicValues.Add("en", "Undistributed amount");
			newItem.Name.SetValuesFrom(dicValues);
			newItem.AccountId = OBVATO.Core.BusinessTools.Ledger.BTGL.GetSystemAccountId(context, 103);
            this.m_Items.Add(newItem);

			ClassificationDef classificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.AdjustmentTypes);
			var sortedList = classificationDef?.Items.GetRecursiveList();
			if(sortedList != null)
			{
				foreach (ClassificationItem classificationItem in sortedList)
				{
					ClassificationItemLink classificationItemLink = new ClassificationItemLink(context);
					Criteria stlCriterias = new Criteria();
					
					stlCriterias.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, classificationItem.Id, Criterion.Operators.EQUAL));
					stlCriterias.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(GLAccount)), Criterion.Operators.EQUAL));
					
					// An item is listed only when its link load returns Ok; its AccountId is the
					// link's ObjectId.
					if(classificationItemLink.Load(stlCriterias) == Status.Ok)
					{
						CashingTypeCollectionItemModel item = new CashingTypeCollectionItemModel(context);
						item.Id = classificationItem.Id;
						item.Name = classificationItem.Value;
						item.AccountId = classificationItemLink.ObjectId;
						this.m_Items.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Sauvegarde les changements lors d'un ajout ou une modification d'un ou plusieurs types d'encaissement.
		/// </summary>
		/// <returns>Le statut du résultat de la sauvegarde.</returns>
		public Status Save()
		{
			Status status = Status.Ok;
			// Items are saved before queued entries are deleted; the first non-Ok status is
			// returned at once, and items already processed stay saved.
			foreach(CashingTypeCollectionItemModel item in this.Items)
			{
				if(item.Id != -1)
				{
					status = item.Save();
					if(status != 0)
					{
						return status;
					}
				}
			}
			foreach(CashingTypeCollectionItemModel item in this.ItemsToDelete)
			{
				if(item.Id != -1)
				{
					status = item.Delete();
					if(status != 0)
					{
						return status;
					}
				}
			}
			return status;
		}
		
		/// <summary>
		/// Determine s'il y a des types d'encaissement dans la liste
		/// </summary>
		/// <returns>True si la liste est vide.</returns>
		public bool IsEmpty()
		{
			return this.Items.Count == 0;
		}

		/// <summary>
		/// Valide si l'objet est valide pour les validation.
		/// </summary>
		/// <param name="warningHasError">Determine si les avertissements retournent True ou false pour la validation.</param>
		/// <returns>True ou false pour les valeurs de validations retourrnées.</returns>
		public bool IsValid(bool warningHasError = false)
		{
			ValidationManager manager = InitialiseValidationManager();
			bool success = manager.Validate(true);
			// With warningHasError false, a run that fails with warnings but no errors still
			// counts as valid; with true, any failure counts as invalid.
			if (warningHasError) return success; else return success || !manager.HasErrors;
		}
		public string[] GetWarningMessages()
		{
			ValidationManager manager = this.InitialiseValidationManager();
			manager.Validate(true);
			return manager.GetWarningMessages();
		}
		public string[] GetErrorMessages(bool? ppa = null)
		{
			ValidationManager manager = this.InitialiseValidationManager();
			// Returns null when validation passes.
			if (!manager.Validate(true)) return manager.GetErrorMessages(); else return null;
		}
		public void ValidateCanDeleteItems(ValidationResult result)
		{
			// Adds one bulleted line for each queued item that InUse reports as referenced; each
			// check queries the database, and the error is set only if at least one line was
			// added.
			var strErrorMessages = "";
			if(this.ItemsToDelete != null && this.ItemsToDelete.Count > 0)
			{
				const string strBullet = "          - ";

				foreach(CashingTypeCollectionItemModel item in this.ItemsToDelete)
				{
					if(item.InUse())
					{
						strErrorMessages += System.Environment.NewLine + strBullet + item.Name.Value;
					}
				}

				if(!string.IsNullOrEmpty(strErrorMessages))
				{
					result.ErrorMessage = ModelStrings.ErrCantDeleteCashingTypes + strErrorMessages;
				}
			}
		}

		public void ValidateNames(ValidationResult result)
		{
			if(this.Items != null && !this.IsEmpty())
			{
				const string strBullet = "          - ";
				string errors = "";

				foreach(CashingTypeCollectionItemModel item in this.Items)
				{
					// An empty name sets the no-name error and stops checking the remaining items.
					if(string.IsNullOrEmpty(item.Name.Value))
					{
						result.ErrorMessage = ModelStrings.ErrNoNameCashingTypes;
						break;
					}
					// A name is a duplicate if IsNameUsed finds it among stored items, or if
					// another unsaved (Id 0) entry has the same name under a current-culture
					// case-insensitive comparison. So new entries "Visa" and "VISA" are both
					// listed.
					if(item.IsNameUsed() || (item.Id == 0 && this.Items.Any(x => x != item && x.Id == 0 && string.Equals(x.Name?.Value, item.Name.Value, StringComparison.CurrentCultureIgnoreCase))))
					{
						errors += System.Environment.NewLine + strBullet + item.Name.Value;
					}
				}

				if(!string.IsNullOrEmpty(errors))
				{
					result.ErrorMessage = ModelStrings.ErrNameUsedCashingTypes + errors;
				}
			}
		}
		/// <summary>
		/// Registers both rules on a fresh manager each time, so IsValid, GetWarningMessages and
		/// GetErrorMessages each rerun the database-backed checks.
		/// </summary>
		private ValidationManager InitialiseValidationManager(ValidationManager manager = null)
		{
			if (manager == null) manager = new ValidationManager();
			manager.Register("ValidateCanDeleteItems", new ValidationRuleMethod(this.ValidateCanDeleteItems));
			manager.Register("ValidateNames", new ValidationRuleMethod(this.ValidateNames));
			return manager;
		}

		#endregion
	}

}
