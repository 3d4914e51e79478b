using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Class that encapsulates an individual item in a collection of guides.
    /// </summary>
    public class GuideCollectionItemModel : BusinessObjectModel
    {
        #region private members

        private Guide m_Guide = null;
        private JaltetroDoc m_JaltetroDoc = null;

        #endregion

        #region constructor

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="guide">Guide object</param>
        public GuideCollectionItemModel(Guide guide) : base(guide)
        {
        }

        #endregion

        #region public properties

        /// <summary>
        /// Id of the guide.
        /// </summary>
        public int JaltetroDocId
        {
            // Returns 0 when no document is associated, so bindings never see a null document.
            get { return JaltetroDoc != null ? JaltetroDoc.Id : 0; }
        }

        /// <summary>
        /// File name.
        /// </summary>
        public string FileName
        {
            // Returns an empty string when no document is associated.
            get { return JaltetroDoc != null ? JaltetroDoc.Name : ""; }
        }

        /// <summary>
        /// Flag telling whether this guide is active.
        /// </summary>
        public bool IsActive
        {
            // Reads as false when there is no underlying guide, which matches the setter ignoring
            // writes in that case.
            get { return Guide != null ? Guide.IsActive : false; }
            set
            {
                // Change notification is raised only when the value actually changes. With no
                // underlying guide, assignments are silently ignored.
                if (Guide != null && Guide.IsActive != value)
                {
                    Guide.IsActive = value;
                    NotifyPropertyChanged("IsActive");
                }
            }
        }

        /// <summary>
        /// Flag telling whether this is an URL.
        /// </summary>
        public bool IsUrl
        {
            get { return Guide != null ? Guide.IsUrl : false; }
            set
            {
                if (Guide != null && Guide.IsUrl != value)
                {
                    Guide.IsUrl = value;
                    NotifyPropertyChanged("IsUrl");
                }
            }
        }

        /// <summary>
        /// The Url
        /// </summary>
        public string Url
        {
            get { return Guide != null ? Guide.Url : string.Empty; }
            set
            {
                if (Guide != null && Guide.Url != value)
                {
                    Guide.Url = value;
                    NotifyPropertyChanged("Url");
                }
            }
        }
        #endregion

        #region internal properties

        /// <summary>
        /// The underlying guide data object.
        /// </summary>
        public Guide Guide
        {
            get
            {
                if (m_Guide == null)
                {
                    // The result of the cast is cached. If Data is not a Guide, this stays null
                    // and the cast is retried on each read.
                    m_Guide = Data as Guide;
                }
                return m_Guide;
            }
        }

        /// <summary>
        /// The associated JaltetroDoc. Lazy loaded property.
        /// </summary>
        internal JaltetroDoc JaltetroDoc
        {
            get
            {
                if (m_JaltetroDoc == null)
                {
                    // Loaded on first access. A null result is not cached, so the lookup runs
                    // again on every read until a document is found.
                    m_JaltetroDoc = BTCoreGuide.GetJaltetroDoc(Guide);
                }
                return m_JaltetroDoc;
            }
        }
        #endregion

        #region internal methods

        /// <summary>
        /// Detach underlying data.
        /// </summary>
        protected override void DetachData()
        {
            base.DetachData();
            // Both cached objects are cleared so that the next read resolves them again from the
            // current data.
            m_Guide = null;
            m_JaltetroDoc = null;
        }

        #endregion
    }
}
