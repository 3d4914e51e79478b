/*
 * Defines the base type for event hooks, the fixed set of known event names, and a singleton
 * factory that maps a hook definition's metadata type to a hook constructor. Creators are added
 * through RegisterHook. Create looks up HookDef.MetaDataType and invokes the creator, building a
 * new hook on each call.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.Core
{
    public abstract class BaseEventHook
    {
        protected BaseEventHook()
        {
        }

        public abstract DataObjects.Status Execute(HookDef hookDef, Events.HookEvent hookEvent);
    }

    public class EventNames
    {
        /// <summary>
        /// Every constant below is listed here. IsValid uses the HashSet's default string comparer,
        /// so matching is case-sensitive.
        /// </summary>
        public static HashSet<string> AllNames = new HashSet<string>() 
        { OpeningMatter, MatterAutoAssignment, FormMatterConversion, EmailNotification, ConsignoProjectCreation , ConsignoSignedDocRetreived, PPAConfirmationEmail, SharingExpiration, MatterIntervenantChanged, ActivityChanges };

        public const string OpeningMatter = "OpeningMatter";
        public const string MatterAutoAssignment = "MatterAutoAssignment";
        public const string FormMatterConversion = "FormMatterConversion";
        public const string EmailNotification = "EmailNotification";
        public const string ConsignoProjectCreation = "ConsignoProjectCreation";
        public const string ConsignoSignedDocRetreived = "ConsignoSignedDocRetreived";
        public const string PPAConfirmationEmail = "PPAConfirmationEmail";
        public const string SharingExpiration = "SharingExpiration";
        public const string MatterIntervenantChanged = "MatterIntervenantChanged";
        public const string ActivityChanges = "ActivityChanges";

        public static bool IsValid(string eventName)
        {
            return AllNames.Contains(eventName);
        }
    }

    public class EventHookFactory : Singleton<EventHookFactory>
    {
        /// <summary>
        /// Keyed by HookDef.MetaDataType, with one creator per type.
        /// </summary>
        private Dictionary<string, Func<BaseEventHook>> m_Factories = new Dictionary<string, Func<BaseEventHook>>();

        private EventHookFactory()
        {
        }

        public BaseEventHook Create(HookDef hookDef)
        {
            // A null definition or an unregistered metadata type yields null, and the callers
            // shown then skip the hook.
            if (hookDef == null) return null;

            Func<BaseEventHook> hookCreator = null;
            m_Factories.TryGetValue(hookDef.MetaDataType, out hookCreator);
            return hookCreator?.Invoke();
        }

        public void RegisterHook(HookDef hookDef, Func<Core.BaseEventHook> eventHookCreator)
        {
            // Dictionary.Add throws when the same metadata type is registered twice, so each type
            // can be registered only once.
            m_Factories.Add(hookDef.MetaDataType, eventHookCreator);
        }
    }

	
}
