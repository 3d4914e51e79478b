/*
 * Defines the webhook hook definition, which holds an active flag, a target URL, a secret key and
 * per-operation flags. Each setter raises a property-changed notification only when the value
 * actually changes. WebHookDefFactory pairs this definition with the WebHook executor.
 * WebHook.Execute sends event data to the URL when the hook is active, licensed and a manager is
 * available, and it returns Success in every case.
 */
using OBVATO.Classes;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Events;
using System.Net.Http;

namespace OBVATO.Core
{
    public class WebHookDef : HookDef
    {
        public static string DefName = "WebHookDef";


        private bool m_IsActive;
        private string m_Url;

        private string m_SecretKey;
        /// <summary>
        /// OnCreate, OnModify and OnDelete are read by ActivityWebHookSubcriber to choose which
        /// save states fire the hook.
        /// </summary>
        private bool m_OnCreate;
        private bool m_OnModify;
        private bool m_OnDelete;

        public bool IsActive
        {
            get
            {
                return m_IsActive;

            }
            set
            {
                // Assigning the current value again raises no notification.
                if (value != m_IsActive)
                {
                    m_IsActive = value;
                    NotifyPropertyChanged(nameof(IsActive));
                }
            }
        }
        public string Url
        {
            get
            {
                return m_Url;

            }
            set
            {
                if (value != m_Url)
                {
                    m_Url = value;
                    NotifyPropertyChanged(nameof(Url));
                }
            }
        }

        public string SecretKey
        {
            get
            {
                return m_SecretKey;

            }
            set
            {
                if (value != m_SecretKey)
                {
                    m_SecretKey = value;
                    NotifyPropertyChanged(nameof(SecretKey));
                }
            }
        }

        public bool OnCreate
        {
            get
            {
                return m_OnCreate;

            }
            set
            {
                if (m_OnCreate != value)
                {
                    m_OnCreate = value;
                    NotifyPropertyChanged(nameof(OnCreate));
                }
            }
        }

        public bool OnModify
        {
            get
            {
                return m_OnModify;

            }
            set
            {
                if (m_OnModify != value)
                {
                    m_OnModify = value;
                    NotifyPropertyChanged(nameof(OnModify));
                }
            }
        }

        public bool OnDelete
        {
            get
            {
                return m_OnDelete;

            }
            set
            {
                if (m_OnDelete != value)
                {
                    m_OnDelete = value;
                    NotifyPropertyChanged(nameof(OnDelete));
                }
            }
        }
    }

    public class WebHookDefFactory : HookDefFactory<WebHookDef>
    {
        /// <summary>
        /// One lambda builds an empty definition, and the other builds the executor that runs it.
        /// </summary>
        public WebHookDefFactory() : base(() => new WebHookDef(), () => new WebHook()) { }
    }

    /// <summary>
    /// Send a webhook event to client
    /// </summary>
    public class WebHook : BaseEventHook
    {
        public override OBVATO.Core.DataObjects.Status Execute(Core.HookDef hookDef, HookEvent hookEvent)
        {
            WebHookDef webHookDef = hookDef as WebHookDef;
            if (!webHookDef.IsActive)
            {
                return OBVATO.Core.DataObjects.Status.Success;
            }

            // The licence check applies only when the context holds an ILicencingValidator under
            // this key. When the WEBHOOK module is not registered, the hook does nothing and still
            // reports Success.
            if (hookEvent.Context["LicencingValidator"] is ILicencingValidator licencing && !licencing.IsRegistered("WEBHOOK"))
            {
                return OBVATO.Core.DataObjects.Status.Success;
            }

            var manager = Utilities.Singleton<Core.Utils.WebHookManagerFactory>.Instance.Get();
            if (manager == null)
            {
                // When no manager is available, nothing is sent.
                return OBVATO.Core.DataObjects.Status.Success;
            }

            var webHook = BTWebHook.CreateWebHookData(hookEvent, false);
            // The outcome of the send is not reflected in the status, so callers always see
            // Success.
            manager.SendWebHook(webHookDef.Url, webHook, webHookDef.SecretKey, hookEvent.Context.GetEntityKey());

            return OBVATO.Core.DataObjects.Status.Success;
        }
    }
}
