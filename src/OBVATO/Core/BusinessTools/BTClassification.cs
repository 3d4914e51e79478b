using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using System.Net.Http;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Collections;

namespace OBVATO.Core.BusinessTools
{
    public class BTClassification
    {
        /// <summary>
        /// Lifetime passed to JCCache for both cached lookups in this class; its unit is the one
        /// JCCache uses.
        /// </summary>
        private const double c_CacheExpirationTime = 2.0f;

        #region Public Methods

        /// <summary>
        /// Keeps only the links whose item belongs to the definition with this SystemId, and
        /// returns their values sorted with the default string comparer.
        /// </summary>
        public static List<string> GetStringList(ClassificationItemLinkCollection classificationItemLinkCollection, int systemId)
        {
            List<string> retVal = new List<string>();

            foreach (ClassificationItemLink link in classificationItemLinkCollection)
            {
                if (link.ClassificationItem.Definition.SystemId == systemId)
                {
                    retVal.Add(link.ClassificationItem.StringValue);
                }
            }

            retVal.Sort();
            return retVal;
        }

        /// <summary>
        /// Only one criterion is used, tried in order of priority: id, then systemId, then a name
        /// containing the value. Zero ids and an empty value are read as "not given", and if none
        /// is given the result is null.
        /// </summary>
        public static ClassificationDef GetClassificationDef(IEnumerable<ClassificationDef> classDefs, int id, int systemId, string value)
        {
            ClassificationDef definition = null;

            if (id != 0)
            {
                definition = classDefs.FirstOrDefault(x => x.Id == id);
            }
            else if (systemId != 0)
            {
                definition = classDefs.FirstOrDefault(x => x.SystemId == systemId);
            }
            else if (!string.IsNullOrEmpty(value))
            {
                // Accepts a definition whose localized name contains the value in any of its
                // languages, and the first match in the sequence wins.
                definition = classDefs.FirstOrDefault(x => x.Name != null && x.Name.ContainsValue(value));
            }

            return definition;
        }

        /// <summary>
        /// DISCLAIMER: 
        /// Cette méthode n'a pas encore été testé dans un contexte de AD désactivé 
        /// ce qui pourrait significativement affecter les performances
        /// </summary>
        public static List<ClassificationDef> GetClassificationDef(Context context, params Type[] types)
        {
            var classificationDefLinkCollection = new ClassificationDefLinkCollection(context);

            var criteria = new Criteria();
            // Each type adds one OR branch on ObjectClassId, so a definition linked to any of the
            // types is matched.
            foreach (Type type in types)
                criteria.Add(new Criterion(ListEntity.ClassificationDefLink, ClassificationDefLinkAttributes.ObjectClassId, ClassIds.Get(type), Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);

            Status status = classificationDefLinkCollection.Load(criteria);

            // Definitions linked to more than one of the requested types come back once each,
            // since they are deduplicated by Id. A failed load returns an empty list and never
            // null.
            if (status == Status.Success)
                return (classificationDefLinkCollection.Select(x => x.Definition).Distinct(new DelegateEquity<ClassificationDef>((x, y) => x.Id == y.Id, x => x.Id))).ToList();
            else
                return new List<ClassificationDef>();
        }

        public static ClassificationDef GetClassificationDef(Context context, int systemId, bool loadAllItems = false)
        {
            // Outside import mode the definition is loaded fresh on every call. In import mode the
            // result is cached per systemId and loadAllItems, so repeated lookups during an import
            // do not hit the database each time.
            if (context.Mode != ContextMode.Import)
            {
                var retVal = new ClassificationDef(context);
                retVal.LoadAllItems = loadAllItems;

                var status = retVal.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, systemId, Criterion.Operators.Equal));
                if (status != Status.Success) return null;
                return retVal;
            }
            else
            {
                var key = JCCache.Instance.ComputeKey(
                    typeof(Dictionary<int, List<int>>),
                    "GetClassificationDefBySystemId_" + systemId + "_" + loadAllItems,
                    context);
                // A failed load returns null from the factory, and whether that null is kept in
                // the cache depends on JCCache.
                var retVal = JCCache.Instance.AddOrGetExisting(key, c_CacheExpirationTime,
                    () =>
                    {
                        var item = new ClassificationDef(context);
                        item.LoadAllItems = loadAllItems;

                        var status = item.Load(new Criterion(
                            ListEntity.ClassificationDef,
                            ClassificationDefAttributes.SystemId,
                            systemId,
                            Criterion.Operators.Equal));

                        if (status != Status.Success)
                            return null;
                        return item;
                    });

                return retVal;
            }
        }

        public static ClassificationItem GetClassificationItem(Context context, int classDefSystemId, int id, int systemId, string value = null)
        {
            return GetClassificationItem(GetClassificationDef(context, classDefSystemId), id, systemId, value);
        }
        /// <summary>
        /// Uses the same priority as GetClassificationDef above and searches the item tree
        /// recursively. A null definition returns null.
        /// </summary>
        public static ClassificationItem GetClassificationItem(ClassificationDef definition, int id, int systemId, string value = null)
        {
            ClassificationItem item = null;

            if (definition != null)
            {
                if (id != 0)
                {
                    item = definition.Items.FindRecursively(x => x.Id == id);
                }
                else if (systemId != 0)
                {
                    item = definition.Items.FindRecursively(x => x.SystemId == systemId);
                }
                else if (!string.IsNullOrEmpty(value))
                {
                    item = definition.Items.FindRecursively(x => x.Value != null && x.Value.ContainsValue(value));
                }
            }

            return item;
        }

        public static ClassificationItem GetClassificationItem(ClassificationDef definition, int systemId)
        {
            ClassificationItem item = null;

            if (definition != null)
            {
                item = definition.Items.FindRecursively(x => x.SystemId == systemId);
            }

            return item;
        }

        public static ClassificationItem Find(ClassificationDef classificationDef, Func<ClassificationItem, bool> predicate)
        {
            if (classificationDef == null)
                return null;

            return classificationDef.Items.FindRecursively(predicate);
        }

