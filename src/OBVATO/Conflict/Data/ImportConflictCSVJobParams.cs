/*
 * Carries the parameters for a CSV conflict import job, whose name is the c_ImportConflictCSVJob
 * constant.
 */
using System.Collections.Generic;

namespace OBVATO.Conflict.Data
{
    public class ImportConflictCSVJobParams
    {
        public const string c_ImportConflictCSVJob = "ImportConflictCSVJob";

        public int ConflictCSVImportRequestId { get; set; }
        public int EntityId { get; set; }
        public string FileName { get; set; }
        public string LanguageCode { get; set; }
        public Dictionary<string, int> RoleSystemMappings { get; set; }
        public bool IsUpdate { get; set; }

        /// <summary>
        /// True only when EntityId is nonzero, FileName and LanguageCode are non-empty and
        /// RoleSystemMappings is set; ConflictCSVImportRequestId and IsUpdate go unchecked.
        /// </summary>
        public bool IsValid()
        {
            return EntityId != 0 && !string.IsNullOrEmpty(FileName) && !string.IsNullOrEmpty(LanguageCode) && RoleSystemMappings != null;
        }
    }
}
