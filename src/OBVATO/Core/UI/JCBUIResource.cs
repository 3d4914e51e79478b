/*
 * Singleton that holds the merged resource dictionary for this UI layer: the core dictionary
 * first, then the local XAML dictionary loaded from the OBVATO.Business.UI assembly.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using OBVATO.Core.UI;
using OBVATO.Utilities;


namespace OBVATO.Core.UI
{
    public class JCBUIResource: Singleton<JCBUIResource>
    {
        private ResourceDictionary m_Dictionary;

        #region Public Properties
        public ResourceDictionary Dictionary
        {
            get
            {
                // The constructor already builds the dictionary, so this lazy path only runs if
                // the field is still null.
                if (m_Dictionary == null)
                {
                    InitializeDictionary();
                }

                return m_Dictionary;
            }
        }
        #endregion

        #region Public Functions
        public void InitializeDictionary()
        {
            ResourceDictionary newDictionary = new ResourceDictionary();

            // In WPF, later merged dictionaries win on duplicate keys, so local entries override
            // core ones.
            newDictionary.MergedDictionaries.Add(JCCoreResource.Instance.Dictionary);

            // Add Current UI dictionary
            ResourceDictionary localDictionary = new ResourceDictionary();
            localDictionary.Source = new Uri("/OBVATO.Business.UI;component/Resource/JCBUIDictionary.xaml", UriKind.Relative);
            newDictionary.MergedDictionaries.Add(localDictionary);

            m_Dictionary = newDictionary;
        }
        #endregion
        #region Construction
        public JCBUIResource()
            : base()
        {
            InitializeDictionary();
        }
        #endregion
    }

}
