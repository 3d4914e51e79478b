/*
 * Builds two per-matter reports, a detailed report and a preferences report, as flat lists of row
 * items. Each report has an overload taking matter ids, which loads those matters sorted by number
 * and passes them to an overload taking matters; there a null sequence means every matter. The
 * detailed path batch-loads related classifications, notes, intervenors, relations, actors and
 * metadata before looping. It then fills one item per matter by writing numbered rows section by
 * section, so separate sections share row numbers in their own columns. Both loops update the
 * shared JCProgress object and return null as soon as cancellation is requested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// All members are static, so the class holds no state between calls; the only data shared
    /// across calls is what JCCache keeps for the activity definition ids.
    /// </summary>
    public class BTMatterReportGenerator
    {
        /// <summary>
        /// Obtenir le rapport OBVATO Matter Détaillé
        /// </summary>
        /// <param name="context"></param>
        /// <param name="matterIds"></param>
        /// <param name="progress"></param>
        /// <param name="cancelReport"></param>
        /// <returns></returns>
        public static List<BTMatterDetailedReportItem> GetJCMatterDetailedReport(Context context, IEnumerable<int> matterIds,
            JCProgress progress, CancellationToken cancelReport)
        {
            // A null or empty id list gives an empty list, not null; null is only returned on
            // cancellation.
            if (matterIds == null || !matterIds.Any())
                return new List<BTMatterDetailedReportItem>();

            var mattersCollection = new MatterCollection(context);

            // Sorting ascending by number makes report rows come out in matter number order, since
            // the loop keeps the collection's order.
            mattersCollection.SortDescriptor.Add(MatterEntity.Matter, MatterAttributes.Number,
                SortOrder.Ascending, SortNullOptions.Default);
            mattersCollection.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, matterIds.ToArray(),
                Criterion.Operators.In), 0, 0);

            // This batch load is required here because the matters overload does not prefetch the
            // matters a caller passes in.
            PreFetchCollection(mattersCollection);

            return GetJCMatterDetailedReport(context, mattersCollection, progress, cancelReport);
        }

        /// <summary>
        /// Fonction qui pré-charges les relations de niveau virtuel 2 d'une collection de dossier,
        /// puis assigne l'information au virtuel de niveau 1 correspondant à la collection.
        /// Les assignations sont faites en retours des enfants vers le parent. 
        /// </summary>
        /// <param name="mattersCollection">La collection de dossiers</param>
        private static void PreFetchCollection(MatterCollection mattersCollection)
        {
            // Each layer is loaded in one batch from the layer above it, then assigned bottom-up:
            // definitions onto classification items, items onto classifications, classifications
            // onto their owners. The same chain runs for matters, intervenors and intervenor
            // relations. The variables are reused for each chain, so every Assign call must run
            // before the next Load replaces the collection it uses.
            var matterClassificationCollection = mattersCollection.LoadRelatedClassifications();
            var matterClassificationItemCollection = matterClassificationCollection.LoadRelatedClassificationItems();
            var matterClassificationItemDef =
            matterClassificationItemCollection.LoadRelatedClassificationDefs();
            matterClassificationItemCollection.AssignClassificationDefs(matterClassificationItemDef);
            matterClassificationCollection.AssignClassificationItems(matterClassificationItemCollection);
            mattersCollection.AssignClassifications(matterClassificationCollection);

            // Notes feed the NoteDate and NoteValue columns of the detailed report.
            var notesCollection = mattersCollection.LoadRelatedNotes();
            mattersCollection.AssignNotes(notesCollection);

            // Intervenor classifications become the IntervenorRole rows, and actors supply the
            // display names and ids used for every intervenor column.
            var intervenorCollection = mattersCollection.LoadRelatedIntervenors();
            matterClassificationCollection = intervenorCollection.LoadRelatedClassifications();
            matterClassificationItemCollection = matterClassificationCollection.LoadRelatedClassificationItems();
            matterClassificationItemDef = matterClassificationItemCollection.LoadRelatedClassificationDefs();
            matterClassificationItemCollection.AssignClassificationDefs(matterClassificationItemDef);
            matterClassificationCollection.AssignClassificationItems(matterClassificationItemCollection);
            intervenorCollection.AssignClassifications(matterClassificationCollection);
            var actorCollection = intervenorCollection.LoadRelatedActors();
            intervenorCollection.AssignActors(actorCollection);

            // Relations get their own classifications and actors. They are attached to the
            // intervenors before the intervenors are attached to the matters, so each matter ends
            // up with the complete tree.
            var intervenorRelationCollection = intervenorCollection.LoadRelatedRelations();
            matterClassificationCollection = intervenorRelationCollection.LoadRelatedClassifications();
            matterClassificationItemCollection = matterClassificationCollection.LoadRelatedClassificationItems();
            matterClassificationItemDef = matterClassificationItemCollection.LoadRelatedClassificationDefs();
            matterClassificationItemCollection.AssignClassificationDefs(matterClassificationItemDef);
            matterClassificationCollection.AssignClassificationItems(matterClassificationItemCollection);
            intervenorRelationCollection.AssignClassifications(matterClassificationCollection);
            actorCollection = intervenorRelationCollection.LoadRelatedActors();
            intervenorRelationCollection.AssignActors(actorCollection);
            intervenorCollection.AssignRelations(intervenorRelationCollection);

            // This assignment is made last, so the intervenors it attaches already carry their
            // classifications, actors and relations.
            mattersCollection.AssignIntervenors(intervenorCollection);

            // Matter metadata is loaded in one query for the whole collection instead of one query
            // per matter.
            var metaDatas = mattersCollection.LoadRelatedMetaDatas();
            mattersCollection.AssignMetaDatas(metaDatas);
        }

        /// <summary>
        /// Obtenir le rapport OBVATO Matter Détaillé
        /// </summary>
        /// <param name="context"></param>
        /// <param name="matters"></param>
        /// <param name="progress"></param>
        /// <param name="cancelReport"></param>
        /// <returns></returns>
        public static List<BTMatterDetailedReportItem> GetJCMatterDetailedReport(Context context, IEnumerable<Matter> matters,
            JCProgress progress, CancellationToken cancelReport)
        {
            // Only the null case loads and prefetches here. A caller-supplied sequence is used as
            // given, with whatever related data it already holds.
            if (matters == null)
            {
                var mattersCollection = new MatterCollection(context) { SortDescriptor = { { MatterEntity.Matter, MatterAttributes.Number, SortOrder.Ascending, SortNullOptions.Default } } };
                mattersCollection.Load();
                PreFetchCollection(mattersCollection);
                matters = mattersCollection;
            }

            // Counts finished matters; it is used only for the "(current/max)" progress text.
            int c = 0;
            int maxCount = matters.Count();
            progress.Description = GetProgressDescription(0, maxCount);

            // A cancellation requested before any work starts also yields null, so callers must
            // handle null as well as a list.
            if (cancelReport.IsCancellationRequested)
                return null;

            progress.Maximum = matters.Count();
            progress.Value = 0;

            var items = new List<BTMatterDetailedReportItem>();

            var lastProgressUpdate = DateTime.Now;
            var swatchGenerationTime = DateTime.Now;
            var localisationSetting = context.ApplicationSettings.PhoneNumberFormat;

            // On pré-charge en mémoire lazy et évite la roundtrip à la base par dossier pour les besoins du rapport
            Dictionary<int, FilingBoxMetaData> matterMetas = new Dictionary<int, FilingBoxMetaData>();

            // Box and storage data only concern matters with an end date, so the two extra queries
            // are skipped entirely when none is closed.
            if (matters.Any(x => x.End.HasValue))
            {
                ActivityCollection collection = new ActivityCollection(context);

                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId,
                   matters.Where(x => x.End.HasValue).Select(x => x.Id).ToArray(), Criterion.Operators.In));
                // Together with the MatterId filter, this keeps only the activities of closed
                // matters whose definition id matches the cached GetCLOSEDefId value.
                criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.DefinitionId,
                    GetCLOSEDefId(context), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                collection.Load(criteria, 0, 0);

                if (collection.Any())
                {
                    // Keeps the activity with the highest id per matter. For example, if matter 7
                    // has matching activities 40 and 52, the mapping holds 7 → 52.
                    var activityMatterMapping = collection.GroupBy(x => x.MatterId)
                        .ToDictionary(x => x.Key, x => x.OrderByDescending(y => y.Id).First().Id);

                    var metaCollection = new MetaDataCollection(context);

                    Criteria filingBoxMeta = new Criteria();
                    // The Values of activityMatterMapping are activity ids, and the ObjectClassId
                    // filter below restricts the results to Activity objects.
                    filingBoxMeta.Add(new Criterion(BusinessEntity.MetaData, MetaDataAttributes.ObjectId, activityMatterMapping.Values.ToArray(), Criterion.Operators.In));
                    // Metadata object ids are only meaningful together with their class id.
                    // Without this filter, metadata of other object kinds that share an id number
                    // would be picked up.
                    filingBoxMeta.Add(new Criterion(BusinessEntity.MetaData, MetaDataAttributes.ObjectClassId, ClassIds.Get(typeof(Activity)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                    metaCollection.Load(filingBoxMeta, 0, 0);

                    // Each FilingBoxMetaData is mapped back to its matter by finding the mapping
                    // entry whose activity id equals the metadata ObjectId. With 7 → 52, metadata
                    // on object 52 becomes matterMetas[7]. Other metadata kinds are dropped.
                    matterMetas = metaCollection.Where(x => x.MetaDataObject is FilingBoxMetaData)
                        .ToDictionary(x => activityMatterMapping.First(p => p.Value == x.ObjectId).Key, x => x.MetaDataObject as FilingBoxMetaData);
                }
            }

            foreach (var matter in matters)
            {
                // Checked once per matter, so a cancellation stops between matters and the rows
                // built so far are discarded.
                if (cancelReport.IsCancellationRequested)
                    return null;

                // Updates the estimate at most once a second. The Value check avoids dividing by
                // zero. Remaining time is (Maximum − Value) / Value × elapsed: with 100 matters,
                // 20 done and 40 s elapsed, that is 80 / 20 × 40 = 160 s, shown as 0:02:40.
                if (DateTime.Now - lastProgressUpdate >= TimeSpan.FromSeconds(1) && progress.Value != 0)
                {
                    progress.Details = string.Format("Terminé dans approx.\n{0}\nTemps écoulé.\n{1}",
                       TimeSpan.FromSeconds(((double)progress.Maximum - progress.Value) / progress.Value * (DateTime.Now - swatchGenerationTime).TotalSeconds).ToString(@"h\:mm\:ss"), (DateTime.Now - swatchGenerationTime).ToString(@"h\:mm\:ss"));
                    lastProgressUpdate = DateTime.Now;
                }

                // Each matter gets its own multi-row item; the sections below write into its rows
                // by index, then the rows are appended to the result.
                var item = new BTMatterDetailedReportItems(matter.Number);

                int i = 0;
                // Row 0 carries the matter's own fields. The index stays 0 through the client,
                // ERD, ERC, invoiced-to and attention blocks, so all of them land on the first
                // row.
                item.SetRow(i, x =>
                {
                    x.MatterId = matter.Id;
                    x.MatterNumber = matter.Number;

                    // Office data comes from a cached creator, so repeated offices across matters
                    // do not each cost a lookup.
                    var office = Singleton<InfoBureauCachedCreator>.Instance.Create(matter.InfoBureauId, context);

                    x.Office = office.Identifiant;

                    // Collecter le type de dossier
                    if (matter.MatterTypeId > 0)
                        matter.MatterTypeRef =
                            Singleton<ClassificationItemCachedCreator>.Instance.Create(matter.MatterTypeId, context);
                    // When MatterTypeId is positive, the lookup above overwrites MatterTypeRef on
                    // the matter object itself. Otherwise whatever the matter already held is
                    // used, and an empty string is written if that is null.
                    x.MatterType = matter.MatterTypeRef == null ? "" : matter.MatterTypeRef.ToString();

                    // Collecter l'état du dossier
                    if (matter.MatterStateClassificationId > 0)
                        matter.MatterStateClassification =
                            Singleton<ClassificationItemCachedCreator>.Instance.Create(
                                matter.MatterStateClassificationId.Value, context);
                    x.MatterState = matter.MatterStateClassification == null
                        ? ""
                        : matter.MatterStateClassification.ToString();

                    x.Description = matter.Description;
                    x.OpenDate = matter.Start;
                    x.CloseDate = matter.End;
                    x.External = matter.IsExternal ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                    x.Restricted = matter.IsRestricted ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                    x.LastUpdate = matter.ModifiedOn;
                    x.PriceMode = matter.PricingModeString == null ? "" : matter.PricingModeString.ToString();
                    x.ParentMatter = matter.Parent == null ? "" : matter.Parent.Number;
                    x.ParentInstance = matter.PreviousInstance == null ? "" : matter.PreviousInstance.Number;

                    // FixedPriceAmount is written only for flat-rate matters; for other pricing
                    // modes the column stays unset.
                    if (matter.PricingModeSystemId == PricingModeIds.FlatRate)
                        x.FixedPriceAmount = matter.FixedPriceAmount;
                });

                // Collects every intervenor already shown in a dedicated column (client, ERD, ERC,
                // invoiced-to, attention, employees) so the generic intervenor list below leaves
                // them out.
                var systemIntervenorIds = new List<int>();

                var intervenor = BTIntervenor.GetClient(matter);

                if (intervenor != null)
                {
                    systemIntervenorIds.Add(intervenor.Id);
                    item.SetRow(i, x =>
                    {
                        x.ClientId = intervenor.ActorId;
                        if (intervenor.Actor != null)
                        {
                            x.ClientName = intervenor.Actor.DisplayName;
                            // Client name and number are only filled when the client intervenor
                            // has an actor; the actor id and reference number are written either
                            // way.
                            x.ClientNumber = matter.GetClientOrSupplierNumber();
                        }

                        x.ClientNoRef = intervenor.ReferenceNumber;
                    });

                    // Récupérer le régime légal de l'entreprise
                    if (intervenor.Actor is MoralActor)
                    {
                        // Only moral-person clients get the legal system columns; both fields fall
                        // back to an empty string when the corporate record has no value.
                        var corpo =
                            BTCorpo.GetCorpoInfoFromActorId(((MoralActor)intervenor.Actor).Id,
                                context);
                        if (corpo != null)
                            item.SetRow(i, x =>
                            {
                                x.CurrentLegalSystem = corpo.CurrentLegalSystem == null
                                    ? ""
                                    : corpo.CurrentLegalSystem.ToString();
                                x.InititalLegalSystem = corpo.IntialLegalSystem == null
                                    ? ""
                                    : corpo.IntialLegalSystem.ToString();
                            });
                    }
                }

                intervenor = BTIntervenor.GetERD(matter);
                if (intervenor != null)
                {
                    systemIntervenorIds.Add(intervenor.Id);
                    item.SetRow(i, x =>
                    {
                        x.ERDId = intervenor.ActorId;
                        x.ERDName = intervenor.Actor.DisplayName;
                    });
                }

                intervenor = BTIntervenor.GetERC(matter);
                if (intervenor != null)
                {
                    systemIntervenorIds.Add(intervenor.Id);
                    item.SetRow(i, x =>
                    {
                        x.ERCId = intervenor.ActorId;
                        x.ERCName = intervenor.Actor.DisplayName;
                    });
                }

                // Only the first intervenor holding this role is reported; further holders of the
                // same role are neither listed here nor excluded from the generic list.
                intervenor = matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.FacturedToPerson));
                if (intervenor != null)
                {
                    systemIntervenorIds.Add(intervenor.Id);
                    item.SetRow(i, x =>
                    {
                        x.InvoicedToId = intervenor.ActorId;
                        x.InvoicedToName = intervenor.Actor.DisplayName;
                    });
                }

                intervenor =
                    matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.ClientRespondant));
                if (intervenor != null)
                {
                    systemIntervenorIds.Add(intervenor.Id);
                    item.SetRow(i, x =>
                    {
                        x.AttentionId = intervenor.ActorId;
                        x.AttentionName = intervenor.Actor.DisplayName;
                    });
                }

                // Employees are listed one per row starting again at row 0, in their own columns
                // beside the other sections.
                i = 0;
                foreach (var item1 in matter.Intervenors.Where(x => x.HasRole(IntervenorRoleSystemIds.EmployeeInvolvedInMatter)))
                {
                    systemIntervenorIds.Add(item1.Id);
                    item.SetRow(i++, x =>
                    {
                        x.EmployeeId = item1.ActorId;
                        x.EmployeeName = item1.Actor.DisplayName;
                    });
                }

                i = 0;
                // Each remaining intervenor occupies a block of rows starting at i. Its roles fill
                // rows downward from i in the role column, and its relations fill rows downward
                // from i in the relation columns, side by side.
                foreach (var item1 in matter.Intervenors.Where(x => !systemIntervenorIds.Contains(x.Id)))
                {
                    item.SetRow(i, x =>
                    {
                        x.IntervenorId = item1.ActorId;
                        x.IntervenorName = item1.Actor.DisplayName;
                        x.IntervenorReferenceNumber = item1.ReferenceNumber;
                    });

                    // Coordonnées des intervenants
                    int roleRow = i;
                    int relationRow = i;
                    foreach (var role in item1.Classifications)
                    {
                        item.SetRow(roleRow++, x =>
                        {
                            x.IntervenorId = item1.ActorId;
                            x.IntervenorRole = role.ClassificationItem.ToString();
                        });
                    }

                    // Rajouter les relations des intervenants
                    foreach (var relation in item1.Relations)
                    {
                        item.SetRow(relationRow++, x =>
                        {
                            x.IntervenorId = item1.ActorId;
                            x.IntervenorRelationId = relation.RelatedToId;
                            x.IntervenorRelationName = relation.RelatedTo.DisplayName;
                            x.IntervenorRelationRole = relation.Relation.ToString();
                        });
                    }

                    // The next intervenor starts below the longer of the two lists. With i = 0,
                    // two roles and three relations, roles use rows 0–1, relations rows 0–2, and
                    // the next intervenor begins at row 3.
                    i = Math.Max(roleRow, relationRow);
                }

                // Classification
                i = 0;
                // One classification per row from row 0, showing the definition name and the
                // item's path value.
                foreach (var x in matter.Classifications)
                {
                    item.SetRow(i++,
                        y =>
                        {
                            y.ClassificationDef = x.ClassificationItem.Definition.ToString();
                            y.ClassificationValue = x.ClassificationItem.PathValue;
                        });
                }

                // Notes
                i = 0;
                // Notes are stacked one per row from row 0, in their own date and value columns.
                foreach (var x in matter.Notes)
                {
                    item.SetRow(i++, y =>
                    {
                        y.NoteDate = x.Date;
                        y.NoteValue = x.Value;
                    });
                }

                // Rajout des renseignements civils, criminels, familiaux et autre
                i = 0;
                // Court data only applies when BTMatter accepts the matter type and type metadata
                // exists. Fixed fields go to row 0, while the optional dates stack from row 0
                // downward in the OtherValue and OtherDate pair.
                if (BTMatter.IsMatterTypeWithCourtNumber(matter) && matter.MatterTypeMetaData != null)
                {
                    var metaData = matter.MatterTypeMetaData;

                    // Civil
                    if (metaData.MetaDataObject is CivilMatterBaseMetaData)
                    {
                        var civil = (CivilMatterBaseMetaData)metaData.MetaDataObject;

                        item.SetRow(0, x =>
                        {
                            x.CourtNumber = civil.CourtNumber;
                            // Without a court number, the free-text jurisdiction is used as the
                            // court name. With one, the name is built from the jurisdiction found
                            // for the parsed number; if none is found, CourtName stays unset.
                            if (string.IsNullOrEmpty(x.CourtNumber))
                            {
                                x.CourtName = civil.Juridiction;
                            }
                            else
                            {
                                var jurisdiction =
                                    BTJurisdiction.GetFromQCCourtNumber(new JCQuebecPartialCourtNumber(civil.CourtNumber),
                                        context);
                                if (jurisdiction != null)
                                {
                                    var chamber = jurisdiction.Chamber != null
                                        ? jurisdiction.Chamber.Value
                                        : string.Empty;
                                    var city = jurisdiction.CourtName != null
                                        ? jurisdiction.CourtName.Value
                                        : string.Empty;

                                    // The chamber is appended in parentheses only when it is not
                                    // empty: a city "A" with chamber "B" gives "A (B)", and with
                                    // no chamber just "A".
                                    if (!string.IsNullOrEmpty(chamber))
                                    {
                                        x.CourtName = city + " (" + chamber + ")";
                                    }
                                    else
                                    {
                                        x.CourtName = city;
                                    }
                                }
                            }

                            x.SettlementAmount = civil.SettlementAmount;
                            x.RecoursAmount = civil.AppealAmount;
                            x.RiskOfLoss = civil.RiskOfLoss;
                            x.EventLocation = civil.EventLocation;
                            x.EventDate = civil.EventDate;
                        });

                        // Only dates that have a value take a row, so there are no gaps. If the
                        // signification date is missing but the reception date exists, the
                        // reception date lands on row 0.
                        if (civil.SignificationDate.HasValue)
                            item.SetRow(i++, x =>
                            {
                                x.OtherValue = CoreStrings.CivilMatterSignificationDate;
                                x.OtherDate = civil.SignificationDate.Value;
                            });
                        if (civil.ReceptionDate.HasValue)
                            item.SetRow(i++, x =>
                            {
                                x.OtherValue = CoreStrings.CivilMatterReceptionDate;
                                x.OtherDate = civil.ReceptionDate.Value;
                            });
                        if (civil.PrescriptionDate.HasValue)
                            item.SetRow(i++, x =>
                            {
                                x.OtherValue = CoreStrings.CivilMatterPrescriptionDate;
                                x.OtherDate = civil.PrescriptionDate.Value;
                            });
                        if (civil.AppealDate.HasValue)
                            item.SetRow(i++, x =>
                            {
                                x.OtherValue = CoreStrings.CivilMatterAppealDate;
                                x.OtherDate = civil.AppealDate.Value;
                            });
                    }
                    // Criminel et pénale
                    else if (metaData.MetaDataObject is CriminalMatterBaseMetaData)
                    {
                        // Criminal matters have no amounts. Their dates reuse the civil labels for
                        // signification and prescription.
                        var criminal = (CriminalMatterBaseMetaData)metaData.MetaDataObject;

                        item.SetRow(0, x =>
                        {
                            x.CourtNumber = criminal.CourtNumber;
                            x.CourtName = criminal.Juridiction;
                            x.RiskOfLoss = criminal.RiskOfLoss;
                            x.EventLocation = criminal.EventLocation;
                            x.EventDate = criminal.EventDate;
                        });

                        if (criminal.SignificationDate.HasValue)
                            item.SetRow(i++, x =>
                            {
                                x.OtherValue = CoreStrings.CivilMatterSignificationDate;
                                x.OtherDate = criminal.SignificationDate.Value;
                            });
                        if (criminal.PrescriptionDate.HasValue)
                            item.SetRow(i++, x =>
                            {
                                x.OtherValue = CoreStrings.CivilMatterPrescriptionDate;
                                x.OtherDate = criminal.PrescriptionDate.Value;
                            });
                    }
                    // Familial
                    else if (metaData.MetaDataObject is FamilyMatterBaseMetaData)
                    {
                        // Family matters report the court fields plus up to six dated events,
                        // stacked in the order listed below.
                        var familiy = (FamilyMatterBaseMetaData)metaData.MetaDataObject;

                        item.SetRow(0, x =>
                        {
                            x.CourtNumber = familiy.CourtNumber;
                            x.CourtName = familiy.Juridiction;
                        });

                        if (familiy.SignificationDate.HasValue)
                            item.SetRow(i++, x =>
                            {
                                x.OtherValue = CoreStrings.CivilMatterSignificationDate;
                                x.OtherDate = familiy.SignificationDate.Value;
                            });
                        if (familiy.PrescriptionDate.HasValue)
                            item.SetRow(i++, x =>
                            {
                                x.OtherValue = CoreStrings.CivilMatterPrescriptionDate;
                                x.OtherDate = familiy.PrescriptionDate.Value;
                            });
                        if (familiy.WeddingDate.HasValue)
                            item.SetRow(i++, x =>
                            {
                                x.OtherValue = CoreStrings.FamilyMatterWeddingDate;
                                x.OtherDate = familiy.WeddingDate.Value;
                            });
                        if (familiy.DivorceDate.HasValue)
                            item.SetRow(i++, x =>
                            {
                                x.OtherValue = CoreStrings.FamilyMatterDivorce;
                                x.OtherDate = familiy.DivorceDate.Value;
                            });
                        if (familiy.AdoptionDate.HasValue)
                            item.SetRow(i++, x =>
                            {
                                x.OtherValue = CoreStrings.FamilyMatterAdoption;
                                x.OtherDate = familiy.AdoptionDate.Value;
                            });
                        if (familiy.JudgmentChildSupportDate.HasValue)
                            item.SetRow(i++, x =>
                            {
                                x.OtherValue = CoreStrings.FamilyMatterJudgementDate;
                                x.OtherDate = familiy.JudgmentChildSupportDate.Value;
                            });
                    }
                    else if (metaData.MetaDataObject is TAQMatterBaseMetaData)
                    {
                        // TAQ metadata supplies amounts and an appeal date but no court number or
                        // court name.
                        var taq = (TAQMatterBaseMetaData)metaData.MetaDataObject;

                        item.SetRow(0, x =>
                        {
                            x.SettlementAmount = taq.SettlementAmount;
                            x.RecoursAmount = taq.AppealAmount;
                        });

                        if (taq.AppealDate.HasValue)
                            item.SetRow(i++, x =>
                            {
                                x.OtherValue = CoreStrings.CivilMatterAppealDate;
                                x.OtherDate = taq.AppealDate.Value;
                            });
                    }
                }

                // Boite / Entreposage
                if (matter.End.HasValue && matterMetas.ContainsKey(matter.Id))
                {
                    var meta = matterMetas[matter.Id];

                    if (meta != null)
                        item.SetRow(0, x =>
                        {
                            x.Box = meta.Box;
                            x.Storage = meta.Filing;
                        });
                }

                // Date de la dernière activité
                var activities = new ActivityCollection(matter.Context);
                // One query per matter fetches only the latest activity by start time, excluding
                // the definition returned by GetOUVDefId. Only the date part of its start time is
                // kept.
                activities.MaxCount = 1;
                activities.SortDescriptor.Add(EventEntity.Activity, ActivityAttributes.StartTime, SortOrder.Descending,
                    SortNullOptions.Default);
                var lastActivityCriteria = new Criteria();
                lastActivityCriteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, matter.Id,
                    Criterion.Operators.Equal));
                lastActivityCriteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.DefinitionId, GetOUVDefId(matter.Context),
                    Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
                activities.Load(lastActivityCriteria, 0, 0);
                if (activities.Any())
                {
                    item.SetRow(0, x => x.LastActivityDate = activities.First().StartTime.Date);
                }
                
                // Appends this matter's rows to the flat result list, so a matter can contribute
                // several consecutive rows.
                items.AddRange(item);

                // The post-increment passes the count before this matter to the description, while
                // Value is raised after it.
                progress.Description = GetProgressDescription(c++, maxCount);
                progress.Value++;
            }

            return items;
        }

        /// <summary>
        /// Créer une métadonnée contenant les paramètres d'un dossier
        /// </summary>
        /// <param name="matter"></param>
        /// <returns></returns>
        private static DataObjects.MetaData CreateMatterParameterMetaData(Matter matter)
        {
            // Returns a new in-memory metadata object tied to the matter's class and id with an
            // empty parameter payload; nothing here saves it.
            return new DataObjects.MetaData(matter.Context)
            {
                ObjectClassId = ClassIds.Get(typeof(Matter)),
                ObjectId = matter.Id,
                MetaDataObject = new MatterParameterBaseMetaData()
            };
        }

        /// <summary>
        /// Rapport pour les préférences de dossier
        /// </summary>
        /// <param name="context"></param>
        /// <param name="matterIds"></param>
        /// <param name="progress"></param>
        /// <param name="cancelReport"></param>
        /// <returns></returns>
        public static List<BTMatterPreferencesReportItem> GetJCMatterPreferencesReport(Context context, IEnumerable<int> matterIds,
            JCProgress progress, CancellationToken cancelReport)
        {
            if (matterIds == null || !matterIds.Any())
                return new List<BTMatterPreferencesReportItem>();

            var mattersCollection = new MatterCollection(context);
            var scoreFilter = new Criteria();
            scoreFilter.Add(new Criterion(MatterEntity.Matter, StandardAttributes.Id, matterIds.ToArray(), Criterion.Operators.In));
            // The preferences report leaves out EmployeeMatter records even when their ids were
            // requested.
            scoreFilter.Add(new Criterion(MatterEntity.Matter, MatterAttributes.Type, ClassIds.Get(typeof(EmployeeMatter)), Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            mattersCollection.SortDescriptor.Add(MatterEntity.Matter, MatterAttributes.Number,
                SortOrder.Ascending, SortNullOptions.Default);
            mattersCollection.Load(scoreFilter, 0, 0);

            return GetJCMatterPreferencesReport(context, mattersCollection, progress, cancelReport);
        }

        /// <summary>
        /// Rapport pour les préférences de dossier
        /// </summary>
        /// <param name="context"></param>
        /// <param name="matters"></param>
        /// <param name="progress"></param>
        /// <param name="cancelReport"></param>
        /// <returns></returns>
        public static List<BTMatterPreferencesReportItem> GetJCMatterPreferencesReport(Context context, IEnumerable<Matter> matters,
            JCProgress progress, CancellationToken cancelReport)
        {
            // Unlike the detailed report, this path never prefetches, neither for the null case
            // nor for caller-supplied matters.
            if (matters == null)
            {
                var mattersCollection = new MatterCollection(context) { SortDescriptor = { { MatterEntity.Matter, MatterAttributes.Number, SortOrder.Ascending, SortNullOptions.Default } } };
                mattersCollection.Load();
                matters = mattersCollection;
            }

            int c = 0;
            int maxCount = matters.Count();
            progress.Description = GetProgressDescription(0, maxCount);

            if (cancelReport.IsCancellationRequested)
                return null;

            progress.Maximum = matters.Count();
            progress.Value = 0;

            var items = new List<BTMatterPreferencesReportItem>();

            var lastProgressUpdate = DateTime.Now;
            var swatchGenerationTime = DateTime.Now;
            // LEDES status, tracker names and the permission check do not depend on the matter, so
            // they are computed once per report run.
            var isLEDESIsEnabled = BTLEDES.LEDESIsEnabled(context);
            var trackerNames = BTLEDES.GetTrackerNames(context);
            bool hasAccessPPA = Singleton<PermissionManager>.Instance.HasAccess(-1358, (int)AccessType.Modification, context);

            foreach (var matter in matters)
            {
                if (cancelReport.IsCancellationRequested)
                    return null;

                if (DateTime.Now - lastProgressUpdate >= TimeSpan.FromSeconds(1) && progress.Value != 0)
                {
                    progress.Details = string.Format("Terminé dans approx.\n{0}\nTemps écoulé.\n{1}",
                       TimeSpan.FromSeconds(((double)progress.Maximum - progress.Value) / progress.Value * (DateTime.Now - swatchGenerationTime).TotalSeconds).ToString(@"h\:mm\:ss"), (DateTime.Now - swatchGenerationTime).ToString(@"h\:mm\:ss"));
                    lastProgressUpdate = DateTime.Now;
                }

                var item = new BTMatterPreferencesReportItems(matter.Number);

                // The preferences report writes a single row per matter, with every column filled
                // inside this callback.
                item.SetRow(0, x =>
                {
                    x.MatterId = matter.Id;
                    x.MatterNumber = matter.Number;

                    //Getting office
                    var office = Singleton<InfoBureauCachedCreator>.Instance.Create(matter.InfoBureauId, context);
                    x.Office = office.Identifiant;

                    //Getting matter type
                    if (matter.MatterTypeId > 0)
                        matter.MatterTypeRef = Singleton<ClassificationItemCachedCreator>.Instance.Create(matter.MatterTypeId, context);
                    x.MatterType = matter.MatterTypeRef == null ? "" : matter.MatterTypeRef.ToString();

                    //Getting description
                    x.Description = matter.Description;

                    //Getting client and supplier inforamtion
                    var intervenor = BTIntervenor.GetClientOrSupplier(matter);
                    // Client-side preferences need both an intervenor and its actor; without them
                    // the client, invoicing note and client template columns stay unset.
                    if (intervenor != null && intervenor.Actor != null)
                    {
                        //Ajout du numero et à faire des modifications au niveau de l'affichage du nom
                        var clientBo = BTActor.GetClientBO(intervenor.Actor, false);

                        x.ClientName = intervenor.Actor.DisplayName;
                        x.ClientNumber = matter.GetClientOrSupplierNumber();

                        if (clientBo != null)
                        {
                            x.ClientInvoicingNote = clientBo.InvoiceNote;
                            x.ManageAccountStatement = clientBo.ManageAccountStatement ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                        }

                        if (matter is ClientMatter)
                        {
                            //Gettting LEDES params
                            if (isLEDESIsEnabled)
                            {
                                // For client matters, LEDES is Yes only when the client's LEDES
                                // metadata names a tracker that is non-empty and present in the
                                // configured tracker names; a missing metadata or tracker gives
                                // No.
                                var ledesParam = clientBo?.MetaDataCollection.Select(y => y.MetaDataObject).OfType<LEDESParamsMetaData>().FirstOrDefault();
                                x.HasLEDES = (trackerNames.Contains(ledesParam?.Tracker) && !string.IsNullOrEmpty(ledesParam?.Tracker)) ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                            }
                        }

                        //Getting matter invoicing param if matter is not Regulatory
                        if (matter.MatterTypeSystemId != (int)MatterTypeSysId.Regulatory && clientBo != null)
                        {
                            // A null or zero template id means no template. A template chosen here
                            // can later be replaced by the matter parameter's own invoice
                            // template, which is assigned afterwards in the same callback.
                            if (clientBo.InvoiceTemplateId != null && clientBo.InvoiceTemplateId != 0)
                            {
                                var invoiceTemplate = Singleton<FinancialTemplateCreator>.Instance.Create((int)clientBo.InvoiceTemplateId, context);
                                x.InvoicingTemplate = invoiceTemplate?.Name?.Value;
                            }

                            if (clientBo.AccountStatementTemplateId != null && clientBo.AccountStatementTemplateId != 0)
                            {
                                var accStatementTemplate = Singleton<FinancialTemplateCreator>.Instance.Create((int)clientBo.AccountStatementTemplateId, context);
                                x.AccountStatementTemplate = accStatementTemplate?.Name?.Value;
                            }
                        }
                    }

                    //Getting ERD information
                    intervenor = BTIntervenor.GetERD(matter);
                    if (intervenor != null)
                    {
                        x.ERDName = intervenor.Actor.DisplayName;
                    }

                    //Getting ERC information
                    intervenor = BTIntervenor.GetERC(matter);
                    if (intervenor != null)
                    {
                        x.ERCName = intervenor.Actor.DisplayName;
                    }

                    //Getting matter invoicing param if matter is not Regulatory
                    if (matter.MatterTypeSystemId != (int)MatterTypeSysId.Regulatory && matter.MatterParameterMetaData != null)
                    {
                        // Matter parameters are read for every non-regulatory matter that has
                        // parameter metadata, independent of whether a client was found.
                        var matterParam = (matter.MatterParameterMetaData.MetaDataObject as MatterParameterBaseMetaData);

                        var creditLimitInfo = matterParam.CreditLimitInfo;
                        // The credit limit column stays unset when the parameters carry no credit
                        // limit information.
                        if (creditLimitInfo != null)
                        {
                            x.CreditLimit = creditLimitInfo.IsUsedCreditLimit() ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                        }

                        x.MatterInvoicingNote = matterParam.InvoiceNote;
                        x.UseJurisZone = matterParam.UseJurisZone ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                        x.UseJurisZoneStatement = matterParam.UseJurisZoneStatement ? CoreStrings.TxtYes : CoreStrings.TxtNo;

                        // Only a non-null, non-zero matter template overrides the client's
                        // invoicing template set earlier.
                        if (matterParam.InvoiceTemplateId != null)
                        {
                            if (matterParam.InvoiceTemplateId != 0)
                            {
                                var invoiceTemplate = Singleton<FinancialTemplateCreator>.Instance.Create((int)matterParam.InvoiceTemplateId, context);
                                x.InvoicingTemplate = invoiceTemplate?.Name?.Value;
                            }
                        }
                    }

                    // Si le dossier est une créance autorisé et que l'utilisateur à la permission de voir le virement bancaire préatorisé
                    if (matter.MatterTypeSystemId == (int)MatterTypeSysId.Regulatory && hasAccessPPA)
                    {
                        var collection = new PPAInfo(context);
                        // A Load result of 0 is the branch that reads PPAKind; any other result
                        // reports No. For regulatory matters, any kind other than None means a
                        // bank transfer is allowed.
                        if (collection.Load(new Criterion(LedgerEntity.PPAInfo, PPAInfoAttributes.MatterId, matter.Id, Criterion.Operators.Equal)) == 0)
                        {
                            x.AllowBankTransfer = collection.PPAKind != PPAKindType.None ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                        }
                        else
                        {
                            x.AllowBankTransfer = CoreStrings.TxtNo;
                        }
                    }

                    // Tax, fee, LEDES and withdrawal columns only apply to non-regulatory matters;
                    // regulatory matters get only the bank transfer column above.
                    if (matter.MatterTypeSystemId != (int)MatterTypeSysId.Regulatory)
                    {
                        // Modèle de facture pour les frais de projet
                        x.InvoiceProjectTemplate = "";

                        //Taxes
                        var tax = BTTax.GetTaxGroup(matter);
                        x.Taxes = tax?.Name.Value;

                        //Il y a des frais
                        x.HasFeeImpositions = BTFee.HasAnyImposition(context, matter.Id) ? CoreStrings.TxtYes : CoreStrings.TxtNo;

                        // Restriction de la génération des frais
                        x.HasRestrictFeeImposition = matter.RestrictFeeImposition ? CoreStrings.TxtYes : CoreStrings.TxtNo;

                        // Non-client matters take LEDES status from the matter's own tracker and
                        // its GenerateFile flag instead of the client metadata used above.
                        if (!(matter is ClientMatter))
                        {
                            // Paramètres LEDES inclu
                            if (isLEDESIsEnabled)
                            {
                                var tracker = BTLEDES.GetMatterTracker(matter, true);
                                x.HasLEDES = tracker != null && tracker.GenerateFile ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                            }

                            if (hasAccessPPA)
                            {
                                // Virement bancaire préautorisé
                                var collection = new PPAInfo(context);
                                // Here only the direct deposit kind counts as a preauthorized
                                // withdrawal; any other kind, or a non-zero Load result, gives No.
                                if (collection.Load(new Criterion(LedgerEntity.PPAInfo, PPAInfoAttributes.MatterId, matter.Id, Criterion.Operators.Equal)) == 0)
                                {
                                    x.PreauthorizedWithdrawl = collection.PPAKind == PPAKindType.DirectDeposit ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                                }
                                else
                                {
                                    x.PreauthorizedWithdrawl = CoreStrings.TxtNo;
                                }
                            }
                        }
                    }
                });

                items.AddRange(item);

                progress.Description = GetProgressDescription(c++, maxCount);
                progress.Value++;
            }

            return items;
        }

        /// <summary>
        /// Retourne le label associé à un énumérateur.
        /// </summary>
        /// <param name="enumaration"></param>
        /// <returns></returns>
        protected static string GetEnumDescription(Enum enumaration)
        {
            // Finds the enum field named by the value's text. A combined flags value (text like
            // "A, B") or an undefined number matches no field, so an empty string is returned. A
            // field without a non-empty description returns its plain name.
            FieldInfo fi = enumaration.GetType().GetField(enumaration.ToString());

            if (fi != null)
            {
                DescriptionAttribute attr =
                     fi.GetCustomAttributes(false).FirstOrDefault(x => x is DescriptionAttribute) as DescriptionAttribute;

                if (attr != null && !string.IsNullOrEmpty(attr.Description))
                    return attr.Description;
                else { return enumaration.ToString(); }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the id of the activity definition fetched with argument 1, cached under a key
        /// computed from the context with a lifetime argument of 60. It returns 0 when the
        /// definition is missing, and the activity filters then compare against 0.
        /// </summary>
        protected static int GetOUVDefId(Context context)
        {
            string cacheKey = Singleton<JCCache>.Instance.ComputeKey(typeof(ActivityDefinition), "GetOUVDefId", context);
            var id = Singleton<JCCache>.Instance.AddOrGetExisting(cacheKey, 60, () =>
            {
                var activityDef = BTActivityDefinition.GetActivityDefinition(1, context);
                if (activityDef == null)
                {
                    return 0;
                }
                return activityDef.Id;
            });

            return id;
        }

        /// <summary>
        /// Same caching as GetOUVDefId, but for the definition fetched with argument 2; its id
        /// filters the activities whose filing box metadata is read for closed matters.
        /// </summary>
        protected static int GetCLOSEDefId(Context context)
        {
            string cacheKey = Singleton<JCCache>.Instance.ComputeKey(typeof(ActivityDefinition), "GetCLOSEDefId", context);
            var id = Singleton<JCCache>.Instance.AddOrGetExisting(cacheKey, 60, () =>
            {
                var activityDef = BTActivityDefinition.GetActivityDefinition(2, context);
                if (activityDef == null)
                {
                    return 0;
                }
                return activityDef.Id;
            });

            return id;
        }

        /// <summary>
        /// Produces the matter type name followed by the counts, for example "(3/10)" after it for
        /// current 3 of 10.
        /// </summary>
        protected static string GetProgressDescription(int currentCount = 0, int maxCount = 0)
        {
            return string.Format(CoreStrings.MatterClassTypeName + ":({0}/{1})", currentCount, maxCount);
        }

        /// <summary>
        /// Convertir propiété B.O. en Chaine de caractère
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        protected static string GetPropertyValueToString(BusinessObjectProperty property)
        {
            // Chooses the value field by the definition's data type. A null boolean reads as No,
            // and other missing values give an empty string. Date and Time both read
            // TimestampValue, formatted in the current culture. Text is returned as stored, and
            // unknown types give an empty string.
            switch (property.Definition.DataType)
            {
                case PropertyDataType.Boolean:
                    return property.BoolValue.HasValue && property.BoolValue.Value ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                case PropertyDataType.Date:
                    return !property.TimestampValue.HasValue ? "" : property.TimestampValue.Value.ToShortDateString();
                case PropertyDataType.Decimal:
                    return !property.DecimalValue.HasValue ? "" : property.DecimalValue.Value.ToString();
                case PropertyDataType.Integer:
                    return !property.IntegerValue.HasValue ? "" : property.IntegerValue.Value.ToString();
                case PropertyDataType.Text:
                    return property.TextValue;
                case PropertyDataType.Time:
                    return !property.TimestampValue.HasValue
                        ? ""
                        : property.TimestampValue.Value.ToShortTimeString();
                default:
                    return string.Empty;
            }
        }
    }
}
