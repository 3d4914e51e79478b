/*
 * Wraps a list of ShareOperations as metadata, created empty on first read. Its factory builds
 * fresh instances from a lambda.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;

namespace OBVATO.Core.MetaData
{
    public class LegalFormShareOperations : BaseMetaData
    {
        private List<ShareOperations> m_ShareOperations;
        public List<ShareOperations> ShareOperations
        {
            get
            {
                // Lazy creation notifies nothing, and neither do items added to the list. Only
                // replacing the list with another reference calls NotifyPropertyChanged.
                if (m_ShareOperations == null)
                {
                    m_ShareOperations = new List<ShareOperations>();
                    
                }
                return m_ShareOperations;
            }
            set
            {
                if (value != m_ShareOperations)
                {
                    m_ShareOperations = value;
                    this.NotifyPropertyChanged("ShareOperations");
                }
            }
        }
    }
    public class LegalFormShareOperationsFactory : MetaDataFactoryRegister<LegalFormShareOperations>
    {
        public LegalFormShareOperationsFactory() : base(() => new LegalFormShareOperations()) { }
    }
}
