/*
 * Builds one row of an invoiced activity report, filling only the fields that the requested view
 * needs. The Detail view copies activity fields and looks up the activity's state. ByMatter and
 * MatterEmploye copy matter fields and look up the matter and its type. MatterEmploye, ByEmploye
 * and EmployeeAbsence copy employee fields and look up the actor. ByAbsenceCode and
 * EmployeeAbsence copy code fields. The view also picks the grouping key. Hours, fees, outlay and
 * the invoiced and canceled flags are set for every view. Lookups go through shared singleton
 * creators with the given context.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Web.CoreContext;

namespace OBVATO.Business.Model
{
    public class InvoicedActivityViewModel
    {
        #region Constructor

        /// <summary>
        /// When canceledActStatus is omitted, IsCanceled is false for every row.
        /// </summary>
        public InvoicedActivityViewModel(InvoicedActivityReportItem data, InvoicedActivityViewType view,Context context, ClassificationItem canceledActStatus = null)
        {
            ActivityId = data.ActivityId;

            if (view == InvoicedActivityViewType.Detail)
            {
                ActivityStartDate = data.OccurredOn;
                InvoiceActivityStartDate = data.InvoiceDate;
                InvoiceNumber = data.InvoiceNumber;
                TECActivityDate = data.TecDate;
                ActivityDescription = data.Description;
                FeeRate = data.FeeRate;
                FeeCode = data.FeeCode;
               
                //état d'activité
                var actRow = (IndexedActivity)Singleton<IndexedActivityCreator>.Instance.Create(data.ActivityId, context);
                ActivityState = actRow.ActivityState;

                IsCompleted = actRow.IsCompleted;   
                IsFacturable = actRow.IsFacturable;

                IsOutlay = data.IsOutlay;
                IsJudicial = data.IsLegalFees;
                ActivityCode = data.DefinitionCode;
                CodeColor = data.DefinitionColor;
                CodeId = data.DefinitionId;
                // Detail fills both ActivityCode and Code from the same definition code.
                Code = data.DefinitionCode;
                ClientName = data.ClientName;
                MatterDescription = data.MatterDescription;
                MatterId = data.MatterId;
                MatterNumber =  data.MatterNumber;
                InfoBureauIdentifiant = data.InfoBureauIdentifiant;
                EmployeId = data.EmployeeId;
                EmployeName = data.EmployeeName;
            }

            // MatterEmploye enters this block and the employee block below, so it carries both
            // sets of fields.
            if(view == InvoicedActivityViewType.ByMatter
                || view == InvoicedActivityViewType.MatterEmploye)
            {
                MatterId = data.MatterId;
                MatterDescription = data.MatterDescription;
                ClientName = data.ClientName;
                MatterNumber = data.MatterNumber;
                InfoBureauIdentifiant = data.InfoBureauIdentifiant;

                //mandat
                var row = (IndexedMatter)Singleton<IndexedMatterCreator>.Instance.Create(data.MatterId, context);
                // A matter with no system type gets 0.
                MatterSystemId = row.TypeSystemId ?? 0;
                MatterIsRestricted = row.IsRestricted;
                MatterEndDate = row.End;

                //type de mandat
                ClassificationItem mattype = Singleton<ClassificationItemCachedCreator>.Instance.Create(row.Type ?? 0, context);
                if (mattype != null)
                    MatterColor = mattype.Color;

                //responsable
                ERDId = row.ResponsibleId ?? 0;
                // A missing responsible or ERC actor id is stored as 0, as with the system type
                // above.
                ERCId = row.ERCActorId??0;   
            }

            if (view == InvoicedActivityViewType.MatterEmploye
                || view == InvoicedActivityViewType.ByEmploye
                || view == InvoicedActivityViewType.EmployeeAbsence
                )
            {
                EmployeId = data.EmployeeId;
                EmployeName = data.EmployeeName;
                int employeId = data.EmployeeId;
                // The result is cast to IndexedActor, so a different result type throws.
                var actor = (IndexedActor)Singleton<IndexedActorCreator>.Instance.Create(employeId, context);
                EmployeActorType = actor.Type;
                EmployeActorEnd = actor.End;
                EmployeActorGender = actor.Gender;
                EmployeIsLawyer = actor.IsLawyer;
            }

            // Activité d'absence sans mandat
            if (view == InvoicedActivityViewType.ByAbsenceCode || view == InvoicedActivityViewType.EmployeeAbsence)
            {
                // EmployeeAbsence also passed the employee block, so its rows carry both employee
                // and code fields.
                CodeId = data.DefinitionId;
                Code = data.DefinitionCode;
                CodeColor = data.DefinitionColor;
            }

            // Each single-key view keys its rows on one id. For example, ByMatter with MatterId 42
            // gives UniqueId 42 and leaves UniqueCombinedId null. MatterEmploye and
            // EmployeeAbsence fall to the else branch, take the combined string and keep UniqueId
            // at 0.
            if (view == InvoicedActivityViewType.Detail)
                UniqueId = data.ActivityId;

            else if(view==InvoicedActivityViewType.ByEmploye){
                UniqueId = data.EmployeeId;}

            else if (view== InvoicedActivityViewType.ByMatter)
                UniqueId = data.MatterId;

            else if (view == InvoicedActivityViewType.ByAbsenceCode)
                UniqueId = data.DefinitionId;
            else
                UniqueCombinedId = data.UniqueCombinedId;
            // A row is canceled when its raw state equals the given status id; in Detail this
            // state is read from the report item, not from the looked-up ActivityState.
            IsCanceled = canceledActStatus != null && data.ActivityState == canceledActStatus.Id;

            // An InvoiceId of 0 marks an activity that is not invoiced.
            IsInvoiced =  data.InvoiceId !=0;

            // These amounts are copied for every view, unlike the fields set in the blocks above.
            HourFact = data.TimeBillable;
            HourNotFact = data.TimeNonBillable;
            HourPB = data.TimePB;
            HourlyFee = data.FeeBillableHourly;
            FixedFee = data.FeeBillableFixed;
            Outlay = data.Outlay;
        }
        #endregion

        #region Properties

        public decimal? HourFact { get; set; }
        public decimal? HourNotFact { get; set; }
        public decimal? HourPB { get; set; }
        public decimal? HourlyFee { get; set; }

        public decimal? FixedFee { get; set; }    

        public decimal? Outlay { get; set; }

        public int ActivityId { get; set; }

        public DateTime? ActivityStartDate { get; set; }

        public DateTime? InvoiceActivityStartDate { get; set; }

        public string InvoiceNumber { get; set; }
        public DateTime? TECActivityDate { get; set; }
        public string ActivityDescription { get; set; }

        public string ClientName { get; set; }

        public string MatterDescription { get; set; }

        public decimal? FeeRate { get; set; }
        public string FeeCode { get; set; }

        /// <summary>
        /// The constructor does not set this property, ERDName, PriceMode, TaxGroup, Assignees,
        /// MatterPriceMode, ERCName or ClassificationIds; they stay null until a caller sets them.
        /// </summary>
        public string MatterType { get; set; }

        public string ERDName { get; set; }

        public bool IsOutlay { get; set; }

        public bool IsJudicial { get; set; }

        public bool IsFacturable { get; set; }

        public bool IsCanceled { get; set; }

        public bool IsInvoiced { get; set; }

        public bool IsCompleted { get; set; }

        public string ActivityCode { get; set; }

        public string PriceMode { get; set; }

        public string TaxGroup { get; set; }

        public List<string> Assignees { get; set; }

        /// <summary>
        /// Set only in the Detail view, from the activity lookup; other views leave it null.
        /// </summary>
        public int? ActivityState { get; set; }
        //Data 
        public string CodeColor { get; set; }

        //Matter Informations
        public int MatterId { get; set; }
        /// <summary>
        /// Set only in matter views, with 0 when the matter has no system type.
        /// </summary>
        public int MatterSystemId { get; set; }

        public string MatterNumber { get; set; }
        public string MatterPriceMode { get; set; }

        public bool MatterIsRestricted { get; set; }

        public DateTime? MatterEndDate { get; set; }

        public int ERDId { get; set; }
        public int ERCId { get; set; }

        public string ERCName { get; set; }
        public int[] ClassificationIds { get; set; }

        public string MatterColor { get; set; }

        public int EmployeId { get; set; }
        public string EmployeName { get; set; }
        /// <summary>
        /// Filled from the actor lookup only in employee views; other views keep the enum default.
        /// </summary>
        public ActorType EmployeActorType { get; set; }

        public DateTime? EmployeActorEnd { get; set; }
        public Gender? EmployeActorGender { get; set; }
        public bool EmployeIsLawyer { get; set; }

        public int CodeId { get; set; }
        public string Code { get; set; }

        /// <summary>
        /// Set for Detail, ByEmploye, ByMatter and ByAbsenceCode; 0 otherwise.
        /// </summary>
        public int UniqueId { get; set; }
        /// <summary>
        /// Set only for views that have no single-key branch, such as MatterEmploye and
        /// EmployeeAbsence.
        /// </summary>
        public string UniqueCombinedId { get; set; }

        public string InfoBureauIdentifiant { get; set; }

        #endregion

    }
}
