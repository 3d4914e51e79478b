/*
 * Keeps LevelTitles, a list of string-to-string dictionaries, as metadata. Its internal factory
 * hands its base a lambda that creates a fresh instance.
 */
using OBVATO.Utilities;
using System.Collections.Generic;

namespace OBVATO.Core.MetaData
{
    public class ClassificationDefMetaData : BaseMetaData
    {
        private List<Dictionary<string, string>> m_LevelTitles;
        public List<Dictionary<string, string>> LevelTitles
        {
            get { return m_LevelTitles; }
            set
            {
                // This is a reference comparison. A new list holding the same dictionaries
                // notifies, while adding to or editing the current list or its dictionaries does
                // not.
                if (m_LevelTitles != value)
                {
                    m_LevelTitles = value;
                    NotifyPropertyChanged("LevelTitles");
                }
            }
        } 
    }

    internal class ClassificationDefMetaDataFactory : MetaDataFactoryRegister<ClassificationDefMetaData>
    {
        public ClassificationDefMetaDataFactory() : base(()=> new ClassificationDefMetaData()) { }
    }
}