        /// <summary>
        /// Obtient une définition de classification en se basant uniquement sur le nom passé en paramètre
        /// </summary>
        /// <param name="context"></param>
        /// <param name="name">Nom de la définition recherchée</param>
        /// <param name="allLanguage">True : recherche dans toutes les langues</param>
        /// <returns>Objet définition de classification</returns>
        public static ClassificationDef GetClassificationDefByName(Context context, string name, bool allLanguage = false)
        {
            var classificationDefCollection = new ClassificationDefCollection(context);
            classificationDefCollection.Load();

            ClassificationDef definition = null;
            if (!allLanguage)
            {
                // Compares, ignoring case, only against the name in the context's language. Since
                // the whole collection is loaded, this costs one load of every definition per
                // call.
                definition = classificationDefCollection.FirstOrDefault(x => x.Name != null && string.Equals(name, x.Name.Value, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                definition = classificationDefCollection.FirstOrDefault(x => x.Name != null && x.Name.ContainsValue(name));
            }

            return definition;
        }


        /// <summary>
        /// Obtient un item de classification d'une defénition de classification en se basant uniquement sur le nom passé en paramètre
        /// </summary>
        /// <param name="definition">Définition de classification contenant les items</param>
        /// <param name="name">Nom de l'item à rechercher</param>
        /// <param name="allLanguage">True : recherche dans toutes les langues</param>
        /// <returns>Objet item de classification</returns>
        public static ClassificationItem GetClassificationItemByName(ClassificationDef definition, string name, bool allLanguage = false)
        {
            ClassificationItem item = null;

            if (definition != null)
            {
                // On trie seulement dans la langue du context 
                if (!allLanguage)
                {
                    // Unlike the definition lookup, this does not check Value for null, so an item
                    // that has no Value would throw here.
                    item = definition.Items.FindRecursively(x => string.Equals(name, x.Value.Value, StringComparison.OrdinalIgnoreCase));
                }
                // On trie dans toutes les langues
                else
                {
                    item = definition.Items.FindRecursively(x => x.Value.ContainsValue(name));
                }
            }

            return item;
        }

        /// <summary>
        /// À utiliser dans le cas où on ne possède pas de référence sur le ClassificationDef lié au ClassificationItem
        /// </summary>
        /// <param name="name">Nom de l'item à rechercher</param>
        /// <param name="classSystemId">SystemId de la définition, source de l'objet à rechercher</param>
        /// <param name="context"></param>
        /// <param name="allLanguage">True : recherche dans toutes les langues</param>
        /// <returns>Retourne un item de classification basé sur son nom</returns>
        public static ClassificationItem GetClassificationItemByName(string name, int classificationSystemId, Context context = null, bool allLanguage = false)
        {
            ClassificationItem classificationItem = null;
            var classificationDef = new ClassificationDef(context);
            var criterion = new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, classificationSystemId, Criterion.Operators.Equal);
            var status = classificationDef.Load(criterion);
            if (status == Status.Success)
            {
                classificationItem = GetClassificationItemByName(classificationDef, name, allLanguage);
            }

            return classificationItem;
        }

        /// <summary>
        /// Obtient l'item d'une définition de classification en se basant sur son systemID
        /// </summary>
        /// <param name="context"></param>
        /// <param name="systemId">Valeur de ClassificationItemAttributes.SystemId à rechercher</param>
        /// <param name="classDefSystemId">SystemId de la définition cible</param>
        /// <returns>ClassificationItem</returns>
        public static ClassificationItem GetClassificationItemBySystemId(int systemId, int classDefSystemId, Context context = null)
        {
            var classificationDef = new ClassificationDef(context);
            var criterion = new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, classDefSystemId, Criterion.Operators.Equal);
            var status = classificationDef.Load(criterion);
            if (status == Status.Success)
            {
                // Both conditions are needed: item SystemIds are scoped per definition, so the
                // same SystemId can appear under another definition.
                var criterias = new Criteria();
                criterias.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId, classificationDef.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                criterias.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, systemId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                var classificationItem = new ClassificationItem(context);
                status = classificationItem.Load(criterias);
                if (status == Status.Success)
                {
                    return classificationItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Crée une définition de classification
        /// </summary>
        /// <param name="classDefName">Le (les) nom(s) du type de classification</param>
        /// <param name="systemId">L'identifiant système de la classification</param>
        /// <param name="classIds">Les classes utilisant cette classification</param>
        /// <param name="context">Le bc avec lequel la définition de la classification doit être liée</param>
        /// <returns>La classification nouvelle créée</returns>
        public static ClassificationDef CreateClassificationDef(string classDefName, int systemId, int[] classIds = null, Context context = null)
        {
            ClassificationDef classificationDef = new ClassificationDef(context);
            classificationDef.SystemId = systemId;
            classificationDef.Name = LocalizableStringManager.Instance.CreateLocalisableString("classification_def_name", classDefName, null, context);
            classificationDef.IsEditable = true;
            // The definition is saved before the links are added so that it has an Id the links
            // can reference, and then saved a second time with the links. If that second save
            // fails, null is returned even though the definition is already stored.
            Status retVal = classificationDef.Save();
            if (retVal != Status.Success)
            {
                return null;
            }
            if (classIds != null)
            {
                foreach (int classId in classIds)
                {
                    classificationDef.DefLinks.Add(CreateClassDefLink(classificationDef, classId, context));
                }
                retVal = classificationDef.Save();
                if (retVal != Status.Success)
                {
                    return null;
                }
            }
            return classificationDef;
        }

        public static ClassificationDef CreateClassificationDef(Dictionary<string, string> classDefName, int systemId, int[] classIds = null, Context context = null)
        {
            ClassificationDef classificationDef = new ClassificationDef(context);
            classificationDef.SystemId = systemId;
            classificationDef.Name = LocalizableStringManager.Instance.CreateLocalisableString("classification_def_name", classDefName, context);
            classificationDef.IsEditable = true;
            Status retVal = classificationDef.Save();
            if (retVal != Status.Success)
            {
                return null;
            }
            if (classIds != null)
            {
                foreach (int classId in classIds)
                {
                    classificationDef.DefLinks.Add(CreateClassDefLink(classificationDef, classId, context));
                }
                retVal = classificationDef.Save();
                if (retVal != Status.Success)
                {
                    return null;
                }
            }
            return classificationDef;
        }

        public static ClassificationDef GetOrCreateClassificationDef(Dictionary<string, string> classDefName, int[] classIds = null, Context context = null, bool useSystemValue = false, bool checkBothValues = false)
        {
            ClassificationDefCollection definitions = new ClassificationDefCollection(context);
            Status status = definitions.Load();
            if (status != Status.Success)
            {
                return null;
            }
            // Relies on the dictionary having the keys "sys", or "fr" and "en", depending on the
            // flag; a missing key throws KeyNotFoundException. When nothing matches, the new
            // definition is created with SystemId 0.
            ClassificationDef definition = definitions.FirstOrDefault(d => useSystemValue ? d.Name.IsEqualSystem(classDefName["sys"], StringComparison.InvariantCultureIgnoreCase) : d.Name.IsEqual(classDefName["fr"], classDefName["en"], checkBothValues));
            if (definition != null)
            {
                return definition;
            }
            return CreateClassificationDef(classDefName, 0, classIds, context);
        }

        public static ClassificationDefLink CreateClassDefLink(ClassificationDef classDef, int classId, Context context = null)
        {
            return new ClassificationDefLink(context)
            {
                Definition = classDef,
                ObjectClassId = classId
            };
        }

        public static Status DeleteClassificationItem(ClassificationItem item, Context context)
        {
            DbStorage.MethodInTransaction method = () =>
            {
                Status status = Status.Success;

                status = item.Delete();
                if (status == Status.Success)
                {
                    // Descendants are looked up only after the parent has been deleted, all inside
                    // the same transaction. The first child delete that fails stops the loop, and
                    // its failed status is what the transaction receives.
                    var childIds = GetAllClassItemChilds(item.Id, context);
                    foreach (var id in childIds)
                    {
                        var itemToDelete = new ClassificationItem(id, context);
                        status = itemToDelete.Delete();
                        if (status != Status.Success)
                        {
                            break;
                        }
                    }
                }
                return status;
            };

            return context.Storage.Transaction(method);
        }

        /// <summary>
        /// Descends one level per query by ParentId and returns every descendant id, with nearer
        /// levels listed before deeper ones. The recursion ends when a level returns no rows, so a
        /// cycle in ParentId would never end.
        /// </summary>
        public static IEnumerable<int> GetAllClassItemChilds(int itemId, Context context)
        {
            var childIds = new List<int>();
            var items = new ClassificationItemCollection(context);

            List<int> ids = items.GetIds(
                            StandardAttributes.Id,
                            new Criterion(ListEntity.ClassificationItem, HierarchicalAttributes.ParentId, itemId, Criterion.Operators.Equal));
            if (ids.Count > 0)
            {
                childIds.AddRange(ids);
                childIds.AddRange(GetAllClassItemChilds(ids, context));
            }

            return childIds;
        }

        /// <summary>
        /// Does the same as the overload above but takes a set of parents, so a whole level is
        /// fetched with one IN query.
        /// </summary>
        public static IEnumerable<int> GetAllClassItemChilds(IEnumerable<int> itemIds, Context context)
        {
            var childIds = new List<int>();
            var items = new ClassificationItemCollection(context);
            List<int> ids = items.GetIds(
                    StandardAttributes.Id,
                    new Criterion(ListEntity.ClassificationItem, HierarchicalAttributes.ParentId, itemIds.ToArray(), Criterion.Operators.In));
            if (ids.Count > 0)
            {
                childIds.AddRange(ids);
                childIds.AddRange(GetAllClassItemChilds(ids, context));
            }

            return childIds;
        }

        /// <summary>
        /// Get all classification items for a classDefinition, filtered by links
        /// </summary>
        /// <param name="classificationDef"></param>
        /// <param name="links"></param>
        /// <returns>a list of classification items</returns>
        public static IEnumerable<ClassificationItem> GetClassificationItems(ClassificationDef classificationDef, ClassificationItemLinkCollection links)
        {
            // The whole tree is walked starting from the top-level items, and each accepted item
            // is followed by its accepted descendants, depth first.
            classificationDef.RequiresComplete(variableName: nameof(classificationDef));
            links.RequiresAssigned(variableName: nameof(links));

            List<ClassificationItem> classificationItems = new List<ClassificationItem>();

            foreach (ClassificationItem item in classificationDef.Items)
            {
                AddClassificationItems(links, classificationItems, item);
            }

            return classificationItems;
        }

        /// <summary>
        /// Determines if there is any linked classification for this dependent classification item
        /// </summary>
        /// <param name="item">classification item</param>
        /// <param name="links">the existing links for the classifiable object</param>
        /// <returns>True: if there is a link. False: Otherwise</returns>
        public static bool CanAddClassificationItem(ClassificationItem item, ClassificationItemLinkCollection links)
        {
            item.RequiresAssigned(variableName: nameof(item));
            links.RequiresAssigned(variableName: nameof(links));

            // An item is allowed when its definition has no dependencies or when this item has
            // none. When it does depend on something, it is refused outright if the object has no
            // links, and allowed only if one of the existing links points at a required item or at
            // one of its descendants.
            Dictionary<int, HashSet<int>> dependentItemIds = BTClassification.GetDependencyIds(item.ClassificationDefId, item.Context);

            if (!dependentItemIds.Any()) return true;
            if (!dependentItemIds.ContainsKey(item.Id)) return true;
            if (links.Count == 0) return false;

            var existingItemIds = links.Select(x => x.ClassificationItemId).ToArray();
            var dependencyIds = dependentItemIds[item.Id];
            return existingItemIds.Any(id => dependencyIds.Contains(id));
        }

        /// <summary>
        /// Follows ParentId upward, one query per level, from the nearest parent to the root. It
        /// stops when the query does not return exactly one row, which happens once the row has no
        /// parent or does not exist.
        /// </summary>
        public static IEnumerable<int> GetAllParentItems(int itemId, Context context)
        {
            // paramter's preconditions  
            itemId.RequiresDefined(true, nameof(itemId));
            context.RequiresDefined(false, nameof(context));

            var parentIds = new List<int>();
            var items = new ClassificationItemCollection(context);

            List<int> ids = items.GetIds(
                            HierarchicalAttributes.ParentId,
                            new Criterion(ListEntity.ClassificationItem, StandardAttributes.Id, itemId, Criterion.Operators.Equal));
            if (ids.Count == 1)
            {
                parentIds.Add(ids[0]);
                parentIds.AddRange(GetAllParentItems(ids[0], context));
            }

            return parentIds; 
        }

        /// <summary>
        /// Obtient la liste des identifiants de items associés à une Classificationdef donnée
        /// </summary>
        /// <param name="classDefId"></param>
        /// <param name="context"></param>
        /// <returns>Liste des identifiants</returns>
        public static IEnumerable<int> GetItemIds(int classDefId, Context context)
        {
            // Validation parameters
            classDefId.RequiresDefined(nameof(classDefId));
            context.RequiresDefined(nameof(context));

            ClassificationItemCollection classificationItems = new ClassificationItemCollection(context);

            return classificationItems.GetIds(
                StandardAttributes.Id,
                new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId, classDefId, Criterion.Operators.Equal)
            );
        }

        public static ClassificationItem GetClassification(IClassificableObject parent, int defSystemId, int[] excludedItemSystemIds = null)
        {
            ClassificationItemLink link = GetClassificationLink(parent, defSystemId, excludedItemSystemIds);
            if (link == null)
            {
                return null;
            }
            return link.ClassificationItem;
        }

        /// <summary>
        /// Returns true only when the link set changed. A null value removes the existing link, and
        /// a new link is added only when none matches. The comparison is by reference, so an equal
        /// but separately loaded item still counts as a change.
        /// </summary>
        public static bool SetClassification(IClassificableObject parent, ClassificationItem value, int systemId, int[] excludedItemSystemIds = null)
        {
            bool modified = false;

            if (parent != null)
            {
                ClassificationItemLink link = GetClassificationLink(parent, systemId, excludedItemSystemIds);

                if (link == null)
                {
                    if (value != null)
                    {
                        parent.Classifications.Add(new ClassificationItemLink(parent.Classifications.Context) { ClassificationItem = value });
                        modified = true;
                    }
                }
                else if (!ReferenceEquals(link.ClassificationItem, value))
                {
                    if (value != null)
                    {
                        link.ClassificationItem = value;
                    }
                    else
                    {
                        parent.Classifications.Remove(link);
                    }
                    modified = true;
                }
            }

            return modified;
        }

        public static ClassificationItem GetClassification(Context context, int defSystemId, int itemSystemId, bool useDatabaseName = false)
        {
            ClassificationItem result = null;
            var classDefs = ClassificationDefCollection.Get(context, useDatabaseName);

            if (classDefs != null)
            {
                var classDef = classDefs.FirstOrDefault(x => x.SystemId == defSystemId);
                if (classDef != null)
                {
                    // LoadAllItems is set before Items is first read so that the full tree is
                    // available to the recursive search.
                    classDef.LoadAllItems = true;
                    result = classDef.Items.GetRecursiveList().FirstOrDefault(x => x.SystemId == itemSystemId);
                }
            }

            return result;
        }

        #region ClassificationItemLink methods

        /// <summary>
        /// Returns the first link whose item belongs to the definition with this SystemId, skipping
        /// items whose SystemId is excluded. Links with no loaded item are ignored.
        /// </summary>
        public static ClassificationItemLink GetClassificationLink(IClassificableObject parent, int systemId, int[] excludedItemSystemIds = null)
        {
            if (parent != null)
            {
                foreach (ClassificationItemLink link in parent.Classifications)
                {
                    if (link.ClassificationItem != null && link.ClassificationItem.Definition.SystemId == systemId && (excludedItemSystemIds == null || !excludedItemSystemIds.Contains(link.ClassificationItem.SystemId)))
                    {
                        return link;
                    }
                }
            }

            return null;
        }

        #endregion

        #region Cassification definition and items methods

        /// <summary>
        /// Obtient ou crée un nouvel item de classification pour une classification donnée. Le comparatif se fera à partir du System, ou à partir des valeur armée et française (flag checkBothValues pour les 2 valeurs)
        /// </summary>
        /// <param name="classDef">La définition de classification</param>
        /// <param name="description">Les valeurs d'item de classification</param>
        /// <param name="context">Le bc avec lequel la définition de la classification doit être liée</param>
        /// <param name="parent">L'item de classification parent</param>
        /// <param name="systemId">L'identifiant système de la classification</param>
        /// <param name="initAction">Une action définissant un comportement de re-init</param>
        /// <param name="useSystemValue">Si la valeur recherchée est dans la colonne System</param>
        /// <returns>L'item de classification existant ou nouvellement créé</returns>
        public static ClassificationItem GetOrCreateClassificationItem(ClassificationDef classDef, Dictionary<string, string> description, Context context, ClassificationItem parent = null, int systemId = 0, Action<ClassificationItem> initAction = null, bool useSystemValue = false)
        {
            ClassificationItem item = null;
            if (parent == null)
            {
                // Only the top level, or only the parent's direct children, is searched, so a
                // matching item deeper in the tree is not found and a duplicate is created.
                item = classDef.Items.FirstOrDefault(i => useSystemValue ? i.Value.IsEqualSystem(description["sys"], StringComparison.InvariantCultureIgnoreCase) : i.Value.IsEqual(description["fr"], description["en"]));
            }
            else
            {
                item = parent.Children.CastTo<ClassificationItemCollection>().FirstOrDefault(c => useSystemValue ? c.Value.IsEqualSystem(description["sys"], StringComparison.InvariantCultureIgnoreCase) : c.Value.IsEqual(description["fr"], description["en"]));
            }
            if (item != null)
            {
                return item;
            }
            return CreateClassificationItem(classDef, description, context, parent, systemId, initAction);
        }

        /// <summary>
        /// Crée un nouvel item de classification pour une classification donnée
        /// </summary>
        /// <param name="classDef">La définition de classification</param>
        /// <param name="description">Les valeurs d'item de classification</param>
        /// <param name="context">Le bc avec lequel la définition de la classification doit être liée</param>
        /// <param name="parent">L'item de classification parent</param>
        /// <param name="systemId">L'identifiant système de la classification</param>
        /// <param name="initValue">Une action définissant un comportement de re-init</param>
        /// <returns>L'item de classification existant ou nouvellement créé</returns>
        public static ClassificationItem CreateClassificationItem(ClassificationDef classDef, Dictionary<string, string> description, Context context, ClassificationItem parent = null, int? systemId = null, Action<ClassificationItem> initAction = null)
        {
            var item = new ClassificationItem(context);
            item.Definition = classDef;
            // A null systemId leaves the item's default SystemId in place.
            // GetOrCreateClassificationItem always passes a value, so it passes 0 when none is
            // given.
            if (systemId != null)
            {
                item.SystemId = systemId.Value;
            }
            item.Value = LocalizableStringManager.Instance.CreateLocalisableString("classification_item_value", description, context);
            // initAction runs before the item is attached, so whatever it changes is in place
            // before the item joins the collection.
            if(initAction != null)
            {
                initAction(item);
            }
            if (parent == null)
            {
                // A new definition or parent is saved first so that it has an Id before the child
                // is attached. The item itself is not saved here; the caller has to save it.
                if (classDef.IsNew)
                {
                    classDef.Save();
                }
                classDef.Items.Add(item);
            }
            else
            {
                if (parent.IsNew)
                {
                    parent.Save();
                }
                item.Parent = parent;
                parent.Children.Add(item);
            }

            return item;
        }

        #endregion


        #region ClassificationItemLink methods

        public static int GetClassificationId(IClassificableObject parent, int systemId, int[] excludedItemSystemIds = null)
        {
            ClassificationItemLink link = GetClassificationLink(parent, systemId, excludedItemSystemIds);
            if (link == null)
            {
                return 0;
            }
            return link.ClassificationItemId;
        }

        public static bool SetClassificationId(IClassificableObject parent, int? value, int systemId, int[] excludedItemSystemIds = null)
        {
            bool modified = false;

            if (parent != null)
            {
                ClassificationItemLink link = GetClassificationLink(parent, systemId, excludedItemSystemIds);
                if (link == null)
                {
                    if (value != null)
                    {
                        parent.Classifications.Add(new ClassificationItemLink(parent.Classifications.Context) { ClassificationItemId = value.Value });
                        modified = true;
                    }
                }
                else if (link.ClassificationItemId != value)
                {
                    if (value != null)
                    {
                        link.ClassificationItemId = value.Value;
                    }
                    else
                    {
                        parent.Classifications.Remove(link);
                    }
                    modified = true;
                }
            }

            return modified;
        }

        /// <summary>
        /// Unlike the overload above, this does not check for a null ClassificationItem and needs
        /// parent to be non-null.
        /// </summary>
        public static ClassificationItemLink GetClassificationLink(IClassificableObject parent, int defSystemId, int itemSystemId)
        {
            foreach (var link in parent.Classifications)
            {
                if (link.ClassificationItem.SystemId == itemSystemId && link.ClassificationItem.Definition.SystemId == defSystemId)
                {
                    return link;
                }
            }
            return null;
        }

        /// <summary>
        /// Pairs a display name with an object class id. The form entry is added only for the light
        /// client, and the entries after it are always added at the end.
        /// </summary>
        public static Tuple<string, int>[] GetAvailaibleClassificationItemLink(bool isclientLeger = false)
        {
            List<Tuple<string, int>> classNameClassIds = new List<Tuple<string, int>>
            {
                new Tuple<string, int>(CoreStrings.MoralActorClassTypeName, 8),
                new Tuple<string, int>(CoreStrings.PhysicalActorClassTypeName, 9),
                new Tuple<string, int>(CoreStrings.EmployeeClassTypeName, 5),
                new Tuple<string, int>(CoreStrings.ColleagueClassTypeName, 213),
                new Tuple<string, int>(CoreStrings.MatterClassTypeName, 17),
                new Tuple<string, int>(CoreStrings.IntervenorClassTypeName, 192),
                new Tuple<string, int>(CoreStrings.IntervenorRelationClassTypeName, 191),
                new Tuple<string, int>(CoreStrings.ActivityClassTypeName, 196),
                new Tuple<string, int>(CoreStrings.ActivityDefinitionClassTypeName, 198),
                new Tuple<string, int>(CoreStrings.JaltetroDocClassTypeName, 159),
                new Tuple<string, int>(CoreStrings.JaltetroFolderClassTypeName, 227),
                new Tuple<string, int>(CoreStrings.ShareCategoryClassTypeName, 67),
                new Tuple<string, int>(CoreStrings.StenographyClassTypeName, 223),
                new Tuple<string, int>(CoreStrings.SupplierBOClassTypeName, 268),
                new Tuple<string, int>(CoreStrings.ClientBOClassTypeName, 267),
                new Tuple<string, int>(CoreStrings.CustomMatterMetadataTitle, 348)
            };

            if (isclientLeger)
            {
                classNameClassIds.Add(new Tuple<string, int>(CoreStrings.FormClassTypeName, 274));
            }

            classNameClassIds.Add(new Tuple<string, int>(CoreStrings.TemplateValriRioClassTypeName, 95));
            classNameClassIds.Add(new Tuple<string, int>(CoreStrings.ExcelTemplateClassTypeName, 309));

            classNameClassIds.Add(new Tuple<string, int>(CoreStrings.FeeTypeName, 230));

            return classNameClassIds.ToArray();
        }
        #endregion ClassificationItemLink methods
        #endregion

        #region Internal Methodes

        /// <summary>
        /// Obtient la liste d'identifiants d'éléments de classification
        /// </summary>
        /// <param name="systemIds">La liste des SystemIds d'item de classification à aller chercher</param>
        /// <param name="classDefSystemId">Le Id de la définition de classification à partir de laquelle on va aller chercher les éléments de classification</param>
        /// <param name="context"></param>
        /// <returns>La liste d'identifiants d'items de classification</returns>
        public static IEnumerable<int> GetClassificationItemIds(IEnumerable<int> systemIds, int classDefSystemId, Context context = null)
        {
            var classificationDef = new ClassificationDef(context);
            var criterion = new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, classDefSystemId, Criterion.Operators.Equal);

            var status = classificationDef.Load(criterion);
            if (status != Status.Success)
                return null;

            Criteria criterias = new Criteria();
            criterias.Add(
                new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId, classificationDef.Id, Criterion.Operators.Equal),
                Criteria.LogicalOperartors.And);
            criterias.Add(
                new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, systemIds.ToArray(), Criterion.Operators.In),
                Criteria.LogicalOperartors.And);

