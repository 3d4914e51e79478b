/*
 * Turns activity data objects into report rows (RpActivity) and appends them to this list, one row
 * per activity in the order the activities are enumerated. One AddMany overload queries activities
 * by id, attaches their related data, and then maps them. The other maps activities the caller
 * already holds. Both map the same fields, stop early on cancellation while keeping the rows
 * already added, and advance an optional progress counter once per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;


namespace OBVATO.Reporting
{
    /// <summary>
    /// A plain list of report rows. AddMany only appends and never removes duplicates, so calling
    /// it twice with the same activities gives two rows for each.
    /// </summary>
    public class RpActivityCollection : List<RpActivity>
    {
        public RpActivityCollection() { }

        /// <summary>
        /// Fills the list at once through the overload that takes ready activities. Progress and
        /// cancellation are optional and may be null.
        /// </summary>
        public RpActivityCollection( IEnumerable<Activity> activities, IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            AddMany( activities, progress, cancellationToken);
        }



        /// <summary>
        /// Loads the activities matching the ids with an In filter, sorted ascending by id. Rows
        /// therefore follow id order, not the order of the ids passed in.
        /// </summary>
        public void AddMany(Context context, IEnumerable<int> ids, IJCProgress progress = null,  CancellationToken? cancellationToken = null)
        {
            var criteria = new Criteria();
            criteria.Add(new Criterion(EventEntity.Activity, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);

            var coll = new ActivityCollection(context);
            coll.SortDescriptor.Add( EventEntity.Activity, StandardAttributes.Id, SortOrder.Ascending);
            coll.Load( criteria, 0, 0);
            // The loop reads Matter, Definition, Assignees and Notes on each activity. These
            // load/assign pairs fetch that related data once for the whole collection and attach
            // it to each activity before mapping starts.
            var matters = coll.LoadMatters();
            coll.AssignMatters(matters);
            var defs = coll.LoadActivityDefinitions();
            coll.AssignActivityDefinitions(defs);
            var assignees = coll.LoadAssignees();
            coll.AssignAssignees(assignees);
            var notes = coll.LoadNotes(null);
            coll.AssignNotes(notes);

            foreach (var a in coll)
            {
                // Checked before each row. A null token makes the comparison false, so the loop
                // runs to the end; a cancelled token leaves the rows built so far in the list.
                if (cancellationToken?.IsCancellationRequested == true)
                    break;

                var r = new RpActivity
                {
                    Id = a.Id.ToString(),
                };

                if (a.Definition != null)
                {
                    r.Code = a.Definition.Code;

                    // A fee is any definition that is not an outlay. Without a definition, IsFee,
                    // Invoicable and Taxable keep RpActivity's defaults.
                    r.IsFee = !a.Definition.IsOutlay;
                    r.Invoicable = a.Definition.IsFacturable;
                    r.Taxable = a.Definition.IsTaxable;

                    if (a.Definition.IsTaxable)
                    {
                        // The tax group comes from the definition's tax group type together with
                        // the tax division derived from the matter.
                        var group = OBVATO.Core.BusinessTools.Ledger.BTTax.GetTaxGroup(a.Definition.TaxGroupType, 
                            OBVATO.Core.BusinessTools.Ledger.BTTax.GetTaxDivision(a.Context, a.Matter), 
                            a.Context);

                        // With no group, or a NoTax group, TaxableGST and TaxablePST stay unset
                        // even though Taxable is true. Example: a group holding one GST tax and
                        // one provincial tax sets both flags; a group holding only HST sets
                        // TaxableGST alone.
                        if (group != null && group.Type.SystemId != TaxGroupTypeId.NoTax)
                        {
                            r.TaxableGST = group.Taxes.Any( x => OBVATO.Core.BusinessTools.Ledger.BTTax.IsGSTOrHST(x.Tax.SystemId));
                            r.TaxablePST = group.Taxes.Any(x => !OBVATO.Core.BusinessTools.Ledger.BTTax.IsGSTOrHST(x.Tax.SystemId));
                        }
                    }

                    if (a.Definition.CodeType != null)
                        r.CodeTypeSystemId = a.Definition.CodeType.SystemId;
                }

                r.Description = a.Description;
                // A null quantity gives a duration of 0.
                r.Duration = (double)a.Quantity.GetValueOrDefault();
                r.FromDate = a.StartTime;
                r.MatterId = a.MatterId.ToString();
                r.MatterNumber = a.Matter.Number;
                r.MatterDescription = a.Matter.Description;
                // Example: number "A-12" and description "Lease" give "A-12 - Lease".
                r.MatterRef = a.Matter.Number + " - " + a.Matter.Description;

                // ClientName stays unset when the matter has no client or supplier, or that
                // intervenor has no actor.
                var everybody = OBVATO.Core.BusinessTools.BTIntervenor.GetClientOrSupplier(a.Matter);
                if (everybody != null && everybody.Actor != null)
                    r.ClientName = everybody.Actor.DisplayName;

                if (a.PlanningId.HasValue)
                {
                    r.PlanningId = a.PlanningId.ToString();
                    r.PlanningRef = a.Planning.Name;
                    r.PlanningReferenceDate = a.Planning.ReferenceDate;
                }
                else
                {
                    // Activities without a planning get a planning id built from the matter id,
                    // e.g. matter 42 gives "NP42". All unplanned activities of one matter
                    // therefore share a planning id and the fixed label below, and
                    // PlanningReferenceDate stays unset.
                    r.PlanningId = "NP" + r.MatterId;
                    r.PlanningRef = "Non planifié";
                }

                // An activity without a state gets an empty status rather than null.
                if (a.ActivityState != null)
                    r.Statut = a.ActivityState.ToString();
                else
                    r.Statut = "";

                r.ToDate = a.EndTime;
                r.Location = a.Location;

                // A null AddressId and an AddressId of 0 both skip the address lookup.
                if (a.AddressId.GetValueOrDefault() != 0)
                {
                    var address = OBVATO.Utilities.Singleton<AddressCreator>.Instance.Create(a.AddressId.Value, a.Context);

                    if (address != null)
                    {
                        // The same address is formatted twice, once on one line and once over
                        // several lines, for the report to use whichever it needs.
                        r.LocationAddress = BusinessTools.BTRpData.FormatAddress(address, oneLine: true);
                        r.LocationAddressMulti = BusinessTools.BTRpData.FormatAddress(address, oneLine: false);

                        if (address.Actor != null)
                        {
                            r.LocationActor = address.Actor.DisplayName;
                        }
                    }
                }

                // Each assignee becomes an RpActor holding only its display name, or an empty name
                // when the assignee has no actor.
                if (a.Assignees.Any())
                {
                    foreach (var aa in a.Assignees)
                    {
                        RpActor actor = new RpActor
                        {
                            FullName = aa.Actor != null ? aa.Actor.DisplayName : string.Empty,
                        };
                        r.ToActors.Add(actor);
                    }
                }

                // Each row gets its own notes collection. Every note is added with its text, an
                // empty second column and its date.
                r.Notes = new RpActorCardRowCollection();
                foreach (var an in a.Notes)
                {
                    r.Notes.Add(an.Value, "", an.Date);
                }

                // Invoiced depends only on InvoiceId being positive. InvoiceDate is filled only
                // when the invoice object is also loaded.
                r.Invoiced = a.InvoiceId > 0;
                if (r.Invoiced && a.Invoice != null)
                     r.InvoiceDate = a.Invoice.TransDate;

                // A null amount gives 0. Qte is filled only for outlay rows; fee rows carry their
                // quantity through Duration.
                r.Amount = a.Amount.GetValueOrDefault();
                if (r.IsFee == false)
                    r.Qte = a.Quantity.GetValueOrDefault();

                Add(r);

                // add the court information
                r.CourtInfo = RpMatterCourtInfo.CreateWithCache(a.Matter);

                // Incremented once per row added, after the row is complete.
                if (progress != null)
                {
                    progress.Value++;
                }
            }

        }

        /// <summary>
        /// Same mapping as the id overload, but it reads Definition, Matter, Assignees, Notes,
        /// Planning and Invoice straight from each activity. The rows are therefore only as
        /// complete as the related data the caller has already loaded.
        /// </summary>
        public void AddMany(IEnumerable<Activity> activities, IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            foreach (var a in activities)
            {
                // Cancellation is checked before each row, so rows built before the request stay
                // in the list.
                if (cancellationToken?.IsCancellationRequested == true)
                    break;

                var r = new RpActivity
                {
                    Id = a.Id.ToString(),
                };

                if (a.Definition != null)
                {
                    r.Code = a.Definition.Code;

                    r.IsFee = !a.Definition.IsOutlay;
                    r.Invoicable = a.Definition.IsFacturable;
                    r.Taxable = a.Definition.IsTaxable;

                    if (a.Definition.IsTaxable)
                    {
                        var group = OBVATO.Core.BusinessTools.Ledger.BTTax.GetTaxGroup(a.Definition.TaxGroupType,
                            OBVATO.Core.BusinessTools.Ledger.BTTax.GetTaxDivision(a.Context, a.Matter),
                            a.Context);

                        if (group != null && group.Type.SystemId != TaxGroupTypeId.NoTax)
                        {
                            r.TaxableGST = group.Taxes.Any(x => OBVATO.Core.BusinessTools.Ledger.BTTax.IsGSTOrHST(x.Tax.SystemId));
                            r.TaxablePST = group.Taxes.Any(x => !OBVATO.Core.BusinessTools.Ledger.BTTax.IsGSTOrHST(x.Tax.SystemId));
                        }
                    }

                    if (a.Definition.CodeType != null)
                        r.CodeTypeSystemId = a.Definition.CodeType.SystemId;
                }

                r.Description = a.Description;
                r.Duration = (double)a.Quantity.GetValueOrDefault();
                r.FromDate = a.StartTime;
                r.MatterId = a.MatterId.ToString();
                r.MatterNumber = a.Matter.Number;
                r.MatterDescription = a.Matter.Description;
                r.MatterRef = a.Matter.Number + " - " + a.Matter.Description;

                var everybody = OBVATO.Core.BusinessTools.BTIntervenor.GetClientOrSupplier(a.Matter);
                if (everybody != null && everybody.Actor != null)
                    r.ClientName = everybody.Actor.DisplayName;

                if (a.PlanningId.HasValue)
                {
                    r.PlanningId = a.PlanningId.ToString();
                    r.PlanningRef = a.Planning.Name;
                    r.PlanningReferenceDate = a.Planning.ReferenceDate;
                }
                else
                {
                    // Same synthetic planning id as the other overload: the matter id prefixed
                    // with "NP".
                    r.PlanningId = "NP" + r.MatterId;
                    r.PlanningRef = "Non planifié";
                }

                if (a.ActivityState != null)
                    r.Statut = a.ActivityState.ToString();
                else
                    r.Statut = "";

                r.ToDate = a.EndTime;
                r.Location = a.Location;

                if (a.AddressId.GetValueOrDefault() != 0)
                {
                    var address = OBVATO.Utilities.Singleton<AddressCreator>.Instance.Create(a.AddressId.Value, a.Context);

                    if (address != null)
                    {
                        r.LocationAddress = BusinessTools.BTRpData.FormatAddress(address, oneLine: true);
                        r.LocationAddressMulti = BusinessTools.BTRpData.FormatAddress(address, oneLine: false);

                        if (address.Actor != null)
                        {
                            r.LocationActor = address.Actor.DisplayName;
                        }
                    }
                }

                if (a.Assignees.Any())
                {
                    foreach (var aa in a.Assignees)
                    {
                        RpActor actor = new RpActor
                        {
                            FullName = aa.Actor != null ? aa.Actor.DisplayName : string.Empty,
                        };
                        r.ToActors.Add(actor);
                    }
                }

                r.Notes = new RpActorCardRowCollection();
                foreach (var an in a.Notes)
                {
                    r.Notes.Add(an.Value, "", an.Date);
                }

                r.Invoiced = a.InvoiceId > 0;
                if (r.Invoiced && a.Invoice != null)
                    r.InvoiceDate = a.Invoice.TransDate;

                r.Amount = a.Amount.GetValueOrDefault();
                // Only outlays get Qte; fee quantities are reported through Duration.
                if (r.IsFee == false)
                    r.Qte = a.Quantity.GetValueOrDefault();

                Add(r);

                // add the court information
                r.CourtInfo = RpMatterCourtInfo.CreateWithCache(a.Matter);

                if (progress != null)
                {
                    progress.Value++;
                }
            }

        }




    }
}
