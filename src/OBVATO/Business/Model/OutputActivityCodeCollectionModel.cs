/*
 * Lists the distinct output codes of an ActivityCodeMappingItemCollection, one item model per
 * target code, sorted by code text. Removing an output code also removes every entry of its nested
 * input-code list. Error reporting merges the messages of every output code and its input codes
 * and counts the repeats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core;
using OBVATO.Core.Filter;
using OBVATO.Business.Model;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class OutputActivityCodeCollectionModel : BusinessObjectCollectionModel<OutputActivityCodeCollectionItemModel, ActivityCodeMappingItem>
    {
        #region Constructor
        public OutputActivityCodeCollectionModel(ActivityCodeMappingItemCollection activityCodeMappingItems)
            : base(activityCodeMappingItems)
        {
            // Builds the item models immediately, so the list is ready once construction returns.
            InitializeCollection();
        }
        #endregion

        /// <summary>
        /// Initializes the items of the collection.
        /// </summary>
        public override void InitializeCollection()
        {
            DoInitializeCollection();
        }

        /// <summary>
        /// Initialize the model collection
        /// </summary>
        protected override void DoInitializeCollection()
        {
            // Sorts by code text, then keeps the first entry for each TargetCodeId; GroupBy keeps
            // the order of first appearance. For example, entries (B, id 5), (A, id 3), (A, id 3)
            // give two rows, A then B. Every entry with TargetCodeId 0 falls into one group.
            foreach (ActivityCodeMappingItem currentItem in
                m_SourceCollection.OrderBy(x=>x.TargetCode.Code)
                .GroupBy(x=>x.TargetCodeId).Select(x=>x.First()))
            {
                OutputActivityCodeCollectionItemModel currentModel = CreateItem(currentItem);
                if (currentModel != null)
                {
                    this.Add(currentModel);
                }
            }
        }

        /// <summary>
        /// Removes the specified index inside the collection.
        /// </summary>
        /// <param name="index">The index.</param>
        protected override void RemoveItem(int index)
        {
            // The row is captured before base.RemoveItem, because its index no longer refers to it
            // afterwards.
            OutputActivityCodeCollectionItemModel outPutCodeModel = this[index];

            base.RemoveItem(index);

            // Iterates over an array copy because Remove changes the nested collection being
            // enumerated.
            foreach (InputActivityCodeCollectionItemModel currentModel in outPutCodeModel.InputActivityCodes.ToArray())
            {
                outPutCodeModel.InputActivityCodes.Remove(currentModel);
            }
        }

        protected override OutputActivityCodeCollectionItemModel CreateItem(ActivityCodeMappingItem sourceItem)
        {
            // Every row shares the same source collection, which its nested input list and
            // reverse-mapping check both read.
            return new OutputActivityCodeCollectionItemModel(sourceItem, ActivityCodeMappingItems );
        }

        /// <summary>
        /// Returns the source item of the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        protected override ActivityCodeMappingItem GetSourceItem(OutputActivityCodeCollectionItemModel item)
        {
            return item.ActivityCodeMappingItem;
        }

        public override string Name
        {
            get
            {
                return ModelStrings.OutputActivityCodeTitle;
            }
        }

        public ActivityCodeMappingItemCollection ActivityCodeMappingItems
        {
            get { return m_SourceCollection as ActivityCodeMappingItemCollection; }
        }

        protected override void SetCollectionParent(OutputActivityCodeCollectionItemModel item)
        {
            ActivityCodeMappingItemCollection activityCodeMappingItems = ActivityCodeMappingItems;
            if (activityCodeMappingItems != null)
            {
                // Only the mapping id is set here; unlike the input-code list, the target code is
                // not assigned.
                if (activityCodeMappingItems.Parent != null)
                {
                    ActivityCodeMappingItem activityCodeMappingItem = item.ActivityCodeMappingItem;
                    activityCodeMappingItem.ActivityCodeMappingId = activityCodeMappingItems.Parent.Id;
                }
            }
        }

        public override string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            // Stays empty when no row or nested input code has a message, so callers get an empty
            // string.
            string retVal = string.Empty;
            // Pairs of message text and occurrence count; a repeated message is removed and
            // re-added with its count plus one, so it moves to the end.
            List<Tuple<string, int>> msgs = new List<Tuple<string, int>>();
            //get all inputcode messages.
            foreach (OutputActivityCodeCollectionItemModel outputCodeModel in this)
            {
                // Messages of the output row and of all its input codes are collected at the
                // requested error level.
                List<string> messagesList = outputCodeModel.ValidationManager.GetMessages(errorLevel).ToList();
                foreach (InputActivityCodeCollectionItemModel inputCodeModel in outputCodeModel.InputActivityCodes)
                {
                    messagesList.AddRange(inputCodeModel.ValidationManager.GetMessages(errorLevel));
                }

                foreach (string message in messagesList)
                {
                    //add msg.
                    Tuple<string, int> tmp = msgs.FirstOrDefault(x => x.Item1 == message);

                    if (tmp != null)
                    {
                        msgs.Remove(tmp);
                        msgs.Add(new Tuple<string, int>(message, tmp.Item2 + 1));
                    }
                    else
                    {
                        msgs.Add(new Tuple<string, int>(message, 1));
                    }
                }
            }

            if (msgs.Count > 0)
            {
                // Each message is put on its own line prefixed by separator, with a count shown
                // only for repeats. For example, messages X, Y, X become the pairs (Y, 1) and (X,
                // 2), giving a "Y" line followed by an "X (2)" line.
                retVal = separator + string.Join(Environment.NewLine + separator, msgs.Select(x => x.Item2 > 1 ? string.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1).ToList());
            }

            return retVal;
        }
    }
}
