/*
 * Stores a filing place and a box label with change notices, and turns them into a one-line French
 * description.
 */
namespace OBVATO.Core.MetaData
{
    public class FilingBoxMetaData : BaseMetaData
    {
        private string m_Box;
        public string Box
        {
            get { return m_Box; }
            set
            {
                if (m_Box != value)
                {
                    m_Box = value;
                    NotifyPropertyChanged("Box");
                }
            }
        }

        private string m_Filing;
        public string Filing
        {
            get { return m_Filing; }
            set
            {
                if (m_Filing != value)
                {
                    m_Filing = value;
                    NotifyPropertyChanged("Filing");
                }
            }
        }

        /// <summary>
        /// Four cases: Filing "A" with Box "3" gives "Lieu de classement : A (Boite 3)"; Box "3"
        /// alone gives "Classé dans la boite 3"; Filing "A" alone gives "Lieu de classement : A";
        /// neither gives an empty string. Empty strings count as unset, just like null.
        /// </summary>
        public string GetFilingBoxDescription()
        {
            if (!string.IsNullOrEmpty(Box))
            {
                if (!string.IsNullOrEmpty(Filing))
                    return string.Format("Lieu de classement : {0} (Boite {1})", Filing, Box);
                return string.Format("Classé dans la boite {0}", Box);
            }
            if (!string.IsNullOrEmpty(Filing))
                return string.Format("Lieu de classement : {0}", Filing);
            return string.Empty;
        }
    }
    
    public class FilingBoxMetaDataFactory : MetaDataFactoryRegister<FilingBoxMetaData>
    {
        public FilingBoxMetaDataFactory()
            : base(() => new FilingBoxMetaData())
        { }
    }
}
