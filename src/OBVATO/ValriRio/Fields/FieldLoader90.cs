/*
 * Resolves document merge fields by code. The codes come from the WordFieldDesc resource set and
 * are grouped by a prefix that names a JDFieldGroup, such as "MAT_" or "CRP_". Each group is
 * filled on demand from the current matter, corporation, office, user and related business
 * objects. GetValue finds the field, lets LoadValue fill its whole group once, may let a selector
 * remap the code to another chosen item, and then returns a formatter's output or the plain
 * string. ForceValue, ForceValues and ApplyChoiceAnswer instead push a specific object into a
 * group and mark it loaded, so the default loader does not replace it. Assigning MatterRef unloads
 * every group, assigning CorpoRef clears the corporate groups, and changing IsFrench clears GEN
 * and the cached culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.MetaData;
using OBVATO.Core.Utils;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Classes;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using System.Data;
using System.Collections;

namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// An instance keeps its field dictionary, loaded-group set and selectors between calls.
    /// Nothing is reset except through the MatterRef, CorpoRef and IsFrench setters, ClearValue,
    /// ForceValue and the group loaders themselves.
    /// </summary>
    public class FieldLoader90 : IFieldLoader
    {
        /// <summary>
        /// Groups whose values are treated as current. LoadValue skips any group in this set (MAT
        /// with a selected registry excepted). ClearValue with removeFromLoaded removes one group,
        /// and the MatterRef setter empties the whole set.
        /// </summary>
        HashSet<JDFieldGroup> m_LoadedGroups = new HashSet<JDFieldGroup>();

        /// <summary>
        /// The context is optional, but most loaders and FieldCulture read through it, so a loader
        /// built without one can only serve fields that need no lookup.
        /// </summary>
        public FieldLoader90(Context context = null)
        {
            // The default language comes from CurrentCulture, while field enumeration later reads
            // resources under CurrentUICulture. A French culture runs the IsFrench setter here,
            // and its ClearValue already triggers the lazy enumeration of Fields.
            IsFrench = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("fr", StringComparison.OrdinalIgnoreCase);
            // Context is assigned after IsFrench. That order works because the setter's ClearValue
            // only touches Fields, and enumerating Fields reads resources, not the context.
            Context = context;
        }
        /// <summary>
        /// Set only by the constructor, and passed to every creator, collection and business helper
        /// used by the loaders.
        /// </summary>
        public Context Context
        {
            get;
            private set;
        }
        /// <summary>
        /// Corporation behind the CRP, ADM, SHR, DIR, CRA and share-transaction groups. It may be
        /// set directly, through ForceValue("CRP"), from a minute-book matter or from a share
        /// transaction.
        /// </summary>
        CorporationInfo m_CorpoRef = null;
        public CorporationInfo CorpoRef
        {
            get
            {
                return m_CorpoRef;
            }
            set
            {
                // The field is stored before the groups are cleared, so a loader triggered later
                // by a read sees the new corporation.
                m_CorpoRef = value;

                // ClearValue with true also removes each group from the loaded set, so the next
                // read reloads it. This happens on every assignment, even when the same
                // corporation is assigned again.
                ClearValue(JDFieldGroup.CRP, true);
                ClearValue(JDFieldGroup.ADM, true);
                ClearValue(JDFieldGroup.SHR, true);
                ClearValue(JDFieldGroup.DIR, true);
            }
        }
        /// <summary>
        /// Matter that drives most default loaders. It is null until assigned, and a null matter
        /// makes those loaders write blank or no values.
        /// </summary>
        Matter m_MatterRef = null;
        /// <summary>
        /// Assigning a matter resets language, office, loaded groups and most selectors. For a
        /// minute-book matter, it may also set CorpoRef.
        /// </summary>
        public Matter MatterRef
        {
            get
            {
                return m_MatterRef;
            }
            set
            {
                try
                {
                    // The matter is created again from its id so that a complete object is used.
                    // If that fails, the given instance is kept.
                    m_MatterRef = value != null ? Singleton<MatterCreator>.Instance.Create(value.Id, value.Context) : null;
                }
                catch
                {
                    // Any exception from the creator is caught, so assigning a matter never fails
                    // at this step.
                    m_MatterRef = value;
                }

                // The matter language overrides the UI-culture default. Through the IsFrench
                // setter this also clears GEN.
                if(m_MatterRef != null && m_MatterRef.Language != null)
                    IsFrench = m_MatterRef.Language.Code.Equals("fr", StringComparison.OrdinalIgnoreCase);

                // The office actor depends on the matter's office info, so it is rebuilt on next
                // use.
                m_BureauActorRef = null;

                // Every group is unloaded, so the next read loads it again from the new matter.
                m_LoadedGroups.Clear();
                // Selectors are rebuilt from the new matter the next time their group loads.
                // LoadValuePRC resets m_SelectPERContact on its own when it falls back to the
                // matter client.
                m_SelectIntervenor = null;
                m_SelectIntervenorRep = null;
                m_SelectIntervenorContact = null;
                m_SelectCLIRep = null;
                m_SelectAVPRep = null;
                m_SelectClientContact = null;
                
                // Only minute-book matters carry a corporation link. For other matter types
                // CorpoRef is left as it was.
                if(m_MatterRef is CorporateBookMatter)
                {
                    // The is-check above guarantees the cast succeeds.
                    CorporateBookMatter corpoM = ((Object)m_MatterRef).CastTo<CorporateBookMatter>();

                    // A ForActorId of zero or less means the book names no corporation actor, and
                    // nothing is looked up.
                    if(corpoM.ForActorId > 0)
                    {
                        // The actor is created with the loader's Context, not the matter's.
                        Actor actorCorpo = Singleton<ActorCreator>.Instance.Create(corpoM.ForActorId, Context);

                        // When the actor cannot be created, the corporation is looked up by the
                        // raw id.
                        int actorId = actorCorpo != null ? actorCorpo.Id : corpoM.ForActorId;

                        // An empty CorporationInfo with id 0 is built only to be filled by the
                        // Load call below.
                        CorporationInfo corpo = new CorporationInfo(0, Context);

                        // Only a successful load replaces CorpoRef. Any other status keeps the
                        // corporation that was set before.
                        if(corpo.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, actorId)) == Status.OK)
                        {
                            // The CorpoRef setter clears the corporate groups so that they reload
                            // for this corporation.
                            CorpoRef = corpo;
                        }
                    }
                }
            }
        }

        #region Culture

        /// <summary>
        /// False means English. Every language-dependent value is chosen from this flag unless the
        /// matter language overrides it.
        /// </summary>
        private bool m_IsFrench = false;
        /// <summary>
        /// Language of the generated field values. It decides FieldCulture, the default name
        /// language, LocalizableString picks and the "fr"/"en" code passed to district and
        /// jurisdiction lookups.
        /// </summary>
        public bool IsFrench
        {
            get
            {
                return m_IsFrench;
            }
            set
            {
                // Only a real change resets the culture and the language-dependent GEN values.
                if(m_IsFrench != value)
                {
                    // Nulling the cache makes FieldCulture rebuild itself for the new language on
                    // its next read.
                    m_IsFrench = value;
                    m_FieldCulture = null;
                    
                    // GEN holds the date and city values, which are rebuilt under the new culture
                    // when next read.
                    ClearValue(JDFieldGroup.GEN, true);
                }
            }
        }

        /// <summary>
        /// Cached culture built by FieldCulture. Changing IsFrench drops it.
        /// </summary>
        private System.Globalization.CultureInfo m_FieldCulture = null;
        /// <summary>
        /// Must be used in OverrideCurrentUICulture block
        /// </summary>
        public System.Globalization.CultureInfo FieldCulture
        {
            get
            {
                // The culture is built once and kept until IsFrench changes or the setter assigns
                // another one.
                if(m_FieldCulture == null)
                {
                    // Only "fr" or "en" is ever requested here. The matter's exact language code
                    // affects names only, through GetActorLang.
                    if(IsFrench)
                        m_FieldCulture = ContextCultureInfoHelper.CreateCulture(Context, "fr");
                    else
                        m_FieldCulture = ContextCultureInfoHelper.CreateCulture(Context, "en");
                    
                    // The application's date format for the language becomes the short pattern,
                    // and "-" becomes the date separator.
                    string sFormat = Context.ApplicationSettings.GetCultureDateFormat(m_FieldCulture);

                    m_FieldCulture.DateTimeFormat.ShortDatePattern = sFormat;
                    m_FieldCulture.DateTimeFormat.DateSeparator = "-";

                }
                return m_FieldCulture;
            }
            // An assigned culture is used as given, without the date-format adjustments made in
            // the getter. A later IsFrench change replaces it with a built one again.
            set
            {
                if(m_FieldCulture != value)
                {
                    m_FieldCulture = value;
                }
            }
        }

        #endregion

        #region Date et suite

        /// <summary>
        /// Null means no reference date was set, so the getter falls back to today.
        /// </summary>
        private DateTime? m_CorpoDateRef;
        /// <summary>
        /// Date de rérefence pour les documents corporatifs
        /// </summary>
        public DateTime CorpoDateRef
        {
            get
            {
                // With no date set, this is today, re-evaluated on every read.
                return m_CorpoDateRef.GetValueOrDefault(DateTime.Today);
            }
            // Once assigned, the date is fixed. This setter offers no way back to following today.
            set
            {
                m_CorpoDateRef = value;
            }
        }

        /// <summary>
        /// Renvoi la plage de date jusqu'à CorpoDateRef
        /// </summary>
        public DateRange CorpoDateRange
        {
            get
            {
                // The range has an open start, so anything active at any time up to CorpoDateRef
                // touches it.
                return new DateRange(null, CorpoDateRef);
            }
        }

        #endregion

        #region Actor: Bureau

        /// <summary>
        /// Cached office actor. It is built on first use by BureauActorRef and dropped whenever
        /// MatterRef is assigned.
        /// </summary>
        private Actor m_BureauActorRef;
        /// <summary>
        /// Resolves the office actor in the same order as LoadValueOFF: the matter's InfoBureau by
        /// id, then the default InfoBureau. The chosen address, email and phone are reordered to
        /// the front of the actor's lists.
        /// </summary>
        protected Actor BureauActorRef
        {
            get
            {
                if(m_BureauActorRef == null)
                {
                    InfoBureau infoBureau = null;

                    // Without a matter, the default office info is used directly.
                    if(MatterRef != null)
                    {
                        // An id of zero or less means the matter names no office, and the creator
                        // is not called.
                        if(MatterRef.InfoBureauId > 0)
                            infoBureau = Singleton<InfoBureauCreator>.Instance.Create(MatterRef.InfoBureauId, Context);
                    }

                    if(infoBureau == null)
                        infoBureau = BTInfoBureau.GetDefaultInfoBureau(Context);

                    // When no office info is found at all, a new empty moral actor is cached
                    // instead.
                    if(infoBureau != null)
                    {
                        // The reordering below is done on the actor returned by
                        // infoBureau.ActorRef.
                        m_BureauActorRef = infoBureau.ActorRef;


                        // An id of zero means no preferred address. The actor's own order is then
                        // kept.
                        if(infoBureau.AddressId > 0)
                        {
                            // The chosen address, email and phone are moved to the front because
                            // formatters that read the first item will then pick them.
                            var adr = m_BureauActorRef.Addresses.FirstOrDefault(x=> x.Id == infoBureau.AddressId);
                            // An address id that is not among the actor's addresses leaves the
                            // order unchanged.
                            if(adr != null)
                                m_BureauActorRef.Addresses.Move(m_BureauActorRef.Addresses.IndexOf(adr), 0);
                        }


                        // The email is handled the same way as the address: the preferred one
                        // moves to index 0 when it is found.
                        if(infoBureau.EmailId > 0)
                        {
                            var email = m_BureauActorRef.Emails.FirstOrDefault(x => x.Id == infoBureau.EmailId);
                            if(email != null)
                                m_BureauActorRef.Emails.Move(m_BureauActorRef.Emails.IndexOf(email), 0);
                        }

                        // Each id is looked up only when positive. A missing id or an id that
                        // matches no phone gives null, and that phone is not moved.
                        Phone fax = infoBureau.FaxId > 0 ? m_BureauActorRef.Phones.FirstOrDefault(x=>x.Id == infoBureau.FaxId) : null;
                        Phone phone = infoBureau.PhoneId > 0 ? m_BureauActorRef.Phones.FirstOrDefault(x => x.Id == infoBureau.PhoneId) : null;
                        if(fax != null && phone != null)
                        {
                            // Fax goes first and phone second, so the phone ends at index 0 and
                            // the fax at index 1.
                            m_BureauActorRef.Phones.Move(m_BureauActorRef.Phones.IndexOf(fax), 0);
                            m_BureauActorRef.Phones.Move(m_BureauActorRef.Phones.IndexOf(phone), 0);
                        }
                        else if(phone != null)
                            m_BureauActorRef.Phones.Move(m_BureauActorRef.Phones.IndexOf(phone), 0);
                        else if(fax != null)
                            m_BureauActorRef.Phones.Move(m_BureauActorRef.Phones.IndexOf(fax), 0);

                    }
                    else
                        m_BureauActorRef = new MoralActor(Context, ActorType.Moral);
                }

                // The cached actor is returned on every later read until MatterRef is assigned
                // again.
                return m_BureauActorRef;
            }
        }
        #endregion

        #region Lister les fonctions

        /// <summary>
        /// All known fields by code. It is created lazily by Fields and grows when SetValue,
        /// SetObjectValue, SetReportValue or EnumerateBlocField meet a new code.
        /// </summary>
        Dictionary<string, JDField> m_Fields = null;
        /// <summary>
        /// The first read creates the dictionary and enumerates every resource field. Until then
        /// nothing exists to look up, so every member goes through this property.
        /// </summary>
        protected Dictionary<string, JDField> Fields
        {
            get
            {
                // The dictionary is assigned before EnumerateAllField runs. This matters because
                // the enumeration reads and writes Fields through this same property.
                if(m_Fields == null)
                {
                    // Field codes match without regard to letter case.
                    m_Fields = new Dictionary<string, JDField>(StringComparer.InvariantCultureIgnoreCase);
                    EnumerateAllField();
                }

                return m_Fields;
            }
        }
        /// <summary>
        /// With all set, the live dictionary values are returned as a lazy query, including
        /// agreement codes and fields with no positive GroupValue. Otherwise a fixed list is
        /// returned without those.
        /// </summary>
        public IEnumerable<IField> GetFieldList(bool all = false)
        {
            // This query is lazy. Enumerating it while a loader adds fields to the dictionary
            // throws the usual collection-modified exception.
            if(all)
                return Fields.Select(x => x.Value);
            else
                return Fields.Select(x => x.Value).Where(x => !x.Code.Contains("_GN_") && x.GroupValue > 0).OfType<IField>().ToList();
        }

        /// <summary>
        /// Returns the complement of the default list: only the "_GN_" agreement codes that have a
        /// positive GroupValue.
        /// </summary>
        public IEnumerable<IField> GetAccordFieldList()
        {
            return Fields.Select(x => x.Value).Where(x => x.Code.Contains("_GN_") && x.GroupValue > 0).OfType<IField>().ToList();
        }

        #endregion

        #region Get Value
        /// <summary>
        /// The wrapped option carries only the tag, so any mapping or result shaping falls back to
        /// the option's defaults.
        /// </summary>
        public object GetValue(string code)
        {
            return GetValue(new JDFieldOption() { Tag = code });
        }

        /// <summary>
        /// Main read path. It looks up the code, lets a selector-driven group load and remap it,
        /// loads the group of the final code, and then prefers a formatter object over the plain
        /// string value.
        /// </summary>
        public object GetValue(IFieldOption opt)
        {
            // The tag is the field code. A null option fails here.
            string code = opt.Tag;
            // A known field with neither object nor text still returns this empty string.
            object val = "";

            // The Fields getter already enumerates on first use; this catches a dictionary that
            // exists but is still empty.
            if(Fields.Count == 0)
                EnumerateAllField();
            
            // Receives the result of each dictionary lookup below.
            JDField field;
            // Values are produced under the document culture (French or English), not the user's
            // UI culture, so dates and amounts match the document language.
            using(OverrideCurrentUICulture oc = new OverrideCurrentUICulture(FieldCulture))
            {
                // When this first lookup fails, the second one below fails too, so an unknown code
                // returns null without any load.
                if(Fields.TryGetValue(code, out field))
                {
                    // Selector-driven prefixes first load their group, which creates the selector,
                    // and then let the selector rewrite the code to the item picked in the field
                    // option. The second lookup below then reads the rewritten code.
                    if(code.StartsWith("WRK_"))
                    {
                        LoadValue(field.GroupCode);

                        // A null selector, for example after WRK loaded with no matter, leaves the
                        // code unchanged. When opt is not a JDFieldOption, MapCode receives null.
                        if(m_SelectIntervenor != null)
                            code = m_SelectIntervenor.MapCode(opt as JDFieldOption);
                    }
                    else if(code.StartsWith("WKA_"))
                    {
                        LoadValue(field.GroupCode);

                        if(m_SelectIntervenorRep != null)
                            code = m_SelectIntervenorRep.MapCode(opt as JDFieldOption);
                    }
                    else if(code.StartsWith("AVP_WKA_"))
                    {
                        LoadValue(field.GroupCode);

                        if(m_SelectAVPRep != null)
                            code = m_SelectAVPRep.MapCode(opt as JDFieldOption);
                    }
                    else if(code.StartsWith("CLI_WKA_"))
                    {
                        LoadValue(field.GroupCode);

                        if(m_SelectCLIRep != null)
                            code = m_SelectCLIRep.MapCode(opt as JDFieldOption);
                    }
                    else if(code.StartsWith("CLC_"))
                    {
                        LoadValue(field.GroupCode);

                        if(m_SelectClientContact != null)
                            code = m_SelectClientContact.MapCode(opt as JDFieldOption);
                    }
                    else if(code.StartsWith("PRC_"))
                    {
                        // None of the tested prefixes is a prefix of another. "AVP_WKA_" and
                        // "CLI_WKA_" do not start with "WKA_", so the order of these branches does
                        // not change which one matches.
                        LoadValue(field.GroupCode);

                        if(m_SelectPERContact != null)
                            code = m_SelectPERContact.MapCode(opt as JDFieldOption);
                    }
                    else if(code.StartsWith("WKC_"))
                    {
                        LoadValue(field.GroupCode);

                        if(m_SelectIntervenorContact != null)
                            code = m_SelectIntervenorContact.MapCode(opt as JDFieldOption);
                    }
                    else if(code.StartsWith("CRA_"))
                    {
                        // CRA codes are remapped by the corporate-actor selector that LoadValueCRA
                        // builds from the actors active at CorpoDateRef.
                        LoadValue(field.GroupCode);

                        if(m_SelectCorpoActor != null)
                            code = m_SelectCorpoActor.MapCode(opt as JDFieldOption);
                    }
                }

                // The code is looked up again because a selector may have mapped it to a different
                // key. An unknown code returns null, while a known field with no value returns "".
                if(Fields.TryGetValue(code, out field))
                {
                    // The option is passed on so that a MAT read with a selected registry reloads
                    // MAT. Other groups load only when they are not yet marked.
                    LoadValue(field.GroupCode, opt as JDFieldOption);
                    // Each setter keeps one of ObjectValue and Value, so at most one of them is
                    // normally filled.
                    if(field.ObjectValue != null)
                    {
                        // A formatter takes precedence over the plain string value and receives
                        // the field option, so one stored value can render in several formats.
                        if(field.ObjectValue is IFieldFormatter)
                            val = field.ObjectValue.CastTo<IFieldFormatter>().GetValue(opt as JDFieldOption);
                        else
                            val = field.ObjectValue;
                    }
                    else
                    {
                        // The option turns the stored text into the result. It is not called for
                        // empty formatter-less fields whose Value is null.
                        if(field.Value != null)
                            val = opt.GetResult(field.Value);
                        else
                            val = "";
                    }
                }
                else
                    return null;
            }

            // This return runs after the culture override is disposed. The value has already been
            // computed under the field culture.
            return val;
        }

        /// <summary>
        /// Unknown codes and empty fields both give "", so callers such as LoadValueLWC cannot tell
        /// them apart.
        /// </summary>
        public string GetStringValue(string code)
        {
            // The read may load the field's group as a side effect.
            object val = GetValue(code);
            if(val != null)
                return "" + val;
            else
                return "";
        }

        /// <summary>
        /// Each enum member, None included, is used as a prefix. The full resource set is therefore
        /// scanned once per group.
        /// </summary>
        public virtual void EnumerateAllField()
        {
            foreach(var g in Enum.GetValues(typeof(JDFieldGroup)))
            {
                EnumerateGroupField(g.ToString());
            }

        }
        /// <summary>
        /// Adds a JDField for every resource key that starts with the group prefix. Keys ending in
        /// "PERParts" are expanded into a set of per-person fields.
        /// </summary>
        protected void EnumerateGroupField(string group)
        {
            // For example group "MAT" matches resource keys starting with "MAT_".
            group += "_";

            // The resource set follows the current UI culture and falls back to its parent
            // cultures.
            var resourceSet = WordFieldDesc.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true);
            // The enumerator yields every key in the resource set, so filtering by prefix is done
            // below and not by the resource manager.
            IDictionaryEnumerator dictEnum = resourceSet.GetEnumerator();

            while(dictEnum.MoveNext())
            {
                string key = (string)dictEnum.Key;
                // The second test looks up the prefix itself, for example "MAT_", as a key, not
                // the resource key. Matching keys are assigned with the indexer, so repeating the
                // enumeration replaces existing JDField objects with fresh empty ones.
                if(key.StartsWith(group) && !Fields.ContainsKey(group))
                {
                    //Group can be PER Parts
                    if(key.EndsWith("PERParts"))//special case
                    {
                        // For a "PERParts" key the resource value is a description template that
                        // EnumeratePerParts fills with each part's description.
                        string desc = (string)dictEnum.Value;
                        // Removing the marker gives the prefix for the parts. For example
                        // "CLI_RespondentPERParts" gives "CLI_Respondent", and "PER_PERParts"
                        // gives "PER_".
                        EnumeratePerParts(key.Replace("PERParts", ""), desc);
                    }
                    else
                        Fields[key] = new JDField(key, null);
                }
            }
        }

        /// <summary>
        /// Copies every "PERParts_" template key under the given prefix. For example, with prefix
        /// "CLI_Respondent", "PERParts_Name" becomes "CLI_RespondentName" and "PERParts_GN_Sexe"
        /// becomes "CLI_Respondent_GN_Sexe", which match the codes LoadValueActor writes.
        /// </summary>
        protected void EnumeratePerParts(string prefixe, string description)
        {
            string code_PERParts = "PERParts_";
            // The resource set is scanned again for each "PERParts" key met by
            // EnumerateGroupField.
            var resourceSet = WordFieldDesc.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true);
            IDictionaryEnumerator dictEnum = resourceSet.GetEnumerator();

            while(dictEnum.MoveNext())
            {
                string key = (string)dictEnum.Key;
                if(key.StartsWith(code_PERParts))
                {
                    // The "_GN_" parts get an extra underscore when the prefix has no trailing
                    // one, so the agreement codes keep their "_GN_" marker.
                    if(key.Contains("_GN_") && !prefixe.EndsWith("_"))
                    {
                        key = key.Replace(code_PERParts, prefixe + "_");
                    }
                    else
                    {
                        // Without "_GN_", or when the prefix already ends with "_", the prefix
                        // simply replaces "PERParts_". "PER_" with "PERParts_Name" gives
                        // "PER_Name".
                        key = key.Replace(code_PERParts, prefixe);
                    }
                    // The group description is formatted with the part's own description.
                    Fields[key] = new JDField(key, string.Format(description, dictEnum.Value));
                }
            }
        }

        /// <summary>
        /// Marks a group only. Nothing is loaded, so a group marked before it is filled stays as it
        /// is until cleared.
        /// </summary>
        public void SetLoaded(JDFieldGroup group)
        {
            m_LoadedGroups.Add(group);
        }

        /// <summary>
        /// The clear removes the loaded mark, so the LoadValue that follows always runs the group's
        /// default loader.
        /// </summary>
        public void ReloadValue(string group)
        {
            JDFieldGroup gGroup = JDFieldHelper.GroupAsEnum(group);
            // When the name maps to None, ClearValue only touches keys starting with "None_", and
            // LoadValue ignores None.
            ClearValue(gGroup, true);
            LoadValue(group);
        }

        /// <summary>
        /// Only Value is blanked here; ObjectValue is left as it is.
        /// </summary>
        internal void ClearValue(JDFieldGroup grpe, bool removeFromLoaded = true)
        {
            // LoadValueMAT passes false so that the mark LoadValue has just set survives while the
            // values are reset.
            if(removeFromLoaded)
                m_LoadedGroups.Remove(grpe);
            
            // Indexed copies such as "WRK-2_" or "CRA-3_" do not start with "WRK_" or "CRA_", so
            // they are not blanked here.
            string beginKey = grpe.ToString() + "_";
            //We need to enumerate again all key
            foreach(var kvp in Fields.Where(x=>x.Key.StartsWith(beginKey)))
            {
                // Only the JDField object is changed, not the dictionary, so changing it while
                // enumerating is allowed.
                kvp.Value.Value = "";
            }
        }

        /// <summary>
        /// Groups without a case in LoadValue's switch, such as PIN, IRI and MCT, are only marked
        /// as loaded here.
        /// </summary>
        public void LoadAllValue()
        {
            foreach(var g in Enum.GetValues(typeof(JDFieldGroup)))
            {
                LoadValue(g.ToString());
            }
        }

        /// <summary>
        /// The group is not marked as loaded. A later first read of the group runs its loader,
        /// which can overwrite this value.
        /// </summary>
        public void ForceFieldValue(string field, string value)
        {
            SetValue(field, value);
        }

        /// <summary>
        /// Like ForceFieldValue, this replaces the field content only and leaves the group's loaded
        /// state alone.
        /// </summary>
        public void ForceObjectValue(string field, IFieldFormatter value)
        {
            SetObjectValue(field, value);
        }

        #region FORCE
        /// <summary>
        /// Objs comes from a params array. A single null argument typed as object arrives as a
        /// one-element array, and only a literal null or a null array makes Objs itself null. Names
        /// such as "WRK-2" reach the WRK case, as that case's code expects.
        /// </summary>
        public void ForceValue(string group, params object[] Objs)
        {
            // All forced values are formatted under the field culture, the same as lazily loaded
            // ones.
            using(OverrideCurrentUICulture oc = new OverrideCurrentUICulture(FieldCulture))
            {
                JDFieldGroup grp = JDFieldHelper.GroupAsEnum(group);
                // An unknown group name maps to None, and the call then does nothing at all.
                if(grp != JDFieldGroup.None)
                {
                    //On vide pour forcer un nouveau chargement
                    ClearValue(grp);

                    // The mark is set before dispatch. An object of the wrong type leaves the
                    // group blank but loaded, so later reads do not fall back to the default
                    // loader.
                    SetLoaded(grp);

                    // Each case looks only at Objs[0]. Any further elements are ignored.
                    switch(grp)
                    {
                        case JDFieldGroup.PER:
                            // A null Objs means the caller explicitly asked for the group to be
                            // emptied. An empty array leaves the cleared group as it is.
                            if(Objs == null)
                            {
                                // With a null actor and a prefix without "-", LoadValueActor
                                // writes nothing; the plain values were already blanked by
                                // ClearValue above.
                                LoadValueActor(null, "PER_");

                                m_SelectPERContact = null;
                                // With a matter, a null actor makes LoadValuePRC fall back to the
                                // matter client's contacts, so PRC is still filled.
                                LoadValuePRC(null);
                            }
                            else if(Objs.Length > 0)
                            {
                                if(Objs[0] is Actor)
                                {
                                    // The actor's own fields are written first. A matching party
                                    // role then adds Status and Ref, or a related party's office
                                    // patch overwrites them.
                                    LoadValueActor(Objs[0] as Actor, "PER_");
                                    if(MatterRef != null && Objs[0] is Actor)
                                    {
                                        // Reference-person roles are skipped so that PER_Status
                                        // and PER_Ref come from the actor's party role in the
                                        // matter.
                                        var intervs = MatterRef.Intervenors.Where(x => x.ActorId == (Objs[0] as Actor).Id && !BTIntervenor.IsIntervenorReferencePersonRole(x.Role, MatterRef.MatterTypeSystemId));

                                        if(intervs != null && intervs.Any())
                                        {
                                            // Only the first matching intervenor supplies the role
                                            // and reference, even when the actor holds several
                                            // party roles.
                                            SetValue("PER_Status", intervs.First().Role.Value);
                                            SetValue("PER_Ref", intervs.First().ReferenceNumber);

                                            // The actor's lawyers ("AVO") are preferred. Other
                                            // representatives ("REP") are used only when the actor
                                            // has no lawyer.
                                            IEnumerable<IntervenorRelation> relations = BTIntervenorSelector.GetWorkersRelations("AVO", intervs, Context);
                                            if(relations == null || !relations.Any())
                                            {
                                                relations = BTIntervenorSelector.GetWorkersRelations("REP", intervs, Context);
                                            }

                                            // The representative may still be null when the lists
                                            // are empty, and LoadValueInvervenorRep then blanks
                                            // the PRS actor fields.
                                            if(relations != null)
                                            {
                                                // PRS is marked as loaded so that LoadValuePRS does
                                                // not later replace this representative with the
                                                // matter client's.
                                                SetLoaded(JDFieldGroup.PRS);
                                                LoadValueInvervenorRep(relations.FirstOrDefault(), "PRS_");
                                            }
                                        }
                                        else
                                        {
                                            // When the actor is not a party, it may be someone
                                            // related to a party. That relation's office details
                                            // are patched onto the actor before PER is filled.
                                            IntervenorRelation relation = MatterRef.Intervenors
                                                .Where(x => !BTIntervenor.IsIntervenorReferencePersonRole(x.Role, MatterRef.MatterTypeSystemId)).SelectMany(x => x.Relations).FirstOrDefault(x => x.RelatedToId == (Objs[0] as Actor).Id);

                                            if(relation != null)
                                            {
                                                // The office relations come from the related
                                                // intervenor, so the patched actor carries that
                                                // party's office details.
                                                IEnumerable<IntervenorRelation> relOffice = BTIntervenorSelector.GetWorkersRelationsOffice(relation.Relation.Code, relation.Intervenor, Context);
                                                Actor patchedActor = BTIntervenorSelector.PatchRelationOffice(relation, relOffice.FirstOrDefault());
                                                LoadValueActor(patchedActor, "PER_");

                                                SetValue("PER_Status", relation.Intervenor.Role.Value);
                                                SetValue("PER_Ref", relation.ReferenceNumber);
                                            }
                                        }
                                    }
                                    // Dropping the selector makes LoadValuePRC build a new one
                                    // from this actor's contacts instead of keeping the earlier
                                    // list.
                                    m_SelectPERContact = null;
                                    LoadValuePRC(Objs[0] as Actor);
                                }
                                else if(Objs[0] is IntervenorRelation)
                                {
                                    SetLoaded(JDFieldGroup.PER);
                                    // A relation fills PER with the related actor plus Ref and
                                    // Status. Unlike the intervenor path, it does not load PRS.
                                    LoadValueInvervenorRep(Objs[0] as IntervenorRelation, "PER_");
                                }
                                else if (Objs[0] is Intervenor)
                                {
                                    SetLoaded(JDFieldGroup.PER);
                                    // Using the "PER_" prefix makes LoadValueInvervenor also fill
                                    // PRS from this intervenor's lawyer or representative.
                                    LoadValueInvervenor(Objs[0] as Intervenor, "PER_");
                                }
                            }
                            break;
                        case JDFieldGroup.CLI:
                            // LoadValueCLI with a client object also fills and marks PER with the
                            // client's actor.
                            if(Objs.Length > 0 && Objs[0] is ClientBO)
                            {
                                LoadValueCLI(Objs[0] as ClientBO);
                            }
                            break;
                        case JDFieldGroup.MAT:
                            if(Objs.Length > 0 && Objs[0] is Matter)
                            {
                                // The MatterRef setter empties the loaded set, including the MAT
                                // mark set above, so MAT and every other group reload from the new
                                // matter on their next read.
                                MatterRef = Objs[0] as Matter;
                            }
                            break;

                        case JDFieldGroup.WRK:
                            // For WRK a null Objs clears the fields, while WKA and AVP below
                            // reload their defaults from the matter instead.
                            if(Objs == null)
                            {
                                LoadValueInvervenor(null, "WRK_");
                            }
                            else if(Objs.Length > 0 && Objs[0] is Intervenor)
                            {
                                LoadValueInvervenor(Objs[0] as Intervenor, "WRK_");
                                // A group name such as "WRK-2" also fills a second set of fields
                                // under "WRK-2_", so one document can hold several intervenors at
                                // once.
                                if(group.StartsWith("WRK-"))
                                {
                                    // For example group "WRK-2" writes both "WRK_" and "WRK-2_"
                                    // fields. The "-" prefix is blanked first inside
                                    // LoadValueActor.
                                    LoadValueInvervenor(Objs[0] as Intervenor, group + "_");
                                }
                            }
                            break;
                        case JDFieldGroup.WKA:
                            if(Objs == null)
                            {
                                LoadValueWKA();
                            }
                            else if(Objs.Length > 0 && Objs[0] is IntervenorRelation)
                            {
                                // WKA takes a relation, not an intervenor, and uses the same
                                // dual-prefix pattern as WRK.
                                LoadValueInvervenorRep(Objs[0] as IntervenorRelation, "WKA_");
                                if(group.StartsWith("WKA-"))
                                {
                                    LoadValueInvervenorRep(Objs[0] as IntervenorRelation, group + "_");
                                }
                            }
                            break;
                        case JDFieldGroup.AVP:
                            if(Objs == null)
                            {
                                // A null Objs reloads AVP from the matter's first adverse party.
                                LoadValueAVP();
                            }
                            else if(Objs.Length > 0 && Objs[0] is Intervenor)
                            {
                                // The intervenor's own fields use "AVP_", and its first relation,
                                // of whatever kind, fills "AVP_WKA_". With no relations the
                                // representative fields are blanked.
                                LoadValueInvervenor(Objs[0] as Intervenor, "AVP_");
                                // Only the adverse party's first relation is shown as its
                                // representative when the intervenor is forced directly.
                                LoadValueInvervenorRep((Objs[0] as Intervenor).Relations.FirstOrDefault(), "AVP_WKA_");
                            }
                            else if(Objs.Length > 0 && Objs[0] is IntervenorRelation)
                            {
                                // Only the representative is filled. The AVP_ fields stay blank
                                // from the clear above.
                                LoadValueInvervenorRep(Objs[0] as IntervenorRelation, "AVP_WKA_");
                            }
                            break;

                        case JDFieldGroup.CRP:
                            if(Objs.Length > 0 && Objs[0] is CorporationInfo)
                            {
                                // The CorpoRef setter clears CRP again and removes the mark set
                                // above, so CRP reloads from the new corporation on its next read.
                                CorpoRef = Objs[0] as CorporationInfo;
                            }
                            break;

                        case JDFieldGroup.ADM:
                            if(Objs == null)
                            {
                                // The cast picks the CorpoActor overload. Its includePER default
                                // of true blanks PER together with ADM.
                                LoadValueADM((CorpoActor)null, true);
                            }
                            else if(Objs.Length > 0 && Objs[0] is CorpoActor)
                            {
                                // Through the public overload, PER is filled with the
                                // administrator as well as ADM.
                                LoadValueADM((CorpoActor)Objs[0]);
                            }
                            else if(Objs.Length > 0 && Objs[0] is Actor)
                            {
                                // A plain actor fills only the ADM_ person fields. No role or
                                // dates are written.
                                LoadValueActor(Objs[0] as Actor, "ADM_");
                                SetLoaded(JDFieldGroup.ADM);
                            }
                            break;
                        case JDFieldGroup.DIR:
                            if(Objs == null)
                            {
                                LoadValueDIR((CorpoActor)null, true);
                            }
                            else if(Objs.Length > 0 && Objs[0] is CorpoActor)
                            {
                                // DIR and SHR follow the same pattern as ADM, including PER being
                                // filled by the public overload.
                                LoadValueDIR((CorpoActor)Objs[0]);
                            }
                            break;
                        case JDFieldGroup.SHR:
                            if(Objs == null)
                            {
                                LoadValueSHR((CorpoActor)null, true);
                            }
                            else if(Objs.Length > 0 && Objs[0] is CorpoActor)
                            {
                                LoadValueSHR((CorpoActor)Objs[0]);
                            }
                            break;

                        case JDFieldGroup.SHT:
                            if(Objs.Length > 0 && Objs[0] is ShareTransaction)
                            {
                                // The transaction's own corporation replaces CorpoRef, so every
                                // SHT, SHG and SHL value refers to that corporation.
                                CorporationInfo corpoRef = ((ShareTransaction)Objs[0]).Corporation;
                                if(corpoRef != null)
                                {
                                    // With no matter mounted, the corporation's minute book
                                    // becomes the matter, so matter fields still resolve in a
                                    // single-corporation context.
                                    if (MatterRef == null)
                                    {
                                        //last minutebook if a Minutebook Single Corporation context is mounted
                                        if (corpoRef.Actor != null && corpoRef.Actor.MinuteBook != null)
                                            MatterRef = corpoRef.Actor.MinuteBook;
                                    }
                                    // Assigning MatterRef just above empties the loaded set, so
                                    // SHT is marked again here.
                                    SetLoaded(grp);
                                    
                                    // Setting CorpoRef clears CRP, ADM, SHR and DIR, so this must
                                    // come before the transaction loaders that rely on the new
                                    // corporation.
                                    CorpoRef = corpoRef;
                                }
                                // LoadValueSHT reads CRP_Name through GetValue, which loads CRP
                                // for the corporation assigned just above when it is not yet
                                // loaded.
                                LoadValueSHT((ShareTransaction)Objs[0]);
                                // SHG and SHL come from the same transaction. They are marked as
                                // loaded so that a later lookup does not reload them empty.
                                SetLoaded(JDFieldGroup.SHG);
                                LoadValueSHG((ShareTransaction)Objs[0]);

                                SetLoaded(JDFieldGroup.SHL);
                                LoadValueSHL((ShareTransaction)Objs[0]);

                            }
                            break;
                        case JDFieldGroup.PIN:
                            // A planning fills PIN only through this forced path, since LoadValue
                            // has no PIN loader.
                            if(Objs.Length > 0 && Objs[0] is Planning)
                            {
                                Planning pin = Objs[0].CastTo<Planning>();
                                // The date format comes from the planning's own context settings,
                                // not from FieldCulture.
                                string sFormat = pin.Context.ApplicationSettings.DateFormat;
                                DateTime dRef = DateTime.Today;
                                DateTime dSource = pin.ReferenceDate;

                                // The signification date of a planning is always today.
                                SetObjectValue("PIN_DateSignifie", new DateFormatter(dRef, sFormat, null));

                                // Each activity with a field code writes one "PIN_Date_" field.
                                // For example, a code "Hearing" gives "PIN_Date_Hearing".
                                foreach(var act in pin.Activities)
                                {
                                    ActivityDateCalculation calc = act.MetaDataCollection.GetData<ActivityDateCalculation>();
                                    // Only activities whose date-calculation metadata names a
                                    // field code produce a PIN_Date_ field.
                                    if(calc != null && !string.IsNullOrEmpty(calc.FieldCode))
                                        SetObjectValue("PIN_Date_" + calc.FieldCode, new DateFormatter(act.StartTime, sFormat, null));

                                }
                            }
                            break;

                        case JDFieldGroup.CRA:
                            if(Objs == null)
                            {
                                // A null Objs blanks the CRA_ fields without using the selector.
                                LoadValueCorpoActor(null, "CRA_");
                            }
                            else if(Objs.Length > 0 && Objs[0] is CorpoActor)
                            {
                                CorpoActor cra = Objs[0] as CorpoActor;
                                LoadValueCorpoActor(cra, "CRA_");
                                if(group.StartsWith("CRA-"))
                                {
                                    // As with WRK, a group such as "CRA-2" also fills the "CRA-2_"
                                    // copy.
                                    LoadValueCorpoActor(cra, group + "_");
                                }

                                // A corporate actor also fills the role-specific groups it
                                // qualifies for. These are independent checks, so one actor can
                                // fill SHR, DIR and ADM together.
                                if(BTCorpoActor.IsShareholder(cra))
                                    ForceValue("SHR", cra);
                                // Each nested ForceValue call runs with includePER true, so PER is
                                // refilled with this same actor by each role that applies.
                                if(BTCorpoActor.IsOfficer(cra))
                                    ForceValue("DIR", cra);
                                if(BTCorpoActor.IsDirector(cra))
                                    ForceValue("ADM", cra);
                            }
                            break;

                        case JDFieldGroup.IRI:
                            if(Objs == null)
                            {
                                LoadValueIRI(null);
                            }
                            else if(Objs.Length > 0 && Objs[0] is IndividualsRegisterItemData)
                            {
                                // IRI and MCT are filled only through ForceValue, since LoadValue
                                // has no case for them.
                                LoadValueIRI((IndividualsRegisterItemData)Objs[0]);
                            }
                            break;

                        case JDFieldGroup.MCT:
                            if(Objs == null)
                            {
                                LoadValueMCT(null);
                            }
                            else if(Objs.Length > 0 && Objs[0] is CustomMatterMetaDataTableRow)
                            {
                                LoadValueMCT((CustomMatterMetaDataTableRow)Objs[0]);
                            }
                            break;

                    }
                }
            }
        }

        /// <summary>
        /// Sends each object to the group that matches its runtime type, in the order tested below.
        /// Objects of other types, and corporate actors with none of the three roles, are skipped.
        /// </summary>
        public string ForceValues(params object[] Objs)
        {
            // The returned group is the one of the last object. It is not a list of every group
            // forced.
            string sGroup = "";
            using(OverrideCurrentUICulture oc = new OverrideCurrentUICulture(FieldCulture))
            {
                // Objects are forced in the order given, so a later object for the same group
                // replaces an earlier one.
                foreach(var x in Objs)
                {
                    // The group is reset for every object, so an unmatched object never reuses the
                    // previous object's group.
                    sGroup = "";
                    if(x is Matter)
                    {
                        sGroup = JDFieldGroup.MAT.ToString();
                    }
                    else if(x is Actor)
                    {
                        sGroup = JDFieldGroup.PER.ToString();
                    }
                    else if(x is ClientBO)
                    {
                        sGroup = JDFieldGroup.CLI.ToString();
                    }
                    else if(x is CorporationInfo)
                    {
                        sGroup = JDFieldGroup.CRP.ToString();
                    }
                    else if(x is CorpoActor)
                    {
                        // Directors map to ADM and officers to DIR. The checks run in that order,
                        // so an actor who is both is forced only as ADM.
                        if(BTCorpoActor.IsDirector(x.CastTo<CorpoActor>()))
                        {
                            sGroup = JDFieldGroup.ADM.ToString();
                        }
                        else if(BTCorpoActor.IsOfficer(x.CastTo<CorpoActor>()))
                        {
                            sGroup = JDFieldGroup.DIR.ToString();
                        }
                        else if(BTCorpoActor.IsShareholder(x.CastTo<CorpoActor>()))
                        {
                            sGroup = JDFieldGroup.SHR.ToString();
                        }
                    }
                    else if(x is ShareTransaction)
                    {
                        sGroup = JDFieldGroup.SHT.ToString();
                    }
                    else if(x is Planning)
                    {
                        sGroup = JDFieldGroup.PIN.ToString();
                    }

                    // The nested ForceValue sets its own culture override inside this one.
                    if(!string.IsNullOrEmpty(sGroup))
                        ForceValue(sGroup, x);
                }
            }

            // Only the group of the last object is returned, or an empty string when it matched no group.
            return sGroup;
        }
        #endregion

        /// <summary>
        /// Lazy loader behind GetValue. Each group is filled at most once until it is cleared. The
        /// only exception is MAT read with a selected registry, which reloads on every such read.
        /// </summary>
        public void LoadValue(string group, JDFieldOption fieldOption = null)
        {
            JDFieldGroup fggry = JDFieldHelper.GroupAsEnum(group);
            // For example, MAT already loaded and read with SelectedRegistry "bu" reloads, while a
            // plain MAT read is skipped. None never loads.
            if(fggry != JDFieldGroup.None && (!IsLoaded(fggry) || (fggry == JDFieldGroup.MAT && fieldOption != null && !string.IsNullOrEmpty(fieldOption.SelectedRegistry))))
            {
                // The group is marked as loaded before it is filled. Loaders that read their own
                // fields back through GetStringValue (for example LWC_Occupation) therefore do not
                // trigger a second load of the same group.
                SetLoaded(fggry);

                // Groups that have no case here, such as PIN, IRI, MCT and the block groups, are
                // marked as loaded without writing any value.
                switch(JDFieldHelper.GroupAsEnum(group))
                {
                    case JDFieldGroup.USR:
                        LoadValueUSR();
                        break;
                    case JDFieldGroup.GEN:
                        LoadValueGEN();
                        break;
                    case JDFieldGroup.OFF:
                        LoadValueOFF();
                        break;
                    case JDFieldGroup.CLI:
                        LoadValueCLI();
                        break;
                    case JDFieldGroup.CLC:
                        LoadValueCLC();
                        break;
                    case JDFieldGroup.MAT:
                        // Only MAT receives the field option, which it uses for the registry
                        // choice.
                        LoadValueMAT(fieldOption);
                        break;
                    case JDFieldGroup.AVP:
                        LoadValueAVP();
                        break;
                    case JDFieldGroup.PER:
                        LoadValuePER();
                        break;
                    case JDFieldGroup.PRS:
                        LoadValuePRS();
                        break;
                    case JDFieldGroup.PRC:
                        LoadValuePRC();
                        break;
                    case JDFieldGroup.LWC:
                        LoadValueLWC();
                        break;
                    case JDFieldGroup.LWM:
                        LoadValueLWM();
                        break;
                    case JDFieldGroup.WRK:
                        LoadValueWRK();
                        break;
                    case JDFieldGroup.WKA:
                        LoadValueWKA();
                        break;
                    case JDFieldGroup.WKC:
                        LoadValueWKC();
                        break;
                    case JDFieldGroup.CRP:
                        LoadValueCRP();
                        break;
                    case JDFieldGroup.ADM:
                        LoadValueADM();
                        break;
                    case JDFieldGroup.DIR:
                        LoadValueDIR();
                        break;
                    case JDFieldGroup.SHR:
                        LoadValueSHR();
                        break;
                    case JDFieldGroup.SHT:
                        LoadValueSHT();
                        break;
                    case JDFieldGroup.SHG:
                        LoadValueSHG();
                        break;
                    case JDFieldGroup.SHL:
                        LoadValueSHL();
                        break;
                    case JDFieldGroup.CRA:
                        LoadValueCRA();
                        break;
                    case JDFieldGroup.RST:
                        LoadValueRST();
                        break;
                }
            }
        }

        /// <summary>
        /// Adds one field per content item of the three block types. The item itself is stored as
        /// the ObjectValue, so GetValue returns it unchanged unless it is a formatter.
        /// </summary>
        public void EnumerateBlocField()
        {
            // Content is looked up through the context, so this method needs a non-null Context.
            var cb = ContentBaseCollection.GetContentOfTypes(Context, ContentType.Doc, ContentType.Text, ContentType.Group);
            foreach(ContentBase item in cb)
            {
                JDField field = null;

                switch(item.ElemType)
                {
                    case ContentType.Doc:
                    case ContentType.Text:
                    case ContentType.Group:
                        field = new JDField();
                        field.Code = item.FieldCode;
                        field.Description = item.Description;
                        // Storing the object rather than text makes a later SetObjectValue or
                        // SetValue on the same code replace the content item.
                        field.ObjectValue = item;
                        break;
                    default:
                        continue;
                }

                // Items are keyed by their field code, so two items with the same code leave only
                // the last one.
                if(field != null)
                    Fields[field.Code] = field;
            }

            // Marking the three block groups keeps LoadValue from ever trying to load them; their
            // values come only from this method.
            SetLoaded(JDFieldGroup.BDO);
            SetLoaded(JDFieldGroup.BGR);
            SetLoaded(JDFieldGroup.BTX);
        }
        #endregion

        #region ACTOR
        /// <summary>
        /// Writes the standard person fields under a prefix: name, gender agreement, office,
        /// contact formatters, id, language, occupation, respondent and classifications. A null
        /// actor writes nothing unless the prefix is an indexed copy.
        /// </summary>
        private void LoadValueActor(Actor actor, string prefixe)
        {
            // Prefixes carrying a "-" are indexed copies. They are blanked first so that fields
            // the new actor lacks do not show the previous actor's values.
            if (prefixe.Contains("-"))
            {
                ClearValueActor(prefixe);  
            }

            // For a null actor with a prefix like "PER_", earlier values stay as they are. Callers
            // that need them blank call ClearValueActor or ClearValue first.
            if (actor != null)
            {
                // The name is a formatter, so its final text depends on the field option passed to
                // GetValue.
                SetObjectValue(prefixe + "Name", new ActorNameFormatter(actor, GetActorLang()));
                // Office is blanked first, so a physical actor with no company ends with "".
                SetValue(prefixe + "Office", "");

                if (actor is PhysicalActor)
                {
                    var pa = (PhysicalActor)actor;
                    // The "_GN_" part is joined with exactly one underscore whether the prefix
                    // ends with "_" or not. For example "CLI_Respondent" gives
                    // "CLI_Respondent_GN_Sexe" and "PER_" gives "PER_GN_Sexe".
                    SetValue(prefixe + (prefixe.EndsWith("_") ? "" : "_") + "GN_Sexe", FormatGN(pa.Gender));
                    if (pa.Company != null)
                        SetValue(prefixe + "Office", pa.Company.Name);

                    // A marital status is written through its ToString, and a missing one as "".
                    SetValue(prefixe + "MaritalStatus", pa.MaritalStatus != null ? "" + pa.MaritalStatus : "");

                    if (pa.Spouse != null)
                    {
                        SetObjectValue(prefixe + "SpouseName", new ActorNameFormatter(pa.Spouse, GetActorLang()));
                    }

                }
                else
                {
                    // Non-physical actors are always given feminine singular agreement.
                    SetValue(prefixe + (prefixe.EndsWith("_") ? "" : "_") + "GN_Sexe", FormatGN(Gender.Female));
                    SetValue(prefixe + "Office", "");
                }
                // Start is used as the birth date, and for a moral actor this is its start date.
                // The empty format defers the pattern to the formatter.
                SetObjectValue(prefixe + "BirthDate", new DateFormatter(actor.Start, "", null));

                // No specific address is passed here, unlike IRI_Address and the bank and
                // accountant fields, which name one.
                SetObjectValue(prefixe + "Address", new ActorAddressFormatter(actor, null));
                SetObjectValue(prefixe + "Phone", new ActorPhoneFormatter(actor));
                SetObjectValue(prefixe + "Email", new ActorEmailFormatter(actor));

                // Phone, email and id are formatters too, so GetValue shapes them through the
                // field option.
                SetObjectValue(prefixe + "Id", new ActorIdFormatter(actor));

                // An actor with no language writes "".
                SetValue(prefixe + "Langue", actor.Language != null ? actor.Language.Name : "");

                // When the actor has no occupation classification, Occupation is not written, and
                // a value from an earlier load stays.
                var cii = actor.Classifications.FirstOrDefault(x => x.ClassificationItem.Definition.SystemId == ClassificationSystemIds.Occupations);
                if(cii != null)
                {
                    SetValue(prefixe + "Occupation", cii.ClassificationItem.Value);
                }
                
                // Only the first contact whose role id is 11 is used. LoadValueCLC inserts a
                // contact with that role so that the client matter's respondent is found here.
                Contact respondant = actor.Contacts.FirstOrDefault(x => x.Role != null && x.Role.SystemId == 11);
                
                if(respondant != null)
                {
                    Actor respActor = respondant.Actor;
                    if(respActor != null)
                    {
                        SetObjectValue(prefixe + "RespondantName", new ActorNameFormatter(respActor, GetActorLang()));
                    }
                }

                // The selector gets every classification of the actor, so one field can serve any
                // classification through the field option.
                SetObjectValue(prefixe + "PerCI", new ClassificationSelector(actor.Classifications));
            }
        }

        /// <summary>
        /// Language code for name formatters. It is "fr" or "en" from IsFrench unless the matter
        /// has a language, whose code is then returned unchanged.
        /// </summary>
        private string GetActorLang()
        {
            string lang = IsFrench ? "fr" : "en";
            // The matter's language overrides IsFrench for names, so names follow the matter
            // language even when the UI culture is different.
            if(MatterRef != null && MatterRef.Language != null)
            {
                lang= MatterRef.Language.Code;
            }
            return lang;
        }

        /// <summary>
        /// Fields that are not listed here (MaritalStatus, SpouseName, PerCI) keep their previous
        /// values when the actor is cleared.
        /// </summary>
        private void ClearValueActor(string prefixe)
        {
            // SetValue drops any formatter object, so these fields read "" afterwards, even when
            // they held formatters.
            SetValue(prefixe + "Name", "");
            SetValue(prefixe + "Office", "");
            SetValue(prefixe + "Address", "");
            SetValue(prefixe + "BirthDate", "");
            SetValue(prefixe + "Phone", "");
            SetValue(prefixe + "Email", "");
            SetValue(prefixe + "Id", "");
            // The agreement code uses the same one-underscore join as LoadValueActor, so this
            // blanks the key that method wrote.
            SetValue(prefixe + (prefixe.EndsWith("_") ? "" : "_") + "GN_Sexe", "");
            SetValue(prefixe + "Langue", "");
            SetValue(prefixe + "Occupation", "");
            SetValue(prefixe + "RespondantName", "");
        }
        #endregion

        #region Contact
        /// <summary>
        /// Chooses which client contact CLC_ codes read. It is built by LoadValueCLC and dropped
        /// when there is no matter or no client.
        /// </summary>
        ContactSelector m_SelectClientContact = null;
        public ContactSelector SelectClientContact
        {
            get
            {
                return m_SelectClientContact;
            }
            set
            {
                m_SelectClientContact = value;
            }
        }

        /// <summary>
        /// Chooses which contact PRC_ codes read. LoadValuePRC builds it from the actor whose
        /// contacts it lists.
        /// </summary>
        ContactSelector m_SelectPERContact = null;
        public ContactSelector SelectPERContact
        {
            get
            {
                return m_SelectPERContact;
            }
            set
            {
                m_SelectPERContact = value;
            }
        }

        /// <summary>
        /// Fills CLC_ from the matter client's contacts, with the client matter's respondent placed
        /// first when there is one.
        /// </summary>
        private void LoadValueCLC()
        {
            Contact cnt = null;
            if(MatterRef != null)
            {
                // GetClient picks the client intervenor. Without one, the selector is dropped and
                // CLC_ is blanked.
                Intervenor client = BTIntervenor.GetClient(MatterRef);
                if(client != null)
                {
                    // The copy lets the respondent be inserted without changing the actor's own
                    // contact list.
                    List<Contact> cnts = new List<Contact>(client.Actor.Contacts);
                    ClientMatter cm = BTClient.GetOrCreateClientMatter(client.ActorId, Context);
                    if(cm != null)
                    {
                        // The client's respondent from the client matter is put first in the list,
                        // under the same contact role id that LoadValueActor looks for. It
                        // therefore becomes the default CLC_ contact.
                        var resp = cm.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.ClientRespondant));
                        if(resp != null)
                        {
                            // The contact exists only in memory, with id 0, and is built just to
                            // carry the respondent's actor and role.
                            Contact c = new Contact(0, Context);
                            c.Actor = resp.Actor;
                            c.Role = LocalizableStringManager.Instance.GetLocalizableString("contact_role", 11, Context);
                            cnts.Insert(0, c);
                        }
                    }

                    // An existing selector is kept, so a choice the user already made survives a
                    // reload of the group.
                    if(m_SelectClientContact == null)
                        m_SelectClientContact = new ContactSelector(cnts, this, "CLC_");

                    // The default CLC_ contact is the first in the list, which is the respondent
                    // when one was inserted.
                    cnt = cnts.FirstOrDefault();
                }
                else
                {
                    // With no client, CLC_ codes are no longer remapped, and the fields are
                    // blanked below.
                    m_SelectClientContact = null;
                }
            }
            else
            {
                m_SelectClientContact = null;
            }

            // A null contact blanks the actor fields and the role.
            LoadValueContact(cnt, "CLC_");
        }

        /// <summary>
        /// Fills PRC_ from a given actor's contacts. With none given, it falls back to the matter
        /// client, or else the first non-reference intervenor.
        /// </summary>
        private void LoadValuePRC(Actor actor = null)
        {
            Contact cnt = null;

            if(actor == null && MatterRef != null)
            {
                // The selector is reset only when falling back to the matter client, because it
                // must then list the contacts of a different actor.
                m_SelectPERContact = null;

                Intervenor client = BTIntervenor.GetClient(MatterRef);
                // The first non-reference intervenor is used when the matter has no client.
                if(client == null)
                    client = MatterRef.Intervenors.FirstOrDefault(x => !x.IsReferencePersons);

                if(client != null)
                {
                    actor = client.Actor;
                }
            }

            // Without an actor, both through a null argument and no matter, PRC_ is blanked below.
            if(actor != null)
            {
                // An existing selector is kept. ForceValue nulls it first so that a forced actor
                // gets a selector over its own contacts.
                if(m_SelectPERContact == null)
                    m_SelectPERContact = new ContactSelector(actor.Contacts.ToList(), this, "PRC_");

                // The first contact is the default until the selector maps a PRC_ code to another
                // one.
                cnt = actor.Contacts.FirstOrDefault();
            }

            LoadValueContact(cnt, "PRC_");
        }

        /// <summary>
        /// Shared by CLC, PRC and WKC and by the contact selectors. It writes the contact's actor
        /// under the prefix plus its role.
        /// </summary>
        internal void LoadValueContact(Contact contact, string prefixe)
        {
            if(contact != null)
            {
                LoadValueActor(contact.Actor, prefixe);

                // A contact without a role writes "".
                SetValue(prefixe + "Role", contact.Role != null ? contact.Role.Value : "");

            }
            else
            {
                // Both the person fields and the role are blanked, so no value from an earlier
                // contact remains.
                ClearValueActor(prefixe);

                SetValue(prefixe + "Role", "");
            }
        }
        #endregion

        #region User
        /// <summary>
        /// Fills USR_ from the logged-in user. With no login, no user or no linked actor, the USR_
        /// values are left unchanged.
        /// </summary>
        private void LoadValueUSR()
        {
            int userLoginId = Context.CurrentLoginId;
            if(userLoginId > 0)
            {
                // The login record supplies the user code even when it has no linked actor.
                UserLogin userlogin = Singleton<UserLoginCreator>.Instance.Create(userLoginId, Context);
                if(userlogin != null)
                {
                    SetValue("USR_Code", userlogin.UserCode);
                    if(userlogin.ActorId > 0)
                    {
                        Actor actor = Singleton<ActorCreator>.Instance.Create(userlogin.ActorId, Context);
                        if(actor != null)
                        {
                            // The initial is written before LoadValueActor, which writes other
                            // keys, so the order does not matter here.
                            SetValue("USR_Initial", JDFieldHelper.GetInitial(actor));
                            LoadValueActor(actor, "USR_");
                        }
                    }
                }
            }
        }
        #endregion

        #region General
        /// <summary>
        /// Fills GEN with the current date and time and the office city. The values stay until GEN
        /// is cleared, which happens when IsFrench changes.
        /// </summary>
        private void LoadValueGEN()
        {
            // The moment of loading is captured, so GEN_Date keeps the time of the first read, not
            // the time of each read.
            DateTime dt = DateTime.Now;

            SetObjectValue("GEN_Date", new DateFormatter(dt, "", null));

            Actor actor = BureauActorRef;

            // The city comes from the first North American address. Because BureauActorRef moved
            // the office's chosen address to the front, that address wins when it is North
            // American.
            if(actor != null && actor.Addresses.Any(x=> x is NorthAmericanAddress)) 
            {
                NorthAmericanAddress naa = actor.Addresses.First(x => x is NorthAmericanAddress) as NorthAmericanAddress;
                SetValue("GEN_City", naa.City); 
            }
            else
            {
                SetValue("GEN_City", "");
            }

        }
        #endregion

        #region Bureau
        /// <summary>
        /// Fills OFF_ from the office actor and from its office info: district, code references,
        /// identifier and formatters for the chosen address, phone, email and fax.
        /// </summary>
        private void LoadValueOFF()
        {
            Actor bureau = BureauActorRef;
            // Only an office actor of physical type is formatted as a person by the office
            // formatters below.
            bool isPersonnne_OFF = bureau != null && bureau.Type == ActorType.Physical;
            // The office actor may be the empty moral actor created when no office info exists,
            // and its fields then stay mostly blank.
            LoadValueActor(bureau, "OFF_");

            // The office info is looked up again by the same rule as BureauActorRef, because its
            // metadata and references are read directly.
            InfoBureau infoBureauRef = null;

            if(MatterRef != null)
            {
                if(MatterRef.InfoBureauId > 0)
                    infoBureauRef = Singleton<InfoBureauCreator>.Instance.Create(MatterRef.InfoBureauId, Context);
            }

            if(infoBureauRef == null)
                infoBureauRef = BTInfoBureau.GetDefaultInfoBureau(Context);


            if(infoBureauRef != null)
            {
                InfoBureauMetaData meta = infoBureauRef.InfoBureauMetaData;
                if(meta != null)
                {
                    if(!string.IsNullOrEmpty(meta.JudicialDistrictCode))
                    {
                        // The district is matched on its code, ignoring letter case, and the first
                        // match supplies OFF_District.
                        JudicialDistrictCollection col = new JudicialDistrictCollection(Context);
                        if(col.Load(new Criterion(MatterEntity.JudicialDistrict, JudicialDistrictAttributes.JudicialDistrictCode, meta.JudicialDistrictCode, Criterion.Operators.EqualIgnoreCase)) == Status.OK)
                        {
                            string sLang = IsFrench ? "fr" : "en";
                            var jd = col.First();
                            if(jd != null)
                                SetValue("OFF_District", jd.Name);
                        }
                    }
                    SetValue("OFF_CodeCivil", meta.CodeCivil);
                    SetValue("OFF_CodePenal", meta.CodePenal);
                }

                // Office identifier, code references and formatters are written only when office
                // info exists.
                SetValue("OFF_Identifiant", infoBureauRef.Identifiant);

                // Each formatter receives the physical-person flag computed above.
                SetObjectValue("OFF_AddressRef", new AddressFormatter(infoBureauRef.AddressRef, isPersonnne_OFF));
                SetObjectValue("OFF_PhoneRef", new PhoneFormatter(infoBureauRef.PhoneRef, isPersonnne_OFF));
                SetObjectValue("OFF_EmailRef", new EmailFormatter(infoBureauRef.EmailRef, isPersonnne_OFF));
                SetObjectValue("OFF_FaxRef", new PhoneFormatter(infoBureauRef.FaxRef, isPersonnne_OFF));
            }
        }
        #endregion

        #region Client
        /// <summary>
        /// Chooses which representative CLI_WKA_ codes read. It is built once from the client
        /// intervenor and kept across reloads.
        /// </summary>
        CliRepSelector m_SelectCLIRep = null;
        public CliRepSelector SelectCLIRep
        {
            get
            {
                return m_SelectCLIRep;
            }
            set
            {
                m_SelectCLIRep = value;
            }
        }
        /// <summary>
        /// Fills CLI_ from the matter client and CLI_WKA_ from its representative, which may be
        /// built in memory. It then adds the client number, address, emails and respondent from the
        /// client record.
        /// </summary>
        private void LoadValueCLI()
        {
            Intervenor interv = null;
            IntervenorRelation repRelation = null;
            //Load value from Matter client
            if(MatterRef != null)
            {
                // The client intervenor returned here is also the one given to the in-memory
                // relation below.
                interv = BTIntervenor.GetClient(MatterRef);
                if(interv != null)
                {
                    // The entry for the same actor that has a non-reference role is preferred.
                    // Otherwise the representative relation would be looked up on the
                    // reference-person entry.
                    Intervenor cli = MatterRef.Intervenors.FirstOrDefault(x => x.ActorId == interv.ActorId && x.Classifications.Any(y => !BTIntervenor.IsIntervenorReferencePersonRole(y.ClassificationItem, MatterRef.MatterTypeSystemId)));
                    if(cli == null)
                        cli = interv;
                    
                    // The selector is built from the preferred entry, so it lists that entry's
                    // relations.
                    if(SelectCLIRep == null)
                        SelectCLIRep = new CliRepSelector(cli, this);

                    // Only a relation classified as "represents" is taken at this point. Any other
                    // relation is ignored.
                    repRelation = cli.Relations.FirstOrDefault(x => x.Classifications.Any(y => y.ClassificationItem.SystemId == IntervenorRelationSystemIds.Represents));

                    // With no "represents" relation, one is built in memory with the matter
                    // responsible as representative and the matter number as reference, so
                    // CLI_WKA_ still has a value.
                    if(repRelation == null) {
                        ClassificationDef repDef = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.IntervenorRelations);
                        Intervenor resp = MatterRef.Intervenors.FirstOrDefault(x => x.Classifications.Any(y => y.ClassificationItem.SystemId == IntervenorRoleSystemIds.MatterResponsible));
                        if(repDef != null && resp != null)
                        {
                            repRelation = new IntervenorRelation(Context);
                            // The built relation points to the client from GetClient, not to the
                            // preferred entry chosen above.
                            repRelation.Intervenor = interv;
                            repRelation.RelatedTo = resp.Actor;
                            var ci = BTClassification.Find(repDef, x => x.SystemId == IntervenorRelationSystemIds.Represents);
                            // When the "represents" item is not found in the definition, the
                            // relation id is 0.
                            repRelation.RelationId = ci != null ? ci.Id : 0;
                            // The reference becomes the matter number, so CLI_WKA_Ref shows the
                            // file number.
                            repRelation.ReferenceNumber = MatterRef.Number;
                        }
                    }
                }
            }

            // A null client blanks CLI_ and, through the next call, the representative's person
            // fields.
            LoadValueInvervenor(interv, "CLI_");
            LoadValueInvervenorRep(repRelation, "CLI_WKA_");

            if(interv != null)
            {
                // A client record is needed for the number, corresponding address, emails and
                // respondent. Without one, these fields keep their previous values.
                ClientBO client = BTActor.GetClientBO(interv.Actor);
                if(client != null)
                {
                    bool isPersonnne_CLI = interv.Actor.Type == ActorType.Physical;
                    SetValue("CLI_Number", client.Number);
                    SetObjectValue("CLI_CorrespondingAddressRef", new AddressFormatter(client.CorrespondingAddressRef, isPersonnne_CLI));
                    // Only the actor's emails whose ids are listed on the client record are
                    // passed. A null id list passes null to the formatter.
                    SetObjectValue("CLI_EmailsRef", new EmailFormatter(client.EmailIds != null ? interv.Actor.Emails.Where(x => client.EmailIds.Contains(x.Id)) : null,isPersonnne_CLI));

                    // The respondent is written under "CLI_Respondent". A null actor from the
                    // creator writes nothing for that prefix.
                    if(client.RespondentId.HasValue)
                    {
                        Actor respondent = Singleton<ActorCreator>.Instance.Create(client.RespondentId.Value, Context);
                        // The respondent fields use a prefix without a trailing underscore, so
                        // they become "CLI_RespondentName" and similar.
                        LoadValueActor(respondent, "CLI_Respondent");
                    }
                }
            }
        }
        /// <summary>
        /// Forced path for a given client record. It writes no representative, and it also fills
        /// PER with the client's actor.
        /// </summary>
        private void LoadValueCLI(ClientBO client)
        {
            if(client != null)
            {
                // The physical-person flag drives the address and email formatters, as in the
                // matter path.
                bool isPersonnne_CLI = client.Actor.Type == ActorType.Physical;
                LoadValueActor(client.Actor, "CLI_");
                SetValue("CLI_Number", client.Number);
                SetObjectValue("CLI_CorrespondingAddressRef", new AddressFormatter(client.CorrespondingAddressRef, isPersonnne_CLI));
                SetObjectValue("CLI_EmailsRef", new EmailFormatter(client.EmailIds != null ? client.Actor.Emails.Where(x => client.EmailIds.Contains(x.Id)) : null, isPersonnne_CLI));

                if(client.RespondentId.HasValue)
                {
                    Actor respondent = Singleton<ActorCreator>.Instance.Create(client.RespondentId.Value, Context);
                    LoadValueActor(respondent, "CLI_Respondent");
                }

                //CLI_ provided PER_ with same values
                SetLoaded(JDFieldGroup.PER);
                // With a non-null actor, LoadValuePER writes only the person fields, without
                // PER_Status or PER_Ref.
                LoadValuePER(client.Actor);
            }
        }

        #endregion

        #region Matter
        /// <summary>
        /// Fills MAT_ from the matter: dates, number, description, notes, type, custom data, client
        /// agreement and status, court, district, registry, jurisdiction and the metadata of each
        /// matter type.
        /// </summary>
        private void LoadValueMAT(JDFieldOption fieldOption = null)
        {
            // The group stays marked as loaded while its values are reset, because LoadValue has
            // just marked it.
            ClearValue(JDFieldGroup.MAT, false);
            if(MatterRef != null)
            {
                // Start and End become the opened and closed dates. The empty format defers the
                // pattern to the formatter.
                SetObjectValue("MAT_OpenedDate", new DateFormatter(MatterRef.Start, "", null));
                SetObjectValue("MAT_ClosedDate", new DateFormatter(MatterRef.End, "", null));
                

                SetValue("MAT_Number", MatterRef.Number);
                SetValue("MAT_Description", MatterRef.Description);

                // Notes are joined with the platform newline, so a matter with two notes gives two
                // lines.
                SetValue("MAT_Note", string.Join(Environment.NewLine, MatterRef.Notes.Select(x => x.Value).ToArray()));

                // With no matter type, MAT_Type is not written after the clear above and reads "".
                if(MatterRef.MatterTypeRef != null)
                {
                    SetValue("MAT_Type", MatterRef.MatterTypeRef.ToString());
                }

                SetValue("MAT_JM_Number", MatterRef.JurisMandatId);

                // The classification selector covers every matter classification, and the field
                // option picks one.
                SetObjectValue("MAT_MatCI", new ClassificationSelector(MatterRef.Classifications));
                // ToDictionary throws if two definitions or two values share a key. A null list on
                // either side passes null to the selector.
                SetObjectValue("MAT_Perso", new MatterCustomSelector(Context, MatterRef.MatterTypeRef?.MatterTypeDef?.CustomMetaDataDefSections?.SelectMany(x => x.CustomMetaDataDefs).ToDictionary(x => x.Key), MatterRef.CustomMetaData?.CustomMatterMetaDataKeyValues?.ToDictionary(x => x.Key)));

                Intervenor client = BTIntervenor.GetClient(MatterRef);

                if(client != null)
                {
                    // A moral client gives "FS", the same as FormatGN for a non-physical actor
                    // elsewhere.
                    if(client.Actor is PhysicalActor)
                        SetValue("MAT_GN_Status", FormatGN(((PhysicalActor)client.Actor).Gender));
                    else
                        SetValue("MAT_GN_Status", FormatGN(Gender.Female));

                    // The client's non-reference entry supplies the status. With none, MAT_Status
                    // stays blank.
                    var intervMat = MatterRef.Intervenors.FirstOrDefault(x => x.ActorId == client.ActorId && !x.IsReferencePersons);
                    if(intervMat != null)
                    {
                        SetValue("MAT_Status", intervMat.Classifications.First(x => !BTIntervenor.IsIntervenorReferencePersonRole(x.ClassificationItem, MatterRef.MatterTypeSystemId)).ClassificationItem.Value);
                    }
                }

                // The court number is written even when empty, and only a non-empty number drives
                // the district lookup.
                string civilCourtNumber = BTMatter.GetMatterCourtNumber(MatterRef);
                SetValue("MAT_CivilCour", civilCourtNumber);

                Jurisdiction juridictionRef = null;
                JudicialDistrict districtRef = null;

                //Matter registry
                //CourtNumber
                if(!string.IsNullOrEmpty(civilCourtNumber))
                {
                    // The jurisdiction is looked up only when the district from the same court
                    // number was found.
                    JCQuebecPartialCourtNumber courtNumber = new JCQuebecPartialCourtNumber(civilCourtNumber);
                    districtRef = BTJudicialDistrict.GetFromQCCourtNumber(courtNumber, Context, IsFrench ? "fr" : "en");
                    if(districtRef != null)
                        juridictionRef = BTJurisdiction.GetFromQCCourtNumber(courtNumber, Context, IsFrench ? "fr" : "en");
                }

                // The corporation's judicial district takes precedence over the one derived from
                // the court number. The jurisdiction still comes from the court number only.
                if(CorpoRef != null)
                {
                    if(CorpoRef.JudicialDistrict != null)
                    {
                        districtRef = CorpoRef.JudicialDistrict;
                    }
                }

                // The district may come from the corporation even when there is no court number.
                if(districtRef != null && districtRef.Name != null)
                {
                    string[] sRepl = new string[] { "District of", "District de" };
                    //Format
                    //District of Montreal
                    //District de Montreal
                    string districtCode = districtRef.Name.Value.Replace(sRepl, "").Trim();

                    SetValue("MAT_District", districtCode);
                    SetValue("MAT_DistrictOf", districtRef.Name.Value);

                    CourthouseCollection ch = new CourthouseCollection(Context);
                    // The first courthouse of the district supplies the registry name and address.
                    ch.Load(new Criterion(MatterEntity.Courthouse, CourthouseAttributes.DistrictId, districtRef.Id, Criterion.Operators.Equal));
                    // With no courthouse, the registry name and address are left out, after the
                    // clear above blanked them.
                    var c = ch.FirstOrDefault();
                    if(c != null)
                    {
                        // Only a North American address of the courthouse actor is used for the
                        // registry address.
                        var ad = c.Actor.Addresses.FirstOrDefault(x=>x is NorthAmericanAddress);
                        if(ad != null)
                        {
                            // The formatter gets the address alone, with no actor.
                            SetObjectValue("MAT_RegistryAddress", new ActorAddressFormatter(null, ad as NorthAmericanAddress));
                        }
                        SetValue("MAT_RegistryName", c.Actor.DisplayName);
                    }
                }
                else
                {
                    // Without a district, all four district and registry fields are set to ""
                    // explicitly, which also drops any formatter left on MAT_RegistryAddress.
                    SetValue("MAT_District", "");
                    SetValue("MAT_DistrictOf", "");
                    SetValue("MAT_RegistryAddress", "");
                    SetValue("MAT_RegistryName", "");

                }

                // With a jurisdiction, the chamber is written only when set, and the court name
                // comes from the jurisdiction.
                if(juridictionRef != null)
                {
                    if(juridictionRef.Chamber != null)
                    {
                        SetValue("MAT_JurisdictionChamber", juridictionRef.Chamber.Value);
                    }
                    SetValue("MAT_JurisdictionCourt", juridictionRef.CourtName);


                }
                else
                {
                    // Without a jurisdiction, the chamber is blanked.
                    SetValue("MAT_JurisdictionChamber", string.Empty);
                    // Without a jurisdiction derived from the court number, the court name is
                    // taken from the matter itself.
                    SetValue("MAT_JurisdictionCourt", BTMatter.GetMatterCourtName(MatterRef));

                }

                //MetaData
                if(MatterRef.MatterTypeMetaData != null && MatterRef.MatterTypeMetaData.MetaDataObject != null)
                {
                    //Civil
                    if((MatterRef.MatterTypeSystemId == 1 || MatterRef.MatterTypeSystemId == 15 || MatterRef.MatterTypeSystemId == 21)
                        && MatterRef.MatterTypeMetaData.MetaDataObject is CivilMatterBaseMetaData)
                    {
                        // Each metadata block needs both the matching system id and the matching
                        // metadata type. A mismatch writes nothing, and the blocks are independent
                        // checks.
                        CivilMatterBaseMetaData civ = MatterRef.MatterTypeMetaData.MetaDataObject as CivilMatterBaseMetaData;

                        SetObjectValue("MAT_JURSignificationDate", new DateFormatter(civ.SignificationDate, "", null));
                        SetObjectValue("MAT_JURPrescriptionDate", new DateFormatter(civ.PrescriptionDate, "", null));
                        SetObjectValue("MAT_JUREventDate", new DateFormatter(civ.EventDate, "", null));
                        SetObjectValue("MAT_JURReceptionDate", new DateFormatter(civ.ReceptionDate, "", null));
                        SetObjectValue("MAT_JURAppealDate", new DateFormatter(civ.AppealDate, "", null));
                        SetValue("MAT_JUREventLocation", civ.EventLocation);
                        // Amounts use "0.00", so 1500 prints as "1500.00".
                        SetObjectValue("MAT_JURAppealMnt", new AmountFormatter(civ.AppealAmount, "0.00", null));
                        SetObjectValue("MAT_JURSettlementMnt", new AmountFormatter(civ.SettlementAmount, "0.00", null));
                    }

                    //Family
                    if(MatterRef.MatterTypeSystemId == 2 && MatterRef.MatterTypeMetaData.MetaDataObject is FamilyMatterBaseMetaData)
                    {
                        // The family block writes the wedding and divorce dates in addition to the
                        // shared signification and prescription dates.
                        FamilyMatterBaseMetaData fam = MatterRef.MatterTypeMetaData.MetaDataObject as FamilyMatterBaseMetaData;

                        SetObjectValue("MAT_JURSignificationDate", new DateFormatter(fam.SignificationDate, "", null));
                        SetObjectValue("MAT_JURPrescriptionDate", new DateFormatter(fam.PrescriptionDate, "", null));
                        SetObjectValue("MAT_JURWeddingDate", new DateFormatter(fam.WeddingDate, "", null));
                        SetObjectValue("MAT_JURDivorceDate", new DateFormatter(fam.DivorceDate, "", null));
                    }

                    //Criminal
                    if(MatterRef.MatterTypeSystemId == 3 && MatterRef.MatterTypeMetaData.MetaDataObject is CriminalMatterBaseMetaData)
                    {
                        // The criminal block has no amounts.
                        CriminalMatterBaseMetaData cr = MatterRef.MatterTypeMetaData.MetaDataObject as CriminalMatterBaseMetaData;
                        
                        SetObjectValue("MAT_JURSignificationDate", new DateFormatter(cr.SignificationDate, "", null));
                        SetObjectValue("MAT_JURPrescriptionDate", new DateFormatter(cr.PrescriptionDate, "", null));
                        SetObjectValue("MAT_JUREventDate", new DateFormatter(cr.EventDate, "", null));
                        SetValue("MAT_JUREventLocation", cr.EventLocation);
                    }

                    //Corporate book
                    if(MatterRef.MatterTypeSystemId == 10 && MatterRef.MatterTypeMetaData.MetaDataObject is CorporateBookMatterBaseMetaData)
                    {
                        // The corporate-book block writes only the register description, and only
                        // when a registry was requested.
                        CorporateBookMatterBaseMetaData book = MatterRef.MatterTypeMetaData.MetaDataObject as CorporateBookMatterBaseMetaData;

                        // A book with no register data writes nothing, even when a registry was
                        // requested.
                        if(book.IndividualsRegisterDatas.Any())
                        {
                            if(fieldOption != null && !string.IsNullOrEmpty(fieldOption.SelectedRegistry))
                            {
                                IndividualsRegisterData iRecord = null;

                                // The registry option "bu" (any letter case) selects register 1;
                                // any other non-empty value selects register 2.
                                if(fieldOption.SelectedRegistry.ToLower() == "bu")
                                {
                                    iRecord = book.IndividualsRegisterDatas.FirstOrDefault(x => x.SystemId == 1);
                                }
                                else
                                {
                                    iRecord = book.IndividualsRegisterDatas.FirstOrDefault(x => x.SystemId == 2);
                                }

                                if(iRecord != null)
                                {
                                    SetValue("MAT_IRIDescription", iRecord.Description);
                                }
                            }
                        }
                    }

                    // The TAQ block shares the appeal date and amount fields with the civil block.
                    if(MatterRef.MatterTypeSystemId == 13 && MatterRef.MatterTypeMetaData.MetaDataObject is TAQMatterBaseMetaData)
                    {
                        TAQMatterBaseMetaData taq = MatterRef.MatterTypeMetaData.MetaDataObject as TAQMatterBaseMetaData;

                        SetObjectValue("MAT_JURAppealDate", new DateFormatter(taq.AppealDate, "", null));
                        SetObjectValue("MAT_JURAppealMnt", new AmountFormatter(taq.AppealAmount, "0.00", null));
                        SetObjectValue("MAT_JURSettlementMnt", new AmountFormatter(taq.SettlementAmount, "0.00", null));

                    }
                }
            }
        }

        #endregion

        #region Partie Adverse
        /// <summary>
        /// Chooses which representative AVP_WKA_ codes read. It is built from the first adverse
        /// party and kept until MatterRef changes.
        /// </summary>
        AvpRepSelector m_SelectAVPRep = null;
        public AvpRepSelector SelectAVPRep
        {
            get
            {
                return m_SelectAVPRep;
            }
            set
            {
                m_SelectAVPRep = value;
            }
        }
        /// <summary>
        /// Fills AVP_ from the matter's first adverse party and AVP_WKA_ from its "represents"
        /// relation, or else from its first relation.
        /// </summary>
        private void LoadValueAVP()
        {
            Intervenor interv = null;
            IntervenorRelation repRelation = null;
            if(MatterRef != null)
            {
                // Only the first adverse party is used by default. Others are reached through the
                // selector.
                interv = MatterRef.Intervenors.FirstOrDefault(x => x.IsAdverseParty);
                if(interv != null)
                {
                    if(m_SelectAVPRep == null)
                        m_SelectAVPRep = new AvpRepSelector(interv, this);

                    // A relation with the "represents" classification is preferred, and with none
                    // the first relation of any kind is used.
                    repRelation = interv.Relations.FirstOrDefault(x => x.Classifications.Any(y => y.ClassificationItem.SystemId == IntervenorRelationSystemIds.Represents));
                    if(repRelation == null)
                    {
                        repRelation = interv.Relations.FirstOrDefault();
                    }
                }
            }
            // With no matter or no adverse party, both prefixes are blanked.
            LoadValueInvervenor(interv, "AVP_");
            LoadValueInvervenorRep(repRelation, "AVP_WKA_");
        }
        #endregion

        #region Person
        /// <summary>
        /// Default PER loader. With no actor given, it uses the matter client, or else the first
        /// non-reference intervenor, and adds that entry's status and reference.
        /// </summary>
        private void LoadValuePER(Actor actor = null)
        {
            Actor act = null;

            // Status and Ref are written only on this fallback path. A given actor writes just the
            // person fields.
            if(actor == null)
            {
                Intervenor client = null;

                if(MatterRef != null)
                {
                    client = BTIntervenor.GetClient(MatterRef);
                    if(client == null)
                        client = MatterRef.Intervenors.FirstOrDefault(x => !x.IsReferencePersons);

                    if(client != null)
                    {
                        act = client.Actor;
                        // These values are written before the person fields, which use other keys,
                        // so the order does not matter.
                        SetValue("PER_Status", client.Role.Value);
                        SetValue("PER_Ref", client.ReferenceNumber);
                    }
                }
            }
            else
            {
                act = actor;
            }
            // A null actor writes nothing here. With no matter, PER keeps whatever values it had.
            LoadValueActor(act, "PER_");
        }
       
        /// <summary>
        /// Default PRS loader: the actor related to the client, or else to the first non-reference
        /// intervenor, through a lawyer relation or else through the first relation. Only person
        /// fields are written.
        /// </summary>
        private void LoadValuePRS(Actor actor = null)
        {
            Actor act = null;

            if(actor == null)
            {
                Intervenor client = null;

                if(MatterRef != null)
                {
                    client = BTIntervenor.GetClient(MatterRef);
                    if(client == null)
                        client = MatterRef.Intervenors.FirstOrDefault(x => !x.IsReferencePersons);

                    if(client != null)
                    {
                        // Here the lawyer classification is searched, unlike CLI and AVP, which
                        // search "represents".
                        IntervenorRelation repRelation = client.Relations.FirstOrDefault(x => x.Classifications.Any(y => y.ClassificationItem.SystemId == IntervenorRelationSystemIds.Lawyer));
                        if(repRelation == null)
                        {
                            repRelation = client.Relations.FirstOrDefault();
                        }

                        if(repRelation != null)
                        {
                            // The related actor becomes PRS, and the relation's reference and
                            // status are not written on this path.
                            act = repRelation.RelatedTo;
                        }
                    }
                       
                }
            }
            else
            {
                act = actor;
            }
            // A null actor writes nothing, so without a relation PRS keeps its previous values.
            LoadValueActor(act, "PRS_");
        }
        #endregion

        #region Email Client

        /// <summary>
        /// Fills LWC_ from the client-responsible intervenor, or else the matter-responsible one.
        /// It adds the initial, function, employee id numbers, rate, classifications, assistant and
        /// user code.
        /// </summary>
        private void LoadValueLWC()
        {
            Actor actorRef = null;
            Intervenor intervenor = null;
            if(MatterRef != null)
            {
                // LWC looks for the client responsible first and the matter responsible second.
                // LWM below uses the reverse order.
                intervenor = MatterRef.Intervenors.FirstOrDefault(x => x.Classifications.Any(y => y.ClassificationItem.SystemId == IntervenorRoleSystemIds.ClientResponsible));
                if(intervenor == null)
                    intervenor = MatterRef.Intervenors.FirstOrDefault(x => x.Classifications.Any(y => y.ClassificationItem.SystemId == IntervenorRoleSystemIds.MatterResponsible));

                if(intervenor != null)
                    actorRef = intervenor.Actor;
            }

            // Person fields come first, because the function below copies the occupation they
            // wrote.
            LoadValueActor(actorRef, "LWC_");
            SetValue("LWC_Initial", JDFieldHelper.GetInitial(actorRef));
            // LWC_Function copies the occupation that LoadValueActor has just written, so this
            // line must stay after that call.
            SetValue("LWC_Function", GetStringValue("LWC_Occupation"));
            // Employee data and the user code need an actor. With none, only the blanked or
            // earlier values remain.
            if(actorRef != null)
            {
                // A null employee skips every id number, the rate, the classifications and the
                // assistant.
                Employee emp = BTEmployee.GetEmployee(actorRef, Context, true);
                if(emp != null)
                {
                    // Each id number is written only when the employee has one of that kind, and
                    // the descriptor system id decides the kind.
                    var tmp = emp.IdNumbers.FirstOrDefault(x => x.Descriptor.SystemId == EmployeeIdNumbersSystemIds.MemberNumber);
                    if(tmp != null)
                        SetValue("LWC_NoMember", tmp.Value);

                    tmp = emp.IdNumbers.FirstOrDefault(x => x.Descriptor.SystemId == EmployeeIdNumbersSystemIds.EmployeeNumber);
                    if(tmp != null)
                        SetValue("LWC_NoEmployee", tmp.Value);

                    tmp = emp.IdNumbers.FirstOrDefault(x => x.Descriptor.SystemId == EmployeeIdNumbersSystemIds.CodeOfPratice);
                    if(tmp != null)
                        SetValue("LWC_NoPermanent", tmp.Value);

                    // A rate set on the matter takes precedence; with no matter, the actor's
                    // general default fee as of now is used. "N2" gives, for example, "1,250.00"
                    // in English.
                    Fee fee = MatterRef != null ? BTFee.GetActorDefaultFee(Context, MatterRef.Id, actorRef.Id, DateTime.Now) : BTFee.GetActorDefaultFee(actorRef.Id, DateTime.Now, Context);
                    if(fee != null)
                        SetValue("LWC_Rate", fee.Amount.ToString("N2"));

                    // The classification selector covers all of the employee's classifications.
                    SetObjectValue("LWC_EmpCI", new ClassificationSelector(emp.Classifications));

                    // The assistant is written under "LWC_Assistant", which yields fields such as
                    // "LWC_AssistantName".
                    var col = BTEmployee.GetAssistant(emp);
                    if(col != null)
                    {
                        SetColleagueValue(col, "LWC_Assistant");
                        // The assistant's initial is written after SetColleagueValue, from the
                        // same actor.
                        SetValue("LWC_AssistantInitial", JDFieldHelper.GetInitial(col.EmployeeRef.Actor));
                    }


                }

                // The login is matched on the actor id, and a failed load leaves LWC_Code
                // unchanged.
                var user = new UserLogin(Context);
                if(user.Load(new Criterion(CoreLoginEntity.Login, UserLoginAttributes.ActorId, actorRef.Id)) == Status.OK)
                {
                    SetValue("LWC_Code", user.UserCode);
                }
            }

        }

        /// <summary>
        /// Same field set as LoadValueLWC under LWM_, filled from the matter responsible first and
        /// the client responsible second.
        /// </summary>
        private void LoadValueLWM()
        {
            Intervenor interv = null;
            Actor actorRef = null;

            if(MatterRef != null)
            {
                //La personne reponsable du dossier chez nous
                interv = MatterRef.Intervenors.FirstOrDefault(x => x.Classifications.Any(y => y.ClassificationItem.SystemId == IntervenorRoleSystemIds.MatterResponsible));
                if(interv == null)
                    interv = MatterRef.Intervenors.FirstOrDefault(x => x.Classifications.Any(y => y.ClassificationItem.SystemId == IntervenorRoleSystemIds.ClientResponsible));

                if(interv != null)
                    actorRef = interv.Actor;
            }

            LoadValueActor(actorRef, "LWM_");
            SetValue("LWM_Initial", JDFieldHelper.GetInitial(actorRef));
            // As in LoadValueLWC, this line must follow LoadValueActor, which writes the
            // occupation it copies.
            SetValue("LWM_Function", GetStringValue("LWM_Occupation"));
            if(actorRef != null)
            {
                Employee emp = BTEmployee.GetEmployee(actorRef, Context, true);
                if(emp != null)
                {
                    var tmp = emp.IdNumbers.FirstOrDefault(x => x.Descriptor.SystemId == EmployeeIdNumbersSystemIds.MemberNumber);
                    if(tmp != null)
                        SetValue("LWM_NoMember", tmp.Value);

                    tmp = emp.IdNumbers.FirstOrDefault(x => x.Descriptor.SystemId == EmployeeIdNumbersSystemIds.EmployeeNumber);
                    if(tmp != null)
                        SetValue("LWM_NoEmployee", tmp.Value);

                    tmp = emp.IdNumbers.FirstOrDefault(x => x.Descriptor.SystemId == EmployeeIdNumbersSystemIds.CodeOfPratice);
                    if(tmp != null)
                        SetValue("LWM_NoPermanent", tmp.Value);

                    // A fee set on the matter is preferred. Without a matter, the actor's general
                    // default as of now is used.
                    Fee fee = MatterRef != null ? BTFee.GetActorDefaultFee(Context, MatterRef.Id, actorRef.Id, DateTime.Now) : BTFee.GetActorDefaultFee(actorRef.Id, DateTime.Now, Context);
                    if(fee != null)
                        SetValue("LWM_Rate", fee.Amount.ToString("N2"));
               

                    SetObjectValue("LWM_EmpCI", new ClassificationSelector(emp.Classifications));

                    var col = BTEmployee.GetAssistant(emp);
                    if(col != null)
                    {
                        SetColleagueValue(col, "LWM_Assistant");
                        SetValue("LWM_AssistantInitial", JDFieldHelper.GetInitial(col.EmployeeRef.Actor));
                    }


                }

                var user = new UserLogin(Context);
                if(user.Load(new Criterion(CoreLoginEntity.Login, UserLoginAttributes.ActorId, actorRef.Id)) == Status.OK)
                {
                    SetValue("LWM_Code", user.UserCode);
                }
            }

        }

        /// <summary>
        /// Writes a colleague under a prefix with no trailing underscore, such as "LWC_Assistant".
        /// This gives "LWC_AssistantName", "LWC_AssistantFunction" and "LWC_AssistantRate".
        /// </summary>
        private void SetColleagueValue(Colleague dbColleague, string prefixe)
        {
            // The colleague must have an employee and an actor. This method does not check for
            // null.
            LoadValueActor(dbColleague.EmployeeRef.Actor, prefixe);

            // The function repeats the occupation, which LoadValueActor has already written as
            // Occupation under the same prefix.
            var occ = dbColleague.EmployeeRef.Actor.Classifications.FirstOrDefault(x => x.ClassificationItem.Definition.SystemId == ClassificationSystemIds.Occupations);
            if(occ != null)
            {
                SetValue(prefixe + "Function", occ.ClassificationItem.Value);
            }

            // The rate follows the same matter-first rule as the LWC and LWM rates.
            Fee fee = MatterRef != null ? BTFee.GetActorDefaultFee(Context, MatterRef.Id, dbColleague.EmployeeRef.ActorId, DateTime.Now) : BTFee.GetActorDefaultFee(dbColleague.EmployeeRef.ActorId, DateTime.Now, Context);
            if(fee != null)
                SetValue(prefixe + "Rate", fee.Amount.ToString("N2"));
        }
        #endregion

        #region Interventant
        /// <summary>
        /// Chooses which matter intervenor WRK_ codes read. It is built from all matter intervenors
        /// on the first WRK load.
        /// </summary>
        IntervenorSelector m_SelectIntervenor = null;
        public IntervenorSelector SelectIntervenor
        {
            get
            {
                return m_SelectIntervenor;
            }
            set
            {
                m_SelectIntervenor = value;
            }
        }

        /// <summary>
        /// Default WRK loader. It builds the selector over all intervenors and fills WRK_ with the
        /// first one.
        /// </summary>
        private void LoadValueWRK()
        {
            Intervenor interv = null;

            if(MatterRef != null)
            {
                // The list includes reference-person entries, because every intervenor is copied.
                if(m_SelectIntervenor == null)
                    m_SelectIntervenor = new IntervenorSelector(MatterRef.Intervenors.ToList(), this);

                // The first intervenor is the default until the selector maps a WRK_ code to
                // another one.
                interv = MatterRef.Intervenors.FirstOrDefault();
            }
            else
            {
                m_SelectIntervenor = null;
            }

            // Without a matter, the selector is dropped and the WRK_ fields are blanked.
            LoadValueInvervenor(interv, "WRK_");
        }

        /// <summary>
        /// Writes an intervenor's actor, status and reference under a prefix. With the "PER_"
        /// prefix it also fills PRS from that intervenor's workers.
        /// </summary>
        internal void LoadValueInvervenor(Intervenor interv, string prefixe)
        {
            if(interv != null)
            {
                LoadValueActor(interv.Actor, prefixe);

                // Status is the intervenor's role value, and Ref its reference number.
                SetValue(prefixe + "Status", interv.Role.Value);
                SetValue(prefixe + "Ref", interv.ReferenceNumber);

            }
            else
            {
                // Unlike LoadValueActor with a null actor, this blanks every person field, Status
                // and Ref.
                ClearValueActor(prefixe);

                SetValue(prefixe + "Status", "");
                SetValue(prefixe + "Ref", "");

            }

            // Filling PER as an intervenor also fills PRS with that intervenor's lawyer, or else
            // its representative, and marks PRS as loaded.
            if(prefixe == "PER_")//Special load
            {
                //Load PER_PRS_
                IEnumerable<IntervenorRelation> relations = BTIntervenorSelector.GetWorkersRelations("AVO", new Intervenor[] { interv }, Context);
                if(relations == null || !relations.Any())
                    relations = BTIntervenorSelector.GetWorkersRelations("REP", new Intervenor[] { interv }, Context);

                // PRS is marked as loaded before it is filled, so a later PRS read does not
                // replace this representative with the default one.
                if(relations != null)
                {
                    SetLoaded(JDFieldGroup.PRS);
                    LoadValueInvervenorRep(relations.FirstOrDefault(), "PRS_");
                }
            }
        }
        #endregion

        #region Interventant Representant
        /// <summary>
        /// Chooses which relation WKA_ codes read. It is built from all matter intervenors.
        /// </summary>
        IntervenorRepSelector m_SelectIntervenorRep = null;
        public IntervenorRepSelector SelectIntervenorRep
        {
            get
            {
                return m_SelectIntervenorRep;
            }
            set
            {
                m_SelectIntervenorRep = value;
            }
        }

        /// <summary>
        /// Chooses which intervenor contact WKC_ codes read. It is built from all matter
        /// intervenors.
        /// </summary>
        IntervenorContactSelector m_SelectIntervenorContact = null;
        public IntervenorContactSelector SelectIntervenorContact
        {
            get
            {
                return m_SelectIntervenorContact;
            }
            set
            {
                m_SelectIntervenorContact = value;
            }
        }


        /// <summary>
        /// Default WKA loader: the first relation of the first intervenor, whatever its kind.
        /// </summary>
        private void LoadValueWKA()
        {
            IntervenorRelation interv = null;
            if(MatterRef != null)
            {
                if(m_SelectIntervenorRep == null)
                    m_SelectIntervenorRep = new IntervenorRepSelector(MatterRef.Intervenors.ToList(), this);

                // The first intervenor may be a reference person, since no filter is applied.
                Intervenor cli = MatterRef.Intervenors.FirstOrDefault();
                if(cli != null)
                    interv = cli.Relations.FirstOrDefault();
            }
            else
            {
                m_SelectIntervenorRep = null;
            }

            // Without a matter or relation, the WKA_ person fields are blanked. Ref and Status
            // keep their previous values.
            LoadValueInvervenorRep(interv, "WKA_");
        }

        /// <summary>
        /// Default WKC loader: the first contact of the first intervenor's actor.
        /// </summary>
        private void LoadValueWKC()
        {
            Contact cnt = null;
            if(MatterRef != null)
            {
                if(m_SelectIntervenorContact == null)
                    m_SelectIntervenorContact = new IntervenorContactSelector(MatterRef.Intervenors.ToList(), this);

                // An intervenor with no contacts gives null, and WKC_ is then blanked.
                Intervenor cli = MatterRef.Intervenors.FirstOrDefault();
                if(cli != null)
                    cnt = cli.Actor.Contacts.FirstOrDefault();
            }
            else
            {
                m_SelectIntervenorContact = null;
            }

            // WKC uses the shared contact writer, so it also gets a Role field.
            LoadValueContact(cnt, "WKC_");
        }

        /// <summary>
        /// Writes the related actor of a relation under a prefix, with the relation's reference and
        /// the owning intervenor's role as Status.
        /// </summary>
        internal void LoadValueInvervenorRep(IntervenorRelation interv, string prefixe)
        {
            if(interv != null)
            {
                // The related actor, not the intervenor's own actor, becomes the person for this
                // prefix.
                LoadValueActor(interv.RelatedTo, prefixe);

                SetValue(prefixe + "Ref", interv.ReferenceNumber);
                // Status is the role of the intervenor who owns the relation, so a lawyer shows
                // the role of the party they act for.
                SetValue(prefixe + "Status", interv.Intervenor.Role.Value);
            }
            else
            {
                // Ref and Status are not blanked here, so with no relation they keep their
                // previous values.
                ClearValueActor(prefixe);
            }
        }
        #endregion

        #region Corporation
        /// <summary>
        /// Fills CRP_ from CorpoRef: identity, founders, year end, dates, legal systems, director
        /// counts, activity sectors, bank, accountant, auditor, officer names and agreement codes.
        /// Everything is judged as of CorpoDateRef.
        /// </summary>
        private void LoadValueCRP()
        {
            // Without a corporation or its actor, nothing is written, and the values blanked by
            // the CorpoRef setter stay blank.
            if(CorpoRef != null && CorpoRef.Actor != null)
            {
                LoadValueActor(CorpoRef.Actor, "CRP_");

                // Other names are joined with ", ". With none, the result is "".
                SetValue("CRP_OtherNames", string.Join(", ", CorpoRef.OtherNames.Select(x => x.Name).ToArray()));

                // Founders are written only when there are incorporators. Otherwise CRP_Founders
                // keeps its previous value.
                if(CorpoRef.Incorporators.Any())
                {
                    // FormatName with false puts the first name before the last name, and moral
                    // incorporators give their name.
                    string functaryNames = string.Join(", ", CorpoRef.Incorporators.Select(x => FormatName(x.Actor, false)).ToArray());
                    SetValue("CRP_Founders", functaryNames);
                }

                if(CorpoRef.FinancialYearEnd.HasValue)
                {
                    DateTime fye = CorpoRef.FinancialYearEnd.Value;
                    // The financial year end is moved to the year of CorpoDateRef. For example, an
                    // end of 2015-06-30 with a reference date in 2024 prints as 2024-06-30.
                    fye = new DateTime(CorpoDateRef.Year, fye.Month, Math.Min(fye.Day, DateTime.DaysInMonth(CorpoDateRef.Year, fye.Month)));

                    SetObjectValue("CRP_YearEndDate", new DateFormatter(fye, "", null));
                }

                // Unlike most date fields, this one passes the field culture's short pattern
                // explicitly, which FieldCulture built from the application date format.
                SetObjectValue("CRP_ImmatriculationDate", new DateFormatter(CorpoRef.ImmatriculationDate, FieldCulture.DateTimeFormat.ShortDatePattern, null));
                SetObjectValue("CRP_ConstitutionDate", new DateFormatter(CorpoRef.Actor.Start, FieldCulture.DateTimeFormat.ShortDatePattern, null));

                SetValue("CRP_PlaceOfIssue", CorpoRef.PlaceOfIssue);
                SetValue("CRP_LegalForm", CorpoRef.LegalForm);
                SetValue("CRP_CurrentLegalSystem", CorpoRef.CurrentLegalSystem);

                SetValue("CRP_ConstLegalSystem", CorpoRef.IntialLegalSystem);

                // A missing director count prints as "0", because null becomes 0 before
                // formatting.
                SetValue("CRP_MinDirectorNumber", CorpoRef.MinDirectorNumber.GetValueOrDefault(0), "");
                // For example, a maximum of 7 prints as "7", and a missing maximum prints as "0".
                SetValue("CRP_MaxDirectorNumber", CorpoRef.MaxDirectorNumber.GetValueOrDefault(0), "");
                SetValue("CRP_FixedDirectorNumber", CorpoRef.FixedDirectorNumber.GetValueOrDefault(0), "");

                //CAE
                IEnumerable<ClassificationItemLink> col = CorpoRef.Actor.Classifications.Where(x => x.ClassificationItem.Definition.SystemId == ClassificationSystemIds.Cae).Take(2);

                if(col.Any())
                {
                    var i1 = col.FirstOrDefault();
                    if(i1 != null)
                        SetValue("CRP_MainActivitySectorREQ", i1.ClassificationItem.Value);

                    // The second item exists only when the actor has at least two classifications
                    // of that kind.
                    i1 = col.Skip(1).FirstOrDefault();
                    if(i1 != null)
                        SetValue("CRP_SecActivitySectorREQ", i1.ClassificationItem.Value);
                }

                // The NAICS classifications fill the SCIAN fields by the same main/secondary rule.
                col = CorpoRef.Actor.Classifications.Where(x => x.ClassificationItem.Definition.SystemId == ClassificationSystemIds.NAICS).Take(2);

                if(col.Any())
                {
                    var i1 = col.FirstOrDefault();
                    if(i1 != null)
                        SetValue("CRP_MainActivitySectorSCIAN", i1.ClassificationItem.Value);

                    i1 = col.Skip(1).FirstOrDefault();
                    if(i1 != null)
                        SetValue("CRP_SecActivitySectorSCIAN", i1.ClassificationItem.Value);
                }

                // The first bank record still open on CorpoDateRef is used; a record with no end
                // date always counts as open.
                BankInfo bi = CorpoRef.BankInfos.FirstOrDefault(x => x.End.GetValueOrDefault(DateTime.MaxValue) >= CorpoDateRef);
                // Without an open bank record, the bank fields are not written.
                if(bi != null)
                {
                    SetObjectValue("CRP_FinancialInstName", new ActorNameFormatter(bi.Bank, GetActorLang()));
                    SetObjectValue("CRP_FinancialCntName", new ActorNameFormatter(bi.Contact, GetActorLang()));
                    // The branch passed with the bank picks the address the formatter shows.
                    SetObjectValue("CRP_FinancialAddress", new ActorAddressFormatter(bi.Bank, bi.Sucursal));
                }

                // Accountant and auditor must have a lifetime that touches the range ending at
                // CorpoDateRef.
                var acc = CorpoRef.Accountants.FirstOrDefault(x => x.Lifetime.IsTouching(CorpoDateRange) && x.Role == AccountantRoles.Accountant);
                if(acc != null)
                {
                    SetObjectValue("CRP_AccountantFirmName", new ActorNameFormatter(acc.AccountantFirm, GetActorLang()));
                    SetObjectValue("CRP_AccountantName", new ActorNameFormatter(acc.Contact, GetActorLang()));
                    SetObjectValue("CRP_AccountantAddress", new ActorAddressFormatter(acc.AccountantFirm, acc.AddressRef));
                }

                var acc2 = CorpoRef.Accountants.FirstOrDefault(x => x.Lifetime.IsTouching(CorpoDateRange) && x.Role == AccountantRoles.Auditor);
                if(acc2 != null)
                {
                    SetObjectValue("CRP_AuditorFirmName", new ActorNameFormatter(acc2.AccountantFirm, GetActorLang()));
                    SetObjectValue("CRP_AuditorName", new ActorNameFormatter(acc2.Contact, GetActorLang()));
                    SetObjectValue("CRP_AuditorAddress", new ActorAddressFormatter(acc2.AccountantFirm, acc2.AddressRef));
                }

                // The administrators list feeds both the officer names and the agreement code
                // below.
                IEnumerable<CorpoActor> admins = BTCorpo.GetAdministrators(CorpoRef);

                // Each function id selects the holder active at CorpoDateRef. An empty name is
                // written when nobody holds the function.
                SetObjectValue("CRP_FuncChairman", GetAdministratorName(admins, 1000));
                // Each name field has an agreement field. For example, a female chair gives "FS",
                // and an empty chair gives "MS".
                SetValue("CRP_GN_FuncChairman", GetAdministratorGN(admins, 1000));

                SetObjectValue("CRP_FuncViceChairman", GetAdministratorName(admins, 1001));
                SetValue("CRP_GN_FuncViceChairman", GetAdministratorGN(admins, 1001));

                SetObjectValue("CRP_FuncSecretary", GetAdministratorName(admins, 1002));
                SetValue("CRP_GN_FuncSecretary", GetAdministratorGN(admins, 1002));

                SetObjectValue("CRP_FuncTreasurer", GetAdministratorName(admins, 1003));
                SetValue("CRP_GN_FuncTreasurer", GetAdministratorGN(admins, 1003));

                SetObjectValue("CRP_FuncSecretaryTreasurer", GetAdministratorName(admins, 1004));
                SetValue("CRP_GN_FuncSecretaryTreasurer", GetAdministratorGN(admins, 1004));

                // Only people active at CorpoDateRef count toward the agreement codes.
                SetValue("CRP_GN_Administrators", FormatGN_Actors(admins.Where(x => x.Lifetime.IsTouching(CorpoDateRange)).Select(x => x.Actor)));

                SetValue("CRP_GN_Directors", FormatGN_Actors(BTCorpo.GetDirectors(CorpoRef).Where(x => x.Lifetime.IsTouching(CorpoDateRange)).Select(x => x.Actor)));

                // For example, one man and two women among the active shareholders give "MP", and
                // a single woman gives "FS".
                SetValue("CRP_GN_Shareholders", FormatGN_Actors(BTCorpo.GetShareholders(CorpoRef).Where(x => x.Lifetime.IsTouching(CorpoDateRange)).Select(x => x.Actor)));
            }

        }

        /// <summary>
        /// Default ADM loader: the corporation's first administrator, without touching PER.
        /// </summary>
        private void LoadValueADM()
        {
            // The default load never touches PER. Only the forced path (includePER true) also
            // fills PER.
            LoadValueADM(CorpoRef != null ? BTCorpo.GetAdministrators(CorpoRef).FirstOrDefault() : null, false);
        }

        /// <summary>
        /// Writes an administrator under ADM_ and, when includePER is set, also under PER_. Both
        /// groups are blanked first and marked as loaded at the end.
        /// </summary>
        public void LoadValueADM(CorpoActor admin, bool includePER = true)
        {
            if(includePER)
                ClearValue(JDFieldGroup.PER);
            // Clearing also removes ADM from the loaded set, and the mark is added back at the
            // end.
            ClearValue(JDFieldGroup.ADM);

            if(admin != null)
            {
                if(includePER)
                    LoadValueActor(admin.Actor, "PER_");

                // The ADM_ fields are always written. PER_ is written only when requested, above.
                LoadValueActor(admin.Actor, "ADM_");

                // The role is empty unless the function is a child of the given title.
                SetValue("ADM_Role", GetFunctionValue(admin.FunctionRef, admin.TitleRef));
                SetObjectValue("ADM_StartDate", new DateFormatter(admin.Start, FieldCulture.DateTimeFormat.ShortDatePattern, null));
                SetObjectValue("ADM_EndDate", new DateFormatter(admin.End, FieldCulture.DateTimeFormat.ShortDatePattern, null));
            }

            // The marks are set at the end, so a null administrator still leaves both groups blank
            // and loaded.
            if(includePER)
                SetLoaded(JDFieldGroup.PER);
            SetLoaded(JDFieldGroup.ADM);
        }

        /// <summary>
        /// Default DIR loader: the first director returned for the corporation, without touching
        /// PER.
        /// </summary>
        private void LoadValueDIR()
        {
            LoadValueDIR(CorpoRef != null ? BTCorpo.GetDirectors(CorpoRef).FirstOrDefault() : null, false);
        }

        /// <summary>
        /// Same pattern as the public LoadValueADM, under DIR_.
        /// </summary>
        public void LoadValueDIR(CorpoActor director, bool includePER = true)
        {
            if(includePER)
                ClearValue(JDFieldGroup.PER);
            ClearValue(JDFieldGroup.DIR);

            if(director != null)
            {
                if(includePER)
                    LoadValueActor(director.Actor, "PER_");

                LoadValueActor(director.Actor, "DIR_");

                // Role and dates follow the same rules as for administrators.
                SetValue("DIR_Role", GetFunctionValue(director.FunctionRef, director.TitleRef));
                SetObjectValue("DIR_StartDate", new DateFormatter(director.Start, FieldCulture.DateTimeFormat.ShortDatePattern, null));
                SetObjectValue("DIR_EndDate", new DateFormatter(director.End, FieldCulture.DateTimeFormat.ShortDatePattern, null));

            }
        
            if(includePER)
                SetLoaded(JDFieldGroup.PER);
            SetLoaded(JDFieldGroup.DIR);
        }

        /// <summary>
        /// The position is compared with the function's system id, and only a holder active in the
        /// range up to CorpoDateRef counts.
        /// </summary>
        private CorpoActor GetAdministrator(IEnumerable<CorpoActor> collection, int position)
        {
            // When several holders are active, the first in the collection is used.
            return collection.FirstOrDefault(x => x.FunctionRef != null && x.FunctionRef.SystemId == position && x.Lifetime.IsTouching(CorpoDateRange));
        }

        /// <summary>
        /// Returns the agreement code for the holder of a function.
        /// </summary>
        private string GetAdministratorGN(IEnumerable<CorpoActor> collection, int position)
        {
            // The default is masculine singular when nobody holds the function at CorpoDateRef. A
            // moral actor always yields feminine singular, the same as FormatGN does elsewhere.
            string gn = "MS";

            // The same rule as GetAdministrator picks the holder, so the name and the code refer
            // to the same person.
            CorpoActor sh = GetAdministrator(collection, position);
            if(sh != null && sh.Actor != null)
            {
                if(sh.Actor is PhysicalActor)
                {
                    Gender sexe = sh.Actor.CastTo<PhysicalActor>().Gender;
                    if(sexe == Gender.Female)
                        gn = "FS";
                    else
                        gn = "MS";
                }
                else
                    gn = "FS";

            }
            return gn;
        }

        /// <summary>
        /// Returns "" when nobody holds the function, or else a name formatter. GetValue returns
        /// the "" as is, because it is not a formatter.
        /// </summary>
        private object GetAdministratorName(IEnumerable<CorpoActor> collection, int position)
        {
            object name = "";
            CorpoActor function = GetAdministrator(collection, position);
            if(function != null && function.Actor != null)
                name = new ActorNameFormatter(function.Actor, GetActorLang());
            // The result is stored with SetObjectValue even when it is the "" string.
            return name;
        }

        /// <summary>
        /// Default SHR loader. It rewrites CRP before filling SHR.
        /// </summary>
        private void LoadValueSHR()
        {
            LoadValueCRP();

            // The default shareholder is the one with the most votes. CRP is refilled first.
            LoadValueSHR(CorpoRef != null ? BTCorpo.GetShareholders(CorpoRef).OrderByDescending(x => x.Votes).FirstOrDefault() : null, false);
        }

        /// <summary>
        /// Writes a shareholder under SHR_ and optionally PER_, with its vote percentage and share
        /// categories. It follows the same clear-then-mark pattern as ADM and DIR.
        /// </summary>
        public void LoadValueSHR(CorpoActor shareholder, bool includePER = true)
        {
            if(includePER)
                ClearValue(JDFieldGroup.PER);
            ClearValue(JDFieldGroup.SHR);

            if(shareholder != null)
            {
                if(includePER)
                    LoadValueActor(shareholder.Actor, "PER_");

                LoadValueActor(shareholder.Actor, "SHR_");

                // "0.##" trims trailing zeros, so 33.333 prints as "33.33" and 50 as "50".
                SetObjectValue("SHR_Percent", new AmountFormatter(shareholder.Votes, "0.##", null));
                // One name per account, so two accounts in the same category give that name twice.
                IEnumerable<string> accounts = shareholder.Accounts.Select(x => x.Category.Name);
                if(accounts.Any())
                {
                    // Categories are sorted by name, so the text does not depend on account order.
                    string accAsString = string.Join(", ", accounts.OrderBy(x => x).ToArray());
                    SetValue("SHR_Category", accAsString);
                }
                else
                {
                    SetValue("SHR_Category", "");
                }
            }

            if(includePER)
                SetLoaded(JDFieldGroup.PER);
            SetLoaded(JDFieldGroup.SHR);
        }

        /// <summary>
        /// Writes a register item's actor under IRI_ and optionally PER_, with its chosen home and
        /// office addresses, dates and reason of detention.
        /// </summary>
        public void LoadValueIRI(IndividualsRegisterItemData registerItem, bool includePER = true)
        {
            if(includePER)
                ClearValue(JDFieldGroup.PER);
            ClearValue(JDFieldGroup.IRI);

            if(registerItem != null)
            {
                // The actor is created from the item's id, and a null actor writes no person or
                // address fields.
                Actor actor = Singleton<ActorCreator>.Instance.Create(registerItem.ActorId, Context);
                
                if(includePER)
                    LoadValueActor(actor, "PER_");

                // Person fields are written before the specific addresses, which replace nothing
                // LoadValueActor wrote, since the keys differ.
                LoadValueActor(actor, "IRI_");

                if(actor != null)
                {
                    // The home address is the actor's address with the item's AddressId. When none
                    // matches, IRI_Address keeps its blank.
                    Address addr = actor.Addresses.FirstOrDefault(x => x.Id == registerItem.AddressId);
                    if(addr != null)
                    {
                        SetObjectValue("IRI_Address", new ActorAddressFormatter(actor, addr));
                    }

                    // The office address is matched the same way on OfficeAddressId.
                    addr = actor.Addresses.FirstOrDefault(x => x.Id == registerItem.OfficeAddressId);
                    if(addr != null)
                    {
                        SetObjectValue("IRI_ProfessionalAddress", new ActorAddressFormatter(actor, addr));
                    }
                
                }

                // The dates are written even without an actor.
                SetObjectValue("IRI_AcquisitionDate", new DateFormatter(registerItem.AcquisitionDate, "", null));
                SetObjectValue("IRI_CessationDate", new DateFormatter(registerItem.CessationDate, "", null));

                // The reason is written as given, and may be null.
                SetValue("IRI_ReasonOfDetention", registerItem.ReasonOfDetention);
            }

            if(includePER)
                SetLoaded(JDFieldGroup.PER);
            SetLoaded(JDFieldGroup.IRI);
        }

        /// <summary>
        /// Installs one custom-table selector under "MCT_Row" and marks MCT loaded. MCT is filled
        /// only through ForceValue.
        /// </summary>
        public void LoadValueMCT(CustomMatterMetaDataTableRow customMatterMetaDataTableRow)
        {
            ClearValue(JDFieldGroup.MCT);

            // The field code is exactly "MCT_Row", and the field option selects the column through
            // the selector.
            string prefixe = "MCT_Row";
            
            // Values come from the given row. A null row still installs a selector, with no
            // values.
            SetObjectValue(prefixe, new MatterCustomSelector(Context, MatterRef?.MatterTypeRef?.MatterTypeDef?.CustomMetaDataDefSections?.SelectMany(x => x.CustomMetaDataDefs).ToDictionary(x => x.Key), customMatterMetaDataTableRow?.Values?.ToDictionary(x => x.Key)));

            // Marked after the install, so a MCT read never reaches LoadValue's switch, which has
            // no case for it.
            SetLoaded(JDFieldGroup.MCT);
        }

        /// <summary>
        /// Fills SHT_ from a share transaction: name of the corporation at that date, amounts,
        /// date, operation, transfer number, note, credit side and debit side. A null transaction
        /// only blanks the listed fields.
        /// </summary>
        public void LoadValueSHT(ShareTransaction trans = null)
        {
            //Init
            SetValue("SHT_Canceled", "");
            // Blanking through SetValue also drops formatter objects left by an earlier
            // transaction on these codes.
            SetValue("SHT_CertificateNumber", "");
            SetValue("SHT_CreditCategory", "");
            SetValue("SHT_CreditName", "");
            SetValue("SHT_GN_CreditSexe", "");
            SetValue("SHT_CreditPaidShare", "");
            SetValue("SHT_CreditPaidTotal", "");
            SetValue("SHT_CreditQuantity", "");
            SetValue("SHT_CreditSerie", "");
            SetValue("SHT_Date", "");
            SetValue("SHT_DateLetter", "");
            SetValue("SHT_DateNumber", "");
            SetValue("SHT_DebitCategory", "");
            SetValue("SHT_DebitCertificate", "");
            SetValue("SHT_DebitName", "");
            SetValue("SHT_GN_DebitSexe", "");
            SetValue("SHT_Operation", "");
            SetValue("SHT_TransfertNumber", "");
            SetValue("SHT_Note", "");

            // Without a transaction, CRP_Name is not touched and every listed SHT field reads "".
            if(trans != null)
            {
                // The nested override matches the one in ForceValue when called from there, and
                // applies it when this method is called directly.
                using(OverrideCurrentUICulture oc = new OverrideCurrentUICulture(FieldCulture))
                {
                    //Si la corpo ref de la transaction et differente, on charge le nouveau context
                    var corpoRefName = GetValue("CRP_Name");
                    // The name is taken for the transaction date, so a renamed corporation shows
                    // its name as of that date.
                    var transCorpoName = BTCorpo.GetCorporationName(CorpoRef, trans.Date);
                    // CRP_Name is replaced with the corporation's name as of the transaction date,
                    // which may be different from its current name.
                    if(corpoRefName == null || corpoRefName.ToString() != transCorpoName)
                    {
                        SetValue("CRP_Name", transCorpoName);
                    }

                    #region Transaction
                    SetValue("SHT_Canceled", "");

                    // The per-share amount is written only when set. For example 1.5 gives "1.50"
                    // with the "0.00##" pattern.
                    if(trans.ConsiderationPerShare.HasValue)
                        SetObjectValue("SHT_CreditPaidShareMnt", new AmountFormatter(trans.ConsiderationPerShare.Value, "0.00##", null));

                    if(trans.Date.HasValue)
                    {
                        SetObjectValue("SHT_Date", new DateFormatter(trans.Date.Value, "", null));
                    }

                    // The operation label comes from the enum's label, in whatever language
                    // GetLabel yields under the override.
                    SetValue("SHT_Operation", trans.Operation.GetLabel());

                    // A transfer number of "0" means there is none, and the field stays empty.
                    if(trans.TransfertNumber != "0")
                        SetValue("SHT_TransfertNumber", trans.TransfertNumber);

                    SetValue("SHT_Note", trans.Note);
                    #endregion

                    #region Actif
                    // Credit-side fields are written only when the transaction credits an account.
                    if(trans.CreditAccount != null)
                    {
                        if(trans.CertificateIssued != null)
                        {
                            SetValue("SHT_CertificateNumber", trans.CertificateIssued.Number);
                            // A canceled certificate gets the cancelled label, and a valid one "".
                            SetValue("SHT_Canceled", trans.CertificateIssued.IsCanceled ? CoreStrings.TxtCancelled : "");
                        }

                        // The category of the credit account gives the credit category and series.
                        SetValue("SHT_CreditCategory", trans.CreditAccount.Category.Name);
                        if(trans.CreditAccount.CorpoActorRef != null)
                        {
                            SetObjectValue("SHT_CreditName", new ActorNameFormatter(trans.CreditAccount.CorpoActorRef.Actor, GetActorLang()));
                            // Agreement for the credited holder: a physical holder's gender, or
                            // "FS" for any other holder.
                            SetValue("SHT_GN_CreditSexe", FormatGN((trans.CreditAccount.CorpoActorRef.Actor is PhysicalActor) ? ((PhysicalActor)trans.CreditAccount.CorpoActorRef.Actor).Gender : Gender.Female));
                        }
                        // "0.####" keeps up to four decimals without padding, so 12.5 prints as
                        // "12.5".
                        SetObjectValue("SHT_CreditQuantity", new AmountFormatter(trans.CreditedQuantity, "0.####", null));

                        if(trans.ConsiderationPerShare.HasValue)
                            SetObjectValue("SHT_CreditTotalMnt", new AmountFormatter(trans.ConsiderationPerShare.Value * trans.CreditedQuantity, "0.00##", null));

                        // The total paid is written whenever there is a credit account, whether or
                        // not a per-share amount exists.
                        SetObjectValue("SHT_CreditPaidTotalMnt", new AmountFormatter(trans.TotalPaid, "0.00##", null));

                        // The series comes from the same category as the credit category.
                        SetValue("SHT_CreditSerie", trans.CreditAccount.Category.Series);
                    }
                    #endregion

                    #region Debiteur
                    // Debit-side fields are written only when the transaction debits an account.
                    if(trans.DebitAccount != null)
                    {
                        SetValue("SHT_DebitCategory", trans.DebitAccount.Category.Name);
                        if(trans.DebitAccount.CorpoActorRef != null)
                        {
                            SetObjectValue("SHT_DebitName", new ActorNameFormatter(trans.DebitAccount.CorpoActorRef.Actor, GetActorLang()));
                            SetValue("SHT_GN_DebitSexe", FormatGN((trans.DebitAccount.CorpoActorRef.Actor is PhysicalActor) ? ((PhysicalActor)trans.DebitAccount.CorpoActorRef.Actor).Gender : Gender.Female));
                        }

                        // Certificates are loaded from the store by the transaction id, not read
                        // from the in-memory transaction.
                        ShareCertificateCollection scc = new ShareCertificateCollection(Context);
                        Criterion crit = new Criterion(CorporateEntities.ShareCertificate, ShareCertificateAttributes.IssuedFromId, trans.Id);
                        scc.Load(crit);

                        // Certificates issued from this transaction are listed by id, and those
                        // without a number are left out.
                        if(scc.Any(x => !string.IsNullOrEmpty(x.Number)))
                        {
                            SetValue("SHT_DebitCertificate", string.Join(", ", scc.Where(x => !string.IsNullOrEmpty(x.Number)).OrderBy(x => x.Id).Select(x => x.Number).ToArray()));
                        }
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Fills SHG_ from the share category of the credited account: dates, value, name, series,
        /// type, option marks and classifications.
        /// </summary>
        public void LoadValueSHG(ShareTransaction trans = null)
        {
            //Init
            SetValue("SHG_EndDate", "");
            // Every listed field is blanked first, so a transaction without a credit category
            // leaves them all "".
            SetValue("SHG_ValueShareMnt", "");
            SetValue("SHG_NameCateg", "");
            SetValue("SHG_OptAgreement", "");
            SetValue("SHG_OptChargeCompany", "");
            SetValue("SHG_OptDiscDividend", "");
            SetValue("SHG_OptDividend", "");
            SetValue("SHG_OptEndorsement", "");
            SetValue("SHG_OptReimbDisso", "");
            SetValue("SHG_OptUnanimousAgreement", "");
            SetValue("SHG_OptValueShare", "");
            SetValue("SHG_OptVoting", "");
            SetValue("SHG_Serie", "");
            SetValue("SHG_StartDate", "");
            SetValue("SHG_Type", "");
            SetValue("SHG_CategCI", "");

            // Nothing is written unless the transaction, its credit account and the account
            // category all exist.
            if(trans != null && trans.CreditAccount != null && trans.CreditAccount.Category != null)
            {
                using(OverrideCurrentUICulture oc = new OverrideCurrentUICulture(FieldCulture))
                {
                    ShareCategory cat = trans.CreditAccount.Category;

                    // Start and end are written only when set, with the field culture's short date
                    // pattern.
                    if(cat.Start.HasValue)
                        SetObjectValue("SHG_StartDate", new DateFormatter(cat.Start.Value, FieldCulture.DateTimeFormat.ShortDatePattern, null));
                    if(cat.End.HasValue)
                        SetObjectValue("SHG_EndDate", new DateFormatter(cat.End.Value, FieldCulture.DateTimeFormat.ShortDatePattern, null));
                    if(cat.ValuePerShare.HasValue)
                    {
                        // Having a value per share also sets the value-share mark.
                        SetObjectValue("SHG_ValueShareMnt", new AmountFormatter(cat.ValuePerShare, "0.00##", null));
                        SetValue("SHG_OptValueShare", "X");
                    }

                    SetValue("SHG_NameCateg", cat.Name);
                    SetValue("SHG_Serie", cat.Series);
                    SetValue("SHG_Type", cat.Type);

                    // Each option is written as "X" when true and "" when false, ready for
                    // check-box style output.
                    SetValue("SHG_OptAgreement", cat.ShareholderAgreementSubjection ? "X" : "");
                    SetValue("SHG_OptUnanimousAgreement", cat.UnanimousShareholderAgreementSubjection ? "X" : "");
                    SetValue("SHG_OptChargeCompany", cat.CompanyChargesSubjection ? "X" : "");
                    SetValue("SHG_OptDiscDividend", cat.DividendDiscretionary ? "X" : "");
                    SetValue("SHG_OptDividend", cat.DividendRight ? "X" : "");
                    SetValue("SHG_OptEndorsement", cat.EndorsementSubjection ? "X" : "");
                    SetValue("SHG_OptReimbDisso", cat.ReimbursementRight ? "X" : "");
                    SetValue("SHG_OptVoting", cat.CanVote ? "X" : "");

                    // The classification selector covers every classification of the category.
                    SetObjectValue("SHG_CategCI", new ClassificationSelector(cat.Classifications));
                }
            }
        }

        /// <summary>
        /// Fills SHL_ from the certificate of a share transaction: its first transfer, initial
        /// balance, quantity and, when canceled, the cancel cause, date and related certificates.
        /// </summary>
        public void LoadValueSHL(ShareTransaction trans = null)
        {
            //Init
            SetValue("SHL_CancelCause", "");
            // Every listed field starts blank, so a transaction without a certificate leaves them
            // all "".
            SetValue("SHL_CancelCertificate", "");
            SetValue("SHL_CancelDate", "");
            SetValue("SHL_TransfertBalance", "");
            SetValue("SHL_TransfertCertificate", "");
            SetValue("SHL_TransfertDate", "");
            SetValue("SHL_TransfertNum", "");
            SetValue("SHL_TransfertToName", "");
            SetValue("SHL_GN_ToSexe", "");

            // A certificate is required, because every value here comes from its operations.
            if(trans != null && trans.CertificateIssued != null)
            {
                using(OverrideCurrentUICulture oc = new OverrideCurrentUICulture(FieldCulture))
                {
                    // Only the first transfer found on the certificate fills the SHL_Transfert
                    // fields.
                    CertificateOperation trf = trans.CertificateIssued.CertificateOperationsFromCertificate.FirstOrDefault(x => x.Transaction.IsTransfert());
                    // The transfer's own transaction must be present. Without it, no transfer
                    // field is written.
                    if(trf != null && trf.Transaction != null)
                    {
                        // Name and agreement of the transfer recipient come from the transfer's
                        // credit account holder.
                        if(trf.Transaction.CreditAccount.CorpoActorRef != null)
                        {
                            SetObjectValue("SHL_TransfertToName", new ActorNameFormatter(trf.Transaction.CreditAccount.CorpoActorRef.Actor, GetActorLang()));
                            SetValue("SHL_GN_ToSexe", FormatGN((trf.Transaction.CreditAccount.CorpoActorRef.Actor is PhysicalActor) ? ((PhysicalActor)trf.Transaction.CreditAccount.CorpoActorRef.Actor).Gender : Gender.Female));
                        }

                        // The certificate issued by the transfer is the one the shares went to.
                        SetValue("SHL_TransfertCertificate", trf.Transaction.CertificateIssued.Number);
                        SetObjectValue("SHL_TransfertDate", new DateFormatter(trf.Transaction.Date, FieldCulture.DateTimeFormat.ShortDatePattern, null));

                        if(trf.Transaction.TransfertNumber != "0")
                        {
                            SetValue("SHL_TransfertNum", trf.Transaction.TransfertNumber);
                        }

                        // The balance initialization operation gives SHL_TransfertBalance the
                        // number of the certificate it issued.
                        var bal = trans.CertificateIssued.CertificateOperationsFromCertificate.FirstOrDefault(x => x.Transaction.Operation == ShareOperations.BalanceInitialization);
                        if(bal != null && bal.Transaction != null && bal.Transaction.CertificateIssued != null)
                            SetValue("SHL_TransfertBalance", bal.Transaction.CertificateIssued.Number);

                        // The quantity is the one moved by the transfer for this certificate,
                        // found among the transfer's operations by certificate id.
                        CertificateOperation op = trf.Transaction.CertificateOperations.FirstOrDefault(x => x.CertificateId == trans.CertificateIssued.Id);
                        if(op != null)
                            SetObjectValue("SHL_TransfertQuantity", new AmountFormatter(op.Quantity, "0.####", null));
                    }

                    // Cancel fields are filled only for a canceled certificate that names the
                    // transaction that canceled it.
                    if(trans.CertificateIssued.IsCanceled)
                    {
                        ShareTransaction cancel = trans.CertificateIssued.CanceledFrom;
                        if(cancel != null)
                        {
                            // The cancel cause is the canceling transaction's operation label.
                            SetValue("SHL_CancelCause", cancel.Operation.GetLabel());
                            SetObjectValue("SHL_CancelDate", new DateFormatter(cancel.Date, FieldCulture.DateTimeFormat.ShortDatePattern, null));

                            string certs = "";
                            // This lists the numbered certificates among this certificate's
                            // operations whose credit goes to the same holder, joined with ", ".
                            foreach(var audit in trans.CertificateIssued.CertificateOperationsFromCertificate.Where(x => x.Transaction.CreditAccountId > 0 && x.Transaction.CreditAccount != null && trans.CreditAccount != null && x.Transaction.CreditAccount.CorpoActorId == trans.CreditAccount.CorpoActorId && !string.IsNullOrEmpty(x.Transaction.CertificateIssued.Number)))
                            {
                                if(!string.IsNullOrEmpty(certs))
                                    certs += ", ";
                                certs += audit.Transaction.CertificateIssued.Number;
                            }
                            // The list may be empty, and the field is then "".
                            SetValue("SHL_CancelCertificate", certs);
                        }
                    }
                }
            }
        }

        #region Acteurs Corporatif
        /// <summary>
        /// Default CRA loader. It builds the selector over the actors active up to CorpoDateRef,
        /// sorted by display name, and fills CRA_ with the first of them.
        /// </summary>
        private void LoadValueCRA()
        {
            CorpoActor cdrRef = null;

            if(CorpoRef != null && CorpoRef.Actor != null)
            {
                // The query is lazy. It is run once for the selector's list and again for the
                // default actor below.
                var corpoCol = CorpoRef.CorpoActors.Where(x => x.Lifetime.IsTouching(CorpoDateRange)).OrderBy(x => x.Actor.DisplayName);

                //On instancie un selector
                if(m_SelectCorpoActor == null)
                    m_SelectCorpoActor = new CorpoActorSelector(corpoCol.ToList(), this);

                // The default is the first actor alphabetically, not by role or date.
                cdrRef = corpoCol.FirstOrDefault();
            }
            else
            {
                m_SelectCorpoActor = null;
            }

            LoadValueCorpoActor(cdrRef, "CRA_");
        }

        /// <summary>
        /// Writes a corporate actor's person fields under a prefix with its title and its function,
        /// which is shown only when it belongs to the title.
        /// </summary>
        internal void LoadValueCorpoActor(CorpoActor cra, string prefixe)
        {
            if(cra != null)
            {
                LoadValueActor(cra.Actor, prefixe);

                // A missing title writes "".
                SetValue(prefixe + "TitleCorpo", cra.TitleRef != null ? "" + cra.TitleRef : "");
                // GetFunctionValue returns "" unless the function's parent is the title.
                SetValue(prefixe + "FunctionCorpo", GetFunctionValue(cra.FunctionRef, cra.TitleRef));
            }
            else
            {
                // A null actor blanks the person, title and function fields.
                ClearValueActor(prefixe);

                SetValue(prefixe + "TitleCorpo", "");
                SetValue(prefixe + "FunctionCorpo", "");
            }
        }
        #endregion

        #region Function
        /// <summary>
        /// Returns the function only when both items are present and the function is a child of the
        /// title.
        /// </summary>
        private ClassificationItem CheckFunctionRef(ClassificationItem function, ClassificationItem title)
        {
            // A missing title or function means no function text.
            if(title == null || function == null)
                return null;
            // A function counts only when it is a child of the given title; otherwise the function
            // text is empty.
            if(function.ParentId != title.Id)
                return null;
            return function;
        }
        #endregion

        /// <summary>
        /// The text is the item's string form, and "" when CheckFunctionRef rejects it.
        /// </summary>
        private string GetFunctionValue(ClassificationItem function, ClassificationItem title)
        {
            ClassificationItem funct = CheckFunctionRef(function, title);
            if(funct != null)
                return "" + funct;
            return "";
        }

        /// <summary>
        /// Chooses which corporate actor CRA_ codes read. It is built by LoadValueCRA and dropped
        /// when there is no corporation.
        /// </summary>
        CorpoActorSelector m_SelectCorpoActor = null;
        public CorpoActorSelector SelectCorpoActor
        {
            get
            {
                return m_SelectCorpoActor;
            }
            set
            {
                m_SelectCorpoActor = value;
            }
        }

        #endregion

        #region Paramètre de rapport
        /// <summary>
        /// Writes report parameters as RPT_ fields. Dates become date formatters with a four-digit
        /// year, other values become text, and a non-zero "PER_Id" forces PER to that actor.
        /// </summary>
        public void SetReportValue(JCAttributeCollection attributes)
        {
            //reset
            string beginKey = "RPT_";
            // Every RPT_ field is blanked first, so a parameter missing from this call does not
            // keep the value from a previous report.
            foreach(var kvp in Fields.Where(x => x.Key.StartsWith(beginKey)))
            {
                kvp.Value.Value = "";
            }

            string sFormat = null;
            foreach(var kvp in attributes)
            {
                // The attribute key becomes the code suffix. For example, key "Year" gives
                // "RPT_Year".
                string Code = beginKey + kvp.Key.ToString();
                JDField fld;
                // Keys are matched without regard to letter case, because of the dictionary's
                // comparer.
                if(!Fields.TryGetValue(Code, out fld))
                {
                    // Attribute keys with no matching resource field are still added as RPT_
                    // fields, so any report parameter can be merged.
                    fld = new JDField(Code, null);
                    Fields[Code] = fld;
                }

                // A null attribute leaves the field at the "" from the reset above.
                if(kvp.Value != null)
                {
                    // Only DateTime values are formatted. Any other type is stored through its
                    // ToString, under the thread's current culture.
                    if(kvp.Value is DateTime)
                    {
                        // The date pattern is resolved once, on the first date attribute, and
                        // reused for every later date in the same call.
                        if(string.IsNullOrEmpty(sFormat))
                        {
                            sFormat = Context.ApplicationSettings.GetCultureDateFormat(FieldCulture);
                            // A two-digit year pattern is widened to four digits, so "dd-MM-yy"
                            // becomes "dd-MM-yyyy". A pattern that already contains "yyyy" is left
                            // unchanged.
                            if(!sFormat.Contains("yyyy"))
                                sFormat = sFormat.Replace("yy", "yyyy");
                        }
                        // The date pattern is resolved from FieldCulture, even though this method
                        // does not open a culture override.
                        SetObjectValue(Code, new DateFormatter(kvp.Value as DateTime?, sFormat, null));
                    }
                    else
                        fld.Value = kvp.Value.ToString();
                }
            }

            // The key is compared by its string form, so any key object whose text is "PER_Id"
            // matches.
            var key_PERId = attributes.Keys.FirstOrDefault(x => x.ToString() == "PER_Id");
            if(key_PERId != null)
            {
                // An id of 0 means no person was chosen. PER is then left as it is instead of
                // being forced to an empty actor.
                int Id = attributes[key_PERId].CastTo<int>();
                if(Id != 0)
                {
                    // The boxed value must be an int for this cast. The actor is created through
                    // the loader's Context.
                    ForceValue("PER", Singleton<ActorCreator>.Instance.Create((int)attributes[key_PERId], Context));
                }
            }
        }
        #endregion

        #region Utilitaire
        /// <summary>
        /// Set the value of predefined fields
        /// </summary>
        /// <param name="code"></param>
        /// <param name="value"></param>
        private void SetValue(string code, string value)
        {
            JDField field;
            // Codes not found are added, so a loader can write fields that have no resource entry.
            if(Fields.TryGetValue(code, out field))
            {
                // GetValue prefers ObjectValue, so the formatter has to be dropped for this plain
                // value to be seen.
                field.ObjectValue = null; //One value is enough
                field.Value = value;
            }
            else
            {
                // New fields get a null description, since they come from code and not from the
                // resource file.
                Fields[code] = new JDField(code, null)
                {
                    Value = value
                };
            }
        }

        /// <summary>
        /// Stores a formatter or other object as the field's content, dropping any plain value.
        /// </summary>
        private void SetObjectValue(string code, object objvalue)
        {
            JDField field;
            // An existing field keeps its identity, and only its two value slots change.
            if(Fields.TryGetValue(code, out field))
            {
                // The plain value is blanked so that only the formatter supplies the field.
                field.Value = "";
                field.ObjectValue = objvalue;
            }
            else
            {
                // As in SetValue, unknown codes become new fields.
                Fields[code] = new JDField(code, null)
                {
                    ObjectValue = objvalue
                };
            }
        }

        /// <summary>
        /// The decimal is formatted under the thread's current culture. An empty format gives the
        /// general form, so 3 gives "3".
        /// </summary>
        private void SetValue(string code, decimal value, string format = "")
        {
            SetValue(code, value.ToString(format));
        }

        ///<summary>
        ///Take care for the current locale
        ///</summary>
        private void SetValue(string code, LocalizableString value)
        {
            // A null string writes nothing, so the field keeps any earlier value.
            if(value != null)
            {
                // The entry for the IsFrench language is picked, regardless of the matter
                // language.
                SetValue(code, value[IsFrench ? "fr" : "en"]);
            }
        }

        /// <summary>
        /// Tells LoadValue whether a group still needs its loader.
        /// </summary>
        protected bool IsLoaded(JDFieldGroup group)
        {
            // None counts as loaded, so an unknown group never triggers a load.
            if(group == JDFieldGroup.None)
                return true;
            return m_LoadedGroups.Contains(group);
        }

        /// <summary>
        /// Fills RST_ for the matter's account statement: statement date, previous balance,
        /// interest and new balance. Without a matter, nothing is written.
        /// </summary>
        private void LoadValueRST()
        {
            if(MatterRef != null)
            {
                // The date of the last statement notice is used when there is one; otherwise
                // today. Every RST amount below is computed as of this date.
                DateTime statementDate = MatterRef.LastAccountStatementNotice ?? DateTime.Today;

                // The statement date formatter receives the Context, unlike most date fields here.
                SetObjectValue("RST_StatementDate", new DateFormatter(statementDate, "", Context));

                //Calcul des montants reports
                decimal prevBalance = BTFinancial.ComputeReceivable(MatterRef, statementDate);

                //verifier si les intérêts sont applicables
                #region Interets
                var defaultStTpl = BTAccountStatement.GetDefaultStatementTemplate(new int[]{ MatterRef.Id }, Context);

                // Interest stays 0 when the matter has no default statement template of the model
                // kind. In that case the new balance equals the previous balance.
                decimal interest = 0;
                // Interest applies only when the default template for this matter is a statement
                // model, which supplies the rate and the payment delay.
                if(defaultStTpl != null && defaultStTpl.Definition is StatementModelDef)
                {
                    var stmtDef = defaultStTpl.Definition as StatementModelDef;

                    //Get Current invoice
                    var currentInvoice = BTAccountStatement.GetLastInterestInvoice(MatterRef);
                    // When the last interest invoice falls exactly on the statement date, its
                    // amount is already inside the receivable. It is taken back out of prevBalance
                    // so it can be shown on its own line. For example, a receivable of 1000.00
                    // that includes 12.50 of interest gives previous 987.50, interest 12.50 and
                    // new 1000.00.
                    if(currentInvoice?.TransDate == statementDate)
                    {
                        interest = currentInvoice.TotalTransAmount;
                        prevBalance -= interest;
                    }
                    else
                    {
                        // In any other case interest is computed up to the statement date. It
                        // starts from the last interest invoice before that date, if there is one,
                        // so periods already billed are not counted twice.
                        var lastInvoice = BTAccountStatement.GetLastInterestInvoice(MatterRef, statementDate);
                        // A missing payment delay is passed as 0 days, and no earlier interest
                        // invoice passes a null start date.
                        interest = BTAccountStatement.ComputeAccountStatementInterest(MatterRef, statementDate, stmtDef.AnnualInterestRate, stmtDef.DaysToPayInvoice.GetValueOrDefault(), lastInvoice?.TransDate, stmtDef.CalculateInterestFromInvoiceDateIfHasExpired);
                    }
                }

                #endregion

                // The three amounts use an empty format and the Context, so the formatter picks
                // their pattern.
                SetObjectValue("RST_PrevBalanceMnt", new AmountFormatter(prevBalance, "", Context));

                //Interest
                SetObjectValue("RST_InterestMnt", new AmountFormatter(interest, "", Context));

                //balance du mois
                SetObjectValue("RST_NewBalanceMnt", new AmountFormatter(prevBalance + interest, "", Context));
            }
        }

        /// <summary>
        /// Builds a plain name for physical or moral actors. Any other actor, or null, gives "".
        /// </summary>
        private string FormatName(Actor actor, bool StartWithLast = false)
        {
            if(actor != null)
            {
                if(actor is PhysicalActor)
                {
                    // The order flag is passed on to JDFieldHelper, so false keeps first name
                    // before last name.
                    return JDFieldHelper.FormatName(((PhysicalActor)actor).LastName, ((PhysicalActor)actor).FirstName, StartWithLast);
                }
                else if(actor is MoralActor)
                {
                    // A moral actor passes only its name, with an empty second part.
                    return JDFieldHelper.FormatName(((MoralActor)actor).Name, "");
                }
            }
            return "";
        }

        /// <summary>
        /// Maps a gender to a singular agreement code. Female gives "FS", and every other value,
        /// Other included, gives "MS".
        /// </summary>
        private string FormatGN(Gender gender)
        {
            if(gender == Gender.Female)
                return "FS"; //Sing Fem
            else
                return "MS"; //Sing Mas
        }

        /// <summary>
        /// Combines agreement codes into one. Empty items are dropped and the rest are upper-cased,
        /// so ("fs", "") gives "FS".
        /// </summary>
        private string CombineGN(params string[] gns)
        {
            //M - Male, F - Female
            //P - Plural, S - Singular
            IEnumerable<string> gns2 = gns.Where(x => !string.IsNullOrEmpty(x)).Select(x => x.ToUpper());

            // A result is plural as soon as more than one non-empty code is passed, even if each
            // code is singular. For example ("FS", "MS") gives "MP", while ("FS") alone stays
            // "FS".
            bool bPlural = gns2.Count() > 1;
            bool? bMale = null;

            // The loop works on the filtered sequence, so the empty check inside never fails.
            foreach(var item in gns2)
            {
                if(!string.IsNullOrEmpty(item))
                {
                    if(item.Contains('P'))
                        bPlural = true;

                    // A masculine code always wins over a feminine one, whatever the order. If no
                    // code carries M or F, the default is masculine, so an empty call returns
                    // "MS".
                    if(item.Contains('M'))
                        bMale = true;
                    else if(!bMale.HasValue && item.Contains('F'))
                        bMale = false;

                }
            }
            // For example ("FS", "FS") gives "FP", and ("FP", "MS") gives "MP".
            string res = (bMale.GetValueOrDefault(true) ? "M" : "F");
            res += (bPlural ? "P" : "S");

            return res;

        }

        /// <summary>
        /// Agreement code for a group of actors: masculine when any physical actor is male or
        /// Other, plural when more than one distinct actor id appears. A null list gives "MS".
        /// </summary>
        public string FormatGN_Actors(IEnumerable<Actor> bos)
        {
            // For example, two distinct women give "FP", one man gives "MS", and two moral actors
            // give "FP".
            if(bos != null)
            {
                bool bMale = false;
                //loop for any physical person
                foreach(Actor x2 in bos)
                {
                    //Taken into account the other option
                    if(x2 is PhysicalActor)
                    {
                        // Gender.Other counts as masculine here. One such person is enough to make
                        // the whole group masculine, which is why the loop can stop at the first
                        // match.
                        if(((PhysicalActor)x2).Gender == Gender.Male || ((PhysicalActor)x2).Gender == Gender.Other)
                        {
                            bMale = true;
                            break;
                        }
                    }
                }


                // Plurality counts distinct actor ids, not entries. The same actor listed twice
                // (for example as director and shareholder) stays singular. A list with no
                // physical person gives "F", and an empty list gives "FS".
                bool bPlural = bos.Select(x => x.Id).Distinct().Count() > 1;

                // Moral actors never make the group masculine, so a list of only companies is
                // feminine.
                string sResult = (bMale ? "M" : "F");

                sResult += (bPlural ? "P" : "S");
                return sResult;

            }
            else
                return "MS";
        }

        #endregion

        #region "Automatisation"
        /// <summary>
        /// Builds the answer list for an ask by its tag: ADM, DIR, SHR and CRA list corporate
        /// actors, and PER lists matter actors and employees. Any other tag, or a missing matter or
        /// corporation, gives an empty list.
        /// </summary>
        public List<JDFieldChoice> BuildChoices(JDAskOption ask)
        {
            // The list is returned even when empty, never null.
            var options = new List<JDFieldChoice>();

            using(OverrideCurrentUICulture oc = new OverrideCurrentUICulture(FieldCulture))
            {
                // The first three characters of the tag become the prefix of the answer id. A tag
                // shorter than three characters throws here.
                string fldPrefixRef = ask.Tag.Substring(0, 3);

                //Cre dynamiquement les choix
                if(ask.Tag == "ADM")
                {
                    // Administrators are listed whatever their dates, each with its start and end
                    // for display.
                    if(CorpoRef != null)
                    {
                        foreach(var item in BTCorpo.GetAdministrators(CorpoRef))
                        {
                            // The answer id has the form "[prefix:classId:id]", which
                            // ApplyChoiceAnswer splits again.
                            JDFieldChoice choice = new JDFieldChoice()
                            {
                                AnswerRefId = string.Format("[{0}:{1}:{2}]", fldPrefixRef, item.ClassId, item.Id),
                                Value = item.Actor.DisplayName,
                                Description = GetFunctionValue(item.FunctionRef, item.TitleRef),
                                Start = item.Start,
                                End = item.End
                            };

                            // The choices keep the order of the administrators collection. Only
                            // CRA is sorted by name.
                            options.Add(choice);
                        }
                    }
                }
                else if(ask.Tag == "DIR")
                {
                    if(CorpoRef != null)
                    {
                        // Directors are listed the same way as administrators, without a date
                        // filter.
                        foreach(var item in BTCorpo.GetDirectors(CorpoRef))
                        {
                            JDFieldChoice choice = new JDFieldChoice()
                            {
                                AnswerRefId = string.Format("[{0}:{1}:{2}]", fldPrefixRef, item.ClassId, item.Id),
                                Value = item.Actor.DisplayName,
                                Description = GetFunctionValue(item.FunctionRef, item.TitleRef),
                                Start = item.Start,
                                End = item.End
                            };

                            options.Add(choice);
                        }
                    }
                }
                else if(ask.Tag == "SHR")
                {
                    if(CorpoRef != null)
                    {
                        // Shareholders get their category names as the description, joined in
                        // account order.
                        foreach(var item in BTCorpo.GetShareholders(CorpoRef))
                        {
                            JDFieldChoice choice = new JDFieldChoice()
                            {
                                AnswerRefId = string.Format("[{0}:{1}:{2}]", fldPrefixRef, item.ClassId, item.Id),
                                Value = item.Actor.DisplayName,
                                Description = string.Join(", ", item.Accounts.Select(x => x.Category.Name)),
                                Start = item.Start,
                                End = item.End
                            };

                            // As with ADM and DIR, no date filter is applied to shareholders.
                            options.Add(choice);
                        }
                    }
                }
                else if(ask.Tag == "CRA")
                {
                    if(CorpoRef != null)
                    {
                        // An empty selected title keeps every corporate actor, and otherwise only
                        // those whose title code or id matches.
                        var qry = CorpoRef.CorpoActors.Where(x => string.IsNullOrEmpty(ask.SelectedCorpoTitle) || (x.TitleRef != null && x.TitleRef.CodeOrId == ask.SelectedCorpoTitle));

                        if(ask.CorpoActiveOnly.GetValueOrDefault())
                        {
                            // Active-only keeps actors whose lifetime includes CorpoDateRef.
                            qry = qry.Where(x => x.Lifetime.Include(CorpoDateRef, true, true));
                        }
                        else
                        {
                            // Otherwise, every actor that started on or before CorpoDateRef is
                            // kept, including those who have already left. A missing start counts
                            // as the earliest date.
                            qry = qry.Where(x => x.Start.GetValueOrDefault(DateTime.MinValue) <= CorpoDateRef);
                        }

                        // Voting filters apply only when a title is selected. Option 1 keeps
                        // voting shareholders and option 2 keeps non-voting ones, and
                        // non-shareholders always pass.
                        if(ask.CorpoShareholderVoting.GetValueOrDefault() != 0 && !string.IsNullOrEmpty(ask.SelectedCorpoTitle))
                        {
                            if(ask.CorpoShareholderVoting.GetValueOrDefault() == 1)
                                qry = qry.Where(x => !BTCorpoActor.IsShareholder(x) || BTCorpoActor.IsShareholderVoting(x, CorpoDateRef));

                            if(ask.CorpoShareholderVoting.GetValueOrDefault() == 2)
                                qry = qry.Where(x => !BTCorpoActor.IsShareholder(x) || !BTCorpoActor.IsShareholderVoting(x, CorpoDateRef));
                        }

                        if(ask.RemoveCorpoTitleDuplicate.GetValueOrDefault())
                        {
                            // The sort puts open-ended or latest-ending entries first, so Distinct
                            // keeps one entry per actor, preferring the current one.
                            qry = qry.OrderByDescending(x => x.End.GetValueOrDefault(DateTime.MaxValue)).ThenBy(x => x.Start.GetValueOrDefault(DateTime.MinValue)).ThenBy(x => x.Id)
                                .Distinct(new DelegateEquity<CorpoActor>(delegate (CorpoActor x, CorpoActor y) { return x.ActorId == y.ActorId; }, delegate (CorpoActor x) { return x.ActorId; }));
                        }


                        // The final list is sorted by display name after any deduplication.
                        foreach(var item in qry.OrderBy(x => x.Actor.DisplayName))
                        {
                            JDFieldChoice choice = new JDFieldChoice()
                            {
                                AnswerRefId = string.Format("[{0}:{1}:{2}]", fldPrefixRef, item.ClassId, item.Id),
                                Value = item.Actor.DisplayName
                            };

                            // The function text is empty unless the function belongs to the
                            // actor's title.
                            var ci = GetFunctionValue(item.FunctionRef, item.TitleRef);

                            // Without a title filter, the description shows the title and, when
                            // present, " - " and the function. For example "Director - Chairman".
                            if(string.IsNullOrEmpty(ask.SelectedCorpoTitle))
                            {
                                // No title filter was applied on this path, so an actor may have
                                // no TitleRef.
                                choice.Description = (item.TitleRef != null ? "" + item.TitleRef.Value : "") + (!string.IsNullOrEmpty(ci) ? " - " + ci : "");
                            }
                            else
                            {
                                choice.Description = ci;
                            }

                            // The start date is shown as is, while the end date is limited by the
                            // rule below.
                            choice.Start = item.Start;
                            // An end date is shown only if it falls on or before CorpoDateRef; a
                            // later end date is left blank.
                            choice.End = item.End.HasValue && item.End.Value <= CorpoDateRef ? item.End : null;

                            //On peut filtrer en sur le Titre, la fonction serra le même pour tous. Il y a aussi un filtre sur les actionnaire, de quelle catégorie qui/qui ne peut pas voter.
                            choice.Filters = new string[] { item.TitleRef != null ? item.TitleRef.Value.ToString() : "" };

                            // The filter value is the title text, or "" when the actor has no
                            // title.
                            options.Add(choice);
                        }
                    }
                }
                else if(ask.Tag == "PER")
                {
                    // PER choices need a matter and are built from the matter's actor report.
                    if(MatterRef != null)
                    {
                        // The report is searched only by matter id, with the other search
                        // arguments left null.
                        ActorMatterReport res = BTMatterActor.SearchMatterActor(Context, null, null, null, new Criterion(null, ActorMatterReportAttributes.MatterId, MatterRef.Id));
                 
                        //Add Intervenants
                        foreach(ActorMatterReportItem ai in res)
                        {
                            // The answer id uses the actor's class id and actor id, so
                            // ApplyChoiceAnswer creates an Actor from it.
                            JDFieldChoice choice = new JDFieldChoice()
                            {
                                AnswerRefId = string.Format("[{0}:{1}:{2}]", fldPrefixRef, ai.Actor.ClassId, ai.ActorId),
                                Value = ai.ActorName,
                                Description = ai.Relations,
                                Filters = ai.RelationsTypes.Select(x => ((MatterActorRelationType)x).GetEnumDescription()).ToArray()
                            };

                            options.Add(choice);
                        }

                        //Add Employee
                        EmployeeCollection empCol = new EmployeeCollection(Context);
                        // Matter actors that are also employees are added a second time as
                        // "Employee" choices.
                        Criterion crit = new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, res.Select(x => x.ActorId).ToArray(), Criterion.Operators.In);
                        // The employee lookup takes every actor id from the report in one query.
                        empCol.Load(crit);

                        // Each matter actor that is also an employee appears a second time, with
                        // the same answer id as its first choice.
                        foreach(Employee emp in empCol)
                        {
                            // The employee choice uses the Employee description as both
                            // description and filter.
                            JDFieldChoice choice = new JDFieldChoice()
                            {
                                AnswerRefId = string.Format("[{0}:{1}:{2}]", fldPrefixRef, emp.Actor.ClassId, emp.ActorId),
                                Value = emp.Actor.DisplayName,
                                Description = MatterActorRelationType.Employee.GetEnumDescription(),
                                Filters = new string[] { MatterActorRelationType.Employee.GetEnumDescription() }
                            };

                            options.Add(choice);
                        }
                    }
                }
            }
            return options;
        }

        /// <summary>
        /// Déclenché l'action suivant le choix fait à l'automatisation
        /// </summary>
        /// <param name="answer"></param>
        public void ApplyChoiceAnswer(string answer)
        {
            // An empty or null answer does nothing.
            if(!string.IsNullOrEmpty(answer))
            {
                //On enlêve les [ ]
                string sTrimAnswer = answer.TrimStart(' ', '[').TrimEnd(' ', ']');
                // For example "[CRA:12:345]" is trimmed to "CRA:12:345" and split into "CRA", "12"
                // and "345". Only the first and last parts are read below.
                string[] vals = sTrimAnswer.Split(':');
                // Any other shape is ignored without error.
                if (vals.Length == 3)
                {
                    //On doit cherche l'objet BO et demader de charger la valeur
                    object boRef = null;
                    // The prefix picks both the object type to create and the group passed to
                    // ForceValue.
                    switch (vals[0])
                    {
                        case "ADM":
                        case "DIR":
                        case "SHR":
                        case "CRA":
                            // A non-numeric id makes Convert throw a FormatException.
                            boRef = Singleton<CorpoActorCreator>.Instance.Create(Convert.ToInt32(vals[2]), Context);
                            break;
                        case "PER":
                            // The actor id is kept in a local so that the PRS lookup below can
                            // reuse it.
                            int actorId = Convert.ToInt32(vals[2]);
                            boRef = Singleton<ActorCreator>.Instance.Create(actorId, Context);
                            // Choosing a person also loads that person's lawyer, or else
                            // representative, into PRS, in the same way as ForceValue.
                            if(MatterRef != null && actorId > 0)
                            {
                                // Every entry for this actor is taken, reference-person roles
                                // included, unlike the party search in ForceValue.
                                var intervs2 = MatterRef.Intervenors.Where(x => x.ActorId == actorId);

                                IEnumerable<IntervenorRelation> relations = BTIntervenorSelector.GetWorkersRelations("AVO", intervs2, Context);
                                if(relations == null || !relations.Any())
                                {
                                    relations = BTIntervenorSelector.GetWorkersRelations("REP", intervs2, Context);
                                }

                                // ForceValue below may load PRS again when the actor is a party in
                                // the matter.
                                if(relations != null)
                                {
                                    SetLoaded(JDFieldGroup.PRS);
                                    LoadValueInvervenorRep(relations.FirstOrDefault(), "PRS_");
                                }
                            }
                            break;
                        // Unknown prefixes create no object. ForceValue still receives the prefix,
                        // and a name that maps to no group makes it do nothing.
                        default:
                            break;
                    }

                    // For an unknown prefix boRef stays null and is passed on as a single null
                    // element.
                    ForceValue(vals[0], boRef);
                }
            }
        }
        #endregion
    }
}
