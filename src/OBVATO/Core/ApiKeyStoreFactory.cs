/*
 * Keeps API key stores registered by store type and hands one out, using the store type named in
 * app settings when the caller names none. Register adds a store or replaces the one with the same
 * type, and Get looks it up by that type, returning null when nothing matches.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using OBVATO.Utilities;

namespace OBVATO.Core {
  public static class ApiKeyNames {
    public static readonly string JCServiceApiKey = "JCServiceApiKey";
  }

  public class ApiKeyStoreFactory : Singleton<ApiKeyStoreFactory>
  {
    private const string c_ApiKeySettings = "JCApiKeyStoreStoreType";

    private Dictionary<string, IApiKeyStore> _ApiKeyStores = new Dictionary<string, IApiKeyStore>();
    private string _DefaultStoreType;
    private Utilities.Logging.Logger m_logger;
    private ApiKeyStoreFactory()
    {
      // Read once at construction; if the setting is absent this is null, so Get() falls to the
      // blank-type rule below.
      _DefaultStoreType = ConfigurationManager.AppSettings[c_ApiKeySettings];
    }
    /// <summary>
    /// Get the default IApiKeyStore
    /// </summary>
    public IApiKeyStore Get()
    {
      return Get(_DefaultStoreType);
    }
    /// <summary>
    /// Get the IApiKeyStore based on the storeType
    /// </summary>
    public IApiKeyStore Get(string storeType)
    {
      if (string.IsNullOrWhiteSpace(storeType))
      {
        // A blank type returns the only registered store; with zero or two stores it returns null
        // without logging.
        if (_ApiKeyStores.Count == 1)
        {
          return _ApiKeyStores.First().Value;
        }
        return null;
      }

      if (!_ApiKeyStores.ContainsKey(storeType))
      {
        Log.Error("No ApiKeyStore has been registered for " + storeType);
        return null;
      }
      return _ApiKeyStores[storeType];
    }
    public void Register(IApiKeyStore entityDBInfoStore)
    {
      if (entityDBInfoStore == null)
      {
        return;
      }
      // Indexer assignment, so a later store with the same StoreType replaces the earlier one
      // instead of throwing.
      _ApiKeyStores[entityDBInfoStore.StoreType] = entityDBInfoStore;
    }
    private Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Utilities.Logging.Logger.GetLogger("ApiKeyStoreFactory");
        }
        return m_logger;
      }
    }
  }
}
