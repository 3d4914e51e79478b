/*
 * Builds the ranked classification item links and the pickable items for a file definition whose
 * Content holds JSON deserialized as FileDefinitonData. For MinuteBook files,
 * GetSystemClassificationDef loads a system definition by SystemId. PreProcesslassificationItem
 * then suffixes the French and English labels of that definition's items.
 * GetClassificationItemLinks reloads the stored links, and GetAvailableClassifications offers
 * selectable items from the selected and system definitions that are not linked yet.
 * ResetClassificationItemLinks ignores the stored links and rebuilds them from those same two
 * definitions.
 */
namespace OBVATO.Core.BusinessTools
{
    using System.Collections.Generic;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Filter;
    using Newtonsoft.Json;
    using System.Collections.ObjectModel;
    using System.Linq;
    using OBVATO.Utilities;
    using OBVATO.Classes;

    public static class BTFileDefinition
    {
        /// <summary>
        /// SystemId that GetSystemClassificationDef looks up for MinuteBook files; since this is a
        /// writable static field, assigning it changes every later lookup.
        /// </summary>
        public static int DEFAULT_VMB_DEF = ClassificationSystemIds.MinuteBookSection;

        public static ClassificationItemLinkCollection GetClassificationItemLinks(FileDefinition fileDef, Context context)
        {
            FileDefinitonData fileDefData = JsonConvert.DeserializeObject<FileDefinitonData>(fileDef.Content);

            ClassificationDef systemClassDef = GetSystemClassificationDef(fileDef, context);

            ClassificationItemLinkCollection result = new ClassificationItemLinkCollection(context);
            // Each stored link's item is reloaded by id, and links whose item fails to load are
            // dropped without notice. The rest keep their stored Rank, so the ranks can have gaps.
            foreach (FileDefinitonData.ItemLink itemLink in fileDefData.ClassificationItemLinks)
            {
                ClassificationItem classificationItem = new ClassificationItem(context);
                Criterion criterion = new Criterion(ListEntity.ClassificationItem, StandardAttributes.Id, itemLink.ClassificationItemId);
                Status status = classificationItem.Load(criterion);

                if (status == Status.Success)
                {
                    // Relabels the item only if it belongs to the system definition, so the caller
                    // can tell which links came from it.
                    PreProcesslassificationItem(classificationItem, systemClassDef);

                    result.Add(new ClassificationItemLink(context)
                    {
                        ClassificationItem = classificationItem,
                        Rank = itemLink.Rank
                    });
                }
            }

            return result;
        }

        public static ObservableCollection<ClassificationItem> GetAvailableClassifications(FileDefinition fileDef, Context context)
        {
            FileDefinitonData fileDefData = JsonConvert.DeserializeObject<FileDefinitonData>(fileDef.Content);

            ObservableCollection<ClassificationItem> result = new ObservableCollection<ClassificationItem>();

            List<ClassificationDef> classDefs = new List<ClassificationDef>();
            // Only definitions registered for JaltetroDoc are candidates. A null collection leaves
            // the list empty, so a stored selection id then matches nothing.
            ClassificationDefCollection classDefCollection = ClassificationDefCollection.Get(typeof(JaltetroDoc), context);
            if (classDefCollection != null)
            {
                classDefs.AddRange(classDefCollection);
            }

            ClassificationItemLinkCollection clasItemLinks = BTFileDefinition.GetClassificationItemLinks(fileDef, context);

            ClassificationDef selectedClassDef = null;
            // An id of zero or below means no definition is selected, and that section is skipped.
            if (fileDefData.SelectedClassificationDefId > 0)
            {
                selectedClassDef = classDefs.FirstOrDefault(x => x.Id == fileDefData.SelectedClassificationDefId);
            }

            ClassificationDef systemClassDef = GetSystemClassificationDef(fileDef, context);

            if (selectedClassDef != null)
            {
                // Only selectable items are offered, in PathValue order.
                foreach (ClassificationItem classificationitem in
                    selectedClassDef.Items
                        .GetRecursiveList().Where(x => x.IsSelectable)
                        .OrderBy(x => x.PathValue))
                {
                    // Items whose id already appears in the stored links are left out.
                    if (false == clasItemLinks.Any(x => x.ClassificationItemId == classificationitem.Id))
                    {
                        PreProcesslassificationItem(classificationitem, systemClassDef);
                        result.Add(classificationitem);
                    }
                }
            }

            // System items come after the selected definition's items and pass through the same
            // selectable, PathValue-order and not-linked filters.
            if (systemClassDef != null)
                foreach (ClassificationItem classificationitem in
                    systemClassDef.Items
                        .GetRecursiveList().Where(x => x.IsSelectable)
                        .OrderBy(x => x.PathValue))
                {
                    if (false == clasItemLinks.Any(x => x.ClassificationItemId == classificationitem.Id))
                    {
                        PreProcesslassificationItem(classificationitem, systemClassDef);
                        result.Add(classificationitem);
                    }
                }

            return result;
        }

