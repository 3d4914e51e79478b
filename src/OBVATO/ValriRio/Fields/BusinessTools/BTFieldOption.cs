/*
 * Builds the option menus for a document merge field and turns the user's choices back into
 * settings on a JDFieldOption. GetAvailableOptions reads the start and end of a field tag to
 * decide which kinds of option apply. Each Get...Choice or Get...Selection method then yields
 * (code, display text) tuples, some fixed and some loaded through a Context from classifications,
 * ID descriptors or custom matter metadata. The matching Fill... method takes the display text the
 * user picked, looks it up in that same list and stores its code on the option. The last two
 * methods resolve MERGEFIELD codes through a FieldLoader90 into text or content blocks, and no
 * state is kept between any of the calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.ValriRio.Fields;
using OBVATO.Core.Types;
using System.Resources;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.MetaData;
using OBVATO.Core.Contacts.BusinessTools;
using System.Threading;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Contacts.DataObjects;
using OBVATO.Core.Billing.DataObjects;
using OBVATO.Core.Billing.Billing90.DataObjects;
using OBVATO.Core.Corporate.DataObjects;

namespace OBVATO.ValriRio.Fields.BusinessTools
{
    /// <summary>
    /// Holds only constants and static methods, so calls need no set-up and may come in any order;
    /// the only link between a Get method and its Fill method is the tuple list the caller passes
    /// from one to the other.
    /// </summary>
    public static class BTFieldOption
    {
        #region Option Display

        /// <summary>
        /// Suffixes matched, ignoring case, against the end of a field tag in GetAvailableOptions;
        /// each one selects the format or selection option for that kind of value.
        /// </summary>
        public const string c_AdresseCodeName = "address";
        public const string c_AdresseRefCodeName = "addressref";
        public const string c_NameCodeName = "name";
        public const string c_DateCodeName = "date";
        public const string c_NumberCodeName = "mnt";
        public const string c_PhoneCodeName = "phone";
        public const string c_EmailCodeName = "email";
        public const string c_EmailsRefCodeName = "emailsref";
        public const string c_IdCodeName = "id";

        

        /// <summary>
        /// Prefixes matched against the start of a field tag; these add to whatever the suffix
        /// checks already chose rather than replacing it.
        /// </summary>
        public const string c_IntervenorRoleCodeName = "wrk";
        public const string c_IntervenorRelationsCodeName = "wka";
        public const string c_IntervenorContactCodeName = "wkc";
        public const string c_ClientContactCodeName = "clc";
        public const string c_PersonContactCodeName = "prc";
        /// <summary>
        /// Sentinel code in the date and number format lists: when the picked entry carries it, the
        /// Fill methods store the caller's own format string instead of this code.
        /// </summary>
        public const string c_DoNetPRefixe = "[.NET]";
        public const string c_CorpoActorCodeName = "cra";
        
        /// <summary>
        /// Tag suffixes for classification fields; every tag ending in one of the last three also
        /// ends in the general one, which is what GetAvailableOptions tests, while
        /// GetClassificationSelectionChoice uses the specific ones to pick which object types to
        /// load.
        /// </summary>
        public const string c_ClassificationGeneralName = "CI";
        public const string c_ClassificationActorName = "PerCI";
        public const string c_ClassificationEmployeeName = "EmpCI";
        public const string c_ClassificationMatterName = "MatCI";
        
        /// <summary>
        /// Only the tag is copied from the field; every other setting keeps the JDFieldOption
        /// default until a Fill method sets it.
        /// </summary>
        public static JDFieldOption ConvertAsFieldOption(JDField Field)
        {
            JDFieldOption option = new JDFieldOption { Tag = Field.Code };
            return option;
        }

        /// <summary>
        /// Builds the list from three independent passes over the tag: a suffix chain where only
        /// the first matching branch runs, a prefix chain where likewise only one branch runs, then
        /// exact-tag and substring checks that may add more. A tag matching nothing yields an empty
        /// list. Example: a tag such as "wka_client_address" ends with "address" and starts with
        /// "wka", giving AddressFormat, AddressSelection, IntervenorSelection and
        /// IntervenorRepSelection.
        /// </summary>
        public static List<JDOptions> GetAvailableOptions(JDFieldOption FieldOption)
        {
            List<JDOptions> availableOptions = new List<JDOptions>();

            // Suffix tests use the current culture and ignore case; "addressref" needs its own
            // branch because a tag ending in it does not end in "address", and it gets the format
            // option without the address selection.
            if (FieldOption.Tag.EndsWith(c_AdresseCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                availableOptions.Add(JDOptions.AddressFormat);
                availableOptions.Add(JDOptions.AddressSelection);
            }
            else if (FieldOption.Tag.EndsWith(c_AdresseRefCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                availableOptions.Add(JDOptions.AddressFormat);
            }
            else if (FieldOption.Tag.EndsWith(c_NameCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                availableOptions.Add(JDOptions.NameFormat);
            }
            else if (FieldOption.Tag.EndsWith(c_NumberCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                availableOptions.Add(JDOptions.NumberFormat);
            }
            else if (FieldOption.Tag.EndsWith(c_DateCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                availableOptions.Add(JDOptions.DateFormat);
            }
            else if (FieldOption.Tag.EndsWith(c_PhoneCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                availableOptions.Add(JDOptions.PhoneSelection);
            }
            else if (FieldOption.Tag.EndsWith(c_EmailCodeName, StringComparison.CurrentCultureIgnoreCase) ||
                FieldOption.Tag.EndsWith(c_EmailsRefCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                availableOptions.Add(JDOptions.EmailSelection);
            }
            else if (FieldOption.Tag.EndsWith(c_IdCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                // Reached by any tag ending in "id", in any case, that matched no earlier suffix.
                availableOptions.Add(JDOptions.IDSelection);
            }
            else if (FieldOption.Tag.EndsWith(c_ClassificationGeneralName, StringComparison.CurrentCultureIgnoreCase))
            {
                // Tags ending in "PerCI", "EmpCI", "MatCI" or "CategCI" all end in "CI" as well,
                // so each classification field gets ClassificationSelection here.
                availableOptions.Add(JDOptions.ClassificationSelection);
            }

            // Separate chain on the tag's prefix; it runs even when a suffix already matched, so
            // one tag can offer both a format option and an intervenor or contact selection.
            if (FieldOption.Tag.StartsWith(c_IntervenorRoleCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                availableOptions.Add(JDOptions.IntervenorSelection);
            }
            else if (FieldOption.Tag.StartsWith(c_IntervenorRelationsCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                // The Any guard keeps IntervenorSelection from appearing twice in the returned
                // list.
                if (!availableOptions.Any(x => x == JDOptions.IntervenorSelection)) availableOptions.Add(JDOptions.IntervenorSelection);
                availableOptions.Add(JDOptions.IntervenorRepSelection);
            }
            else if (FieldOption.Tag.StartsWith(c_IntervenorContactCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                if (!availableOptions.Any(x => x == JDOptions.IntervenorSelection)) availableOptions.Add(JDOptions.IntervenorSelection);
                availableOptions.Add(JDOptions.ContactSelection);
            }
            else if (FieldOption.Tag.StartsWith(c_ClientContactCodeName, StringComparison.CurrentCultureIgnoreCase)
                || FieldOption.Tag.StartsWith(c_PersonContactCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                // Client and person contact prefixes share one branch and add only
                // ContactSelection.
                if (!availableOptions.Any(x => x == JDOptions.ContactSelection)) availableOptions.Add(JDOptions.ContactSelection);
            }
            else if (FieldOption.Tag.StartsWith(c_CorpoActorCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                // Corporate actor fields get both pickers; the function choices are later built
                // from the title the user picked, through GetCorpoActorFunctionSelection.
                availableOptions.Add(JDOptions.CorpoTitleSelection);
                availableOptions.Add(JDOptions.CorpoFunctionSelection);
            }

            // Exact, case-insensitive match on the whole tag; neither of these two tags ends with
            // "date" or "mnt", so DateFormat and NumberFormat are not already in the list when
            // added here.
            if (FieldOption.Tag.Equals("MAT_Perso", StringComparison.CurrentCultureIgnoreCase))
            {
                availableOptions.Add(JDOptions.MatterCustomSelection);
                availableOptions.Add(JDOptions.DateFormat);
                availableOptions.Add(JDOptions.NumberFormat);
            }

            if (FieldOption.Tag.Equals("MCT_Row", StringComparison.CurrentCultureIgnoreCase))
            {
                availableOptions.Add(JDOptions.MatterCustomSelection);
                availableOptions.Add(JDOptions.DateFormat);
                availableOptions.Add(JDOptions.NumberFormat);
            }

            // Substring test anywhere in the tag, so a tag like "x_wka_y", whose "wka" part is not
            // at the start, still gets the representative picker even though the prefix chain did
            // not match it.
            if (FieldOption.Tag.IndexOf("_wka_", StringComparison.CurrentCultureIgnoreCase)>=0)
            {
                availableOptions.Add(JDOptions.IntervenorRepSelection);
            }

            return availableOptions;
        }

        /// <summary>
        /// Item1 is the code stored in FormatAddressValue and Item2 the French display text that
        /// FillFieldOptionAddressFormat matches back, so display texts must stay unique within the
        /// list.
        /// </summary>
        public static List<Tuple<string, string>> GetAddresseFormatChoice()
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();

            list.Add(new Tuple<string, string>("Std", "Standard (format enveloppe)"));//standard
            list.Add(new Tuple<string, string>("Single", "Sur une ligne"));//une ligne
            list.Add(new Tuple<string, string>("Street", "Rue seulement"));//rue
            list.Add(new Tuple<string, string>("City", "Ville seulement"));
            list.Add(new Tuple<string, string>("Division", "Province seulement"));
            list.Add(new Tuple<string, string>("Postal", "Code postal seulement"));
            list.Add(new Tuple<string, string>("Cntry", "Pays seulement"));
            list.Add(new Tuple<string, string>("Proc", "Procédure (au ..., district de"));//procedure
            list.Add(new Tuple<string, string>("Full", "Complète"));//complete

            return list;
        }

        /// <summary>
        /// Same (code, display) layout as the address formats; the bracketed sample in each label
        /// shows the shape of the output.
        /// </summary>
        public static List<Tuple<string, string>> GetNameFormatChoice()
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();

            list.Add(new Tuple<string, string>("Std", "Standard [Prénom Nom]"));//pn
            list.Add(new Tuple<string, string>("Reverse", "Inversé [Nom, Prénom]"));//np
            list.Add(new Tuple<string, string>("First", "Prénom seulement [Prénom]"));
            list.Add(new Tuple<string, string>("Last", "Nom de famille seulement [Nom]"));
            list.Add(new Tuple<string, string>("StdTitle", "Standard avec le titre [Mr. Prénom Nom]"));
            list.Add(new Tuple<string, string>("LastTitle", "Titre et nom de famille [Mr. Nom]"));
            list.Add(new Tuple<string, string>("Title", "Titre seulement [Mr.]"));
            list.Add(new Tuple<string, string>("Att", "Attention titre standard [Attention Mr. Prénom Nom]"));

            return list;
        }

        /// <summary>
        /// The last entry carries c_DoNetPRefixe as its code; FillFieldOptionDateFormat recognises
        /// it and stores the user's own format string, quoted, in place of the code.
        /// </summary>
        public static List<Tuple<string, string>> GetDateFormatChoice()
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();

            list.Add(new Tuple<string, string>("Std", "Standard selon les valeurs du logiciel et de la langue"));//standard
            list.Add(new Tuple<string, string>("Text", "Tout en texte (20ème jour du mois de...)"));//text
            list.Add(new Tuple<string, string>("ieme", "Seulement le jour en ième (1er, 2ème)"));
            list.Add(new Tuple<string, string>(c_DoNetPRefixe, "Chaine de formattage personnalisée (yyyy-MM-dd, etc..)"));

            return list;
        }

        /// <summary>
        /// The c_DoNetPRefixe entry works as in the date list, letting FillFieldOptionNumberFormat
        /// store a custom pattern such as N2.
        /// </summary>
        public static List<Tuple<string, string>> GetNumberFormatChoice()
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();

            list.Add(new Tuple<string, string>(string.Empty, "La Valeur par défaut varie selon le champs"));
            list.Add(new Tuple<string, string>("Text", "Tout en texte (Un, Deux, Trois, etc...)"));
            list.Add(new Tuple<string, string>(c_DoNetPRefixe, "Chaine de formattage personnalisée (0.00,0.##, N2, etc..)"));

            return list;
        }

        /// <summary>
        /// Codes are what FillFieldOptionPhoneSelection stores in SelectedPhoneValue; labels are
        /// matched ignoring case, so no two entries may share one.
        /// </summary>
        public static List<Tuple<string, string>> GetPhoneSelectionChoice()
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();

            list.Add(new Tuple<string, string>("1", "Premier téléphone"));//first
            list.Add(new Tuple<string, string>("2", "Deuxième téléphone"));
            list.Add(new Tuple<string, string>("3", "Troisième téléphone"));
            list.Add(new Tuple<string, string>("Home", "Domicile"));
            list.Add(new Tuple<string, string>("Office", "Bureau"));
            list.Add(new Tuple<string, string>("Fax", "Fax"));
            list.Add(new Tuple<string, string>("Cell", "Cellulaire"));
            list.Add(new Tuple<string, string>("TF", "Numéro sans frais (morale seulement)"));
            list.Add(new Tuple<string, string>("Other", "Autre")); //other

            return list;
        }

        /// <summary>
        /// Codes land in SelectedAddressValue through FillFieldOptionAddressSelection; the labels
        /// must stay distinct for the reverse lookup to work.
        /// </summary>
        public static List<Tuple<string, string>> GetAddressSelectionChoice()
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();

            list.Add(new Tuple<string, string>("1", "Première addresse")); //first
            list.Add(new Tuple<string, string>("2", "Deuxième addresse"));
            list.Add(new Tuple<string, string>("3", "Troisième addresse"));
            list.Add(new Tuple<string, string>("Home", "Domicile"));
            list.Add(new Tuple<string, string>("Office", "Bureau"));
            list.Add(new Tuple<string, string>("Succ", "Succursale"));
            list.Add(new Tuple<string, string>("HQ", "Headquarter"));
            list.Add(new Tuple<string, string>("Other", "Autre"));

            return list;
        }

        /// <summary>
        /// Codes land in SelectedEmailValue through FillFieldOptionEmailSelection, matched back by
        /// label.
        /// </summary>
        public static List<Tuple<string, string>> GetEmailSelectionChoice()
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();

            list.Add(new Tuple<string, string>("1", "Premier courriel"));//first
            list.Add(new Tuple<string, string>("2", "Deuxième courriel"));
            list.Add(new Tuple<string, string>("3", "Troisième courriel"));
            list.Add(new Tuple<string, string>("Home", "Domicile"));
            list.Add(new Tuple<string, string>("Office", "Bureau"));
            list.Add(new Tuple<string, string>("Notif", "Notification"));
            list.Add(new Tuple<string, string>("Other", "Autre")); //other

            return list;
        }

        /// <summary>
        /// Builds the ID choices in four passes: physical actors with SystemId zero or more,
        /// physical actors with a negative SystemId, then the same two for moral actors. Each code
        /// carries the actor kind and which number identifies the descriptor: "P" or "M" plus
        /// SystemId, or "P#" or "M#" plus Id when SystemId is negative. Example: a physical
        /// descriptor with SystemId 2 gives "P2"; a moral one with SystemId -1 and Id 57 gives
        /// "M#57".
        /// </summary>
        public static List<Tuple<string, string>> GetIdSelectionChoice(Context context)
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();

            IdNumberDescriptorCollection coll = new IdNumberDescriptorCollection(context);
            // Load fills the collection through the given context before filtering; the same
            // loaded collection serves all four passes.
            coll.Load();

            int Classid = ClassIds.Get(typeof (PhysicalActor));
            foreach (IdNumberDescriptor o in coll.Where(x => x.ObjectClassId == Classid && x.SystemId >=0))
            {
                list.Add(new Tuple<string, string>("P" + o.SystemId, o.Description.Value));
            }
            foreach (IdNumberDescriptor o in coll.Where(x => x.ObjectClassId == Classid && x.SystemId < 0))
            {
                list.Add(new Tuple<string, string>("P#" + o.Id, o.Description.Value));
            }

            Classid = ClassIds.Get(typeof(MoralActor));
            foreach (IdNumberDescriptor o in coll.Where(x => x.ObjectClassId == Classid && x.SystemId >= 0))
            {
                string desc = o.Description.Value;
                // A moral description equal, ignoring case, to one already listed gets " (Moral)"
                // appended, so FillFieldOptionIdSelection, which matches on display text, can tell
                // the two apart; physical descriptions are never suffixed.
                if (list.Any(x => x.Item2.Equals(desc, StringComparison.OrdinalIgnoreCase))) desc += " (Moral)";
                list.Add(new Tuple<string, string>("M" + o.SystemId, desc));
            }
            foreach (IdNumberDescriptor o in coll.Where(x => x.ObjectClassId == Classid && x.SystemId < 0))
            {
                string desc = o.Description.Value;
                if (list.Any(x => x.Item2.Equals(desc, StringComparison.OrdinalIgnoreCase))) desc += " (Moral)";
                list.Add(new Tuple<string, string>("M#" + o.Id, desc));
            }

            return list;
        }

        /// <summary>
        /// Lists intervenor roles from the IntervenorRole classification, leaving out the matter
        /// responsible, client responsible and client roles and any item without a code, so each
        /// stored value is a non-empty CodeOrId.
        /// </summary>
        public static List<Tuple<string, string>> GetIntervenorSelection(Context context)
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();

            ClassificationDef definition = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole, false);

            int[] roleIdToIgnore = new int[]{IntervenorRoleSystemIds.MatterResponsible, 
                IntervenorRoleSystemIds.ClientResponsible, 
                IntervenorRoleSystemIds.Client};

            foreach (ClassificationItem item in definition.Items)
            {
                if (!roleIdToIgnore.Contains(item.SystemId) && !string.IsNullOrEmpty(item.CodeOrId))
                    list.Add(new Tuple<string, string>(item.CodeOrId, item.Value.Value));
            }

            return list;
        }

        public static List<Tuple<string, string>> GetIntervenorRelationsSelection(Context context)
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();

            // Unlike the role list, no relation is excluded apart from items without a code.
            ClassificationDef definition = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRelations, false);

            foreach (ClassificationItem item in definition.Items)
            {
                if (!string.IsNullOrEmpty(item.CodeOrId))
                    list.Add(new Tuple<string, string>(item.CodeOrId, item.Value.Value));
            }

            return list;
        }

        /// <summary>
        /// Returns a fixed set of five contact roles; the codes, not the French labels, are what
        /// FillFieldOptionContactSelection stores.
        /// </summary>
        public static List<Tuple<string, string>> GetContactSelection(Context context)
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();

            list.Add(new Tuple<string, string>("FAT", "Père"));
            list.Add(new Tuple<string, string>("MOT", "Mère"));
            list.Add(new Tuple<string, string>("CHD", "Enfant"));
            list.Add(new Tuple<string, string>("TUT", "Tuteur légal"));
            list.Add(new Tuple<string, string>("CJT", "Conjoint"));

            return list;
        }

        /// <summary>
        /// Each suffix test is a separate if, so matching loads add up into one list, and
        /// AddClassificationTuples drops definitions already present by code. A code ending in none
        /// of the four suffixes, including the bare "CI", yields an empty list.
        /// </summary>
        public static List<Tuple<string, string>> GetClassificationSelectionChoice(Context context, string code)
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();

            if (code.EndsWith(c_ClassificationActorName, StringComparison.OrdinalIgnoreCase))
            {
                // Actor classifications are requested for moral and physical actors together in a
                // single call.
                List<ClassificationDef> classifications = BTClassification.GetClassificationDef(context,
                    new Type[] {typeof (MoralActor), typeof (PhysicalActor)});
                AddClassificationTuples(list, classifications);
            }
            if (code.EndsWith(c_ClassificationMatterName, StringComparison.OrdinalIgnoreCase))
            {
                List<ClassificationDef> classifications = BTClassification.GetClassificationDef(context,
                    new Type[] {typeof (Matter)});
                AddClassificationTuples(list, classifications);
            }
            if (code.EndsWith(c_ClassificationEmployeeName, StringComparison.OrdinalIgnoreCase))
            {
                List<ClassificationDef> classifications = BTClassification.GetClassificationDef(context,
                    new Type[] {typeof (Employee)});
                AddClassificationTuples(list, classifications);
            }
            if (code.EndsWith("CategCI", StringComparison.OrdinalIgnoreCase))
            {
                List<ClassificationDef> classifications = BTClassification.GetClassificationDef(context,
                    new Type[] { typeof(ShareCategory) });
                AddClassificationTuples(list, classifications);
            }
            // Sorted by display text with an ordinal, case-insensitive comparison, after all
            // loads, so entries from different object types interleave alphabetically.
            list = list.OrderBy(x => x.Item2, StringComparer.OrdinalIgnoreCase).ToList();
            return list;
        }

        /// <summary>
        /// Appends one tuple per definition not already present; the code is "$#" plus SystemId
        /// when SystemId is positive, otherwise "|#" plus Id. Example: SystemId 4 gives "$#4";
        /// SystemId 0 with Id 31 gives "|#31". Checking Item1 first keeps a definition returned for
        /// two requested types from appearing twice.
        /// </summary>
        private static void AddClassificationTuples(List<Tuple<string, string>> tuples, IEnumerable<ClassificationDef> classifications)
        {
            foreach (ClassificationDef o in classifications)
            {
                string id = "|#" + o.Id;
                if (o.SystemId > 0) id = "$#" + o.SystemId;
                string title = o.Name.ToString();
                if (!tuples.Any(x => x.Item1 == id)) tuples.Add(new Tuple<string, string>(id, title));
            }
        }
        #endregion

        #region FieldOption interaction

        /// <summary>
        /// Collects every custom matter metadata key across all matter types, nested ones included
        /// through GetRecursiveList, each labelled "section\label" in the thread's current
        /// language. Keys compare ignoring case, and the first matter type that defines a key
        /// supplies its label.
        /// </summary>
        public static List<Tuple<string, string>> GetMatterCustomKeySelectionChoice(Context restrictedcontext)
        {

            List<Tuple<string, string>> list = new List<Tuple<string,string>>();
            // Matter types are read through the context PermissionManager's GetUnrestrictedContext
            // returns for the caller's context, not through the caller's context itself.
            Context unrestrictedcontext = Singleton<PermissionManager>.Instance.GetUnrestrictedContext(restrictedcontext);

            // Two-letter lowercase language code, such as "fr" or "en", used to pick the localized
            // section names and labels.
            string shortLanguageCode = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.ToLower();

            Dictionary<string, string> dictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            ClassificationDef typeDefinition = BTClassification.GetClassificationDef(unrestrictedcontext, ClassificationSystemIds.MatterTypes, true);

            foreach (ClassificationItem item in typeDefinition.Items.GetRecursiveList())
            {

                // Matter types that define no custom sections are skipped.
                List<CustomMatterMetaDataDefSection> sectionList = item.MatterTypeDef.CustomMetaDataDefSections;
                if (sectionList == null) continue;

                foreach (CustomMatterMetaDataDefSection section in sectionList.Where(x => x.SectionName != null))
                {
                    string sectionName = "";
                    // Localized name first; when it is missing or empty, fall back to the first
                    // non-empty translation, and drop the section when there is none.
                    if (section.SectionName.ContainsKey(shortLanguageCode)) sectionName = section.SectionName[shortLanguageCode];
                    if (string.IsNullOrEmpty(sectionName)) sectionName = section.SectionName.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x));
                    if (string.IsNullOrEmpty(sectionName)) continue;

                    // Definitions with no label dictionary or an empty key are filtered out before
                    // any lookup.
                    foreach (CustomMatterMetaDataDef def in section.CustomMetaDataDefs.Where(x => x.Label != null && !string.IsNullOrEmpty(x.Key)))
                    {
                        string label = "";
                        if (def.Label.ContainsKey(shortLanguageCode)) label = def.Label[shortLanguageCode];
                        if (string.IsNullOrEmpty(label)) label = def.Label.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x));
                        if (string.IsNullOrEmpty(label)) continue;

                        // First definition wins: a key already seen under another matter type
                        // keeps its earlier label. Example: section "Tribunal" with label "Juge"
                        // is shown as "Tribunal\Juge".
                        if (dictionary.ContainsKey(def.Key)) continue;
                        dictionary[def.Key] = sectionName + "\\" + label;
                    }
                }
            }

            // Item1 is the metadata key, which FillFieldOptionMatterCustomSelection stores in
            // SelectedMatterCustom.
            list = dictionary.Select(x => new Tuple<string, string>(x.Key, x.Value)).ToList();

            return list;
        }

        /// <summary>
        /// Same traversal as GetMatterCustomKeySelectionChoice, but lists whole sections that are
        /// tables and have a key, labelled with the section name alone.
        /// </summary>
        public static List<Tuple<string, string>> GetMatterCustomTableKeySelectionChoice(Context restrictedcontext)
        {

            List<Tuple<string, string>> list = new List<Tuple<string, string>>();
            Context unrestrictedcontext = Singleton<PermissionManager>.Instance.GetUnrestrictedContext(restrictedcontext);

            string shortLanguageCode = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.ToLower();

            Dictionary<string, string> dictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            ClassificationDef typeDefinition = BTClassification.GetClassificationDef(unrestrictedcontext, ClassificationSystemIds.MatterTypes, true);

            foreach (ClassificationItem item in typeDefinition.Items.GetRecursiveList())
            {

                List<CustomMatterMetaDataDefSection> sectionList = item.MatterTypeDef.CustomMetaDataDefSections;
                if (sectionList == null) continue;

                foreach (CustomMatterMetaDataDefSection section in sectionList.Where(x => x.SectionName != null && !string.IsNullOrEmpty(x.Key) && x.IsTable))
                {
                    string sectionName = "";
                    if (section.SectionName.ContainsKey(shortLanguageCode)) sectionName = section.SectionName[shortLanguageCode];
                    if (string.IsNullOrEmpty(sectionName)) sectionName = section.SectionName.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x));
                    if (string.IsNullOrEmpty(sectionName)) continue;

                    // Plain assignment instead of a ContainsKey check, so here a later matter
                    // type's section name replaces an earlier one for the same key.
                    dictionary[section.Key] = sectionName;

                }
            }

            list = dictionary.Select(x => new Tuple<string, string>(x.Key, x.Value)).ToList();

            return list;
        }

        /// <summary>
        /// Returns the description of the first descriptor with the given SystemId, or an empty
        /// string when none matches.
        /// </summary>
        private static string GetStringFromCollection(int systemId, IdNumberDescriptorCollection Collection)
        {
            IdNumberDescriptor idNumber = Collection.FirstOrDefault(x => x.SystemId == systemId);

            if (idNumber == null) return string.Empty;

            return idNumber.Description.Value;
        }

        /// <summary>
        /// Lists the items of the TitlesAndFunctions classification, whose children are the
        /// functions read by GetCorpoActorFunctionSelection; unlike the intervenor lists, items
        /// without a code are not filtered out.
        /// </summary>
        public static List<Tuple<string, string>> GetCorpoActorTitleSelection(Context context)
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();
            ClassificationDef definition = BTClassification.GetClassificationDef(context, ClassificationSystemIds.TitlesAndFunctions, false);

            foreach (ClassificationItem item in definition.Items)
            {
                list.Add(new Tuple<string, string>(item.CodeOrId, item.Value.Value));
            }

            return list;

        }

        /// <summary>
        /// Finds the title item by an exact, case-sensitive comparison of its display value with
        /// title, so the caller passes the label, not the code; an unknown title gives an empty
        /// list, otherwise the item's children become the function choices.
        /// </summary>
        public static List<Tuple<string, string>> GetCorpoActorFunctionSelection(Context context, string title)
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();
            ClassificationDef definition = BTClassification.GetClassificationDef(context, ClassificationSystemIds.TitlesAndFunctions, false);

            ClassificationItem item = definition.Items.FirstOrDefault(x=>x.Value.Value == title);
            if (item != null)
            {
                foreach (ClassificationItem child in item.Children)
                {
                    list.Add(new Tuple<string, string>(child.CodeOrId, child.Value.Value));
                }
            }

            return list;
        }
        #endregion


        #region Retrieve FieldOption

        #region Fill Field option from SelectionList

        /// <summary>
        /// Each Fill method takes the display text the user picked plus the list the matching Get
        /// method produced, and stores the code found by GetItemFromList; a text not in the list
        /// stores an empty string.
        /// </summary>
        public static void FillFieldOptionAddressFormat(string title, List<Tuple<string, string>> list, JDFieldOption option)
        {
            option.FormatAddressValue = GetItemFromList(title, list);
        }

        public static void FillFieldOptionNameFormat(string title, List<Tuple<string, string>> list, JDFieldOption option)
        {
            option.FormatNameValue = GetItemFromList(title, list);
        }

        /// <summary>
        /// Unlike most Fill methods, an unmatched title leaves FormatDateValue unchanged. When the
        /// matched code is c_DoNetPRefixe, titleDotNet is stored with a double quote on each side,
        /// so a custom yyyy-MM-dd is saved as that text wrapped in quotes.
        /// </summary>
        public static void FillFieldOptionDateFormat(string title, string titleDotNet, List<Tuple<string, string>> list, JDFieldOption option)
        {

            Tuple<string, string> item = list.FirstOrDefault(x => x.Item2.ToLower() == title.ToLower());
            if (item != null && item.Item1 == c_DoNetPRefixe) option.FormatDateValue = "\"" + titleDotNet + "\"";
            else if (item != null) option.FormatDateValue = item.Item1;
        }

        /// <summary>
        /// Same rules as the date variant: a custom pattern such as 0.00 is stored inside double
        /// quotes, and no match leaves NumFormat as it was.
        /// </summary>
        public static void FillFieldOptionNumberFormat(string title, string titleDotNet, List<Tuple<string, string>> list, JDFieldOption option)
        {
            Tuple<string, string> item = list.FirstOrDefault(x => x.Item2.ToLower() == title.ToLower());
            if (item != null && item.Item1 == c_DoNetPRefixe) option.NumFormat = "\"" + titleDotNet + "\"";
            else if (item != null) option.NumFormat = item.Item1;
        }

        public static void FillFieldOptionPhoneSelection(string title, List<Tuple<string, string>> list, JDFieldOption option)
        {
            option.SelectedPhoneValue = GetItemFromList(title, list);
        }

        public static void FillFieldOptionAddressSelection(string title, List<Tuple<string, string>> list, JDFieldOption option)
        {
            option.SelectedAddressValue = GetItemFromList(title, list);
        }

        public static void FillFieldOptionEmailSelection(string title, List<Tuple<string, string>> list, JDFieldOption option)
        {
            option.SelectedEmailValue = GetItemFromList(title, list);
        }

        public static void FillFieldOptionIdSelection(string title, List<Tuple<string, string>> list, JDFieldOption option)
        {
            option.SelectedIdValue = GetItemFromList(title, list);
        }

        public static void FillFieldOptionIntervenorSelection(string title, List<Tuple<string, string>> list, JDFieldOption option)
        {
            option.SelectedIntervenorStatus = GetItemFromList(title, list);
        }
        /// <summary>
        /// Stores the representative status code picked from the intervenor relations list.
        /// </summary>
        public static void FillFielOptionIntervenorRepSelection(string title, List<Tuple<string, string>> list, JDFieldOption option)
        {
            option.SelectedIntervenorRepStatus = GetItemFromList(title, list);
        }

        public static void FillFieldOptionContactSelection(string title, List<Tuple<string, string>> list, JDFieldOption option)
        {
            option.SelectedContactRole = GetItemFromList(title, list);
        }

        public static void FillFieldOptionClassificationSelection(string title, List<Tuple<string, string>> list, JDFieldOption option)
        {
            option.SelectedClassificationDefinition = GetItemFromList(title, list);
        }

        public static void FillFieldOptionMatterCustomSelection(string title, List<Tuple<string, string>> list, JDFieldOption option)
        {
            option.SelectedMatterCustom = GetItemFromList(title, list);
        }

        /// <summary>
        /// Typed counterpart for CaseOptionEnum lists; no match leaves CaseOption unchanged rather
        /// than resetting it.
        /// </summary>
        public static void FillFieldOptionCaseOptionSelection(string title, List<Tuple<CaseOptionEnum, string>> list, JDFieldOption option)
        {
            Tuple<CaseOptionEnum, string> item = list.FirstOrDefault(x => x.Item2.ToLower() == title.ToLower());
            if (item != null) option.CaseOption = item.Item1;
        }

        /// <summary>
        /// Compares lowercased strings under the current culture and returns the code of the first
        /// match, or an empty string; with duplicate labels in a list, later entries can never be
        /// returned.
        /// </summary>
        private static string GetItemFromList(string title, List<Tuple<string, string>> list)
        {
            Tuple<string, string> item = list.FirstOrDefault(x => x.Item2.ToLower() == title.ToLower());
            if (item != null) return item.Item1;
            return string.Empty;
        }

        public static void FillFieldOptionCorpoTitleSelection(string title, List<Tuple<string, string>> list, JDFieldOption option)
        {
            option.SelectedCorpoTitle = GetItemFromList(title, list);
        }

        public static void FillFieldOptionCorpoFunctionSelection(string title, List<Tuple<string, string>> list, JDFieldOption option)
        {
            option.SelectedCorpoFunction = GetItemFromList(title, list);
        }
        #endregion

        #region Fill Field option from document
        /// <summary>
        /// Resolves each code starting with "MERGEFIELD", ignoring case, into display text keyed by
        /// the full code string. The code goes to the JDFieldOption constructor and the loader
        /// finds a value from that option; strings go through the fusion helper's FusionText,
        /// formatter objects format themselves with the same option, and null or other values are
        /// left out. A null sequence gives an empty dictionary, and a repeated code overwrites its
        /// own entry.
        /// </summary>
        public static Dictionary<string, string> GetStringValuesFromCodes(IEnumerable<string> codes, FieldLoader90 fieldLoader, WordFusionHelper fusionHelper)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            if (codes != null)
            {
                foreach (string tag in codes.Where(x => x.StartsWith("MERGEFIELD", StringComparison.InvariantCultureIgnoreCase)))
                {
                    JDFieldOption option = new JDFieldOption(tag);
                    object value = fieldLoader.GetValue(option);
                    if (value != null)
                    {
                        if (value is string)
                        {
                            dictionary[tag] = fusionHelper.FusionText(value.ToString());
                        }
                        else if (value is IFieldFormatter)
                        {
                            dictionary[tag] = (value as IFieldFormatter).GetValue(option);
                        }

                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Counterpart of GetStringValuesFromCodes for content blocks: only values that are
        /// ContentBase are kept, keyed by the full code, while strings and formatters are left out.
        /// </summary>
        public static Dictionary<string, ContentBase> GetBlocksFromCodes(IEnumerable<string> codes, FieldLoader90 fieldLoader)
        {
            Dictionary<string, ContentBase> dictionary = new Dictionary<string, ContentBase>();
            if (codes != null)
            {
                foreach (string tag in codes.Where(x => x.StartsWith("MERGEFIELD", StringComparison.OrdinalIgnoreCase)))
                {
                    JDFieldOption option = new JDFieldOption(tag);
                    object value = fieldLoader.GetValue(option);
                    if (value != null && value is ContentBase)
                    {
                        dictionary[tag] = value as ContentBase;
                    }
                }
            }
            return dictionary;
        }

        #endregion


        #endregion

    }
}
