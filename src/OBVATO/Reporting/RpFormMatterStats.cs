/*
 * Holds one matter's statistics for a form report: matter details read through Matter, three form
 * levels, the last closing date and code, intervenors keyed by role id and activity statistics
 * keyed by code. The string and date accessors the form sheet reads return these values, and the
 * methods that take a role id or an activity code go through GetIntervenor or GetActivity. Neither
 * lookup returns null: a non-positive id, an empty code or a missing key yields a new empty
 * object, so the callers read null texts and dates and zero counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Reporting
{
    public class RpFormMatterStats
    {

        public RpFormMatterStats()
        {
            IntervenorsDict = new Dictionary<int, RpFormMatterIntervenor>();
            // Activity codes are compared case-insensitively; GetActivity also runs each code
            // through RemoveDiatrics and ToUpper before the lookup.
            ActivityStatsDict = new Dictionary<string, RpFormActivityStats>(StringComparer.OrdinalIgnoreCase);
        }


        public int GroupId { get; set; }

        public string GroupName { get; set; }
 
        internal RpMatterInfos Matter { get;  set; }

        /// <summary>
        /// The properties reading Matter throw a NullReferenceException when Matter has not been
        /// set.
        /// </summary>
        public int MatterMatterId { get { return Matter.MatterId ; } }

        public string MatterMatterNumber { get { return Matter.MatterNumber;  } }


        public DateTime? MatterOpenDate { get { return Matter.OpenDate; } }

        public DateTime? MatterEndDate { get { return Matter.EndDate; } }


        public int MatterClientId { get { return Matter.ClientId; } }
        public string MatterClientName { get { return Matter.ClientName; } }


        public int MatterERDId { get { return Matter.ERDId; } }
        public string MatterERDName { get { return Matter.ERDName; } }

        public string MatterMatterState { get { return Matter.MatterState; } }
        public string MatterMatterType { get { return Matter.MatterType; } }


        public string FormItemLevel1 { get; set; }

        public string FormItemLevel2 { get; set; }

        public string FormItemLevel3 { get; set; }


        /// <summary>
        /// Date de la derniere fermeture du dossier
        /// </summary>
        public DateTime? LastClosingDate { get; set; }


        /// <summary>
        /// Raison de fermeture de dossier
        /// </summary>
        public string LastClosingCode { get; set; }

      
        internal Dictionary<int, RpFormMatterIntervenor> IntervenorsDict { get; set; }

        /// <summary>
        /// Builds a new list from the dictionary's values on each read.
        /// </summary>
        public List<RpFormMatterIntervenor> Intervenors { get { return IntervenorsDict.Values.ToList();  } }

        public RpFormMatterIntervenor GetIntervenor(int id)
        {
            // Ids of zero or below skip the lookup and get an empty intervenor.
            if (id > 0)
            {
                RpFormMatterIntervenor act = null;
                if (this.IntervenorsDict.TryGetValue(id, out act)) return act;
            }

            return new RpFormMatterIntervenor();
        }


        internal Dictionary<string, RpFormActivityStats> ActivityStatsDict { get; set; }

        public List<RpFormActivityStats> ActivityStats { get { return ActivityStatsDict.Values.ToList(); } }

        public RpFormActivityStats GetActivity(string code)
        {
            if (!string.IsNullOrEmpty(code))
            {
                RpFormActivityStats stat = null;
                // The code is normalized with RemoveDiatrics and ToUpper before the lookup.
                if (this.ActivityStatsDict.TryGetValue(code.RemoveDiatrics().ToUpper() , out stat)) return stat;
            }

            return new RpFormActivityStats();

        }

        /// <summary>
        /// The values of the matter form sheet: the matter's type, state, responsible lawyer and
        /// dates, its form levels as classifications, the intervenors of a role and the first
        /// (index 0) or last (index 1) activity of a code.
        /// </summary>
        public string MatterTypeValue { get { return MatterMatterType; } }
        public string MatterStatusValue { get { return MatterMatterState; } }
        public string MatterErdValue { get { return MatterERDName; } }
        public DateTime? DtOpenning { get { return MatterOpenDate; } }
        public DateTime? DtClosing { get { return LastClosingDate; } }
        public string MatterClassification1Value { get { return FormItemLevel1; } }
        public string MatterClassification2Value { get { return FormItemLevel2; } }
        public string MatterClassification3Value { get { return FormItemLevel3; } }
        public string MatterActivityDefinitionFdValue { get { return LastClosingCode; } }

        /// <summary>
        /// Returns the Actors text of the intervenor stored under roleId, or null when there is
        /// none.
        /// </summary>
        public string MatterIntervenorApplicantValue(string role, int roleId)
        {
            return GetIntervenor(roleId).Actors;
        }

        /// <summary>
        /// Index 0 selects the first activity; any other index, 1 or otherwise, selects the last.
        /// </summary>
        public DateTime? ActivityListDtStart(string code, int index)
        {
            RpFormActivityStats stat = GetActivity(code);
            return index == 0 ? stat.FirstDate : stat.LastDate;
        }

        public string ActivityListIntervenorNames(string code, int index)
        {
            RpFormActivityStats stat = GetActivity(code);
            return index == 0 ? stat.FirstAssigness : stat.LastAssigness;
        }

        public string ActivityListStatus(string code, int index)
        {
            RpFormActivityStats stat = GetActivity(code);
            return index == 0 ? stat.FirstStatus : stat.LastStatus;
        }

        public int NbrTimeEntry(string code)
        {
            return GetActivity(code).TimeEntryCount;
        }

        /// <summary>
        /// The mean of the code's time entries; 0 without any.
        /// </summary>
        public decimal AvgTimeEntry(string code)
        {
            RpFormActivityStats stat = GetActivity(code);
            // Total divided by count, so 7.5 over 3 entries gives 2.5; a zero count returns 0
            // rather than dividing.
            return stat.TimeEntryCount == 0 ? 0m : stat.TimeEntryTotal / stat.TimeEntryCount;
        }

        public int NbrActivityOfDefCode(string code)
        {
            return GetActivity(code).ActivityCount;
        }

    }


    /// <summary>
    /// The actors of one intervenor role on the matter.
    /// </summary>
    public class RpFormMatterIntervenor
    {

        public RpFormMatterIntervenor()
        {
            
        }

        /// <summary>
        /// Role de l'intervenant
        /// </summary>
        public int RoleId { get; set; }

        public string Role { get; set; }

        /// <summary>
        /// Read by MatterIntervenorApplicantValue.
        /// </summary>
        public string Actors { get; set; }

    }


    /// <summary>
    /// Statistics for one activity definition code: its first and last activity and counts of
    /// activities and time entries.
    /// </summary>
    public class RpFormActivityStats
    {
        public RpFormActivityStats()
        {
        }


        public int DefId { get; set; }


        public string DefCode { get; set; }


        public DateTime? FirstDate { get;set;}

        public string FirstAssigness { get; set; }

        public string FirstStatus { get; set; }


        public DateTime? LastDate { get; set; }

        public string LastAssigness { get; set; }

        public string LastStatus { get; set; }


        /// <summary>
        /// Read by NbrActivityOfDefCode.
        /// </summary>
        public int ActivityCount { get; set; }


        /// <summary>
        /// Nombre de saisie de temps
        /// </summary>
        public int TimeEntryCount { get; set; }

        /// <summary>
        /// Total des saisies de temps
        /// </summary>
        public decimal TimeEntryTotal { get; set; }

 
    }





}
