using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.WebServices;

namespace OBVATO.ImportExport
{
	/// <summary>
	/// Imports classification definitions with their item trees. Each definition and item is
	/// recorded in the mappings so later importers can translate source identifiers.
	/// </summary>
	internal class ClassificationImporter : BaseImporter<ClassificationDef, ClassificationDef>
	{
		public ClassificationImporter(MigrationContext context) : base(context, "classification",
			x => new ClassificationDefCollection(x) { SortDescriptor = { { ListEntity.TABLE_NAME, StandardAttributes.ID, SortOrder.Ascending } } }, null, false) { }

		/// <summary>
		/// Filled while matter type items are copied and read by ProcessGroups. It is never
		/// cleared, so groups from earlier definitions are processed again on later calls.
		/// </summary>
		private Dictionary<int, List<ClassificationItem>> m_groups = new Dictionary<int, List<ClassificationItem>>(); //Key is the group ID. Value is the list of classification in that group

		#region Custom Operation(s)

		protected override Status Import(ClassificationDef classDefFrom)
		{
			var classDefTo = this.Copy(classDefFrom);
			if (classDefTo == null)
				return Status.ERROR;

			// when we add a specific condition to the query, only a subset of the items
			// are fetched at the moment we call this function
			classDefFrom.LoadAllItems = true;
			var status = this.ImportItems(classDefFrom, classDefTo);
			// A failure anywhere in the item tree stops the definition before groups are processed
			// or the definition is mapped.
			if (status != Status.NEW)
				return status; // there was an error

			// Must run after ImportItems: group keys are source item IDs, resolved through
			// ClassificationItemMapping, which only holds items already imported.
			ProcessGroups();

			// Status.NEW is the success value here; any other status returns before the definition
			// mapping is added.
			status = classDefTo.Save(); // save again to generate i_override
			if (status != Status.NEW)
				return status;

			// when the jsoncontactclassificationsave is called, the MDD classification def is
			// processed to assign each new created item guid to the specs that corresponds
			// to the exported ones
			Context.Mappings.ClassificationDefMapping.Add(classDefFrom.Id, classDefTo.Id);

			return status;
		}

		private ClassificationDef Copy(ClassificationDef classDefFrom)
		{
			ClassificationDef classDefTo = null;
			if (classDefFrom.IsSystem)
			{
				// System definitions are matched by system ID first; the name and linked object
				// classes are used only when no such definition exists.
				classDefTo = BTClassification.GetClassificationDef(this.Context.ContextTo, classDefFrom.SystemId, false);

				if (classDefTo != null)
					classDefTo.LoadAllItems = false;
			}
			if (classDefTo == null)
			{
				classDefTo = BTClassification.GetOrCreateClassificationDef(classDefFrom.Name.Values, classDefFrom.DefLinks.Select(x => x.ObjectClassId).ToArray(), Context.ContextTo, false, true);
				classDefTo.LoadAllItems = false;
			}

			// copy flags, not names
			classDefTo.IsEditable = classDefFrom.IsEditable;
			classDefTo.IsObligatory = classDefFrom.IsObligatory;
			classDefTo.IsUnique = classDefFrom.IsUnique;
			classDefTo.IsDeprecated = classDefFrom.IsDeprecated;
			classDefTo.IsAlwaysVisible = classDefFrom.IsAlwaysVisible;

			// Saved before items are imported, so new items are attached to a stored definition. A
			// failed save is logged and turns into Status.ERROR in Import.
			var status = classDefTo.Save();
			if (status != Status.NEW)
			{
				this.Log.Error("Unable to copy ClassificationDef {0}", classDefTo.Name);
				return null;
			}

			return classDefTo;
		}

