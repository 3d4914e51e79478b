/*
 * Copies the single form group's classification definitions, form items, item conditions and forms
 * into a serializable FormTemplate_1_0 tree, and rebuilds such a tree in the storage of the
 * current context. Export (parameterless Convert) loads each collection and maps it to _1_0
 * objects, turning actor and role ids into names and keys so they can be resolved again elsewhere.
 * Import (Convert(FormTemplate_1_0)) runs in a fixed order: classifications, then form items, then
 * conditions, then forms. The order matters because the first two steps fill ClassItemMappings and
 * FormItemMappings, and the later steps read them through GetMapping, which throws on an unknown
 * id. Classification definitions and items are reused when their French and English names match;
 * form items, conditions and forms are always created new.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.MetaData.Matter;
using OBVATO.Core.Serialization;
using OBVATO.Utilities;
using Newtonsoft.Json;

namespace OBVATO.Core.Utils
{
    /// <summary>
    /// Holds mapping state that builds up across import calls, so one instance serves one import;
    /// export uses no mapping state.
    /// </summary>
    class FormTemplateConverter
    {
        /// <summary>
        /// Passed to every collection, creator and save; CleanForm also reads its Storage.
        /// </summary>
        Context m_Context;
        /// <summary>
        /// Source classification item id to the id of the matched or newly saved item, filled while
        /// classification trees are imported and read when classification dependencies are rebuilt.
        /// </summary>
        Dictionary<int, int> ClassItemMappings = new Dictionary<int, int>();
        /// <summary>
        /// Source form item id to the id of the newly saved form item, filled by the form item
        /// import and read by the condition and item link imports.
        /// </summary>
        Dictionary<int, int> FormItemMappings = new Dictionary<int, int>();
        /// <summary>
        /// The context is optional in the signature, but every database-bound method dereferences
        /// or forwards it.
        /// </summary>
        public FormTemplateConverter(Context context = null)
        {
            m_Context = context;
        }

        /// <summary>
        /// Convertit une LocalizableString pour servir en serialization
        /// </summary>
        /// <param name="localizableString"></param>
        /// <returns></returns>
        public LocalizableString_2_0 Convert(LocalizableString localizableString)
        {
            // Builds a new Values dictionary and copies each language pair into it, so the
            // serialized object does not hold the source's own collection.
            LocalizableString_2_0 retval = new LocalizableString_2_0();
            retval.SystemId = localizableString.SystemId;
            retval.IsSystem = localizableString.IsSystem;
            retval.Values = new Dictionary<string, string>();
            foreach (var item in localizableString.Values)
            {
                retval.Values.Add(item.Key, item.Value);
            }
            return retval;
        }

        /// <summary>
        /// convertit une LocalizableString serializée en une nouvelle LocalizableString
        /// </summary>
        /// <param name="localizableString"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public LocalizableString Convert(LocalizableString_2_0 localizableString, string type)
        {
            // Each blank translation is filled with the first non-blank one, so {fr:"Dossier",
            // en:""} becomes {fr:"Dossier", en:"Dossier"}; if every value is blank, First throws
            // InvalidOperationException.
            Dictionary<string, string> newValues = new Dictionary<string, string>();
            foreach (var item in localizableString.Values)
            {
                newValues[item.Key] = string.IsNullOrWhiteSpace(item.Value) ? localizableString.Values.First(x => !string.IsNullOrWhiteSpace(x.Value)).Value : item.Value;
            }

            // The type string passed by callers ("form_item", "form_name" and so on) is handed to
            // the manager that creates the stored string.
            return Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(type, newValues, m_Context, false, 0, 0);
        }

        /// <summary>
        /// Import entry point; each step stops the whole import on its first non-Success status,
        /// and anything saved by earlier steps stays saved.
        /// </summary>
        public Status Convert(FormTemplate_1_0 template)
        {
            // Must come first: it fills ClassItemMappings, which form dependencies need later.
            Status status = Convert(template.RelatedClassifications, template.SrcClassificationDependencies);
            if (status != Status.Success)
                return status;
            // Must precede conditions and forms, since both translate form item ids through
            // FormItemMappings.
            status = Convert(template.Items);
            if (status != Status.Success)
                return status;
            status = Convert(template.ItemConditions);
            if (status != Status.Success)
                return status;
            status = Convert(template.Forms);
            return status;
        }

        /// <summary>
        /// Export entry point; it works on the first loaded form group only and throws when no
        /// group exists.
        /// </summary>
        public FormTemplate_1_0 Convert()
        {
            FormTemplate_1_0 retval = new FormTemplate_1_0();
            FormGroupCollection formGroups = new FormGroupCollection(m_Context);
            formGroups.Load();
            FormGroup formGroup = formGroups.FirstOrDefault();
            if (formGroup == null) throw new Exception("FormDraft not found");

            if (formGroup.MatterTypeForm.DefLinks != null)
            {
                // Definition ids are taken in DefLinks order, so the exported list keeps the
                // group's link order, which import turns back into Order values.
                var classDefIds = formGroup.MatterTypeForm.DefLinks.Select(x => x.ClassificationDefId);
                retval.RelatedClassifications = Convert(classDefIds.Select(x => Singleton<ClassificationDefCreator>.Instance.Create(x, m_Context)));
            }
            FormDependencyCollection formDependency = new FormDependencyCollection(formGroup, m_Context);
            formDependency.Load();
            // Dependencies are exported as arrays of source classification item ids; import
            // translates them through ClassItemMappings.
            retval.SrcClassificationDependencies = formDependency.Select(x => x.ClassificationItemIds).ToList();
            FormItemCollection formItems = new FormItemCollection(m_Context);
            // Load is called without a criterion, so every form item the collection loads is
            // exported, whether or not a form links to it.
            formItems.Load();
            retval.Items = Convert(formItems);

            FormItemConditionCollection formItemConditions = new FormItemConditionCollection(m_Context);
            formItemConditions.Load();
            retval.ItemConditions = Convert(formItemConditions);

            FormCollection forms = new FormCollection(m_Context);
            forms.Load();
            retval.Forms = Convert(forms);

            return retval;
        }

        List<ClassificationDef_1_0> Convert(IEnumerable<ClassificationDef> definitions)
        {
            List<ClassificationDef_1_0> retval = new List<ClassificationDef_1_0>();
            foreach (var classificationDefDraft in definitions)
            {
                retval.Add(Convert(classificationDefDraft));
            }

            return retval;
        }

        ClassificationDef_1_0 Convert(ClassificationDef definition)
        {
            // SrcId keeps the source id so import can map items back to their new ids.
            ClassificationDef_1_0 item = new ClassificationDef_1_0() { SrcId = definition.Id, Name = Convert(definition.Name) };

            // Set before Items is read so the full item list is used for the copy.
            definition.LoadAllItems = true;
            item.Childs = Convert(definition.Items);
            return item;
        }

        List<ClassificationItem_1_0> Convert(IEnumerable<ClassificationItem> classItems)
        {
            var retval = new List<ClassificationItem_1_0>();
            foreach (var classItem in classItems)
            {
                var clitem = new ClassificationItem_1_0();
                clitem.SrcId = classItem.Id;
                clitem.Name = Convert(classItem.Value);
                // Recurses through Children, keeping only ClassificationItem children, so the
                // whole tree is copied depth-first.
                clitem.Childs = Convert(classItem.Children.OfType<ClassificationItem>());

                retval.Add(clitem);
            }
            return retval;
        }

        List<FormItem_1_0> Convert(IEnumerable<FormItem> srcItems)
        {
            var retval = new List<FormItem_1_0>();
            foreach (var srcItem in srcItems)
            {
                var item = new FormItem_1_0();
                item.SrcId = srcItem.Id;
                item.Label = Convert(srcItem.Label);
                item.ItemType = srcItem.ItemType;
                item.Code = srcItem.Code;
                item.Name = srcItem.Name;
                item.ServiceClassName = srcItem.ServiceClassName;
                // Without metadata only the base fields are exported; import still always gives
                // the new item a fresh metadata object.
                if (srcItem.MetaData != null)
                {
                    // Ids become actor display names and role keys, which ConvertActors and
                    // ConvertRoles resolve again on import.
                    item.AvailableActors = ConvertActors(srcItem.MetaData.AvailableActorIds);
                    item.AvailableRoleKeys = ConvertRoles(srcItem.MetaData.AvailableRoleIds);
                    item.AllowMultiSelection = srcItem.MetaData.AllowMultiSelection;
                    item.AllowTime = srcItem.MetaData.AllowTime;
                    // A null MultipleChoicesType becomes the enum's default value.
                    item.MultipleChoicesType = srcItem.MetaData.MultipleChoicesType.GetValueOrDefault();
                    item.MultipleChoicesText = srcItem.MetaData.MultipleChoicesText;
                    item.DisplayAsDropDown = srcItem.MetaData.DisplayAsDropDown;
                    item.ActorChoiceType = srcItem.MetaData.ActorChoiceType;
                    item.ButtonLabel = srcItem.MetaData.ButtonLabel;
                    item.FixedCount = srcItem.MetaData.FixedCount;
                    item.MaxCount = srcItem.MetaData.MaxCount;
                    item.Repeatable = srcItem.MetaData.Repeatable;

                    // Zero means no linked definition; otherwise the whole definition tree is
                    // embedded in the item instead of its id.
                    if (srcItem.MetaData.ClassificationDefId != 0)
                    {
                        var dumClassDef = Singleton<ClassificationDefCreator>.Instance.Create(srcItem.MetaData.ClassificationDefId, m_Context);
                        if (dumClassDef != null)
                        {
                            item.ClassificationDef = Convert(dumClassDef);
                        }
                    }
                    // The folder id is exported only when the creator returns a folder for it in
                    // this context; otherwise it is left out.
                    if (srcItem.MetaData.JaltetroFolderId.HasValue)
                    {
                        var jaltetroFolder = Singleton<JaltetroFolderCreator>.Instance.Create(srcItem.MetaData.JaltetroFolderId.Value, m_Context);
                        if (jaltetroFolder != null)
                            item.JaltetroFolderId = srcItem.MetaData.JaltetroFolderId;
                    }
                }
                retval.Add(item);
            }

            return retval;
        }
        List<FormItemCondition_1_0> Convert(IEnumerable<FormItemCondition> srcItemConditions)
        {
            var retval = new List<FormItemCondition_1_0>();
            foreach (var srcItem in srcItemConditions)
            {
                var item = new FormItemCondition_1_0();

                item.SrcItemId = srcItem.FormItemId;
                item.SrcParentItemId = srcItem.ParentFormItemId;
                // Answers are stored as compact JSON that skips null and default-valued members;
                // import deserializes the string back into a MatterFormAnswer.
                item.Answer = Newtonsoft.Json.JsonConvert.SerializeObject(srcItem.Answer, new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    Formatting = Formatting.None
                });

                retval.Add(item);
            }


            return retval;
        }

        List<Form_1_0> Convert(IEnumerable<Form> srcItems)
        {
            var retval = new List<Form_1_0>();
            foreach (var srcItem in srcItems)
            {
                var item = new Form_1_0();
                item.Name = Convert(srcItem.Name);
                // Links are exported sorted by Rank, so their list position carries the ordering.
                item.ItemLinks = Convert(srcItem.Items.OrderBy(x => x.Rank));
                item.SrcClassificationDependencies = srcItem.FormDependencies.Select(x => x.ClassificationItemIds).ToList();
                item.ApprovalRequired = srcItem.ApprovalRequired;
                item.IsGuide = srcItem.IsGuide;
                item.NoApproverSelection = srcItem.NoApproverSelection;
                item.HideDescription = srcItem.HideDescription;
                item.DisplayMatterNumber = srcItem.DisplayMatterNumber;
                item.Start = srcItem.Start;
                item.End = srcItem.End;
                item.MatterDescription = srcItem.MatterDescription;
                // The matter type id becomes a key ("#"+system id or French value) that import
                // resolves within the MatterTypes classification system.
                item.MatterTypeKey = GetClassificationItemKey(srcItem.MatterTypeId);
                item.Repititive = srcItem.Repititive;
                item.MainMatterDesc = srcItem.MainMatterDescription;
                item.Roles = Convert(srcItem.IntervenorRoles);
                retval.Add(item);
            }

            return retval;
        }

        List<FormItemLink_1_0> Convert(IEnumerable<FormItemLink> srcItems)
        {
            var retval = new List<FormItemLink_1_0>();
            foreach (var srcItem in srcItems)
            {
                var item = new FormItemLink_1_0();

                item.SrcItemId = srcItem.FormItemId;
                // Recurses into child links, sorting each level by Rank.
                item.Childs = Convert(srcItem.Children.OfType<FormItemLink>().OrderBy(x => x.Rank)).ToList();
                item.IsRequired = srcItem.IsRequired;
                item.IsNoteTransfer = srcItem.IsNoteTransfer;
                retval.Add(item);
            }
            return retval;
        }

        /// <summary>
        /// Imports the related classification definitions, replaces the form group's definition
        /// links with them, then rebuilds the group's dependencies.
        /// </summary>
        Status Convert(IEnumerable<ClassificationDef_1_0> srcItems, List<int[]> srcClassificationDependencies)
        {
            Status status = Status.Success;
            var classDefIds = new List<int>();
            ClassificationDefCollection collection = new ClassificationDefCollection(m_Context);
            // All definitions are loaded once and searched in memory for each source definition.
            collection.Load();
            foreach (var item in srcItems)
            {
                // Matches on both French and English names ignoring case; a name missing either
                // "fr" or "en" makes the dictionary indexer throw KeyNotFoundException.
                var dest = collection.FirstOrDefault(x => x.Name.IsEqual(item.Name.Values["fr"], item.Name.Values["en"], false, StringComparison.InvariantCultureIgnoreCase));
                if (dest == null)
                {
                    dest = new ClassificationDef(0, m_Context);
                    dest.Name = Convert(item.Name, "classification_def_name");
                    status = dest.Save();
                    if (status != Status.Success)
                        return status;
                }
                // Ids are collected in source order, reused or new, and become the link Order
                // below.
                classDefIds.Add(dest.Id);

                // Ensures the definition is linked to the Form class, creating the link only if
                // none exists yet.
                if (dest.DefLinks.FirstOrDefault(x => x.ObjectClassId == OBVATO.Classes.ClassIds.Get(typeof(Form))) == null)
                {
                    ClassificationDefLink defLink = new ClassificationDefLink(m_Context)
                    {
                        DefinitionId = dest.Id,
                        ObjectClassId = OBVATO.Classes.ClassIds.Get(typeof(Form))
                    };
                    status = defLink.Save();
                    if (status != Status.Success)
                        return status;
                }
                // Imports the item tree starting at the top level (null parent), recording each
                // item in ClassItemMappings.
                status = Convert(null, dest, item.Childs);
                if (status != Status.Success)
                    return status;
            }
            FormGroupCollection formGroups = new FormGroupCollection(m_Context);
            formGroups.Load();
            FormGroup formGroup = formGroups.FirstOrDefault();
            if (formGroup == null) throw new Exception("FormDraft not found");
            var links = new List<MatterTypeFormDefLink>();
            // Position gives the order: definitions [A, B] become links A with Order 0 and B with
            // Order 1.
            for (int i = 0; i < classDefIds.Count; i++)
            {
                MatterTypeFormDefLink defLink = new MatterTypeFormDefLink();
                defLink.Order = i;
                defLink.ClassificationDefId = classDefIds[i];
                links.Add(defLink);
            }

            // The previous link list is replaced entirely, not merged.
            formGroup.MatterTypeForm.DefLinks = links;
            status = formGroup.Save();
            if (srcClassificationDependencies != null)
            {
                FormDependencyCollection forms = new FormDependencyCollection(formGroup, m_Context);
                foreach (var item in srcClassificationDependencies)
                {
                    try
                    {
                        FormDependency dependency = new FormDependency(m_Context);
                        // If any id in the array has no mapping, GetMapping throws and the empty
                        // catch drops that dependency without reporting it.
                        dependency.ClassificationItemIds = GetMapping(ClassItemMappings, item);
                        dependency.FormGroupId = formGroup.Id;
                        forms.Add(dependency);
                    }
                    catch
                    {
                    }
                }
                // All dependencies built above are saved together with the collection.
                status = forms.Save();
            }


            return status;
        }

        /// <summary>
        /// Imports one definition embedded in a form item; unlike the list import it adds no Form
        /// class link, and classDefId stays 0 when saving the definition fails.
        /// </summary>
        Status Convert(ClassificationDef_1_0 classDef, out int classDefId)
        {
            Status status = Status.Success;
            classDefId = 0;
            ClassificationDefCollection collection = new ClassificationDefCollection(m_Context);
            collection.Load();
            var dest = collection.FirstOrDefault(x => x.Name.IsEqual(classDef.Name.Values["fr"], classDef.Name.Values["en"], false, StringComparison.InvariantCultureIgnoreCase));
            if (dest == null)
            {
                dest = new ClassificationDef(0, m_Context);
                dest.Name = Convert(classDef.Name, "classification_def_name");
                status = dest.Save();
                if (status != Status.Success)
                    return status;
            }
            classDefId = dest.Id;
            status = Convert(null, dest, classDef.Childs);
            return status;
        }

        /// <summary>
        /// Recursive import of one level of a classification tree; parent is null at the top level
        /// and the saved item of the level above otherwise.
        /// </summary>
        Status Convert(IHierarchicalBusinessObject parent, ClassificationDef classificationDef, IEnumerable<ClassificationItem_1_0> srcItems)
        {
            Status status = Status.Success;
            foreach (var item in srcItems)
            {
                ClassificationItem dest = null;
                if (parent != null)
                {
                    // Nested items are matched only among the parent's children, so equal names
                    // under different parents stay separate.
                    dest = parent.Children.OfType<ClassificationItem>().FirstOrDefault(x => x.Value.IsEqual(item.Name.Values["fr"], item.Name.Values["en"], false, StringComparison.InvariantCultureIgnoreCase));
                }
                else
                {
                    // Top-level items are matched among the definition's items.
                    dest = classificationDef.Items.FirstOrDefault(x => x.Value.IsEqual(item.Name.Values["fr"], item.Name.Values["en"], false, StringComparison.InvariantCultureIgnoreCase));
                }

                if (dest == null)
                {
                    dest = new ClassificationItem(0, m_Context);

                    dest.Value = Convert(item.Name, "classification_item_value");

                    // Only nested items get a Parent; top-level items are tied to the definition
                    // alone.
                    if (parent != null)
                        dest.Parent = parent;
                    dest.ClassificationDefId = classificationDef.Id;
                    status = dest.Save();
                    if (status != Status.Success)
                        return status;
                }

                // The mapping is recorded for both reused and new items; a repeated SrcId
                // overwrites the earlier entry.
                AddMapping(ClassItemMappings, item.SrcId, dest.Id);
                // Recurses into children with this item as parent; the first failing save stops
                // the whole tree.
                status = Convert(dest, classificationDef, item.Childs);
                if (status != Status.Success)
                    return status;
            }
            return status;
        }


        Status Convert(IEnumerable<FormItem_1_0> srcItems)
        {
            Status status = Status.Success;
            foreach (var item in srcItems)
            {
                // Every source item becomes a new stored item; no match against existing items is
                // attempted.
                FormItem dest = new FormItem(0, m_Context);
                dest.Label = Convert(item.Label, "form_item");
                dest.ItemType = item.ItemType;
                dest.ServiceClassName = item.ServiceClassName;
                dest.Code = item.Code;
                dest.Name = item.Name;
                dest.MetaData = new FormItemMetaData();
                // Names and keys that no longer resolve are dropped, so these lists may come back
                // shorter than in the template.
                dest.MetaData.AvailableActorIds = ConvertActors(item.AvailableActors);
                dest.MetaData.AvailableRoleIds = ConvertRoles(item.AvailableRoleKeys);
                dest.MetaData.AllowMultiSelection = item.AllowMultiSelection;
                dest.MetaData.MultipleChoicesType = item.MultipleChoicesType;
                dest.MetaData.MultipleChoicesText = item.MultipleChoicesText;
                dest.MetaData.DisplayAsDropDown = item.DisplayAsDropDown;
                dest.MetaData.ActorChoiceType = item.ActorChoiceType;
                dest.MetaData.AllowTime = item.AllowTime;
                dest.MetaData.ButtonLabel = item.ButtonLabel;

                dest.MetaData.FixedCount = item.FixedCount;
                dest.MetaData.MaxCount = item.MaxCount;
                dest.MetaData.Repeatable = item.Repeatable;

                if (item.ClassificationDef != null)
                {
                    int classDefId;
                    // A failed definition import does not stop the item: it is saved without a
                    // ClassificationDefId.
                    if (Convert(item.ClassificationDef, out classDefId) == Status.Success)
                    {
                        dest.MetaData.ClassificationDefId = classDefId;
                    }
                }
                if (item.JaltetroFolderId.HasValue)
                {
                    // Copied as is, without the existence check the export applies.
                    dest.MetaData.JaltetroFolderId = item.JaltetroFolderId;
                }

                status = dest.Save();
                if (status != Status.Success)
                    return status;
                // Read after Save, so conditions and links refer to the id this save produced.
                AddMapping(FormItemMappings, item.SrcId, dest.Id);
            }
            return status;
        }

        Status Convert(IEnumerable<FormItemCondition_1_0> srcItems)
        {
            Status status = Status.Success;
            // A null condition list is allowed and yields Success.
            if (srcItems != null)
            {
                foreach (var item in srcItems)
                {
                    FormItemCondition dest = new FormItemCondition(0, m_Context);

                    // Throws, without being caught here, when either form item was not part of the
                    // imported items.
                    dest.FormItemId = GetMapping(FormItemMappings, item.SrcItemId);
                    dest.ParentFormItemId = GetMapping(FormItemMappings, item.SrcParentItemId);
                    // An empty answer string leaves Answer at whatever the new condition starts
                    // with.
                    if (!string.IsNullOrEmpty(item.Answer))
                    {
                        dest.Answer = Newtonsoft.Json.JsonConvert.DeserializeObject<MatterFormBaseMetaData.MatterFormAnswer>(item.Answer);
                    }

                    status = dest.Save();
                    if (status != Status.Success)
                        return status;
                }
            }
            return status;
        }


        Status Convert(IEnumerable<Form_1_0> srcItems)
        {
            Status status = Status.Success;
            foreach (var item in srcItems)
            {
                Form dest = new Form(0, m_Context);
                dest.Name = Convert(item.Name, "form_name");

                // The link tree is built before the form is saved; the form's own Save is what
                // stores it.
                foreach (var srcItem in item.ItemLinks)
                    dest.Items.Add(Convert(srcItem, dest, null));

                foreach (var dependency in item.SrcClassificationDependencies)
                {
                    FormDependency dependencyDest = new FormDependency(m_Context);
                    try
                    {
                        // A dependency is skipped silently when any of its classification item ids
                        // is unmapped.
                        dependencyDest.ClassificationItemIds = GetMapping(ClassItemMappings, dependency);
                        dest.FormDependencies.Add(dependencyDest);
                    }
                    catch
                    {
                    }
                }
                dest.ApprovalRequired = item.ApprovalRequired;
                dest.NoApproverSelection = item.NoApproverSelection;
                dest.HideDescription = item.HideDescription;
                dest.DisplayMatterNumber = item.DisplayMatterNumber;
                dest.IsGuide = item.IsGuide;
                dest.Start = item.Start;
                dest.End = item.End;
                dest.MatterDescription = item.MatterDescription;
                dest.MainMatterDescription = item.MainMatterDesc;
                // Null when the key is empty or matches no item of the MatterTypes system.
                dest.MatterTypeId = GetClassificationFromKey(item.MatterTypeKey, OBVATO.Classes.ClassificationSystemIds.MatterTypes);
                dest.Repititive = item.Repititive;
                // Convert returns null for an empty or null role list, so such forms get no
                // IntervenorRoles object.
                dest.IntervenorRoles = Convert(item.Roles);
                status = dest.Save();
                if (status != Status.Success)
                    return status;
            }
            return status;
        }

        /// <summary>
        /// Builds one link and its children recursively, each child pointing at this link as Parent
        /// and at the same form; throws when a form item id is unmapped.
        /// </summary>
        FormItemLink Convert(FormItemLink_1_0 srcItem, Form form, FormItemLink parent)
        {
            FormItemLink destItem = new FormItemLink(0, m_Context);
            destItem.Form = form;
            destItem.Parent = parent;

            destItem.FormItemId = GetMapping(FormItemMappings, srcItem.SrcItemId);
            destItem.IsRequired = srcItem.IsRequired;
            destItem.IsNoteTransfer = srcItem.IsNoteTransfer;
            foreach (var child in srcItem.Childs)
            {
                destItem.Children.Add(Convert(child, form, destItem));
            }
            return destItem;
        }

        /// <summary>
        /// Sets the Deleted tracking attribute on every row with a non-zero id in seven
        /// form-related tables through batch updates, without loading the objects.
        /// </summary>
        public Status CleanForm()
        {
            Status status = Status.Success;

            JCAttributeCollection attrs = new JCAttributeCollection();
            attrs[TrackingAttributes.Deleted] = true;

            // Id not equal to 0 is the criterion used to select every row of the entity.
            Criterion criterion = new Criterion(BusinessEntity.MatterFormItemLink, StandardAttributes.Id, 0, Criterion.Operators.NotEqual);
            // Each update stops the method on failure; tables already updated stay updated.
            status = new DataAccess.DAMatterFormItemLink(m_Context.Storage).BatchUpdate(attrs, criterion);
            if (status != Status.Success)
                return status;

            criterion = new Criterion(BusinessEntity.MatterForm, StandardAttributes.Id, 0, Criterion.Operators.NotEqual);
            status = new DataAccess.DAMatterForm(m_Context.Storage).BatchUpdate(attrs, criterion);
            if (status != Status.Success)
                return status;

            criterion = new Criterion(BusinessEntity.FormDependency, StandardAttributes.Id, 0, Criterion.Operators.NotEqual);
            status = new DataAccess.DAFormDependency(m_Context.Storage).BatchUpdate(attrs, criterion);
            if (status != Status.Success)
                return status;

            criterion = new Criterion(BusinessEntity.FormItemLink, StandardAttributes.Id, 0, Criterion.Operators.NotEqual);
            status = new DataAccess.DAFormItemLink(m_Context.Storage).BatchUpdate(attrs, criterion);
            if (status != Status.Success)
                return status;

            criterion = new Criterion(BusinessEntity.Form, StandardAttributes.Id, 0, Criterion.Operators.NotEqual);
            status = new DataAccess.DAForm(m_Context.Storage).BatchUpdate(attrs, criterion);
            if (status != Status.Success)
                return status;

            criterion = new Criterion(BusinessEntity.FormItemCondition, StandardAttributes.Id, 0, Criterion.Operators.NotEqual);
            status = new DataAccess.DAFormItemCondition(m_Context.Storage).BatchUpdate(attrs, criterion);
            if (status != Status.Success)
                return status;

            criterion = new Criterion(BusinessEntity.FormItem, StandardAttributes.Id, 0, Criterion.Operators.NotEqual);
            status = new DataAccess.DAFormItem(m_Context.Storage).BatchUpdate(attrs, criterion);
            return status;
        }

        void AddMapping(Dictionary<int, int> mapping, int srcId, int newId)
        {
            // Overwrites silently, so the last mapping for a repeated source id wins.
            mapping[srcId] = newId;
        }

        int GetMapping(Dictionary<int, int> mapping, int srcId)
        {
            // Fails loudly with the missing id, which callers either let propagate or swallow in
            // an empty catch.
            if (!mapping.ContainsKey(srcId))
                throw new Exception("GetMapping:Key not found : " + srcId);
            return mapping[srcId];
        }

        int[] GetMapping(Dictionary<int, int> mapping, int[] srcIds)
        {
            // All or nothing: for [5, 9] with only 5 mapped, the call throws and returns no
            // partial array.
            return srcIds.Select(x => GetMapping(mapping, x)).ToArray();
        }

        public List<int> ConvertActors(IEnumerable<string> actorNames)
        {
            if (actorNames == null || !actorNames.Any())
                return new List<int>();

            ActorCollection actors = new ActorCollection(m_Context);
            // Loads actors whose FullName is in the list, then matches on DisplayName below.
            actors.Load(new Criterion(BusinessEntity.Actor, ActorAttributes.FullName, actorNames.ToArray(), Criterion.Operators.In), 0, 0);

            // Walks the input names, so results follow input order; names with no loaded actor are
            // dropped.
            return actorNames.Select(x => actors.FirstOrDefault(y => y.DisplayName == x)).Where(x => x != null).Select(x => x.Id).ToList();
        }

        public List<string> ConvertActors(IEnumerable<int> actorIds)
        {
            if (actorIds == null || !actorIds.Any())
                return new List<string>();

            ActorCollection actors = new ActorCollection(m_Context);
            actors.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, actorIds.ToArray(), Criterion.Operators.In), 0, 0);
            // Results follow the order the collection loads them, not the order of actorIds;
            // unknown ids are simply absent.
            return actors.Select(x => x.DisplayName).ToList();
        }

        public List<int> ConvertRoles(IEnumerable<string> roleNames)
        {
            if (roleNames == null || !roleNames.Any())
                return new List<int>();

            List<int> retval = new List<int>();

            // Keys are resolved against every item of the IntervenorRole system, nested ones
            // included.
            var intervenorRoles = BTClassification.GetClassificationDef(m_Context, OBVATO.Classes.ClassificationSystemIds.IntervenorRole, true).Items.GetRecursiveList();
            foreach (var item in roleNames)
            {
                var value = GetClassificationFromKey(item, intervenorRoles);
                if (value.HasValue)
                    retval.Add(value.Value);
            }

            // Unknown keys are dropped and duplicate ids removed, so ["#3", "#3"] yields one id.
            return retval.Distinct().ToList();
        }

        public List<string> ConvertRoles(IEnumerable<int> roleIds)
        {
            if (roleIds == null || !roleIds.Any())
                return new List<string>();

            ClassificationItemCollection collection = new ClassificationItemCollection(m_Context);
            collection.Load(new Criterion(ListEntity.ClassificationItem, StandardAttributes.Id, roleIds.ToArray(), Criterion.Operators.In), 0, 0);
            // Each loaded item becomes a key through GetClassificationItemKey, in load order.
            return collection.Select(x => GetClassificationItemKey(x)).ToList();
        }


        public List<FormIntervenorRole_1_0> Convert(FormIntervenorRoles intervenors)
        {
            // A null holder, a null list and an empty list all give an empty result.
            if (intervenors == null || intervenors.Roles == null || !intervenors.Roles.Any())
                return new List<FormIntervenorRole_1_0>();

            var retval = new List<FormIntervenorRole_1_0>();
            foreach (var item in intervenors.Roles)
            {
                FormIntervenorRole_1_0 itemDest = new FormIntervenorRole_1_0();
                itemDest.AttributionIsMandatory = item.AttributionIsMandatory;
                itemDest.ConversionIsMandatory = item.ConversionIsMandatory;
                // Null or zero ids become an empty key.
                itemDest.RoleKey = GetClassificationItemKey(item.FormIntervenorRoleId);
                itemDest.JudicialRoleKey = GetClassificationItemKey(item.JudicialIntervenorRoleId);
                retval.Add(itemDest);
            }
            return retval;
        }

        public FormIntervenorRoles Convert(IEnumerable<FormIntervenorRole_1_0> intervenors)
        {
            // Returns null, not an empty holder, when there is nothing to import.
            if (intervenors == null || !intervenors.Any())
                return null;

            FormIntervenorRoles retval = new FormIntervenorRoles();
            retval.Roles = new List<MetaData.Matter.FormIntervenorRole>();
            var items = BTClassification.GetClassificationDef(m_Context, OBVATO.Classes.ClassificationSystemIds.IntervenorRole, true).Items.GetRecursiveList();
            
            // Entries without a RoleKey are skipped, as are entries whose key matches no
            // intervenor role.
            foreach (var item in intervenors.Where(x=>!string.IsNullOrEmpty(x.RoleKey)))
            {
                var value = GetClassificationFromKey(item.RoleKey, items);
                if (value.HasValue)
                {
                    var itemDest = new MetaData.Matter.FormIntervenorRole();
                    itemDest.AttributionIsMandatory = item.AttributionIsMandatory;
                    itemDest.ConversionIsMandatory = item.ConversionIsMandatory;
                    itemDest.FormIntervenorRoleId = value.Value;
                    // Null when the judicial key is blank or unknown; the role is still kept.
                    itemDest.JudicialIntervenorRoleId = GetClassificationFromKey(item.JudicialRoleKey, items);

                    retval.Roles.Add(itemDest);
                }
            }
            return retval;
        }

        public string GetClassificationItemKey(int? id)
        {
            // Null and 0 both mean no item and give an empty key.
            if (id.GetValueOrDefault() == 0)
                return "";

            var item = Singleton<ClassificationItemCreator>.Instance.Create(id.Value, m_Context);
            return GetClassificationItemKey(item);
        }

        //Obtient une clé à partir d'un type de classification ou d'intervenant
        public string GetClassificationItemKey(ClassificationItem ci)
        {
            // Keys look like "#12" when SystemId is 12; items with no system id fall back to
            // BasedOnSystemId, and finally to the French value.
            if (ci == null)
                return "";
            ///On utilise pas SystemIdentification car l'id de la classification item provenant d'un groupe peut etre dupliquée 
            ///dans un autre groupe
            if (ci.SystemId > 0)
                return "#" + ci.SystemId;
            else if (ci.BasedOnSystemId.GetValueOrDefault() > 0)
                return "#" + ci.BasedOnSystemId.Value;
            else
                return ci.Value["fr"];
        }

        /// <summary>
        /// Looks up the classification system first and returns null when it or the key is missing.
        /// </summary>
        public int? GetClassificationFromKey(string key, int classificationSystemId)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            var types = BTClassification.GetClassificationDef(m_Context, classificationSystemId, true);
            if (types != null)
            {
                return GetClassificationFromKey(key, types.Items.GetRecursiveList());
            }
            return null;
        }
        /// <summary>
        /// Resolves a key made by GetClassificationItemKey against the given items and returns the
        /// first match's Id, or null.
        /// </summary>
        public int? GetClassificationFromKey(string key, IEnumerable<ClassificationItem> items)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            ClassificationItem retval = null;
            int itemclassItemSystemId;
            //value system
            if (key.StartsWith("#") && int.TryParse(key.Substring(1), out itemclassItemSystemId))
            {
                retval = items.FirstOrDefault(x => x.SystemId == itemclassItemSystemId);
            }
            //Support direct value only backwards
            else
            {
                // Exact, case-sensitive comparison with the French value.
                retval = items.FirstOrDefault(x => x.Value["fr"] == key);
            }

            return retval?.Id;
        }
    }
}
