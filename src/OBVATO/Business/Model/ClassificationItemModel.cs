using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Model of one classification item (a role, a level, a type chosen in a list): its system id
    /// and its full path ("Parent/Child") for display and sorting.
    /// </summary>
    public class ClassificationItemModel : BusinessObjectModel
    {
        /// <summary>
        /// Cached cast of Data. It is reset in DetachData.
        /// </summary>
        private ClassificationItem m_Item;

        public ClassificationItemModel(ClassificationItem item)
            : base(item)
        {
        }

        /// <summary>
        /// The system id of the item (0 for an item the users added).
        /// </summary>
        public int SystemId
        {
            get { return Item != null ? Item.SystemId : 0; }
        }

        /// <summary>
        /// The item's text preceded by those of its parents, "A/B" for B under A.
        /// </summary>
        public string PathValue
        {
            get { return Item != null ? Item.PathValue : string.Empty; }
        }

        /// <summary>
        /// Lists of item models show the path of each item.
        /// </summary>
        public override string ToString()
        {
            return PathValue;
        }

        protected override void AttachData()
        {
            base.AttachData();
            NotifyPropertyChanged("SystemId");
            NotifyPropertyChanged("PathValue");
        }

        protected override void DetachData()
        {
            base.DetachData();
            m_Item = null;
        }

        internal ClassificationItem Item
        {
            get
            {
                if (m_Item == null)
                {
                    m_Item = Data as ClassificationItem;
                }
                return m_Item;
            }
        }
    }
}
