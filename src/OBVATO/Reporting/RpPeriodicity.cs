/*
 * Flattens an activity's recurrence settings into report fields. RpActivityCard builds one for
 * every activity. Without a periodicity, only IsRecurrent is set, to false, and all other fields
 * keep their defaults. With a periodicity, the start and end dates and the occurrence count are
 * copied. Frequency, FrequencyKind and Calendar are filled only when the periodicity has a
 * definition.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.MetaData;
using OBVATO.Core.BusinessTools;
using OBVATO.Core;
using OBVATO.Core.BusinessTools.TimeAndFee;
using OBVATO.Core.DataExporter;
using OBVATO.Core.DataExporter.Export;
using OBVATO.Core.DataExporter.Helper;
using OBVATO.Utilities.Logs;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.SYRANOR;
using OBVATO.Core.DataLayers;
using OBVATO.Core.DataLayers.BaseClasses;

using OBVATO.ValriRio;
using System.IO;
using Stimulsoft.Base;
using Stimulsoft.Base.Context;
using Stimulsoft.Report;
using OBVATO.Core.Conflict;
using OBVATO.Core.DataObjects.Mapper;
using OBVATO.Core.DataObjects.Database;
using System.Data.SqlClient;

using OBVATO.Core.Administration;
using OBVATO.Core.BusinessTools.ImportExport;
using OBVATO.Core.BusinessTools.Architecture;
using OBVATO.Core.DataObjects.Visitors;
using OBVATO.Core.Benchmark;

namespace OBVATO.Reporting
{
    public class RpPeriodicity
    {
        /// <summary>
        /// The activity must not be null, and data.Context must be usable, because it is passed on
        /// to look up the holiday calendar.
        /// </summary>
        public RpPeriodicity(Activity data)
        {
            if (data.Periodicity != null)
            {
                IsRecurrent = true;
                PeriodStart = data.Periodicity.StartingDate;
                PeriodEnd = data.Periodicity.EndingDate;
                // A missing occurrence count becomes 0, so a report cannot tell an unset count
                // from an explicit zero.
                Count = data.Periodicity.NumberOfOccurences.GetValueOrDefault();
                if (data.Periodicity.Definition != null)
                {
                    Frequency = data.Periodicity.Definition.Frequencies;
                    
                    // FrequencyKind is the description text of the periodicity type enum, and it
                    // stays null when GetPeriodicityType returns no value.
                    PeriodictyType? pType=  PeriodicityDefinition.GetPeriodicityType(data.Periodicity.Definition);
                    if (pType.HasValue)
                        FrequencyKind = pType.Value.GetEnumDescription();

                    // Calendar is the name of the statutory holiday calendar referenced by the
                    // definition, and it stays null when the creator returns null.
                    StatutoryHolidays calendarObj = Singleton<StatutoryHolidaysCreator>.Instance.Create(data.Periodicity.Definition.StatutoryHolidaysId, data.Context);

                    if (calendarObj != null)
                        Calendar = calendarObj.Name.ToString();
                }
            }
            else
            {
                IsRecurrent = false;
            }
        }
        /// <summary>
        /// Spécifie si l'activité courante est une activité recurrente
        /// </summary>
        public bool IsRecurrent { get; set; }
        /// <summary>
        /// Date de départ si IsREcurrent
        /// </summary>
        public DateTime? PeriodStart { get; set; }
        /// <summary>
        /// Date de fin si IsRecurrent
        /// </summary>
        public DateTime? PeriodEnd { get; set; }

        /// <summary>
        /// Nombre d occurence si IsRecurrent
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// Frequence si IsRecurrent
        /// </summary>
        public int Frequency { get; set; }
        /// <summary>
        /// regularite si IsRecurrent
        /// </summary>
        public string FrequencyKind { get; set; }
        /// <summary>
        /// Calendrier si IsRecurrent
        /// </summary>
        public string Calendar { get; set; }
    }
}
