using System;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities.Resource;

namespace OBVATO.Utilities.Helpers
{
    /// <summary>
    /// Singleton product information class
    /// </summary>
    public class ProductID : Singleton<ProductID>
    {
        /// <summary>
        /// Product enumeration
        /// </summary>
        public enum Product { JE = 0, Chrono = 1, JCBeta = 2, AlvoBex = 3, JE_9_0 = 4, undefined = 5, JuriAgenda = 6, Bareau = 7, Quebec = 8 };

        /// <summary>
        /// Dictionnary holding products: Value =>  first: product resource name, second: product domain, third: product registry key name
        /// </summary>
        private readonly Dictionary<Product, Tuple<string, string, string>> m_Products;

        /// <summary>
        /// Dictionnary holding mapping between GUID application and application names.
        /// </summary>
        private readonly Dictionary<string, string> m_AppKeyDictionnary;

        /// <summary>
        /// List of application excluded from count access approval (And in Access dashboard).
        /// </summary>
        private readonly string[] m_ExcludedFromAccessApp;

        /// <summary>
        /// Constructor
        /// </summary>
        private ProductID()
        {
            //Setting up
            m_Products = new Dictionary<Product, Tuple<string, string, string>>();
            // Item1 is both the resource key read by Name and the key ID(name) matches on.
            // AlvoBex and JE_9_0 have no entry, so Name, DomainName and RegistryKey throw
            // KeyNotFoundException for them.
            m_Products.Add(Product.JE, new Tuple<string, string, string>("IxdeVex", "product-one.example", "IxdeVex"));
            m_Products.Add(Product.Chrono, new Tuple<string, string, string>("ChronoEvolution", "product-two.example", "ChronoLogiq"));
            m_Products.Add(Product.JCBeta, new Tuple<string, string, string>("JurisBeta", "product-one.example", "Juris Beta"));
            m_Products.Add(Product.undefined, new Tuple<string, string, string>("undefined", "undefined", "undefined"));

            //Init App key dictionnary
            m_AppKeyDictionnary = new Dictionary<string, string>();
            // Several keys may share one name, as the three AlfiExternalApp keys do; adding the
            // same key twice makes construction throw.
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-01", "JEWebApp");
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-02", "JEWebAppSupport");
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-03", "JCFusionWordWeb");
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-04", "JCAddinWordWeb");
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-05", "JCAddinOutlookWeb");
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-06", "JCAddinExcelWeb");            
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-07", "JCSupport");
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-08", "JCJaltetroDocUploader");
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-09", "JCExportMatter");
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-10", "JCExportInvoice");            
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-11", "JCPushBusinessDataClient");
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-12", "JCImportMaitre");
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-13", "AlfiExternalApp");
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-14", "AlfiExternalApp");
            m_AppKeyDictionnary.Add("APP-KEY-PLACEHOLDER-15", "AlfiExternalApp");

            // Entries must equal names from the dictionary or the "MissingAppKey" that GetAppKey
            // returns. "JEWebApp" and "InvalidAppKey" are not listed, so they still count.
            m_ExcludedFromAccessApp = new string[] { "JEWebAppSupport", "JCFusionWordWeb", "JCAddinWordWeb", "JCSupport", "JCJaltetroDocUploader", "JCAddinOutlookWeb", "JCAddinExcelWeb", "JCExportMatter", "JCExportInvoice", "JCPushBusinessDataClient", "JCImportMaitre", "AlfiExternalApp", "MissingAppKey"};
        }

        /// <summary>
        /// Get Product ID
        /// </summary>
        /// <param name="name">Environment name</param>
        /// <returns></returns>
        public Product ID(string name = null)
        {
            Product m_EnvironmentManajix = Product.undefined;
            if (String.IsNullOrEmpty(name))
            {
                // A null or empty name gives JE.
                m_EnvironmentManajix = Product.JE; //Our default name                
            }
            else
            {
                //look for in the enum: Environment
                m_EnvironmentManajix = m_Products.Where(x => String.Equals(x.Value.Item1, name)).Select(x => (Product?)x.Key).FirstOrDefault() ?? Product.undefined;
            }
            return m_EnvironmentManajix;
        }

        /// <summary>
        /// Get environment name 
        /// </summary>
        /// <returns>The environment</returns>
        public string Name(Product product)
        {
            // Reads the translated name in UtilStrings.Culture; a missing resource gives null.
            return UtilStrings.ResourceManager.GetString(m_Products[product].Item1, UtilStrings.Culture);  //Get traduction            
        }

        /// <summary>
        /// Get environment name => Current environment set
        /// </summary>
        /// <returns>The environment</returns>
        public string Name()
        {
            // ID() with no argument always gives JE, so this is the JE name.
            return Name(ID());  //Get traduction            
        }

        /// <summary>
        /// Get Domain Name
        /// </summary>
        /// <returns></returns>
        public string DomainName(Product product)
        {
            return m_Products[product].Item2;
        }

        /// <summary>
        /// Get Domain Name => Current Domain
        /// </summary>
        /// <returns></returns>
        public string DomainName()
        {
            // Always the JE domain, since ID() gives JE.
            return DomainName(ID());
        }

        /// <summary>
        /// Get registry key
        /// </summary>
        /// <returns></returns>
        public string RegistryKey(Product product)
        {
            return m_Products[product].Item3;
        }

        /// <summary>
        /// Get registry key
        /// </summary>
        /// <returns></returns>
        public string RegistryKey()
        {
            // Always the JE registry key, since ID() gives JE.
            return RegistryKey(ID());
        }

        /// <summary>
        /// Get version => Major >= 9
        /// </summary>
        /// <returns></returns>
        public bool IsJE90()
        {
            Version version = new Version(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);
            return version.Major >= 9;
        }

        /// <summary>
        /// Match app key with application name
        /// </summary>
        /// <param name="guid">App key to match</param>
        /// <returns></returns>
        public string GetAppKey(string guid)
        {
            // Null or empty gives "MissingAppKey", which is in the excluded list; an unknown key
            // gives "InvalidAppKey", which is not.
            if (String.IsNullOrEmpty(guid)) return "MissingAppKey";
            if (m_AppKeyDictionnary.TryGetValue(guid, out string value))
            {
                return value;
            }
            else return "InvalidAppKey";
        }

        /// <summary>
        /// Retrieve the application excluded from Dashboard access count.
        /// </summary>
        /// <returns></returns>
        public string[] GetExcludedFromAccessCountAppKeys()
        {
            // This is the internal array itself, so a caller's change alters it for every user of
            // the singleton.
            return m_ExcludedFromAccessApp;
        }
    }
}
