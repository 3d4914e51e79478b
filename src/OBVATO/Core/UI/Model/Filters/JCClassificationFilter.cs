/*
 * Filters items by the classification paths linked to them. The constructor stores the definition
 * and the class ids of the given types, then loads the object-to-classification links right away.
 * GetValue maps an item to one or more object ids, looks up their linked classification item ids
 * and turns them into PathValue strings. DoFilter matches when any of those paths is in the
 * inherited checked set. Clean drops both lookup caches so that they reload lazily on the next
 * access.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;

namespace OBVATO.Core.UI.Model.Filters
{
    public class JCClassificationFilter : JCFilter, IJCFilter
    {
        /// <summary>
        /// A function may return an int or an int[]. Any other result leaves the single default id
        /// 0.
        /// </summary>
        public delegate object GetIdFunc(object item);

        GetIdFunc m_GetIdFunction;
        /// <summary>
        /// Maps an object id to the set of classification item ids linked to it. Null means it is
        /// reloaded on the next access under m_loadingLock.
        /// </summary>
        Dictionary<int, HashSet<int>> m_SearchableLinks = null;
        /// <summary>
        /// Maps a classification item id to its item. It is filled lazily by ItemDescriptions.
        /// </summary>
        Dictionary<int, ClassificationItem> m_ItemDescriptions;
        private object m_loadingLock = new object();
        /// <summary>
        /// Class ids of the constructor's types. Only links for these classes are loaded.
        /// </summary>
        private int[] m_ObjectClassIds;

        /// <summary>
        /// Definition and m_ObjectClassIds must be set before LoadItemLinks runs, because the link
        /// query reads both.
        /// </summary>
        public JCClassificationFilter(ClassificationDef definition,GetIdFunc func = null, params Type[] types)
        {
            Definition = definition;
            this.m_GetIdFunction = func;

            // When the definition has no name, Name keeps its inherited value.
            if(Definition.Name != null)
            {
                this.Name = Definition.Name.Value;
            }
            m_ObjectClassIds = types.Select(x => ClassIds.Get(x)).ToArray();
            LoadItemLinks();
        }

        /// <summary>
        /// Clearing both caches forces SearchableLinks and ItemDescriptions to query again on their
        /// next use.
        /// </summary>
        public override void Clean()
        {
            lock (m_loadingLock)
            {
                m_SearchableLinks = null;
            }
            m_ItemDescriptions = null;
            base.Clean();
        }

        public ClassificationDef Definition { get; set; } 

        /// <summary>
        /// GetValue yields a string[] only when at least one path was found, and string.Empty
        /// otherwise. An item linked to paths P1 and P2 passes when either path is checked. An
        /// unclassified item passes only when the empty string is checked.
        /// </summary>
        protected override bool DoFilter(object item)
        {
            var ids = GetValue(item) as String[];
            if(ids != null)
            {
                foreach (string id in ids)
                {
                    if (m_CheckedLookup.Contains(id))
                    {
                        return true;
                    }
                }
            }
            else
            {
                return m_CheckedLookup.Contains(string.Empty);
            }

            return false;
        }

        /// <summary>
        /// Any exception is swallowed, so that item is treated as unclassified and string.Empty is
        /// returned.
        /// </summary>
        protected override object GetValue(object item)
        {
            try
            {
                // Starts with one id of 0, which is used when neither the function nor
                // BusinessObject supplies an id.
                int[] ids = new int[1];
                if (m_GetIdFunction != null)
                {
                    var result = m_GetIdFunction(item);
                    if (result is int)
                    {
                        ids[0] = (int)result;
                    }
                    else if (result is int[])
                    {
                        ids = (int[]) result;
                    }
                }
                else if (item is BusinessObject)
                {
                    ids[0] = (item as BusinessObject).Id;
                }
                // Paths from several ids are appended as found, so the same path may appear more
                // than once.
                var res = new List<string>();
                foreach (var id in ids)
                {
                    HashSet<int> cids = null;
                    if (SearchableLinks.TryGetValue(id, out cids))
                    {
                        foreach (int cid in cids)
                        {
                            ClassificationItem ci = null;
                            if (ItemDescriptions.TryGetValue(cid, out ci))
                            {
                                res.Add(ci.PathValue);
                            }
                        }
                    }
                }
                if (res.Count > 0)
                {
                    return res.ToArray();
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// When the definition has no items, no query runs, col stays empty and the resulting map
        /// is empty.
        /// </summary>
        void LoadItemLinks()
        {
            ClassificationItemLinkCollection col = new ClassificationItemLinkCollection(Definition.Context);
            Criteria crit = new Criteria();
            if (Definition.Items.Any())
            {
                // Reading ItemDescriptions.Keys loads the item descriptions first when needed. The
                // query keeps only links to this definition's items and to the configured object
                // classes.
                crit.Add(new Criterion(ListEntity.CATEGORY_ITEM_LINK, ClassificationItemLinkAttributes.ClassificationItemId, ItemDescriptions.Keys.ToArray(),Criterion.Operators.IN));
                crit.Add(new Criterion(ListEntity.CATEGORY_ITEM_LINK, ClassificationItemLinkAttributes.ObjectClassId, m_ObjectClassIds, Criterion.Operators.IN));
                col.Load(crit);
            }
            m_SearchableLinks = new Dictionary<int, HashSet<int>>();
            // Groups links by object, so each object id ends up with the set of its classification
            // item ids.
            foreach (IGrouping<int, ClassificationItemLink> group in col.GroupBy(x => x.ObjectId))
            {
                HashSet<int> hs = new HashSet<int>(group.Select(x => x.ClassificationItemId));
                m_SearchableLinks[group.Key] = hs;
            }
        }

        /// <summary>
        /// The lock makes concurrent callers wait, so a cleared map is reloaded once and returned
        /// fully built.
        /// </summary>
        protected Dictionary<int, HashSet<int>> SearchableLinks
        {
            get
            {
                lock (m_loadingLock)
                {
                    if (m_SearchableLinks == null)
                    {
                        LoadItemLinks();
                    }
                    return m_SearchableLinks;
                }
            }
        }

        /// <summary>
        /// Loads a flat dictionary of every item in the definition on first access and reuses it
        /// until Clean.
        /// </summary>
        protected Dictionary<int, ClassificationItem> ItemDescriptions
        {
            get
            {
                if (m_ItemDescriptions == null)
                {
                    ClassificationItemCollection col = new ClassificationItemCollection(Definition, ClassificationItemAttributes.Value, false, Definition.Context);
                    col.Load();
                    m_ItemDescriptions = col.GetFlatDictionaryItems();
                }
                return m_ItemDescriptions;
            }
        }
    }
}
