/*
 * Builds planning report rows. RpPlanning copies the planning header and wraps its matter in
 * RpMatterInfos, exposed through flat Matter* properties. It walks the activities once to find the
 * earliest start and latest end, to check whether any activity is still open, and to build one
 * RpPlanningActivity per activity with its delay figures. RpPlanningActivity copies one activity
 * with its assignees and notes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    public class RpPlanning
    {
        public int Id { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Internal, so reports see the matter only through the Matter* pass-through properties
        /// below, which read it on every access.
        /// </summary>
        internal RpMatterInfos Matter { get; set; }

        public string Responsible { get; set; }

        public DateTime? RefDate { get; set; }

        public DateTime? Start { get; set; }

        public DateTime? End { get; set; }

        public bool Signed { get; set; }

        public bool Inactive { get; set; }

        public List<RpPlanningActivity> Activities { get; set; }

        public int MatterMatterId => Matter.MatterId;
        public string MatterMatterNumber => Matter.MatterNumber;
        public DateTime? MatterOpenDate => Matter.OpenDate;
        public DateTime? MatterEndDate => Matter.EndDate;
        public int MatterClientId => Matter.ClientId;
        public string MatterClientName => Matter.ClientName;
        public string MatterClientNumber => Matter.ClientNumber;
        public string MatterClientPhone => Matter.ClientPhone;
        public int MatterERDId => Matter.ERDId;
        public string MatterERDName => Matter.ERDName;
        public int MatterERCId => Matter.ERCId;
        public string MatterERCName => Matter.ERCName;
        public string MatterMatterDescription => Matter.MatterDescription;
        public string MatterMatterType => Matter.MatterType;
        public string MatterPriceMode => Matter.PriceMode;
        public int MatterPriceModeSystemId => Matter.PriceModeSystemId;
        public decimal MatterFlatRateAmount => Matter.FlatRateAmount;

        public List<RpNoteRow> MatterNotes => Matter.Notes;
        public string MatterMatterState => Matter.MatterState;
        public int MatterInfoBureauId => Matter.InfoBureauId;
        public string MatterInfoBureauIdentifiant => Matter.InfoBureauIdentifiant;

        public RpPlanning(Planning data)
        {
            Id = data.Id;
            Title = data.Name;
            this.Matter = new RpMatterInfos(data.Matter);

            if (data.ResponsibleActor != null)
                Responsible = data.ResponsibleActor.DisplayName;

            this.RefDate = data.ReferenceDate;
            this.Signed = data.Signed;

            // Start and End begin as null so the first activity sets both. Inactive begins true
            // and stays true only if every activity is completed. A planning with no activities
            // keeps null dates and Inactive true.
            this.Start = null;
            this.End = null;
            this.Inactive = true;

            Activities = new List<RpPlanningActivity>();
            foreach (var activity in data.Activities)
            {
                if (this.Start == null || this.Start > activity.StartTime)
                    Start = activity.StartTime;

                if (this.End == null || this.End < activity.EndTime)
                    End = activity.EndTime;

                if(activity.IsCompleted == false)
                    this.Inactive = false;

                var act = new RpPlanningActivity(activity);
                // With ActivityDateCalculation metadata, the delays come from it and are rounded
                // down by Math.Floor: a Delay of 2.7 gives 2.
                var delay = activity.MetaDataCollection.GetData<ActivityDateCalculation>();
                if (delay != null)
                {
                    act.SuggestedDelay = (int)Math.Floor((decimal)delay.Delay);
                    act.SuggestedDelayUnit = delay.DelayUnit.GetEnumDescription();
                    act.DelayDays = (int) Math.Floor((decimal)delay.AdjustedDelay);
                }
                else
                {
                    // Without that metadata, SuggestedDelay stays 0 and its unit stays null.
                    // DelayDays is the floored day count from the reference date to the activity
                    // start, so a start 3.5 days before the reference gives -4, not -3.
                    act.DelayDays = (int)Math.Floor((activity.StartTime - data.ReferenceDate).TotalDays);
                }
                Activities.Add(act);
            }

        }
    }

    public class RpPlanningActivity
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string State { get; set; }

        public bool Inactive { get; set; }

        public string Description { get; set; }

        public int SuggestedDelay { get; set; }
        public string SuggestedDelayUnit { get; set; }

        public int DelayDays { get; set; }


        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public List<RpActor> ToActor { get; set; }
        public RpActorCardRowCollection Notes { get; set; }

        public RpPlanningActivity(Activity data)
        {
            Id = data.Id;
            if (data.Definition != null) Code = data.Definition.Code;
            // Code and State stay null when the definition or state is absent.
            if (data.ActivityState != null) State = data.ActivityState.ToString();

            Inactive = data.IsCompleted ;

            Description = data.Description;
            StartDate = data.StartTime;
            EndDate = data.EndTime;

            // One RpActor per assignee, in assignee order.
            ToActor = new List<RpActor>(data.Assignees.Select(x =>new RpActor(x.Actor)).ToList());

            Notes = new RpActorCardRowCollection();
            foreach (var note in data.Notes)
            {
                // Each note becomes a row with its value, an empty second column and its date.
                Notes.Add(note.Value, "", note.Date);
            }
        }
    }
}