		/// <summary>
		/// Replace non defined translations for the classification item value by its default in fr
		/// </summary>
		/// <param name="itemValue">The value to adjust</param>
		private void AdjustClassificationItemValue(LocalizableString itemValue)
		{
			// A placeholder in one language is replaced by the other language's text. The sys
			// value falls back to fr after fr may already have been replaced from en.
			if (itemValue.Values["fr"].StartsWith("New child item of ", StringComparison.InvariantCultureIgnoreCase))
			{
				itemValue.Values["fr"] = itemValue.Values["en"];
			}
			if (itemValue.Values["en"].StartsWith("Nouvel élément enfant de ", StringComparison.InvariantCultureIgnoreCase))
			{
				itemValue.Values["en"] = itemValue.Values["fr"];
			}
			if (itemValue.Values["sys"].StartsWith("Nouvel élément enfant de ", StringComparison.InvariantCultureIgnoreCase) ||
				itemValue.Values["sys"].StartsWith("New child item of ", StringComparison.InvariantCultureIgnoreCase))
			{
				itemValue.Values["sys"] = itemValue.Values["fr"];
			}
		}
		private Status ImportItems(ClassificationDef classDefFrom, ClassificationDef classDefTo, IEnumerable<ClassificationItem> itemsFrom = null, ClassificationItem parentItem = null)
		{
			// the following function is recursive since the classification item are hierarchical
			Status status = Status.NEW;
			if (itemsFrom == null)
				itemsFrom = classDefFrom.Items;

			// An empty level returns NEW, which ends the recursion at leaves.
			if (itemsFrom.Count() == 0)
				return status;

			// Candidates come only from the same level of the destination tree, so a match never
			// crosses parents.
			IEnumerable<ClassificationItem> itemsTo = ((parentItem == null) ? classDefTo.Items : parentItem.Children.OfType<ClassificationItem>());

			foreach (var itemFrom in itemsFrom)
			{
				bool needNewItem = false;
				ClassificationItem itemTo = null;

				if (itemFrom.SystemId == 0)
				{
					AdjustClassificationItemValue(itemFrom.Value);
				}

				#region Check if item already exist in destination db
				if (classDefFrom.IsSystem) // look if there's a match on the system ID
				{
					// Match priority is system ID, then external ID, then exact case-sensitive
					// text. Destination items without a value never match by text.
					itemTo = (itemFrom.SystemId != 0) ? itemsTo.FirstOrDefault(x => x.SystemId == itemFrom.SystemId) :
						(itemFrom.ExternalId != 0) ? itemsTo.FirstOrDefault(x => x.ExternalId == itemFrom.ExternalId) :
						itemsTo.FirstOrDefault(x => (null != x.Value) && x.StringValue.Equals(itemFrom.StringValue));
					if (itemTo == null)
					{
						needNewItem = true;
					}
					else if (classDefFrom.SystemId == ClassificationSystemIds.MatterTypes)
					{
						// An existing matter type can still be duplicated when its text or custom
						// metadata differs.
						needNewItem = IsNewMatterNeeded(itemFrom, itemTo);
					}
				}
				else // look for the same path
				{
					itemTo = itemsTo.FirstOrDefault(x => (null != x.Value) && x.StringValue.Equals(itemFrom.StringValue));
					if (itemTo == null)
					{
						needNewItem = true;
					}
				}
				#endregion Check if item already exist in destination db

				#region Copy item if needed
				if (needNewItem)
				{
					// in this scenario we must ensure to generate a copy of that classification tree and discard the import
					itemTo = Copy(itemFrom, classDefTo, parentItem);

					status = itemTo.Save();
					if (status != Status.NEW)
					{
						this.Log.Error("Unable to create a new classification item {0} - {1}", itemFrom.Value, status);
						return status;
					}
				}
				#endregion Copy item if needed

				#region Done - Copy Children
				if (itemTo != null)
				{
					// Reused items are mapped too, so source references resolve to the existing
					// destination item.
					this.Context.Mappings.ClassificationItemMapping.Add(itemFrom.Id, itemTo.Id);

					// Recursion depth equals tree depth. A child failure is logged at every level
					// on the way up and stops the whole definition.
					status = this.ImportItems(classDefFrom, classDefTo, itemFrom.Children.OfType<ClassificationItem>(), itemTo);
					if (status != Status.NEW)
					{
						this.Log.Error("Unable to create a new classification item {0} - {1}", itemFrom.Value, status);
						return status;
					}
				}
				#endregion Done - Copy Children
			}

			return status;
		}

