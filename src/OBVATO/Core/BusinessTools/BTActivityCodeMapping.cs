/*
 * Imports a named LEDES activity code mapping from a semicolon-separated CSV stream, or checks
 * whether a mapping name is already taken. ImportCSV first calls Exists and refuses a taken name,
 * then turns each row into a saved activity code wrapped in a mapping item, saves the whole
 * mapping once at the end, and returns it only on success, throwing otherwise.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace OBVATO.Core.BusinessTools
{
    public static class BTActivityCodeMapping
    {
        /// <summary>
        /// Counts stored mappings whose Name equals the given name, so any match at all means the
        /// name is taken.
        /// </summary>
        public static bool Exists(string name, Context context)
        {
            ActivityCodeMappingCollection act_code_map_collection = new ActivityCodeMappingCollection(context);
            return act_code_map_collection.QueryCount(new Criterion(EventEntity.ActivityCodeMapping, ActivityCodeMappingAttributes.Name, name)) > 0;
        }

        /// <summary>
        /// Builds a LEDES mapping from the stream and returns it only when saving gives Status.OK,
        /// otherwise throws with the save status or validation messages.
        /// </summary>
        public static ActivityCodeMapping ImportCSV(System.IO.Stream stream, string name, Context context)
        {
            // The name is checked before the stream is read, so a duplicate name throws without
            // creating any activity codes.
            if (Exists(name, context))
            {
                throw new Exception("Un mapping avec le nom \"" + name + "\" existe déjà.");
            }

            ActivityCodeMapping act_code_map = new ActivityCodeMapping(context);

            act_code_map.Name = name;
            act_code_map.RelationType = ActivityCodeMappingType.LEDES;

            // Fields are split on ';' and the stream is decoded as UTF-16 (Encoding.Unicode).
            using (CsvReader csv = new CsvReader(stream, false, Encoding.Unicode, ';'))
            {
                var row = csv.ReadRow();
                while (row != null)
                {
                    ActivityCodeMappingItem act_code_map_item = new ActivityCodeMappingItem(context);
                    act_code_map_item.ActivityCodeMapping = act_code_map;

                    ActivityCode src_code = new ActivityCode(context);
                    // Rows with fewer than two fields are skipped without an error; a row holding
                    // only "A100" adds nothing.
                    if (row.Count() > 1)
                    {
                        src_code.Code = row[0];
                        string descEn = row[1];
                        // Example: "A1;Fees" gives both languages "Fees", while
                        // "A1;Fees;Honoraires" gives French "Honoraires".
                        string descFr = row.Count() > 2 ? row[2] : descEn; // Description en français, si pas définie on prend l'anglais
                        Dictionary<string, string> descriptions = new Dictionary<string, string>() { { "fr", descFr }, { "en", descEn } };
                        src_code.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("activity_definition_description", descriptions, context, false);
                        
                        // Each code is saved while its row is read, before the mapping itself is
                        // saved, and this Save's result is not checked.
                        src_code.Save();
                        act_code_map_item.TargetCode = src_code;
                        act_code_map.Items.Add(act_code_map_item);
                    }
                    row = csv.ReadRow();
                }
            }

            // The mapping and all collected items are saved in one call once the whole file has
            // been read.
            Status status = act_code_map.Save();
            if (status == Status.OK)
            {
                return act_code_map;
            }

            if (status == Status.InvalidObject)
            {
                string msg = string.Empty;
                string separator = CoreStringsHelper.GetErrorSeparator(0);
                // Empty messages are dropped, and each remaining one is prefixed by the separator:
                // messages m1 and m2 give separator+m1+separator+m2.
                List<string> validation_messages = act_code_map.ValidationManager.GetMessages(0).Where(x => !string.IsNullOrEmpty(x)).ToList();
                if (validation_messages.Count > 0)
                {
                    msg = msg + separator + string.Join(separator, validation_messages);
                }
                throw new Exception(string.Format(CoreStrings.ErrSaveStatus, msg));
            }
            else
            {
                // Any status other than OK or InvalidObject is reported by its status string
                // instead of validation messages.
                throw new Exception(string.Format(CoreStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(status)));
            }

            return null;
        }
    }
}
