/*
 * Presents a matter's forms as a collection of MatterFormModel items built from a
 * MatterFormCollection, and reports their combined validation errors. Each source MatterForm is
 * wrapped by CreateItem when the collection is initialised, and GetSourceItem maps an item back to
 * it. Items added later get the owning Matter's id through SetCollectionParent.
 * GetCollectionErrorMsg merges identical messages from different forms into one counted line.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Class that represents a matterform collection model.
    /// </summary>
    public class MatterFormCollectionModel : BusinessObjectCollectionModel<MatterFormModel, MatterForm>
    {
        /// <summary>
        /// InitializeCollection runs here, after the base constructor has been given the source
        /// collection, so DoInitializeCollection can read m_SourceCollection.
        /// </summary>
        public MatterFormCollectionModel(MatterFormCollection matterFormCollection) : base(matterFormCollection)
        {
            InitializeCollection();
        }

        protected override MatterFormModel CreateItem(MatterForm sourceItem)
        {
            return new MatterFormModel(sourceItem);
        }

        protected override MatterForm GetSourceItem(MatterFormModel item)
        {
            return item.MatterForm;
        }

        public override string Name
        {
            get { return "Forms"; }
        }

        public Matter Parent
        {
            get
            {
                // Null when the source is not a MatterFormCollection or its Parent is not a
                // Matter; SetCollectionParent then leaves MatterId unchanged.
                MatterFormCollection col = m_SourceCollection as MatterFormCollection;
                if (col != null)
                {
                    return col.Parent as Matter;
                }
                return null;
            }
        }

        /// <summary>
        /// Initialize the collection.
        /// </summary>
        protected override void DoInitializeCollection()
        {
            // Forms are wrapped in source order with no sorting, unlike the question collections,
            // which sort by rank.
            foreach (var item in m_SourceCollection)
            {
                MatterFormModel model = CreateItem(item);
                if(model != null)
                {
                    Add(model);
                }
            }
        }

        protected override void SetCollectionParent(MatterFormModel item)
        {
            if(Parent != null)
                item.MatterId = Parent.Id;
        }

        public override string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            string errorMsg = string.Empty;
            List<System.Tuple<string, int>> errors = new List<System.Tuple<string, int>>();
            for (int i = 0; i < this.Count; i++)
            {
                MatterFormModel matterFormModel = this[i];
                List<string> errorsMatterformModel = matterFormModel.GetErrorList(errorLevel);
                foreach (string message in errorsMatterformModel)
                {
                    // Identical messages are counted instead of repeated: the matching entry is
                    // removed and re-added with its count plus one, so it moves to the end of the
                    // list. Example with separator "- ": form one reports A, and form two reports
                    // A then B. The list becomes (A,1), then (A,2), then (A,2),(B,1), and the
                    // result is "- A (2)", a new line, "- B".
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
            // With no errors the result stays the empty string; otherwise every line, the first
            // included, starts with separator and lines are joined by Environment.NewLine.
            if (errors.Count > 0)
            {
                errorMsg = separator + string.Join($"{System.Environment.NewLine}{separator}",
                    errors.Select(x => x.Item2 > 1 ? $"{x.Item1} ({x.Item2})" : x.Item1));
            }
            return errorMsg;
        }


    }
}