		/// <summary>
		/// Returns false for any system ID outside the listed set, and for 24. Otherwise a new item
		/// is needed when the texts differ or either side has custom metadata sections.
		/// </summary>
		private bool IsNewMatterNeeded(ClassificationItem itemFrom, ClassificationItem itemTo)
		{
			// We want to force creating the Document matter type because 
			// we want to try getting Document Template for docx generation
			// there can be problems with the call SetToAvailableDocTemplateType on matter factory
			// just because some Document type with custom metadata are missing some data (TimeRate for example)
			// It will crash when trying to create a new matter even if we don't need to set it to a 
			// specific Document Matter Sub Type (like letter, march, etc.)

			// When we can't find Document Matter type we let the user create the missing one and import it again

			if (!(itemFrom.SystemId == 10 ||
				 itemFrom.SystemId == 18 ||
				 itemFrom.SystemId == 23 ||
				 itemFrom.SystemId == 17 ||
				 itemFrom.SystemId == 16 ||
				 itemFrom.SystemId == 19 ||
				 itemFrom.SystemId == 14 ||
				 itemFrom.SystemId == 11 ||
				 itemFrom.SystemId == 22 ||
				 itemFrom.SystemId == 20)
				||
				itemFrom.SystemId == 24
				)
			{
				// to optimize the export process check criteria like this
				return false;
			}

			if (!itemFrom.StringValue.Equals(itemTo.StringValue))
			{
				return true;
			}
			if (itemFrom.MatterTypeDef != null && itemFrom.MatterTypeDef.CustomMetaDataDefSections != null && itemFrom.MatterTypeDef.CustomMetaDataDefSections.Any())
			{
				return true;
			}
			if (itemTo.MatterTypeDef != null && itemTo.MatterTypeDef.CustomMetaDataDefSections != null && itemTo.MatterTypeDef.CustomMetaDataDefSections.Any())
			{
				return true;
			}
			return false;
		}

		private ClassificationItem Copy(ClassificationItem itemFrom, ClassificationDef classDefTo, ClassificationItem parentToItem)
		{
			// Fills empty translations of the source value in place, before the duplicate check,
			// so the comparison uses the filled text.
			FixItemValue(itemFrom.Value);

			foreach (var existingChild in (parentToItem != null ? parentToItem.Children.OfType<ClassificationItem>() : classDefTo.Items))
			{
				if (existingChild.Value != null && existingChild.StringValue.Equals(itemFrom.StringValue))
				{
					// add "Copie de " if in matter type otherwise skip it
					if (classDefTo.SystemId == ClassificationSystemIds.MatterTypes)
					{
						// The prefixes change the source value, which is then copied into the new
						// item. For other classifications, a same-text sibling is reused instead.
						itemFrom.Value.Values["fr"] = $"Copie de {itemFrom.Value.Values["fr"]}";
						itemFrom.Value.Values["en"] = $"Copy of {itemFrom.Value.Values["en"]}";
						itemFrom.Value.Values["sys"] = $"Copie de {itemFrom.Value.Values["sys"]}";
					}
					else
					{
						Log.Warn("Classification item «{0}» from «{1}» is duplicated using the one already defined.", itemFrom.Value, classDefTo.Name.Value);
						return existingChild;
					}
				}
			}

			var toItem = new ClassificationItem(Context.ContextTo);
			// copy all the fields but the ID and the group
			toItem.CopyFrom(itemFrom, false, StandardAttributes.ID, ClassificationItemAttributes.GroupId);

			toItem.Definition = classDefTo;
			if (itemFrom.SystemId != 0 && classDefTo.SystemId == ClassificationSystemIds.MatterTypes)
			{
				SetMatterTypeSystemId(itemFrom, toItem);
				// We need to copy custom metadata or documents that will be create will not have user defined metadata
				toItem.MatterTypeDef = itemFrom.MatterTypeDef;
			}
			// Replaces the value that CopyFrom set with a copy owned by the destination context.
			toItem.Value = MigrationUtils.CopyLocalizableString("classification_item_value", itemFrom.Value, Context.ContextTo);

			if ((itemFrom.ParentId ?? 0) != 0 && parentToItem != null)
				toItem.Parent = parentToItem;

			if (parentToItem != null)
			{
				parentToItem.Children.Add(toItem);
			}
			else
			{
				classDefTo.Items.Add(toItem);
			}

			if (classDefTo.SystemId == ClassificationSystemIds.MatterTypes)
			{
				// Group ID 0 means no group and is ignored by AddGroup.
				this.AddGroup(itemFrom.GroupId ?? 0, toItem);
			}

			return toItem;
		}