        public static List<ClassificationDef> GetAvailaibleClassDefs(Context context)
        {
            ClassificationDefCollection classDefCollection = ClassificationDefCollection.Get(typeof(JaltetroDoc), context);
            if (classDefCollection != null)
            {
                return classDefCollection.ToList<ClassificationDef>();
            }

            return new List<ClassificationDef>();
        }


        public static ClassificationItemLinkCollection ResetClassificationItemLinks(FileDefinition fileDef, Context context, ClassificationDef classDefSelected=null)
        {
            ClassificationItemLinkCollection result = new ClassificationItemLinkCollection(context);
            FileDefinitonData fileDefData = JsonConvert.DeserializeObject<FileDefinitonData>(fileDef.Content);

            ClassificationDef systemClassDef = GetSystemClassificationDef(fileDef, context);

            // An explicit classDefSelected overrides the selection stored in Content; zero from
            // either source means no selected definition.
            int oldClassSelected = classDefSelected != null ? classDefSelected.Id : fileDefData.SelectedClassificationDefId;

            if (oldClassSelected != 0)
            {
                // Loads by id through the creator rather than from the JaltetroDoc definition list, so
                // the id need not be one of the available definitions.
                ClassificationDef selectedClassDef = Singleton<ClassificationDefCreator>.Instance.Create(oldClassSelected, context);

                // Links are built from scratch, with every selectable item getting the next
                // consecutive rank from NextRank. The selected definition's items come first, in
                // PathValue order.
                foreach (ClassificationItem classificationitem in
                          selectedClassDef.Items
                              .GetRecursiveList().Where(x => x.IsSelectable)
                              .OrderBy(x => x.PathValue))
                {
                    PreProcesslassificationItem(classificationitem, systemClassDef);
                    result.Add(new ClassificationItemLink(context)
                    {
                        ClassificationItem = classificationitem,
                        Rank = result.NextRank()
                    });
                }
            }

            if (systemClassDef != null)
            {
                // System items are appended after them and ordered by Id rather than by PathValue,
                // so their ranks follow the id sequence.
                foreach (ClassificationItem classificationitem in
                    systemClassDef.Items
                        .GetRecursiveList().Where(x => x.IsSelectable)
                        .OrderBy(x => x.Id))
                {
                    PreProcesslassificationItem(classificationitem, systemClassDef);
                    result.Add(new ClassificationItemLink(context)
                    {
                        ClassificationItem = classificationitem,
                        Rank = result.NextRank()
                    });
                }
            }
            return result;

        }

        static private ClassificationItem PreProcesslassificationItem(ClassificationItem item, ClassificationDef defaultDef)
        {
            // Only items of the given definition whose Value has an Id above zero are relabeled. A
            // fresh LocalizableString holding just French and English replaces the old value; for
            // example, "Statuts"/"Bylaws" becomes "Statuts (automatique)"/"Bylaws (system)".
            if (defaultDef != null && item.ClassificationDefId == defaultDef.Id && item.Value.Id > 0)
            {
                LocalizableString newValue = item.Value;
                item.Value = new LocalizableString();
                item.Value.Values["fr"] = newValue.Values["fr"] + " (automatique)";
                item.Value.Values["en"] = newValue.Values["en"] + " (system)";
            }
            return item;
        }

        public static ClassificationDef GetSystemClassificationDef(FileDefinition fileDef, Context context)
        {
            // Every other file type returns null, and callers then skip their system-definition
            // steps.
            if(fileDef.FileType == PublishedFileType.MinuteBook)         // we point defaut (vMB) classification to be used
            {
                ClassificationDef vmbDef = new ClassificationDef(context);
                // The definition is looked up by SystemId, not by its Id.
                vmbDef.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, DEFAULT_VMB_DEF));
                return vmbDef;
            }

            return null;
        }
    }
}
