/*
 * One ordered entry in a group or chain: the content it refers to, by ContentId and ContentName,
 * and its Rank, which calls NotifyPropertyChanged when it changes.
 */
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ContentPartViewModel : JCBaseModel
    {
        public int Id { get; set; }

        public int ContentId { get; set; }

        public string ContentName { get; set; }

        private int m_Rank { get; set; }
        public int Rank
        {
            get
            {
                return m_Rank;
            }
            set
            {
                if (m_Rank != value)
                {
                    m_Rank = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The copy carries ContentId and Rank only; Id and ContentName stay unset.
        /// </summary>
        public ContentPartViewModel Copy()
        {
            return new ContentPartViewModel()
            {
                ContentId = this.ContentId,
                Rank = this.Rank
            };
        }
    }
}
