/*
 * Wraps a classification item link data object for binding. Reads and writes go straight to the
 * data object, while the item and definition models are built on first read and cached. Changing
 * the item id drops the cached item model and raises change notifications. Detaching data clears
 * every cache, so the next read rebuilds from whatever data is attached.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class ClassificationItemLinkModel : BusinessObjectModel
    {
        #region Memebers
        private ClassificationItemLink m_ClassificationItemLink;

        private ClassificationItemModel m_ClassificationItem;
        private ClassificationDefModel m_ClassificationDef;
        #endregion

        #region Constructor & destructor
        public ClassificationItemLinkModel(ClassificationItemLink classificationItemLink)
            : base(classificationItemLink)
        { }
        #endregion

        #region Properties

        public ClassificationDefModel ClassificationDef
        {
            get
            {
                // Returns null while the link has no item or the item has no definition; once
                // built, the model is reused until DetachData clears it.
                if (m_ClassificationDef == null && ClassificationItemLink.ClassificationItem != null && ClassificationItemLink.ClassificationItem.Definition != null)
                {
                    m_ClassificationDef = new ClassificationDefModel(ClassificationItemLink.ClassificationItem.Definition);
                }

                return m_ClassificationDef;
            }
        }

        /// <summary>
        /// Get or set the ClassificationItem Id
        /// </summary>
        public int ClassificationItemId
        {
            get { return ClassificationItemLink.ClassificationItemId; }
            set
            {
                // Assigning the current id again does nothing, so no notifications fire.
                if (ClassificationItemLink.ClassificationItemId != value)
                {
                    ClassificationItemLink.ClassificationItemId = value;
                    NotifyPropertyChanged("ClassificationItemId");

                    // The cached item model wraps the previous item, so it is dropped and
                    // listeners are told to re-read it; the getter then rebuilds it from the data
                    // object's current item.
                    m_ClassificationItem = null;
                    NotifyPropertyChanged("ClassificationItem");
                }
            }
        }

        /// <summary>
        /// Get the associated ClassificationItem
        /// </summary>
        public ClassificationItemModel ClassificationItem
        {
            get 
            {
                if (m_ClassificationItem == null && ClassificationItemLink.ClassificationItem != null)
                {
                    m_ClassificationItem = new ClassificationItemModel(ClassificationItemLink.ClassificationItem);
                }

                return m_ClassificationItem; 
            }
        }

        public int Rank
        {
            get { return ClassificationItemLink.Rank; }
            set 
            {
                if (ClassificationItemLink.Rank != value)
                {
                    ClassificationItemLink.Rank = value;
                    NotifyPropertyChanged("Rank");
                }
            }
        }

        /// <summary>
        /// Get the associated ClassificationItemLink data object
        /// </summary>
        internal ClassificationItemLink ClassificationItemLink
        {
            get
            {
                if (m_ClassificationItemLink == null)
                {
                    // The cast gives null when Data holds another type; the result is cached until
                    // DetachData resets it.
                    m_ClassificationItemLink = Data as ClassificationItemLink;
                }

                return m_ClassificationItemLink;
            }
        }
        #endregion

        #region Data neutrality
        protected override void AttachData()
        {
            base.AttachData();

            // These notifications let bound views re-read the item and definition from the newly
            // attached data.
            NotifyPropertyChanged("ClassificationItem");
            NotifyPropertyChanged("ClassificationDef");
        }

        protected override void DetachData()
        {
            base.DetachData();

            // All three caches refer to the old data object, so they are cleared for the getters
            // to rebuild them from the next attached data.
            m_ClassificationItemLink = null;

            m_ClassificationItem = null;
            m_ClassificationDef = null;
        }
        #endregion
    }
}
