using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using System.Diagnostics;
using Activity = OBVATO.Core.DataObjects.Activity;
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

namespace OBVATO.Reporting
{
    /// <summary>
    /// Report row for one activity card; every value is copied out of the Activity once, in the
    /// constructor, so later changes to the activity do not show in the row.
    /// </summary>
    public class RpActivityCard
    {

        public RpActivityCard(Activity data)
        {
            // A null activity yields a row with every property at its default, including null
            // collections, so report bindings must tolerate nulls.
            if (data == null) return;
            Id = data.Id.ToString();
            if (data.Definition != null)
            {
                Code = data.Definition.Code;
                // An activity counts as a fee when its definition is not an outlay; when
                // Definition is null, IsFee stays false and the outlay branch below is taken.
                IsFee = !data.Definition.IsOutlay;
                if (data.Definition.CodeType != null)
                {
                    CodeTypeSystemId = data.Definition.CodeType.SystemId;
                }
            }
            Description = data.Description;
            // Quantity is converted from decimal to double for the report, so very fine decimal
            // precision may be lost; a missing quantity gives 0.
            Duration = (double)(data.Quantity ?? decimal.Zero);
            FromDate = data.StartTime;
            Matter = RpMatterInfos.CreateWithCache(data.MatterId, data.Context);


            // Planning is read only when PlanningId has a value, so Planning is expected to be
            // loaded whenever the id is set.
            if (data.PlanningId.HasValue)
            {
                PlanningId = data.PlanningId.ToString();
                PlanningRef = data.Planning.Name;
                PlanningDate = data.Planning.ReferenceDate;
                if (data.Planning.ResponsibleActor != null)
                    PlanningResponsable = data.Planning.ResponsibleActor.DisplayName;
            }

            if (data.ActivityState != null)
                Statut = data.ActivityState.ToString();
            IsCompleted = data.IsCompleted;

            ToDate = data.EndTime;
            Location = data.Location;


            // A zero or missing address id skips the lookup, leaving Location as the activity's
            // own text.
            if (data.AddressId.GetValueOrDefault() != 0)
            {
                Address Cp = (Address)Singleton<AddressCreator>.Instance.Create(data.AddressId.Value, data.Context);
                if (Cp.Actor != null)
                {
                    // The address is appended only when it has an actor, on separate lines, e.g.
                    // "Room 3", then the actor name, then the formatted address.
                    Location = Location + Environment.NewLine + Cp.Actor.DisplayName + Environment.NewLine + BusinessTools.BTRpData.FormatAddress(Cp, true);
                }
            }


            // Starting from an empty string lets the modification part below decide whether a " -
            // " separator is needed.
            CreationInfo = "";
            if (data.CreatedOn != null)
            {
                string sDateCreatedOn = ((DateTime)data.CreatedOn).ToString(data.Context.ApplicationSettings.DateTimeFormat);
                string sActorCreatedByActor = data.CreatedByActor;
                // The creator's actor name is preferred, with the raw CreatedBy value as the
                // fallback when it is empty.
                if (string.IsNullOrEmpty(sActorCreatedByActor))
                {
                    sActorCreatedByActor = data.CreatedBy;
                }
                CreationInfo = string.Format(Reporting.Resources.JCReportingStrings.TxtCreatedBy, sActorCreatedByActor, sDateCreatedOn);
            }

            // Modification info is added only when it differs from creation, so an untouched
            // record shows the creation line alone.
            if (data.ModifiedOn != null && data.CreatedOn != data.ModifiedOn)
            {
                string sDateModifiedOn = ((DateTime)data.ModifiedOn).ToString(data.Context.ApplicationSettings.DateTimeFormat);
                string sActorCreatedByActor = data.ModifiedByActor;
                if (string.IsNullOrEmpty(sActorCreatedByActor))
                {
                    sActorCreatedByActor = data.ModifiedBy;
                }

                // With both parts present the result reads "<created text> - <modified text>";
                // with no creation date it is the modified text alone.
                CreationInfo = CreationInfo + (!string.IsNullOrEmpty(CreationInfo) ? " - " : string.Empty) + string.Format(Reporting.Resources.JCReportingStrings.TxtModifiedBy, sActorCreatedByActor, sDateModifiedOn);
            }

            // Fees list their time entries; outlays instead carry a unit price and quantity. Only
            // the branch taken is filled, so Times stays null for outlays.
            if (IsFee)
            {
                Times = new List<RpActivityTime>(from x in data.TimeEntries
                                                 select new RpActivityTime(x));
            }
            else
            {
                UnitPrice = data.UnitPrice.GetValueOrDefault();
                UnitQuantity = data.Quantity.GetValueOrDefault();
            }

            Amount = data.Amount.GetValueOrDefault();
            Periodicity = new RpPeriodicity(data);
            ToActors = new RpActorCollection();
            // The Any() check is not needed for correctness, since a foreach over an empty set
            // adds nothing.
            if (data.Assignees.Any())
            {
                foreach (ActivityAssignee assignee in data.Assignees)
                {
                    RpActor newactor = new RpActor();
                    // An assignee with no actor still produces a row with an empty name, so the
                    // count of rows matches the count of assignees.
                    newactor.FullName = assignee.Actor != null ? assignee.Actor.DisplayName : string.Empty;
                    ToActors.Add(newactor);
                }
            }

            Notes = new RpActorCardRowCollection();
            foreach (Note note in data.Notes)
            {
                Notes.Add(note.Value, "", note.Date, null);
            }

            Classifications = new RpActorCardRowCollection();
            foreach (ClassificationItemLink classif in data.Classifications)
            {
                Classifications.Add(classif.ClassificationItem.Value.ToString(), classif.ClassificationItem.Definition.Name.ToString(), null, null);
            }

            //For legal fees flag
            IsLegalFees = data.Definition != null && data.Definition.IsLegalFees;

            //For tax flag
            IsFacturable = data.Definition != null && data.Definition.IsFacturable;


            // The activity's own tax group wins; otherwise the name of the system "no tax" entry
            // is shown, or an empty string if that entry is not found.
            if (data.Definition != null && data.Definition.TaxGroupType != null)
            {
                TaxType = data.Definition.TaxGroupType.PathValue;
            }
            else
            {
                Tax NoTax = BTTax.GetBySystemId(TaxSystemId.NoTax, data.Context);
                TaxType = NoTax != null ? NoTax.Name.Value : string.Empty;
            }
        }

