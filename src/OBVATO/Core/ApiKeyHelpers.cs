using System;
using OBVATO.Utilities;

namespace OBVATO.Core
{
  /// <summary>
  /// Every public member logs and returns null or false on failure instead of throwing.
  /// </summary>
  public static class ApiKeyHelpers
  {
    #region Private Member Variables

    private static Utilities.Logging.Logger m_logger;

    #endregion Private Member Variables

    #region Public Member Functions

    /// <summary>
    /// Returns an API key that may be set to null if an error occurs
    /// </summary>
    public static string GetJCServiceApiKey()
    {
      var apiKey = default(string);
      try
      {
        var apiKeyStore = ApiKeyStoreFactory.Instance.Get();
        if (apiKeyStore == null)
        {
          Log.Error("No ApiKeyStore has been registered");
          return null;
        }
        apiKey = apiKeyStore.Get(ApiKeyNames.JCServiceApiKey);
      }
      catch (Exception e)
      {
        Log.Error(e);
      }
      return apiKey;
    }

    #endregion Public Member Functions

    #region Private Member Functions

    /// <summary>
    /// Returns an API key that may be set to null if an error occurs
    /// </summary>
    private static string GenerateJCServiceApiKey()
    {
      string apiKey = null;
      try
      {
        var apiKeyStore = ApiKeyStoreFactory.Instance.Get();
        if (apiKeyStore == null)
        {
          Log.Error("No ApiKeyStore has been registered");
          return null;
        }
        // A fresh random GUID in its default string form, 36 characters with hyphens.
        apiKey = Guid.NewGuid().ToString();
        apiKeyStore.Add(ApiKeyNames.JCServiceApiKey, apiKey);
      }
      catch (Exception e)
      {
        // Clears a key that Add failed to store, so an unsaved key is never returned.
        apiKey = null;
        Log.Error(e);
      }
      return apiKey;
    }

    #endregion Private Member Functions


    #region Public Member Functions


    /// <summary>
    /// Creates and saves a new api key if one doesn't exist.
    /// Loads and sets the existing apiKey if one is found.
    /// </summary>
    public static bool InitializeJCServiceApiKey()
    {
      bool success = false;
      try
      {
        var apiKeyStore = ApiKeyStoreFactory.Instance.Get();
        if (apiKeyStore == null)
        {
          Log.Error("No ApiKeyStore has been registered");
          return false;

        }
        var key = apiKeyStore.Get(ApiKeyNames.JCServiceApiKey);
        // A whitespace-only stored key counts as missing and is replaced by a newly generated one.
        if (string.IsNullOrWhiteSpace(key))
        {
          key = ApiKeyHelpers.GenerateJCServiceApiKey();
        }
        // A failed generation returns null, so this is true only when a usable key was found or
        // stored.
        success = !string.IsNullOrWhiteSpace(key);


      }
      catch (Exception e)
      {
        Log.Error(e);
      }
      return success;
    }
    #endregion Public Member Functions

    #region Private Member Properties

    private static Utilities.Logging.Logger Log
    {
      get
      {
        // The logger is created on first use and then reused.
        if (m_logger == null)
        {
          m_logger = Utilities.Logging.Logger.GetLogger("ApiKeyHelpers");
        }
        return m_logger;
      }
    }

    #endregion Private Member Properties
  }
}