            var classificationItems = new ClassificationItemCollection(context);
            return classificationItems.GetIds(StandardAttributes.Id, criterias);
        }

        /// <summary>
        /// Obtient les items d'une définition de classification en exploitant les dépendances en fonction d'un élément spécifié,
        /// si un autre type de contenu que Juridoc utilise les codes de classifications. Requête qui devrait être performante
        /// et se servir d'index existants pour traiter les items de classification par lot.
        /// </summary>
        /// <param name="classificationDefSystemId">L'identifiant système de la définition de la classification cible</param>
        /// <param name="dependsOnClassDefSystemId">L'identifiant de la définition de classification considérée porteuse de la dépendance</param>
        /// <param name="dependsOnClassificationSystemId">L'ientifiant système de la classification considérée porteuse de la dépendance</param>
        /// <param name="context">Le contexte de l'utilsiateur courant</param>
        /// <returns>La liste des classifications qui respectent les critères établis</returns>
        public static IEnumerable<ClassificationItem> GetClassificationItems(int classificationDefSystemId, int dependsOnClassDefSystemId, int dependsOnClassificationSystemId, Context context)
        {
            List<ClassificationItem> retVal = new List<ClassificationItem>();

            // On obtient l'item de classification considéré porteur de la dépendance
            var dependsOnItem = GetClassificationItemBySystemId(dependsOnClassificationSystemId, dependsOnClassDefSystemId, context);

            // On trouve la définition de classification ciblée
            ClassificationDef definition = new ClassificationDef(context);
            definition.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, classificationDefSystemId, Criterion.Operators.Equal));

            // On charge les items de dépendances, pour la définition actuelle
            ClassificationItemDependencyCollection dependencies = new ClassificationItemDependencyCollection(context);

            // On obtient les classifications qui ne font pas partie des critères de dépendances
            var allDefinitionItems = definition.Items.GetRecursiveList();

            //On charge tous les items qui sont rattachées à la liste d'item de la définition actuelle
            HashSet<int> itemWithDependency = dependencies.GetIds(ClassificationItemDependencyAttributes.ClassificationItemId,
                            new Criterion(ListEntity.ClassificationItemDependency, ClassificationItemDependencyAttributes.ClassificationItemId, allDefinitionItems.Select(x => x.Id).ToArray(), Criterion.Operators.In)).ToHashSet();

            // On ajoute les items qui n'ont pas de dépendances
            retVal.AddRange(allDefinitionItems.Where(x => !itemWithDependency.Contains(x.Id)));

            // On obtient les classifications qui font partie des critères de dépendances
            HashSet<int> itemsIds = dependsOnItem == null ? new HashSet<int>() : dependencies.GetIds(ClassificationItemDependencyAttributes.ClassificationItemId,
                            new Criterion(ListEntity.ClassificationItemDependency, ClassificationItemDependencyAttributes.DependsOnItemId, dependsOnItem.Id, Criterion.Operators.Equal)).ToHashSet();
            if (itemsIds.Count > 0)
            {
                // On ajoute les items de dépendances
                retVal.AddRange(allDefinitionItems.Where(x => itemsIds.Contains(x.Id)));
                
            }

            return retVal;
        }

        /// <summary>
        /// Retourne une liste de classifications ordonnée. Si aucun parent n'est défini, on va aller chercher toutes les
        /// classifications de la liste d'item générique fournie en entrée (IMPORTANT : en mode recursion seulement). Sinon,
        /// on va considérer seulement les enfants du paramètre parent fournie.
        /// </summary>
        /// <param name="items">Liste d'items de classification</param>
        /// <param name="parent">Optionel, si défini, on traite seulement les enfants du parent</param>
        /// <param name="includeChildren">Permet d'inclure ou non les enfants de l'item de classification parent dans la liste retournée</param>
        /// <returns>Liste d'items de classification ordonnée</returns>
        public static IEnumerable<ClassificationItem> GetOrderedClassifItems(IEnumerable<ClassificationItem> items, ClassificationItem parent = null, bool includeChildren = true)
        {
            List<ClassificationItem> classifItems = new List<ClassificationItem>();

            // Empty input is returned as it is. Otherwise the sort order comes from the parent, or
            // from the first item's definition when there is no parent.
            if (items.Count() == 0)
            {
                return items;
            }

            // Tri de premier niveau (le même pour tous les enfants)
            var isDefaultRank = parent != null ? parent.IsDefaultRank : items.First().Definition.IsDefaultRank;
            var rootItems = isDefaultRank ?
                            items.OrderBy(x => x.StringValue) : items.OrderBy(x => x.Rank);

            if (!includeChildren)
            {
                return rootItems;
            }

            foreach (var rootItem in rootItems)
            {
                // Only items without a parent start a branch, each followed by its ordered
                // subtree. Child items present in the input are reached only through their parent,
                // so a child whose root is missing from the input is dropped.
                if (!rootItem.ParentId.HasValue)
                {
                    classifItems.Add(rootItem);
                    AddOrderedChildrenItems(rootItem, classifItems);
                }
            }

            return classifItems;
        }

        /// <summary>
        /// Créé une liste des classifications de dossiers associé à un type de dossier provenant de côté classification.
        /// Les classifications qui contiennent le type de dossier en tant que "GroupItem" seront inclus seulement.
        /// On fourni également le type de dossier à ignorer (par exemple, ceci serait la classifation sur laquelle // on appelle
        /// cette méthode).
        /// </summary>
        /// <param name="mainTileClassif">Le type de dossier utilisé en côté classification</param>
        /// <param name="checkPermission">Vérifier les accès au type de dossier</param>
        /// <returns>La liste de classification associé au type de dossier</returns>
        public static List<ClassificationItem> GetMatterTypeAssociatedClassif(ClassificationItem mainTileClassif, bool checkPermission = false)
        {
            List<ClassificationItem> associatedClassifItems = new List<ClassificationItem>();

            if (mainTileClassif == null)
            {
                return associatedClassifItems;
            }

            var classificationItemCollection = new ClassificationItemCollection(mainTileClassif.Context);

            // Filtrage des classifications associés au type de dossier

            var criteria = new Criteria();
            criteria.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.GroupId, mainTileClassif.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            // The item itself is excluded because a group head can carry its own Id as GroupId.
            criteria.Add(new Criterion(ListEntity.ClassificationItem, StandardAttributes.Id, mainTileClassif.Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);

            var status = classificationItemCollection.Load(criteria);
            if (status == Status.Success)
            {
                if (!checkPermission)
                {
                    associatedClassifItems = classificationItemCollection.ToList();
                }
                else
                {
                    foreach (var classifItem in classificationItemCollection)
                    {
                        //Les permissions validé dans cette fonction sont celles du dynamique et seront différentes des permissions d'une matière
                        //par exemple, les classifications dynamiques associés au client léger ne pourront pas demander les permissions de
                        //client léger. En tenant compte de cette capacité du dynamique, je décide de vérifier seulement la permission sur les MatterPermissionType
                        if (ClassificationItemHasAccess(classifItem, 3))
                        {
                            associatedClassifItems.Add(classifItem);
                        }
                    }
                }
            }

            return associatedClassifItems;
        }

        /// <summary>
        /// Créé une liste de classifications systèmes pour un type de dossier ciblé. Si l'item de classification de départ a pour SystemId 0, on ira chercher "BasedOnSystemId" pour
        /// comparer avec la valeur SystemId de chaque item de classification de la liste des types de dossiers MainTile. Le contexte d'exécution utilisé est celui de l'usager qui est dans 
        /// le contexte de l'execution.
        /// 
        /// Contrainte :  le traitement a une limitation car il faut que le usager actif ait des autorisations sur le contenu dynamique (libre à l'administrateur le bris de cas)
        /// </summary>
        /// <param name="fromClassif">La classification ciblée, du côté dynamique</param>
        /// <returns></returns>
        public static List<ClassificationItem> GetMatterMainTileSystemClassif(ClassificationItem fromClassif)
        {
            List<ClassificationItem> mainTileItems = new List<ClassificationItem>();

            if (fromClassif == null)
            {
                return mainTileItems;
            }

            // Falls back to BasedOnSystemId when SystemId is 0. If both are missing there is
            // nothing to match, and an empty list is returned.
            var cibledSystemId = fromClassif.SystemId != 0 ? fromClassif.SystemId : fromClassif.BasedOnSystemId ?? 0;
            if (cibledSystemId == 0)
            {
                return mainTileItems;
            }

            //on force le chargement de toute la classification pour avoir tous les héritages de nécessaire pour valider le groupid
            ClassificationDef matterMainTileClassDef = new ClassificationDef(fromClassif.ClassificationDefId, fromClassif.Context);
            matterMainTileClassDef.LoadAllItems = true;
            matterMainTileClassDef.Load();

            // D'abord, on trouve une classification à qui on pourra rattacher avec SystemId ou BasedOnSystemId le ciblage
            // On ajoute ensuite en vérifiant que GroupId est nul ou égal à l'id de classification ciblée
            // Finalement on filtre la valeur SystemId pour notre classif cible
            var matterMainTileClassifs = matterMainTileClassDef.Items.GetFlatDictionaryItems()
                .Where(x => x.Value.GroupId.GetValueOrDefault() == 0 || x.Value.GroupId ==  x.Value.Id)
                .Where(x => x.Value.SystemId == cibledSystemId || x.Value.BasedOnSystemId == cibledSystemId)
                .Select(x => x.Value).ToList();
            
            return matterMainTileClassifs;
        }
        #endregion

        #region Private methodes

        /// <summary>
        /// Méthode récursive qui s'arrête lorsque classifItem.Children.Count == 0.
        /// </summary>
        /// <param name="classifItem">L'item courant</param>
        /// <param name="orderedList">Liste par référence des items de classification ordonnés</param>
        private static void AddOrderedChildrenItems(ClassificationItem classifItem, List<ClassificationItem> orderedList)
        {
            if (classifItem.Children.Count > 0)
            {
                var isDefaultRank = classifItem.IsDefaultRank;

                var childrenList = classifItem.Children as ClassificationItemCollection;
                // Children sort by the Value in the context language, while root items sort by
                // StringValue.
                var orderedChildrenlist = isDefaultRank ?
                                childrenList.OrderBy(x => x.Value.Value) : childrenList.OrderBy(x => x.Rank);

                foreach (var child in orderedChildrenlist)
                {
                    orderedList.Add(child);
                    AddOrderedChildrenItems(child, orderedList);
                }
            }
        }

        /// <summary>
        /// The result is cached under a key built from the definition id and the context, so
        /// dependency changes made within the expiration window are not seen by
        /// CanAddClassificationItem until the entry expires.
        /// </summary>
        private static Dictionary<int, HashSet<int>> GetDependencyIds(int classDefId, Context context)
        {
            var key = JCCache.Instance.ComputeKey(
                    typeof(Dictionary<int, List<int>>),
                    "GetDependencyIds_" + classDefId,
                    context);

            var retVal = JCCache.Instance.AddOrGetExisting(key, c_CacheExpirationTime,
                () =>
                {
                    return DoGetDependencyIds(classDefId, context);
                });

            return retVal;
        }

        /// <summary>
        /// Builds a map from each item of the definition to the set of item ids it depends on, with
        /// every descendant of those ids added, so a link to a child of a required item also
        /// satisfies the dependency. Throws when the id query fails rather than returning an empty
        /// map, because an empty map is read by callers as "no dependencies at all".
        /// </summary>
        private static Dictionary<int, HashSet<int>> DoGetDependencyIds(int classDefId, Context context)
        {
            Dictionary<int, HashSet<int>> dependentItemIds = new Dictionary<int, HashSet<int>>();

            var items = new ClassificationItemCollection(context);
            if (items.Query(new Enum[] { StandardAttributes.Id },
                new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId,
                    classDefId, Criterion.Operators.Equal)) != Status.Success)
            {
                throw new Exception("DoGetDependencyIds invalid classDefId");
            }

            // AD Sentence.StandardContext has a limit to 1000 arguments
            const int batchSize = 1000;
            // The ids are queried in batches of at most 1000 because of the argument limit noted
            // above. For example, 2500 items give Ceiling(2500 / 1000.0) = 3 batches of 1000, 1000
            // and 500; zero items give zero batches and an empty map.
            var batchNum = (int)Math.Ceiling(items.Count / (double)batchSize);
            for (var i = 0; i < batchNum; i++)
            {
                // Get next batch
                var ids = items.Skip(i * batchSize).Take(batchSize).Select(x => x.Id).ToArray();

                var depencies = new ClassificationItemDependencyCollection(context);

                // Do a request
                depencies.Load(new Criterion(
                    ListEntity.ClassificationItemDependency,
                    ClassificationItemDependencyAttributes.ClassificationItemId,
                    ids,
                    Criterion.Operators.In));

                foreach (var dependency in depencies)
                {
                    if (!dependentItemIds.ContainsKey(dependency.ClassificationItemId))
                    {
                        dependentItemIds[dependency.ClassificationItemId] = new HashSet<int>();
                    }

                    dependentItemIds[dependency.ClassificationItemId].Add(dependency.DependsOnItemId);

                    // Add children
                    var childs = BTClassification.GetAllClassItemChilds(dependentItemIds[dependency.ClassificationItemId], context);
                    if (childs.Any())
                    {
                        dependentItemIds[dependency.ClassificationItemId].AddRange(childs);
                    }
                }
            }

            return dependentItemIds;
        }

        /// <summary>
        /// A parent that fails the dependency check is skipped together with its whole subtree;
        /// children are visited only below an accepted item.
        /// </summary>
        private static void AddClassificationItems(ClassificationItemLinkCollection links, List<ClassificationItem> classificationItems, ClassificationItem item)
        {
            if (CanAddClassificationItem(item, links))
            {
                classificationItems.Add(item);
                foreach (var oChild in item.Children)
                {
                    ClassificationItem child = oChild.CastTo<ClassificationItem>();
                    AddClassificationItems(links, classificationItems, child);
                }
            }
        }

        private static bool ClassificationItemHasAccess(ClassificationItem classItem, int permissionAction)
        {
            int permissionId = BTMatter.GetMatterTypePermissionId(classItem);

            if (permissionId == 0 || !PermissionManager.Instance.HasAccess(permissionId, permissionAction, classItem.Context))
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Classification Report

        /// <summary>
        /// Retourne le rendu pour les classifications.
        /// Les paramètres notSorted, notFiltered et notFound sortent se
        /// combinent entre eux pour modifier le comportement de la query.
        /// </summary>
        /// <returns>Un rendu de classification</returns>
        /// <param name="context">Contexte d'execution</param>
        /// <param name="sortDescriptor">Paramètre du tri (Optionnel)</param>
        /// <param name="searchWords">Liste de chaines de caractères à rechercher</param>
        /// <param name="filters">Collection de filtres précédemment défini pour construire les critères de filtrage</param>
        /// <param name="additionalCriteria">Critère additionnel</param>
        /// <param name="attributes">Spécifie les attributs</param>
        /// <param name="limit">Nbr de résultats à obtenir</param>
        /// <param name="offset">Index de départ des résultats</param>
        public static ClassificationReport GetReport(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            ClassificationReport report = new ClassificationReport(context);

            Criteria criteria = BuildReportCriteria(searchWords, filters, additionalCriteria);

            report.SortDescriptor = sortDescriptor;

            Status status = Status.Success;

            if (attributes != null)
            {
                status = report.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = report.Load(criteria, offset, limit);

            }

            // A failed load or query gives null, not an empty report. Zero for limit and offset is
            // passed through as it is.
            if (status != Status.Success)
                report = null;

            return report;
        }

        /// <summary>
        /// Retourne la collection d'entités pour la classification (par exemple les ids des items)
        /// </summary>
        /// <returns>Collection d'identifiants</returns>
        /// <param name="context">Contexte d'execution</param>
        /// <param name="entity">Nom de l'entité dont on veut obtenir des identifiants</param>
        /// <param name="idAttribute">Nom de l'attribut d'identification entité</param>
        /// <param name="alias">Nom de l'alias de requête à utiliser</param>
        /// <param name="sortDescriptor">Paramètre du tri (Optionnel)</param>
        /// <param name="searchWords">Liste de chaines de caractères à rechercher</param>
        /// <param name="filters">Collection de filtres précédemment défini pour construire les critères de filtrage</param>
        /// <param name="additionalCriteria">Critère additionnel</param>
        public static List<int> GetReportIds(Context context, Enum entity, Enum idAttribute, string alias = null, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            ClassificationReport report = new ClassificationReport(context);

            Criteria criteria = BuildReportCriteria(searchWords, filters, additionalCriteria);

            report.SortDescriptor = sortDescriptor;

            return report.GetIds(entity, idAttribute, alias, criteria);
        }

        /// <summary>
        /// Retourne le décompte des entités pour la classification (QI)
        /// </summary>
        /// <returns>Nombre d'entités trouvée</returns>
        /// <param name="context">Contexte d'execution</param>
        /// <param name="searchWords">Liste de chaines de caractères à rechercher</param>
        /// <param name="filters">Collection de filtres précédemment défini pour construire les critères de filtrage</param>
        /// <param name="additionalCriteria">Critère additionnel</param>
        public static long GetReportCount(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            ClassificationReport report = new ClassificationReport(context);

            Criteria criteria = BuildReportCriteria(searchWords, filters, additionalCritria);

            return report.QueryCount(criteria);
        }

        /// <summary>
        /// Retourne les filtres utilisés pour le report de classification
        /// </summary>
        /// <param name="context">Contexte d'execution</param>
        public static ClassificationReportFilters GetReportFilters(Context context)
        {
            ClassificationReportFilters filters = new ClassificationReportFilters(context);
            filters.Initialize(true);

            return filters;
        }

        /// <summary>
        /// Synchroniser les filtres de côté utilisateur selon le report actuel de la classification.
        /// </summary>
        /// <param name="context">Contexte d'execution</param>
        /// <param name="filters">Collection de filtres du report</param>
        /// <param name="searchWords">Liste de chaines de caractères à rechercher</param>
        /// <param name="additionalCriteria">Critère additionel</param>
        /// <param name="syncWithSearchWordsOnly">Synchroniser avec les motss clés seulement OU les filtres soumises par l'utilisateur</param>
        public static void SyncReportFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            DAClassificationReport collector = new DAClassificationReport(context.Storage);
            // With syncWithSearchWordsOnly the user's filters are left out of the criteria,
            // although they are still the collection being synchronized.
            var criteria = BuildReportCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

            BTFilter.SyncFilters(collector, criteria, filters, context);
        }

        private static Criteria BuildReportCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria retVal = new Criteria();

            // Each non-blank word adds its own group of (user string LIKE word OR system string
            // LIKE word), and the groups are joined with AND, so every word has to match. Words
            // are lowercased first.
            if (searchWords != null)
            {
                // Ajout des mots clès de recherche
                foreach (string word in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    var searchWordcriteria = new Criteria();

                    // Détermine le type de colonne à rechercher pour les chaines user_string
                    searchWordcriteria.Add(
                        new Criterion(ListEntity.UserString, UserStringAttributes.Value, word.ToLower(), Criterion.Operators.Like, "user_string"),
                        Criteria.LogicalOperartors.And);

                    // Détermine le type de colonne à rechercher pour les chaines system_string
                    searchWordcriteria.Add(
                        new Criterion(ListEntity.SystemString, SystemStringAttributes.Value, word.ToLower(), Criterion.Operators.Like, "system_string"),
                        Criteria.LogicalOperartors.Or);

                    retVal.Add(searchWordcriteria, Criteria.LogicalOperartors.And);
                }
            }

            // Ajout des critères de filtre aux non critères de recherche
            if (filters != null)
            {
                retVal.Add(filters.ToCriteria());
            }

            if (additionalCritria != null)
            {
                retVal.Add(additionalCritria);
            }

            // Returns null rather than an empty Criteria when there are no words, filters or extra
            // criteria.
            if (!retVal.IsEmpty)
                return retVal;

            return null;
        }

        #endregion

        #region Other

        public static bool IsClassificationItemInUse(ClassificationItem classificationitem, Context context)
            {
                // Matters are read through an unrestricted context so that matters the user cannot
                // see still count as uses. The links, however, are read with the caller's context.
                var matterCollection = new MatterCollection(PermissionManager.Instance.GetUnrestrictedContext(context));
                Criteria mattercriteria = new Criteria();
                mattercriteria.Add(new Criterion(MatterEntity.Matter, TrackingAttributes.Deleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                // on utilise la criteria "ou" pour éviter de faire trois requetes à la DA, la requete avec ou est
                // beaucoup plus optimisée que 3 requetes en "et"
                Criteria matterClassifications = new Criteria();
                matterClassifications.Add(new Criterion(MatterEntity.Matter, MatterAttributes.MatterTypeClassificationId, classificationitem.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
                matterClassifications.Add(new Criterion(MatterEntity.Matter, MatterAttributes.MatterStateClassificationId, classificationitem.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
                matterClassifications.Add(new Criterion(MatterEntity.Matter, MatterAttributes.PreviousTypeClassificationId, classificationitem.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);

                mattercriteria.Add(matterClassifications, Criteria.LogicalOperartors.And);

                matterCollection.Load(mattercriteria);

                var classificationItemLinkCollection = new ClassificationItemLinkCollection(context);
                Criteria classificationItemLinkCriteria = new Criteria();
                classificationItemLinkCriteria.Add(new Criterion(ListEntity.ClassificationItemLink, TrackingAttributes.Deleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                classificationItemLinkCriteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, classificationitem.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                classificationItemLinkCollection.Load(classificationItemLinkCriteria);

                return classificationItemLinkCollection.Any() || matterCollection.Any();
            }

        #endregion
    }
}
