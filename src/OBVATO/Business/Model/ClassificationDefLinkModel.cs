using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Model of the link between a classification definition and a kind of object: the
    /// definitions whose items such an object may be given.
    /// </summary>
    public class ClassificationDefLinkModel : BusinessObjectModel
    {
        private ClassificationDefLink m_ClassificationDefLink;
        private ClassificationDefModel m_ClassificationDef;

        public ClassificationDefLinkModel(ClassificationDefLink classificationDefLink)
            : base(classificationDefLink)
        {
        }

        /// <summary>
        /// The definition linked; null while the link has none.
        /// </summary>
        public ClassificationDefModel ClassificationDef
        {
            get
            {
                if (m_ClassificationDef == null && ClassificationDefLink != null && ClassificationDefLink.Definition != null)
                {
                    m_ClassificationDef = new ClassificationDefModel(ClassificationDefLink.Definition);
                }
                return m_ClassificationDef;
            }
        }

        internal ClassificationDefLink ClassificationDefLink
        {
            get
            {
                if (m_ClassificationDefLink == null)
                {
                    m_ClassificationDefLink = Data as ClassificationDefLink;
                }
                return m_ClassificationDefLink;
            }
        }

        protected override void AttachData()
        {
            base.AttachData();
            NotifyPropertyChanged("ClassificationDef");
        }

        protected override void DetachData()
        {
            base.DetachData();
            m_ClassificationDefLink = null;
            m_ClassificationDef = null;
        }
    }
}
