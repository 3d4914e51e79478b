/*
 * Two collection models turn question links into ordered, validated lists.
 * MatterFormItemLinkCollectionModel wraps a matter form's MatterFormItemLinks, sorted by the rank
 * of their question definition. It stamps new items with the MatterForm's id and merges their
 * error messages into one bulleted block. FormItemLinkCollectionModel does the same for a form's
 * FormItemLinks, sorted by their own Rank. It stamps the Form's id and passes NextRank through to
 * its source collection.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Class that represents a matterformitemlink collection model.
    /// </summary>
    public class MatterFormItemLinkCollectionModel : BusinessObjectCollectionModel<MatterFormItemLinkCollectionItemModel, MatterFormItemLink>
    {
        public MatterFormItemLinkCollectionModel(MatterFormItemLinkCollection matterFormitemlinkCollection) : base(matterFormitemlinkCollection)
        {
            // The items are built at once, so the model is filled as soon as it is constructed.
            InitializeCollection();
        }

        protected override MatterFormItemLinkCollectionItemModel CreateItem(MatterFormItemLink sourceItem)
        {
            return new MatterFormItemLinkCollectionItemModel(sourceItem);
        }

        protected override MatterFormItemLink GetSourceItem(MatterFormItemLinkCollectionItemModel item)
        {
            return item.Link;
        }

        public override string Name
        {
            get { return "Questions"; }
        }

        public MatterForm Parent
        {
            get
            {
                // Null unless the source is a MatterFormItemLinkCollection whose Parent is a
                // MatterForm; in that case SetCollectionParent leaves MatterFormId unchanged.
                MatterFormItemLinkCollection col = m_SourceCollection as MatterFormItemLinkCollection;
                if (col != null)
                {
                    return col.Parent as MatterForm;
                }
                return null;
            }
        }

        /// <summary>
        /// Initialize the collection.
        /// </summary>
        protected override void DoInitializeCollection()
        {
            // Links without a FormItemLink sort as rank 0, and OrderBy is stable, so links with
            // equal rank keep their source order. Example: ranks 3, none, 1 give the order none,
            // 1, 3.
            foreach (var item in m_SourceCollection.OrderBy(x=> (x.FormItemLink != null ? x.FormItemLink.Rank : 0)))
            {
                MatterFormItemLinkCollectionItemModel model = CreateItem(item);
                if(model != null)
                {
                    Add(model);
                }
            }
        }

        protected override void SetCollectionParent(MatterFormItemLinkCollectionItemModel item)
        {
            if(Parent != null)
                item.MatterFormId = Parent.Id;
        }

        public override string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            string errorMsg = string.Empty;
            List<Tuple<string, int>> errors = new List<Tuple<string, int>>();
            // Sorting here makes the messages follow question rank, whatever order the items are
            // held in.
            foreach (MatterFormItemLinkCollectionItemModel itemLink
                in this.OrderBy(x => (x.FormItemLink != null ? x.FormItemLink.Rank : 0)))
            {
                List<string> resItemLink = itemLink.GetErrorList(errorLevel);
                foreach (string message in resItemLink)
                {
                    // A repeated message is moved to the end with its count raised, as in the
                    // matter-form collection: messages A, B, A give "B" then "A (2)".
                    Tuple<string, int> tupleFound = errors.FirstOrDefault(x => x.Item1 == message);
                    if (tupleFound != null)
                    {
                        errors.Remove(tupleFound);
                        errors.Add(new Tuple<string, int>(message, tupleFound.Item2 + 1));
                    }
                    else
                    {
                        errors.Add(new Tuple<string, int>(message, 1));
                    }
                }
            }
            if (errors.Count > 0)
            {
                // Every line starts with six spaces and a bullet, and lines are joined by "\n",
                // which the item model's FillErrorMsg splits on to indent them further. An empty
                // error list yields the empty string.
                errorMsg = "      • " + string.Join($"\n      • ", errors.Select(x => x.Item2 > 1 ? $"{x.Item1} ({x.Item2})" : x.Item1));

            }
            return errorMsg;
        }

    }

        /// <summary>
        /// Class that represents a FormItemLink collection model.
        /// </summary>
        public class FormItemLinkCollectionModel : BusinessObjectCollectionModel<FormItemLinkCollectionItemModel, FormItemLink>
        {
            public FormItemLinkCollectionModel(FormItemLinkCollection formitemlinkCollection) : base(formitemlinkCollection)
            {
                InitializeCollection();
            }

            protected override FormItemLinkCollectionItemModel CreateItem(FormItemLink sourceItem)
            {
                return new FormItemLinkCollectionItemModel(sourceItem);
            }

            protected override FormItemLink GetSourceItem(FormItemLinkCollectionItemModel item)
            {
                return item.Link;
            }

            public override string Name
            {
                get { return "Questions"; }
            }

            public int NextRank()
            {
                // Returns 0 when the source is not a FormItemLinkCollection; otherwise the value
                // comes from that collection's own NextRank.
                FormItemLinkCollection col = m_SourceCollection as FormItemLinkCollection;
                if (col != null)
                {
                    return col.NextRank();
                }
                return 0;
            }

            public Form Parent
            {
                get
                {
                    // Null unless the source is a FormItemLinkCollection whose Parent is a Form.
                    FormItemLinkCollection col = m_SourceCollection as FormItemLinkCollection;
                    if (col != null)
                    {
                        return col.Parent as Form;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Initialize the collection.
            /// </summary>
            protected override void DoInitializeCollection()
            {
                // Sorted by each link's own Rank, with ties kept in source order.
                foreach (var item in m_SourceCollection.OrderBy(x => x.Rank))
                {
                    FormItemLinkCollectionItemModel model = CreateItem(item);
                    if(model != null)
                    {
                        Add(model);
                    }
                }
            }

            protected override void SetCollectionParent(FormItemLinkCollectionItemModel item)
            {
                // New items get FormId only when a Form parent is available; otherwise it is left
                // unchanged.
                if(Parent != null)
                    item.FormId = Parent.Id;
            }

        public override string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            string errorMsg = string.Empty;
            List<Tuple<string, int>> errors = new List<Tuple<string, int>>();
            // Same counting and bullet format as the matter-level collection, ordered here by each
            // item's Rank.
            foreach (FormItemLinkCollectionItemModel item in this.OrderBy(x => x.Rank))
            {
                List<string> resItem = item.GetErrorList(errorLevel);
                foreach (string message in resItem)
                {
                    Tuple<string, int> tupleFound = errors.FirstOrDefault(x => x.Item1 == message);
                    if (tupleFound != null)
                    {
                        errors.Remove(tupleFound);
                        errors.Add(new Tuple<string, int>(message, tupleFound.Item2 + 1));
                    }
                    else
                    {
                        errors.Add(new Tuple<string, int>(message, 1));
                    }
                }
            }
            if (errors.Count > 0)
            {
                errorMsg = "      • " + string.Join($"\n      • ", errors.Select(x => x.Item2 > 1 ? $"{x.Item1} ({x.Item2})" : x.Item1));
            }
            return errorMsg;
        }

    }
}
