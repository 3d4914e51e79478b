/*
 * Checks a set of payments by building file rows for them with Cpa005FileBuilder and testing the
 * row count and row width. GetFileContent builds the real file text with the same builder and
 * throws when too few rows come back.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools.Ledger
{
    public static class BTCpa005
    {

        public static bool IsValid(Context context, IEnumerable<PPAInfo> ppas, out string message)
        {

            // A null or empty payment list fails before any builder is created.
            if (ppas == null || ppas.Count() == 0)
            {
                message = "Il n'y pas de paiement";
                return false;

            }

            try
            {
                //Default file number, this number will have no impact on the final result
                string fileNumber = "0000";
                Cpa005FileBuilder cpa005FileBuilder = new Cpa005FileBuilder(context, fileNumber);


                string[] cpa005 = cpa005FileBuilder.CreateCpa005FileRows(ppas.Select(x => new Tuple<PPAInfo, string>(x, "")));

                if (cpa005 == null || cpa005.Length < 3)
                {
                    message = "Il y a moins de 3 lignes dans le fichier";
                    return false;

                }
                // Every row must be exactly 1464 characters long, so one row of another width
                // fails the whole set.
                if (cpa005.Any(x => x.Length != 1464))
                {
                    message = "Au moin une ligne n'a pas la bonne taille";
                    return false;

                }

            }
            catch (Exception ex)
            {
                // Any exception from the builder becomes a false result carrying its message
                // instead of propagating to the caller.
                message = ex.Message;
                return false;
            }
            message = "";
            return true;
        }


        public static string GetFileContent(Context context, IEnumerable<Tuple<PPAInfo, string>> tuples, string fileNo)
        {
            Cpa005FileBuilder cpa005FileBuilder = new Cpa005FileBuilder(context, fileNo);


            string[] cpa005 = cpa005FileBuilder.CreateCpa005FileRows(tuples);

            if (cpa005 == null || cpa005.Length < 3)
            {
                // Only the row count is checked here; the row width check exists only in IsValid.
                throw new Exception("Il y a moins de 3 lignes dans le fichier");
            }

            return String.Join(Environment.NewLine, cpa005);


        }


    }
}