		/// <summary>
		/// Empty or whitespace translations take the first non-empty value in enumeration order.
		/// Example: {fr:"A", en:"", sys:" "} becomes "A" for all three keys.
		/// </summary>
		private LocalizableString FixItemValue(LocalizableString source)
		{
			//look for any empty value, if we found some, replace them with the value of the first available key
			if (source.Values.All(x => !String.IsNullOrWhiteSpace(x.Value)))
			{
				//we have no missing value
				return source;
			}
			else if (source.Values.Any(x => !String.IsNullOrWhiteSpace(x.Value)))
			{
				//we have at least one key with a value, so use this value for keys with no value
				var firstValue = source.Values.First(x => !String.IsNullOrWhiteSpace(x.Value));

				var missingKeys = source.Values.Where(x => String.IsNullOrWhiteSpace(x.Value)).ToArray();
				foreach (var item in missingKeys)
				{
					source.Values[item.Key] = firstValue.Value;
				}
				return source;
			}
			else
			{
				//it seems our entire dictionary is empty, by default (not supposed to arrive)
				source.Values["fr"] = "Non défini";
				source.Values["en"] = "Not defined";
				return source;
			}
		}

		private void AddGroup(int fromGroupId, ClassificationItem classificationItem)
		{
			if (fromGroupId != 0)
			{
				List<ClassificationItem> itemsInGroup = null;

				if (!m_groups.ContainsKey(fromGroupId))
				{
					itemsInGroup = new List<ClassificationItem>();
					itemsInGroup.Add(classificationItem);
					m_groups.Add(fromGroupId, itemsInGroup);
				}
				else
				{
					m_groups[fromGroupId].Add(classificationItem);
				}
			}
		}

		private void ProcessGroups()
		{
			foreach (var group in m_groups)
			{
				// The mapping returns 0 for a group item that was not imported, so that group is
				// skipped.
				int newGroupId = Context.Mappings.ClassificationItemMapping.Get(group.Key);
				if (newGroupId == 0)
				{
					// We can't set new group because the original group was not copied probably
					continue;
				}

				foreach (var item in group.Value)
				{
					// Items already in a group keep it. A different group is only logged and is
					// not overwritten.
					if ((item.GroupId ?? 0) == 0)
					{
						item.GroupId = newGroupId;
						item.Save();
					}
					else if (item.GroupId.Value != newGroupId)
					{
						this.Log.Warn("Classification " + item.Value.Value + " is already part of a group in the destination database.");
					}
				}
			}
		}

		private void SetMatterTypeSystemId(ClassificationItem itemFrom, ClassificationItem itemTo)
		{
			// When the destination already holds this system ID, the copy gets 0 and keeps the
			// origin in BasedOnSystemId. Otherwise it takes over the system ID.
			var existingMatterItem = BTClassification.GetClassificationItemBySystemId(itemFrom.SystemId, ClassificationSystemIds.MatterTypes, Context.ContextTo);
			if (existingMatterItem != null)
			{
				itemTo.SystemId = 0;
				itemTo.BasedOnSystemId = itemFrom.SystemId;
			}
			else
			{
				itemTo.SystemId = itemFrom.SystemId;
				itemTo.BasedOnSystemId = 0;
			}
		}

		#endregion Custom Operation(s)
	}
}
