/*
 * Holds the group code names for list fields and the helpers that build list options: which
 * selections a list field offers, the caption lists those selections use, and setters that store
 * the code matching a chosen caption. GetAvailableOptions chooses selections from the prefix of
 * the option's tag; the Get...Selection methods build (code, caption) pairs, most of them from
 * classification definitions loaded through the context; the Fill... methods turn a caption back
 * into its code through GetItemFromList. The constants are lowercase and BTAccordOption compares
 * lower-cased group codes against them.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.ValriRio.Fields;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.ValriRio.Fields.BusinessTools
{
    public static class BTPERLstOption
    {
        /// <summary>
        /// Prefixes are compared case-insensitively here and against lower-cased codes in
        /// BTAccordOption, so these values stay lowercase.
        /// </summary>
        public const string c_IntervenorRoleCodeName = "wrk";
        public const string c_IntervenorRelationsCodeName = "wka";
        public const string c_AvpRelationsCodeName = "avp_wka";
        public const string c_ClientRelationsCodeName = "cli_wka";
        public const string c_AvpCodeName = "avp";
        public const string c_CorpoActorCodeName = "cra";
        public const string c_MatterCustomTableName = "mct";


        public static JDLstOption ConvertAsFieldOption(JDField Field, Context context)        
        {
            // Only the tag is set, to the field's code; GetAvailableOptions later reads that tag
            // to decide which selections apply.
            return new JDLstOption { Tag = Field.Code };            
        }

        /// <summary>
        /// Each prefix test is independent and adds to the list: "wrk..." gives
        /// IntervenorSelection; "wka..." gives IntervenorSelection then IntervenorRepSelection;
        /// "avp_wka..." gives IntervenorRepSelection; "cra..." gives title then function; "mct..."
        /// gives the custom table selection; any other tag gives an empty list.
        /// </summary>
        public static List<JDPERLstOptions> GetAvailableOptions(JDLstOption FieldOption)        
        {
            List<JDPERLstOptions> returnList = new List<JDPERLstOptions>();            
            if (FieldOption.Tag.StartsWith(c_IntervenorRoleCodeName, StringComparison.CurrentCultureIgnoreCase)) returnList.Add(JDPERLstOptions.IntervenorSelection);            
            if (FieldOption.Tag.StartsWith(c_IntervenorRelationsCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                if (!returnList.Any(x => x == JDPERLstOptions.IntervenorSelection)) returnList.Add(JDPERLstOptions.IntervenorSelection);
                returnList.Add(JDPERLstOptions.IntervenorRepSelection);
            }
            if (FieldOption.Tag.StartsWith(c_AvpRelationsCodeName, StringComparison.CurrentCultureIgnoreCase)) returnList.Add(JDPERLstOptions.IntervenorRepSelection);
            if (FieldOption.Tag.StartsWith(c_CorpoActorCodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                returnList.Add(JDPERLstOptions.CorpoTitleSelection);
                returnList.Add(JDPERLstOptions.CorpoFunctionSelection);
            }
            if (FieldOption.Tag.StartsWith(c_MatterCustomTableName, StringComparison.CurrentCultureIgnoreCase))
            {
                returnList.Add(JDPERLstOptions.MatterCustomTableSelection);
            }


            return returnList;
        }
        /// <summary>
        /// Returns a fixed list of eight uppercase group codes; five captions are literal text and
        /// the last three come from WordFieldDesc.
        /// </summary>
        public static List<Tuple<String, String>> GetGroupSelection()
        {
            List<Tuple<string, string>> returnValue = new List<Tuple<string, string>>();

            returnValue.Add(new Tuple<string, string>("WRK", "Intervenant"));
            returnValue.Add(new Tuple<string, string>("WKA", "Représentant de l'intervenant"));
            returnValue.Add(new Tuple<string, string>("AVP", "Partie adverse"));
            returnValue.Add(new Tuple<string, string>("AVP_WKA", "Représentant de la partie adverse"));
            returnValue.Add(new Tuple<string, string>("CRA", "Personne corporative"));
            returnValue.Add(new Tuple<string, string>("IRI", WordFieldDesc.IRI));            
            returnValue.Add(new Tuple<string, string>("SHT", WordFieldDesc.SHT));
            returnValue.Add(new Tuple<string, string>("MCT", WordFieldDesc.MCT));

            return returnValue;
        }


        public static List<Tuple<string, string>> GetIntervenorSelection(Context context)
        {
            List<Tuple<string, string>> returnValue = new List<Tuple<string, string>>();


            // The "*" entry comes first and stands for every intervenor, ahead of the codes read
            // from the role classification.
            returnValue.Add(new Tuple<string, string>("*", "Tout les intervenants"));

            ClassificationDef def = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole);

            foreach (ClassificationItem item in def.Items)
            {
                // Skips items that are reference person roles or have no code; the caption shown
                // is the item's Value.Value.
                if (!BTIntervenor.IsIntervenorReferencePersonRole(item) && !string.IsNullOrEmpty(item.Code)) returnValue.Add(new Tuple<string, string>(item.Code, item.Value.Value));
            }


            return returnValue;

        }
        public static List<Tuple<string, string>> GetIntervenorRelationsSelection(Context context)
        {
            List<Tuple<string, string>> returnValue = new List<Tuple<string, string>>();

            // Unlike the role list, this list has no "*" entry and contains only relation items
            // that have a code.
            ClassificationDef def = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRelations);

            foreach (ClassificationItem item in def.Items)
            {
                if (!string.IsNullOrEmpty(item.Code)) returnValue.Add(new Tuple<string, string>(item.Code, item.Value.Value));
            }


            return returnValue;

        }



        public static List<Tuple<string, string>> GetCorpoActorSelection(Context context)
        {
            List<Tuple<string, string>> returnValue = new List<Tuple<string, string>>();

            // Starts with a "*" entry for all corporate persons, then adds the titles and
            // functions classification items.
            returnValue.Add(new Tuple<string, string>("*", "Tout les personnes corporatives"));

            ClassificationDef def = BTClassification.GetClassificationDef(context, ClassificationSystemIds.TitlesAndFunctions);

            foreach (ClassificationItem item in def.Items)
            {
                // Every item is added, including those with an empty code, unlike the intervenor
                // lists.
                returnValue.Add(new Tuple<string, string>(item.Code, item.Value.Value));
            }


            return returnValue;

        }

        public static void FillFieldOptionIntervenorSelection(string title, List<Tuple<string, string>> list, JDLstOption option)
        {
            // Stores the code whose caption matches the title, or an empty string when none does.
            option.SelectedIntervenorStatus = GetItemFromList(title,list);            
        }

        public static void FillFielOptionIntervenorRepSelection(string title, List<Tuple<string, string>> list, JDLstOption option)
        {
            option.SelectedIntervenorRepStatus = GetItemFromList(title, list);
        }

        /// <summary>
        /// Matches the caption case-insensitively and returns the first match's code; a miss
        /// returns an empty string, so the Fill methods clear the previous selection instead of
        /// keeping it. A null title or list throws.
        /// </summary>
        private static string GetItemFromList(string title, List<Tuple<string, string>> list)
        {
            var tuple = list.FirstOrDefault(x => x.Item2.ToLower() == title.ToLower());
            if(tuple != null) return tuple.Item1;
            else return string.Empty;
        }


        public static void FillFieldOptionCorpoTitleSelection(string title, List<Tuple<string, string>> list, JDLstOption option)
        {
            // Stores the title code, or an empty string when no caption matches.
            option.SelectedCorpoTitle = GetItemFromList(title, list);
        }

        public static void FillFieldOptionCorpoFunctionSelection(string title, List<Tuple<string, string>> list, JDLstOption option)
        {
            option.SelectedCorpoFunction = GetItemFromList(title, list);
        }

        public static void FillFieldOptionMatterCustomTableSelection(string title, List<Tuple<string, string>> list, JDLstOption option)
        {
            // Stores the matching key, or an empty string when no caption matches.
            option.SelectedMatterCustomTableKey = GetItemFromList(title, list);
        }



    }
}
