/*
 * Copies one time entry of an activity into a flat report row: its date, elapsed hours, hourly fee
 * rate, fee code and the name of the actor who logged it. RpActivityCard builds one of these for
 * each entry in TimeEntries, and only when its activity is a fee rather than an outlay.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;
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
using OBVATO.Core.GlobalObjects;
using OBVATO.Core.MetaData.Matters;
using OBVATO.Core.Administration;
using OBVATO.Classes.EmailClasses;
using OBVATO.Core.DataObjects.Mapper;
using OBVATO.Core.DataLayers;
using OBVATO.Core.DataLayers.BaseClasses;
using OBVATO.Core.BusinessTools.Architecture;
using OBVATO.Core.DocGenerator;

namespace OBVATO.Reporting
{
    public class RpActivityTime
    {
        /// <summary>
        /// The entry must not be null, because every field is read from it straight away.
        /// </summary>
        public RpActivityTime(ActivityTime data)
        {
            LogDate = data.OccurredOn;
            Hours = data.ElapsedTime;
            HourlyRate = data.FeeRate;
            // FeeCode stays null when the entry has no fee, while ActorName falls back to an empty
            // string when there is no actor, so report fields bound to FeeCode must accept null.
            if (data.Fee != null)
                FeeCode = data.Fee.Code;
            ActorName = data.Actor != null ? data.Actor.DisplayName : string.Empty;

        }
        /// <summary>
        /// Date de l'activité
        /// </summary>
        public DateTime? LogDate { get; set; }
        /// <summary>
        /// Nombre d'heure compté pour le fee
        /// </summary>
        public decimal Hours { get; set; }
        /// <summary>
        /// Prix horaire 
        /// </summary>
        public decimal HourlyRate { get; set; }
        /// <summary>
        /// Code du fee 
        /// </summary>
        public string FeeCode { get; set; }
        /// <summary>
        /// Nom déu Participant de la réunion
        /// </summary>
        public string ActorName { get; set; }
    }
}
