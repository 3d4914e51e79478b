/*
 * Holds links from a matter type form to classification definitions, each with an order number.
 * DefLinks is raised only when the sequence reference is replaced, not when its items change.
 */
using System.Collections.Generic;


namespace OBVATO.Core.MetaData
{
    public class MatterTypeForm : BaseMetaData
    {
        private IEnumerable<MatterTypeFormDefLink> m_DefLinks;
        public IEnumerable<MatterTypeFormDefLink> DefLinks
        {
            get
            {
                return m_DefLinks;
            }
            set
            {
                // The reference comparison means an equal but distinct sequence still raises
                // DefLinks.
                if (m_DefLinks != value)
                {
                    m_DefLinks = value;
                    NotifyPropertyChanged("DefLinks");
                }
            }
        }
    }

    public class MatterTypeFormDefLink
    {
        public int ClassificationDefId { get; set; }
        public int Order { get; set; }
    }

    /// <summary>
    /// With no access modifier the factory is internal to its assembly, unlike the public
    /// MatterTypeForm it builds.
    /// </summary>
    class MatterTypeFormFactory : MetaDataFactoryRegister<MatterTypeForm>
    {
        public MatterTypeFormFactory()
            : base(() => new MatterTypeForm())
        {
        }
    }
}
