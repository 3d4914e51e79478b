/*
 * Builds and configures accord options for document fields: it lists the fields that can be
 * accorded, previews a text in four accord forms, and turns a chosen field into an option whose
 * selections are filled from caption lookups. The type checks compare a field's lower-cased group
 * code with the lowercase code-name constants of BTPERLstOption, so a caller can tell which Set
 * methods apply to a field. Each Set method maps a caption chosen by the user back to its code,
 * using a caller-supplied list or, when none is given, one loaded from the context.
 * SetCorpoFunction reads SelectedCorpoTitle, so SetCorpoTitle must run first for the default
 * function list to match the title.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.Types;
using OBVATO.ValriRio.Fields;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.ValriRio.Fields.BusinessTools
{
    public static class BTAccordOption
    {
        /// <summary>
        /// Loads the accord fields through a new FieldLoader90 on the given context and casts each
        /// one to JDField; the cast throws if an item is not a JDField.
        /// </summary>
        public static List<JDField> GetAvailaibleOptionList(Context context)
        {
            var fieldLoader = new FieldLoader90(context);

            List<JDField> result = fieldLoader.GetAccordFieldList().ToList().ConvertAll(o => (JDField)o);

            return result;
        }

        /// <summary>
        /// Runs the same TextAccord once per form code, in the order SM, SF, PM, PF, and returns
        /// four (code, result) pairs in that order; a null or empty text returns an empty list
        /// before any TextAccord is created.
        /// </summary>
        public static List<Tuple<string, string>> GetAllTextAccordType(string text, Context context)
        {
            var returnList = new List<Tuple<string, string>>();
            if (string.IsNullOrEmpty(text)) return returnList;

            string result;
            var accord = new TextAccord(context);

            accord.AccordText(text, "SM", out result);
            returnList.Add(new Tuple<string, string>("SM", result));

            accord.AccordText(text, "SF", out result);
            returnList.Add(new Tuple<string, string>("SF", result));

            accord.AccordText(text, "PM", out result);
            returnList.Add(new Tuple<string, string>("PM", result));

            accord.AccordText(text, "PF", out result);
            returnList.Add(new Tuple<string, string>("PF", result));

            return returnList;
        }

        public static JDAccordOption CreateJDAccordOptionFromJDField(JDField field)
        {
            // The option text is the keyword, a space and the field code, so a field coded "X1"
            // gives "ACCORD X1"; a null field throws here.
            string txt = "ACCORD" + " " + field.Code;
            return new JDAccordOption(txt);
        }

        public static bool IsJDFieldIntervenorRelationsType(JDField field)
        {
            if (field == null) return false;

            // The group code is lower-cased before the compare, so "WKA" and "wka" both match; a
            // null GroupCode throws rather than returning false.
            if (field.GroupCode.ToLower() == BTPERLstOption.c_IntervenorRelationsCodeName)
            {
                return true;
            }

            return false;
        }

        public static bool IsJDFieldIntervenorRoleType(JDField field)
        {
            if (field == null) return false;

            // Relations fields also count as role fields, so this is true for group codes "wrk"
            // and "wka" in any case.
            if (field.GroupCode.ToLower() == BTPERLstOption.c_IntervenorRoleCodeName || IsJDFieldIntervenorRelationsType(field))
            {
                return true;
            }

            return false;
        }


        public static void SetIntervenor(JDAccordOption accord, string intervenorSelection, Context context, List<Tuple<string, string>> IntervenorSelectionAvailable = null)
        {
            // An empty selection returns at once; a caption that matches nothing also leaves the
            // accord as it was, so an earlier status is kept.
            if (string.IsNullOrEmpty(intervenorSelection)) return;
            if (IntervenorSelectionAvailable == null) IntervenorSelectionAvailable = BTFieldOption.GetIntervenorSelection(context);
            // Pairs are (code, caption): the caption is matched case-insensitively, the first
            // match wins and its code is what gets stored.
            var tuple = IntervenorSelectionAvailable.FirstOrDefault(x => x.Item2.ToLower() == intervenorSelection.ToLower());
            if (tuple != null) accord.SelectedIntervenorStatus = tuple.Item1;
        }

        public static void SetIntervenorRep(JDAccordOption accord, string intervenorSelection, Context context, List<Tuple<string, string>> IntervenorRepSelectionAvailable = null)
        {
            if (string.IsNullOrEmpty(intervenorSelection)) return;
            // The default list for representatives comes from the intervenor relations lookup, not
            // the role lookup used by SetIntervenor.
            if (IntervenorRepSelectionAvailable == null) IntervenorRepSelectionAvailable = BTFieldOption.GetIntervenorRelationsSelection(context);
            var tuple = IntervenorRepSelectionAvailable.FirstOrDefault(x => x.Item2.ToLower() == intervenorSelection.ToLower());
            if (tuple != null) accord.SelectedIntervenorRepStatus = tuple.Item1;
        }

        public static bool IsJDFieldCorpoActorType(JDField field)
        {
            if (field == null) return false;

            // Corporate actor fields are those whose lower-cased group code is "cra".
            if (field.GroupCode.ToLower() == BTPERLstOption.c_CorpoActorCodeName)
            {
                return true;
            }

            return false;
        }

        public static void SetCorpoTitle(JDAccordOption accord, string corpoTitleSelection, Context context, List<Tuple<string, string>> CorpoTitleSelectionAvailable = null)
        {
            if (string.IsNullOrEmpty(corpoTitleSelection)) return;
            if (CorpoTitleSelectionAvailable == null) CorpoTitleSelectionAvailable = BTFieldOption.GetCorpoActorTitleSelection(context);
            var tuple = CorpoTitleSelectionAvailable.FirstOrDefault(x => x.Item2.ToLower() == corpoTitleSelection.ToLower());
            if (tuple != null) accord.SelectedCorpoTitle = tuple.Item1;            
        }

        public static void SetCorpoFunction(JDAccordOption accord, string corpoFunctionSelection, Context context, List<Tuple<string, string>> CorpoFunctionSelectionAvailable = null)
        { 
            if (string.IsNullOrEmpty(corpoFunctionSelection)) return;
            // The default list is the functions of the title already set on the accord.
            if (CorpoFunctionSelectionAvailable == null) CorpoFunctionSelectionAvailable = BTFieldOption.GetCorpoActorFunctionSelection(context, BTFieldOption.GetCorpoActorTitleSelection(context).Where(x => x.Item1 == accord.SelectedCorpoTitle).Select(x => x.Item2).FirstOrDefault());
            // If no title in the lookup matches SelectedCorpoTitle, a null caption is passed to
            // the default function lookup; the selection is then matched on caption like the other
            // setters and left unchanged on a miss.
            var tuple = CorpoFunctionSelectionAvailable.FirstOrDefault(x => x.Item2.ToLower() == corpoFunctionSelection.ToLower());
            if (tuple != null) accord.SelectedCorpoFunction = tuple.Item1;
        }




    }


}
