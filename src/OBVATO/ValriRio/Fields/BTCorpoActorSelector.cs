/*
 * Selects the corpo actors that hold given titles, and optionally given functions, by resolving
 * comma-separated codes against the titles-and-functions classification. Each title code, paired
 * with each function code when functions are given, is looked up case-insensitively, and the
 * matching actors are appended in code order, so an actor can appear more than once if codes
 * repeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.MetaData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;

namespace OBVATO.ValriRio.Fields
{
    public static class BTCorpoActorSelector
    {
        public static IEnumerable<CorpoActor> GetActors(string selectedTitle, string selectedFunction, IEnumerable<CorpoActor> corpoActors, Context context)
        {
            List<CorpoActor> result = new List<CorpoActor>();
         
            // Without a title nothing is selected, even when functions are given.
            if (string.IsNullOrEmpty(selectedTitle)) return result;

            string[] codesTitre = null;
            // Titles and functions are both resolved in this one classification.
            ClassificationDef xClassDefTitle = BTClassification.GetClassificationDef(context, OBVATO.Classes.ClassificationSystemIds.TitlesAndFunctions, false);
            if (selectedTitle.Contains(","))
                codesTitre = selectedTitle.Split(',');
            else
                codesTitre = new string[] { selectedTitle };

            string[] codesFonction = null;
            // A null codesFonction means the actors are filtered by title only.
            if (!string.IsNullOrEmpty(selectedFunction))
            {
                if (selectedFunction.Contains(","))
                    codesFonction = selectedFunction.Split(',');
                else
                    codesFonction = new string[] { selectedFunction };
            }
            foreach (string codeTitle in codesTitre)
            {
                // A code not found in the classification is skipped silently.
                ClassificationItem itemTitle = BTClassification.Find(xClassDefTitle, (x) => x.CodeOrId.Equals(codeTitle, StringComparison.OrdinalIgnoreCase));
                if (codesFonction == null)
                {
                    if (itemTitle != null)
                    {
                        result.AddRange(corpoActors.Where(x => x.TitleId == itemTitle.Id));
                    }
                }
                else
                {
                    foreach (string codeFunction in codesFonction)
                    {
                        ClassificationItem itemFunction = BTClassification.Find(xClassDefTitle, (x) => x.CodeOrId.Equals(codeFunction, StringComparison.OrdinalIgnoreCase));
                        if (itemFunction != null && itemTitle != null)
                        {
                            // Example: titles "A,B" with function "C" add the actors with title A
                            // and function C, then those with title B and function C.
                            result.AddRange(corpoActors.Where(x => x.TitleId == itemTitle.Id && x.FunctionId == itemFunction.Id));
                        }
                    }
                }
            }
            return result;
        }

    }

}