        public string Id { get; set; }
        /// <summary>
        /// Infos du dossier
        /// </summary>
        public RpMatterInfos Matter { get; set; }
        /// <summary>
        /// Id de la planification
        /// </summary>
        public string PlanningId { get; set; }
        /// <summary>
        /// Nom de la planification
        /// </summary>
        public string PlanningRef { get; set; }
        /// <summary>
        /// Responsable de la planification
        /// </summary>
        public string PlanningResponsable { get; set; }
        /// <summary>
        /// Date de réference de la planification
        /// </summary>
        public DateTime? PlanningDate { get; set; }
        /// <summary>
        /// Date de départ du temps si FeeCode alors sinon date de départ de l'activité
        /// </summary>
        public DateTime? FromDate { get; set; }
        /// <summary>
        /// Date de fin du temps si FeeCode alors sinon date de fin de l'activité
        /// </summary>
        public DateTime? ToDate { get; set; }
        /// <summary>
        /// Code du type d'activité
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Identifiant du type de code du type d'activité
        /// </summary>
        public int CodeTypeSystemId { get; set; }
        /// <summary>
        /// Title de la fiche
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Spécify les activité complétées ou non
        /// </summary>
        public string Statut { get; set; }
        /// <summary>
        /// Durée en heure de l'activité
        /// </summary>
        public double Duration { get; set; }
        /// <summary>
        /// Contient l'information de lieu de l'action
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// Information concernant la création de l'information dansla section LogInformation
        /// </summary>
        public string CreationInfo { get; set; }
        /// <summary>
        /// Spécifie si l'activité courante est une activité facturable
        /// </summary>
        public bool IsFee { get; set; }
        /// <summary>
        /// Spécifie si l'activité courante est une activité faisant partie des honoraires du dossier
        /// </summary>
        public bool IsFacturable { get; set; }
        /// <summary>
        /// Spécifie si l'activité courante est déboursée est facturable
        /// </summary>
        public bool IsLegalFees { get; set; }
        /// <summary>
        /// Prix unitaire de l'activité si l'activité n'est pas un temps
        /// </summary>
        public decimal UnitPrice { get; set; }

        /// <summary>
        /// Unité de l'activité si l'activité n'est pas un temps
        /// </summary>
        public decimal UnitQuantity { get; set; }

        /// <summary>
        /// Montant négocié ou calculé du temps
        /// </summary>
        public decimal Amount { get; set; }
        /// <summary>
        /// Notes de l'activitée systèmeet Utilisateur
        /// </summary>
        public RpActorCardRowCollection Notes { get; set; }
        /// <summary>
        /// Ensembles des classifications relatives à l'activité
        /// </summary>
        public RpActorCardRowCollection Classifications { get; set; }
        /// <summary>
        /// Actors attachés à l'activitée
        /// </summary>
        public RpActorCollection ToActors { get; set; }
        /// <summary>
        /// Fees ou Temps de l'activité
        /// </summary>
        public List<RpActivityTime> Times { get; set; }
        /// <summary>
        /// Récurrence de l'activité
        /// </summary>
        public RpPeriodicity Periodicity { get; set; }

        /// <summary>
        /// Type de taxe attaché à l'activitée
        /// </summary>
        public string TaxType { get; set; }

        /// <summary>
        /// Complet non complet
        /// </summary>
        public bool IsCompleted { get; set; }
    }
}
