/*
 * Presents a ColleagueCollection as a collection of ColleagueCollectionItemModel wrappers, with
 * CreateItem and GetSourceItem mapping between a model and its Colleague. Whenever an item is
 * inserted or replaced, its Colleague is linked back to the Employee that owns the source
 * collection. Rank allocation and the parent lookup are delegated to the source collection, with
 * neutral fallbacks when it is not a ColleagueCollection.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
	public class ColleagueCollectionModel : BusinessObjectCollectionModel<ColleagueCollectionItemModel,Colleague>
    {
       # region Constructors

		public ColleagueCollectionModel(ColleagueCollection colleagueCollection)
            : base(colleagueCollection)
		{
			// Populates the model items from the source collection once the base constructor has
			// received it.
			InitializeCollection();
		}

		#endregion
		#region Protected Methods

		protected override ColleagueCollectionItemModel CreateItem(Colleague sourceItem)
		{
            return new ColleagueCollectionItemModel(sourceItem);
		}

		protected override Colleague GetSourceItem(ColleagueCollectionItemModel item)
		{
			return item.Colleague;
		}

		#endregion

        #region Properties
        /// <summary>
        /// Le nom de la colleciton 
        /// </summary>
        public override string Name
        {
            get
            {
                // This collection always reports an empty name.
                return string.Empty;
            }
        }
        #endregion

        protected override void InsertItem(int index, ColleagueCollectionItemModel item)
        {
            base.InsertItem(index, item);
            // The link is made after the base insert; the same linking runs in SetItem so replaced
            // items get their parent too.
            SetEmployeeOf(item);
        }

        protected override void SetItem(int index, ColleagueCollectionItemModel item)
        {
            base.SetItem(index, item);
            SetEmployeeOf(item);
        }

        /// <summary>
        /// Sets ColleagueOf on the wrapped Colleague to the employee owning the source collection;
        /// does nothing if the source is not a ColleagueCollection or its parent is not an
        /// Employee.
        /// </summary>
        private void SetEmployeeOf(ColleagueCollectionItemModel item)
        {
            ColleagueCollection colleagues = m_SourceCollection as ColleagueCollection;
            if (colleagues != null)
            {
                Employee employee = colleagues.Parent as Employee;
                if (employee != null)
                {
                    Colleague colleagueModel = item.Colleague;
                    colleagueModel.ColleagueOf = employee;
                }
            }
        }

        public int NextRank()
        {
            ColleagueCollection colleagues = m_SourceCollection as ColleagueCollection;
            if (colleagues != null)
            {
                return colleagues.NextRank();
            }
            // Zero is the fallback when the source collection is not a ColleagueCollection.
            return 0;
        }

        public Employee Parent
        {
            get
            {
                ColleagueCollection colleagues = m_SourceCollection as ColleagueCollection;
                if (colleagues != null)
                {
                    return colleagues.Parent as Employee;
                }
                // Null when the source is not a ColleagueCollection, and also when its parent is
                // not an Employee because of the as-cast.
                return null;
            }
        }
    }
}
