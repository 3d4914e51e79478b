/*
 * Turns lists of name/value groups from the SOAP types into director and shareholder records by
 * looking up each field under a fixed label. MapDirectors and MapShareHolders loop over the groups
 * and hand each one to the single-group mapper. They drop any result whose Name comes back null or
 * empty, and they return null rather than an empty list when no entry is left.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.RENBEDOR.RENBEDORSoap;

namespace OBVATO.RENBEDOR.Mapper
{
    public static class JCESCCOVRProfileMapper
    {
        #region Private Consts

        /// <summary>
        /// These labels are matched exactly against each value's name inside a group, so they must
        /// match the names the groups carry.
        /// </summary>
        const string c_Name                     = "Name";
        const string c_Position                 = "Position";
        const string c_Address                  = "Address";
        const string c_AdditionalInformation    = "Additional Information";

        #endregion

        #region Directors
        public static void MapDirectors(List<RENBEDORGroup> DirectorGroups, out List<JCESCCOVRDirector> Directors)
        {
            // The out list starts as null, so callers get null, not an empty list, when no group
            // yields a named director.
            Directors = null;

            List<JCESCCOVRDirector> laf_Directors = new List<JCESCCOVRDirector>();

            foreach (RENBEDORGroup loi_DirGroup in DirectorGroups)
            {
                JCESCCOVRDirector loi_Dir = null;
                MapDirector(loi_DirGroup, out loi_Dir);
                // A group with no usable Name is treated as a blank row and skipped, even if
                // Position or Address is filled.
                if (string.IsNullOrEmpty(loi_Dir.Name))
                    continue;
                laf_Directors.Add(loi_Dir);
            }

            if (laf_Directors.Count > 0)
            {
                Directors = laf_Directors;
            }
        }

        public static void MapDirector(RENBEDORGroup DirectorValues, out JCESCCOVRDirector Director)
        {
            // ToDictionary throws when two values in one group share a name, so each label may
            // appear at most once per group.
            Dictionary<string, string> dict= DirectorValues.values.ToDictionary(g => g.name, g => g.value);
            Director = new JCESCCOVRDirector();

            Director.Name = Utils.GetFieldValue(dict, c_Name);
            Director.Position = Utils.GetFieldValue(dict, c_Position);
            Director.Address = Utils.GetFieldValue(dict, c_Address);
        }
        #endregion

        #region Shareholders

        public static void MapShareHolders(List<RENBEDORGroup> ShareholderGroups, out List<JCESCCCOVRShareholders> Shareholders)
        {
            // Same null-when-empty rule as MapDirectors.
            Shareholders = null;

            List<JCESCCCOVRShareholders> laf_SH = new List<JCESCCCOVRShareholders>();

            foreach (RENBEDORGroup loi_SHGroup in ShareholderGroups)
            {
                JCESCCCOVRShareholders loi_SH = null;
                MapShareholder(loi_SHGroup, out loi_SH);
                // Same Name filter as for directors, so a shareholder that has only Additional
                // Information is left out.
                if (string.IsNullOrEmpty(loi_SH.Name))
                    continue;
                laf_SH.Add(loi_SH);
            }

            if (laf_SH.Count > 0)
            {
                Shareholders = laf_SH;
            }
        }

        public static void MapShareholder(RENBEDORGroup ShareHolderValues, out JCESCCCOVRShareholders Shareholder)
        {
            // The same one-entry-per-name rule applies here as in MapDirector.
            Dictionary<string, string> dict = ShareHolderValues.values.ToDictionary(g => g.name, g => g.value);
            Shareholder = new JCESCCCOVRShareholders();

            Shareholder.Name = Utils.GetFieldValue(dict, c_Name);
            Shareholder.AdditionalInformation = Utils.GetFieldValue(dict, c_AdditionalInformation);
        }

        #endregion
    }
}
