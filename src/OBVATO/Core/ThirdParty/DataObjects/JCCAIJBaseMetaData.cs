using System;
using System.Collections.Generic;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Data of a CAIJ legal information request: the articles found, the search address and the last update.
    /// </summary>
    public class JCCAIJBaseMetaData : BaseMetaData
    {
        private List<Tuple<string, string>> m_Articles;
        private string m_ArticleSearchURL;
        private DateTime? m_LastUpdate;

        public List<Tuple<string, string>> Articles
        {
            get { return m_Articles; }
            set
            {
                if (m_Articles != value)
                {
                    m_Articles = value;
                    NotifyPropertyChanged("Articles");
                }
            }
        }
        public string ArticleSearchURL
        {
            get { return m_ArticleSearchURL; }
            set
            {
                if (m_ArticleSearchURL != value)
                {
                    m_ArticleSearchURL = value;
                    NotifyPropertyChanged("ArticleSearchURL");
                }
            }
        }
        public DateTime? LastUpdate
        {
            get { return m_LastUpdate; }
            set
            {
                if (m_LastUpdate != value)
                {
                    m_LastUpdate = value;
                    NotifyPropertyChanged("LastUpdate");
                }
            }
        }
    }

    /// <summary>
    /// Lets the stored JSON of a JCCAIJBaseMetaData be read back as one.
    /// </summary>
    public class JCCAIJBaseMetaDataFactory : MetaDataFactoryRegister<JCCAIJBaseMetaData>
    {
        public JCCAIJBaseMetaDataFactory()
            : base(() => new JCCAIJBaseMetaData())
        {
        }
    }
}
