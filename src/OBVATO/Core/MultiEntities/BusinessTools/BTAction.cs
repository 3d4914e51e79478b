/*
 * Stores BaseAction objects as JSON text in the key-value store through BTKeyValueStore and reads
 * them back. Add serializes an action and saves it either under a given key or under a key the
 * store generates. Get and GetPostLoginAction read the text back and rebuild the action with
 * Deserialize. Post-login actions live under a key derived from an email by
 * BTAccount.GetPostLoginKey, so reading or deleting one needs only the email. Serialization errors
 * are logged and turned into null rather than thrown.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.BusinessTools;
using Newtonsoft.Json;
using OBVATO.Core.Serialization;
using Newtonsoft.Json.Converters;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    public class BTAction
    {
        public static BaseAction GetPostLoginAction(string email, Context context)
        {
            BaseAction postLoginAction = null;

            using (MethodLogger _ = LoggerHelper.CreateMethodLogger(Log))
            {
                string jsonText = BTKeyValueStore.Get((BTAccount.GetPostLoginKey(email)), context);

                // Missing or empty stored text yields null, and the early return still leaves the
                // using block, so the method logger is disposed.
                if (string.IsNullOrEmpty(jsonText))
                {
                    return null;
                }

                postLoginAction = Deserialize(jsonText);
            }

            return postLoginAction;
        }

        public static void DeletePostLoginAction(string email, Context context)
        {
            using (MethodLogger _ = LoggerHelper.CreateMethodLogger(Log))
            {
                BTKeyValueStore.Delete((BTAccount.GetPostLoginKey(email)), context,true);
            }
        }

        public static BaseAction Get(string key, Context context)
        {
            BaseAction action = null;

            using (MethodLogger _ = LoggerHelper.CreateMethodLogger(Log))
            {
                string jsonText = BTKeyValueStore.Get(key, context);

                if (string.IsNullOrEmpty(jsonText))
                {
                    return null;
                }

                action = Deserialize(jsonText);
            }

            return action;
        }

        public static string Add(BaseAction action, Context context)
        {
            return Add(null, action, context);
        }

        /// <summary>
        /// Returns the key the action was stored under. Returns null when serialization produced
        /// nothing or the store did not answer Status.OK. An empty key is treated like null, so
        /// Add("", action, ctx) asks the store to generate a key.
        /// </summary>
        public static string Add(string key, BaseAction action, Context context)
        {
            Status status = Status.NA;

            using (MethodLogger _ = LoggerHelper.CreateMethodLogger(Log))
            {
                string jsonText = Serialize(action);

                if (string.IsNullOrEmpty(jsonText))
                {
                    return null;
                }

                if (string.IsNullOrEmpty(key))
                {
                    key = null;

                    // The generated key comes back through the out parameter and becomes the
                    // return value on success.
                    status = BTKeyValueStore.Add(jsonText, context, out key);
                }
                else
                {
                    status = BTKeyValueStore.Add(key, jsonText, context);
                }
            }

            return status == Status.OK ? key : null;
        }

        public static BaseAction Deserialize(string jsonText)
        {
            BaseAction postLoginAction = null;

            using (MethodLogger log = LoggerHelper.CreateMethodLogger(Log))
            {
                try
                {
                    // Reading goes through SerializableObjectConverter. Malformed text or any
                    // other exception is logged by its message, and the method returns null.
                    postLoginAction = JsonConvert.DeserializeObject<BaseAction>(jsonText, new SerializableObjectConverter());
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                }
            }

            return postLoginAction;
        }

        private static string Serialize(BaseAction action)
        {
            string text = null;

            using (MethodLogger log = LoggerHelper.CreateMethodLogger(Log))
            {
                try
                {
                    // Writing does not use that converter. On an exception, null is returned,
                    // which makes Add return null.
                    text = JsonConvert.SerializeObject(action);
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                }
            }

            return text;
        }

        static Logger m_logger;
        static Logger Log => m_logger ?? (m_logger = Logger.GetLogger("BTAction"));
    }
}
