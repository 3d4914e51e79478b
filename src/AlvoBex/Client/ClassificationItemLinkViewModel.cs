/*
 * Links a content item or Excel template to one classification item with a Rank, calling
 * NotifyPropertyChanged when the linked item is replaced.
 */
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ClassificationItemLinkViewModel : JCBaseModel
    {
        public int Id { get; set; }

        public int Rank { get; set; }

        private ClassificationItemViewModel m_ClassificationItem;
        public ClassificationItemViewModel ClassificationItem
        {
            get
            {
                return m_ClassificationItem;
            }
            set
            {
                // Only a different reference calls NotifyPropertyChanged; assigning the same item
                // again is silent.
                if (m_ClassificationItem != value)
                {
                    m_ClassificationItem = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int SystemId { get; set; }

        /// <summary>
        /// Builds a new link carrying Rank, SystemId and the same ClassificationItem instance, not
        /// a clone of it; Id is not copied and stays 0 in the copy.
        /// </summary>
        public ClassificationItemLinkViewModel Copy()
        {
            return new ClassificationItemLinkViewModel()
            {
                Rank = this.Rank,
                ClassificationItem = this.ClassificationItem,
                SystemId = this.SystemId
            };
        }
    }

}
