/*
 * Resolves which tax group applies to a matter and answers related tax questions: which division's
 * taxes apply, which tax group type is chosen, whether a tax or group type is of a given kind,
 * which registration number the office holds for a tax, and the date bounds of a tax rebate
 * reporting period. The main path runs GetTaxDivision and GetTaxGroupTypeId on a matter, matches
 * the type id against the selectable tax group classification items, then loads the TaxGroup for
 * that type and division through a cache. Division resolution falls back from the client or
 * supplier address to the default office's address and finally to the QC division of country CA.
 * The two covering-period date methods share a static start date, so the start method must run
 * before the end method for the same report parameters.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools.Ledger
{
    public static class BTTax
    {
        /// <summary>
        /// Set only by GetStartDateCoveringPeriodFromMetaData when it gets parameters, and read by
        /// GetEndDateCoveringPeriodFromMetaData; being static, one value is shared by every caller
        /// in the process and the latest start call wins.
        /// </summary>
        static DateTime initStartDate;

        /// <summary>
        /// Matters whose MatterTypeSystemId equals this value take their tax division and tax group
        /// type from the supplier intervenor; every other matter type uses the client intervenor.
        /// </summary>
        private const int SupplierInvoiceMatterTypeSystemId = 14;

        /// <summary>
        /// Méthode qui retrouve un groupe de taxes en se basant sur le matter, la division et l'Id de groupe de taxes du client.       
        /// La division est déterminée de la façon suivante:
        /// On essaie de voir si le matter a des metaData UseOfficeTax true, on prend alors la division de l'agence comptable.
        /// Pas de metaData, on regarde l'adresse principale du client/fournisseur, retournons-la.
        /// Pas de resultats on regarde l'agence comptable, retournons sa division.
        /// Toujours aucun réslutat on retourne la division d'un QC.
        /// </summary>
        /// <param name="matter"></param>
        /// <param name="clientTaxGroupId"></param>
        /// <returns></returns>
        public static TaxGroup GetTaxGroup(Matter matter, int? clientTaxGroupId = null)
        {
            // A null matter yields null, as does a matter whose division or tax group type id
            // cannot be resolved.
            if (matter != null)
            {
                Division division = GetTaxDivision(matter.Context, matter);
                int? taxGroupTypeId = GetTaxGroupTypeId(matter, clientTaxGroupId);

                if (division != null && taxGroupTypeId != null)                
                {
                    // The type id is matched only against selectable classification items, because
                    // no selectedItemId is passed; the id of a non-selectable item finds nothing,
                    // and the overload below then returns null.
                    return GetTaxGroup(GetAvailableTaxGroupClassification(matter.Context).FirstOrDefault(x => x.Id == taxGroupTypeId), division, matter.Context);
                }
            }            
            return null;            
        }

        public static TaxGroup GetTaxGroup(int taxGroupTypeSystemId, Matter matter, Context context)
        {
            // Unlike the matter-only overload, this one matches the classification item by
            // SystemId rather than Id and takes the context explicitly; matter may be null, which
            // makes GetTaxDivision go straight to the office and QC fallbacks.
            Division division = GetTaxDivision(context, matter);            
            return GetTaxGroup(GetAvailableTaxGroupClassification(context).FirstOrDefault(x => x.SystemId == taxGroupTypeSystemId), division, context);
        }

        public static TaxGroup GetTaxGroup(ClassificationItem taxGroupType, Division division, Context context)
        {
            // A missing type or division means no lookup and no cache access.
            if (division == null || taxGroupType == null)
            {
                return null;
            }                

            // The key combines the type and division ids, e.g. type 5 and division 12 give
            // "g5_d12", so each pair is cached separately; ComputeKey also receives the context.
            string cacheKeyCriteria = string.Format("g{0}_d{1}", taxGroupType.Id, division.Id);
            string cacheKey = Singleton<JCCache>.Instance.ComputeKey(typeof(TaxGroup), cacheKeyCriteria, context);

            // The factory runs only when the key has no entry yet; otherwise the stored result is
            // reused for the lifetime argument given here (2 * 60), so changes to tax groups may
            // not be seen until the entry expires.
            return Singleton<JCCache>.Instance.AddOrGetExisting(cacheKey, 2 * 60, () =>
            {
                return CreateTaxGroup(taxGroupType, division, context);
            });          
        }

        public static Tax GetBySystemId(int systemId, Context context)
        {
            TaxCollection taxCol = new TaxCollection(context);
            Criterion crit = new Criterion(LedgerEntity.Tax, TaxAttributes.SystemId, systemId);
            // Load returns 0 on success; any other code yields null. Only the first loaded tax is
            // kept, and the collection is cleared before returning it.
            if (taxCol.Load(crit) != 0)
            {
                return null;
            }
            Tax tax = taxCol.FirstOrDefault();
            taxCol.Clear();
            return tax;
        }

        /// <summary>
        /// Méthode retournant le groupe de taxe selon les critères données.  
        /// Si plus d'un résultat est trouvé, on retourne celui avec le DivisionId    
        /// le plus élevé, car c'est le plus spéifique.
        /// 
        /// On a 3 cas possibles pour le division id, 
        /// division donnée en entrée de la fonction en parametre (pour faire le calcul des taxes)
        /// null -> applicable dans toutes les divisions 
        /// et une autre division -> des TaxGroup non-codés en dur.
        /// </summary>
        /// <param name="taxGroupType"></param>
        /// <param name="division"></param>
        ///<param name="context"></param>
        /// <returns></returns>

        private static TaxGroup CreateTaxGroup(ClassificationItem taxGroupType, Division division, Context context)
        {
            // Builds DivisionId = division.Id OR DivisionId IS NULL, so groups defined for this
            // division and groups valid in every division both match; taxCrit then ANDs this with
            // the type filter.
            Criteria divisionCrit = new Criteria();
            divisionCrit.Add(new Criterion(LedgerEntity.TaxGroup, TaxGroupAttributes.DivisionId, division.Id), Criteria.LogicalOperartors.And);
            divisionCrit.Add(new Criterion(LedgerEntity.TaxGroup, TaxGroupAttributes.DivisionId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);

            Criteria taxCrit = new Criteria();
            taxCrit.Add(new Criterion(LedgerEntity.TaxGroup, TaxGroupAttributes.TypeId, taxGroupType.Id), Criteria.LogicalOperartors.And);
            taxCrit.Add(divisionCrit, Criteria.LogicalOperartors.And);

            TaxGroupCollection taxCol = new TaxGroupCollection(context);

            // A non-zero load code is treated as failure and yields null.
            if (taxCol.Load(taxCrit) != 0)
            {
                return null;
            }

            // Sorting DivisionId descending puts a division-specific group ahead of a
            // null-division one, since null orders lowest; e.g. rows with DivisionId 7 and null,
            // looked up for division 7, return the DivisionId 7 row. No rows gives null.
            return taxCol.OrderByDescending(x => x.DivisionId).FirstOrDefault();
        }

        public static List<ClassificationItem> GetAvailableTaxGroupClassification(Context context, int? selectedItemId = null)
        {
            List<ClassificationItem> availableTaxGroup = new List<ClassificationItem>();

            // The definition is fetched by the TaxGroupTypes system id; null Items yields an empty
            // list rather than an exception.
            ClassificationDef classificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.TaxGroupTypes, false);

            if (classificationDef.Items == null)
            {
                return availableTaxGroup;
            }

            availableTaxGroup = classificationDef.Items.Where(x => x.IsSelectable).ToList();

            // A selectedItemId that is not among the selectable items (0 counts as none) is built
            // through ClassificationItemCreator and appended, so a value already stored on a
            // record still appears in the list; a null from the creator is skipped.
            if (selectedItemId != null && selectedItemId.Value != 0)
            {
                if (!availableTaxGroup.Any(x => x.Id == selectedItemId.Value))
                {
                    ClassificationItem incativeClassification = Singleton<ClassificationItemCreator>.Instance.Create(selectedItemId.Value, context);
                    if (incativeClassification != null)
                    {
                        availableTaxGroup.Add(incativeClassification);
                    }
                }
            }

            return availableTaxGroup;
        }

        ///<summary>
        ///La méthode retourne le tax group pour le Matter de la facture.  Ordre des priorités:
        ///1- Matter
        ///2- Client ou Fournisseur
        ///3- Agence (Sera définit par l'Event Agence Comptable Change
        ///</summary>
        public static int? GetTaxGroupTypeId(Matter matter, int? clientTaxGroupId = null)

        {
            // Priority in the code: matter parameter metadata, then the clientTaxGroupId argument,
            // then the supplier or client business object; the first non-null value wins, and null
            // is returned when none has one.
            int? taxGroupId = null;
            if (matter != null)
            {
                if (matter.MatterParameterMetaData != null)
                {
                    MatterParameterBaseMetaData matterParameterMetaData = matter.MatterParameterMetaData.MetaDataObject as MatterParameterBaseMetaData;
                    if (matterParameterMetaData != null)
                    {
                        taxGroupId = matterParameterMetaData.TaxGroupClassificationItemId;
                    }
                }

                if (taxGroupId == null)
                {
                    if (clientTaxGroupId != null)
                    {
                        taxGroupId = clientTaxGroupId;

                    }
                    else
                    {
                        // Matter type 14 reads the supplier's TaxGroupClassificationItemId and any
                        // other type reads the client's; a missing intervenor, actor or business
                        // object leaves the result null.
                        if (matter.MatterTypeSystemId == SupplierInvoiceMatterTypeSystemId)
                        {
                            Intervenor supplierIntervenor = BTIntervenor.GetSupplier(matter);
                            if (supplierIntervenor != null && supplierIntervenor.Actor != null)
                            {
                                // nouveau fournisseur
                                SupplierBO supplier = BTActor.GetSupplierBO(supplierIntervenor.Actor, false);
                                if (supplier != null)
                                {
                                    taxGroupId = supplier.TaxGroupClassificationItemId;
                                }
                            }
                        }
                        else
                        {
                            Intervenor clientIntervenor = BTIntervenor.GetClient(matter);
                            if (clientIntervenor != null && clientIntervenor.Actor != null)
                            {
                                // nouveau client
                                ClientBO client = BTActor.GetClientBO(clientIntervenor.Actor, false);

                                if (client != null)
                                {
                                    taxGroupId = client.TaxGroupClassificationItemId;
                                }
                            }
                        }
                    }
                }
            }
            return taxGroupId;
        }

        public static Division GetTaxDivision(Context context, Matter matter = null)
        {
            Division division = null;
            // Stays null when the matter has no MatterParameterBaseMetaData; true forces the
            // office division, while false overrides the actor's own UseOfficeTax flag.
            bool? useOfficeTaxFromMetaData = null;
            bool isQcDivision;

            // on verifie d'abors dans les metadatas du dossier pour verifier s'il a les parametres d'override
            // celui qui est actif.  Sinon on regarde l'adresse principale du client ou du fournisseur 
            if (matter != null)
            {
                if (matter.MatterParameterMetaData != null)
                {
                    MatterParameterBaseMetaData matterParameterMetaData = matter.MatterParameterMetaData.MetaDataObject as MatterParameterBaseMetaData;
                    if (matterParameterMetaData != null)
                    {
                        useOfficeTaxFromMetaData = matterParameterMetaData.UseOfficeTax;
                    }
                }

                // si on a pas de metadata pour le override, on regarde dans les informations principales des actors
                if (useOfficeTaxFromMetaData == null || useOfficeTaxFromMetaData.Value == false)
                {
                    // Reached only when the matter's UseOfficeTax is missing or false; an explicit
                    // true skips the actor lookup and leaves division null, so the office fallback
                    // below supplies it.
                    if (matter.MatterTypeSystemId == SupplierInvoiceMatterTypeSystemId)
                    {
                        Intervenor supplierIntervenor = BTIntervenor.GetSupplier(matter);
                        if (supplierIntervenor != null && supplierIntervenor.Actor != null)
                        {
                            // nouveau fournisseur
                            SupplierBO supplier = BTActor.GetSupplierBO(supplierIntervenor.Actor, false);

                            // When the matter metadata holds false, that false is used and the
                            // address is read even if the supplier's own UseOfficeTax is true;
                            // only without metadata does the supplier flag decide. A null supplier
                            // with no metadata also takes the address branch, falling back to the
                            // actor's first North American address.
                            if ((useOfficeTaxFromMetaData != null ? useOfficeTaxFromMetaData.Value : (supplier != null && supplier.UseOfficeTax)))
                            {
                                division = null;
                            }
                            else
                            {
                                // On cherche l'adresse officielle du client sur le formulaire ou l'adresse prpanicipale car le fournisseur n'a pas d'afficher public comme le client
                                NorthAmericanAddress address = null;
                                if (supplier != null)
                                {
                                    if (supplier.CorrespondingAddressId != null)
                                    {
                                        // The corresponding address is matched by id among North
                                        // American addresses only; if it is not found there, the
                                        // first North American address is used instead.
                                        address = supplierIntervenor.Actor.Addresses.OfType<NorthAmericanAddress>().FirstOrDefault(x => x.Id == supplier.CorrespondingAddressId.Value);
                                    }
                                }

                                // on prend l'adresse principale si on a pas de renseignement
                                if (address == null)
                                {
                                    address = supplierIntervenor.Actor.Addresses.OfType<NorthAmericanAddress>().FirstOrDefault();
                                }

                                // on check s'il a une adresse de nord américaine, si ce n'est pas le cas, on retourne null (en attaquant la division de l'OBC).
                                if (address != null)
                                {
                                    // An actor with no North American address leaves division
                                    // null, which sends resolution to the office division.
                                    division = address.Division;
                                }
                            }
                        }
                    }
                    else
                    {
                        Intervenor clientIntervenor = BTIntervenor.GetClient(matter);
                        if (clientIntervenor != null && clientIntervenor.Actor != null)
                        {
                            // nouveau client
                            ClientBO client = BTActor.GetClientBO(clientIntervenor.Actor, false);

                            // Same override rule as the supplier branch: an explicit false on the
                            // matter beats the client's UseOfficeTax, and only without metadata
                            // does the client flag decide.
                            if (client != null)
                            {
                                // ne pas prendre le client si utilise le taxes du bureau
                                if ((useOfficeTaxFromMetaData != null ? useOfficeTaxFromMetaData.Value : client.UseOfficeTax))
                                {
                                    division = null;
                                }
                                else
                                {
                                    // On cherche l'adresse officielle du client sur le formulaire ou l'adresse prpanicipale
                                    NorthAmericanAddress address = null;
                                    if (client != null)
                                    {
                                        if (client.CorrespondingAddressId != null)
                                        {
                                            address = client.Actor.Addresses.OfType<NorthAmericanAddress>().FirstOrDefault(x => x.Id == client.CorrespondingAddressId.Value);
                                        }

                                        // on prend l'adresse principale si on a pas de renseignement
                                        if (address == null)
                                        {
                                            address = client.Actor.Addresses.OfType<NorthAmericanAddress>().FirstOrDefault();
                                        }
                                    }

                                    if (address != null)
                                    {
                                        division = address.Division;
                                    }
                                }
                            }
                            else
                            {
                                // A client actor with no client business object gets no division,
                                // so the office fallback applies.
                                division = null;
                            }
                        }
                    }
                }
            }

            // Both a null division and one whose country abbreviation is "US" trigger the office
            // fallback; the US check requires division.Country to be set.
            isQcDivision = false;

            // on a l'adresse mais elle n'est pas nord-américaine, ou on n'a pas d'adresse de client, on rentre dans la logique de l'OBC.           
            if (division != null && division.Country.Abbreviation == "US")
            {
                isQcDivision = true;
            }

            if (division == null)
            {
                isQcDivision = true;
            }

            // ------------ on a pas d'adresse de client connue, on va chercher la division de l'agence comptable.
            if (isQcDivision)
            {
                // The office division is the first North American address of the default
                // InfoBureau. With no InfoBureau or no such address, a US division found above is
                // kept as is, while a null division continues to the QC fallback.
                InfoBureau infoBureau = BTInfoBureau.GetDefaultInfoBureau(context);
                if (infoBureau != null)
                {
                    if (infoBureau.ActorRef.Addresses.Any(x => x is NorthAmericanAddress))
                    {
                        division = infoBureau.ActorRef.Addresses.OfType<NorthAmericanAddress>().FirstOrDefault().Division;
                    }
                    
                }
            }


            // ------------ on a pas d'adresse de client connue, on va chercher la division du québec.
            if (division == null)
            {
               // Last resort is the QC division of country CA; this requires country CA to exist
               // in CountryCollection, and yields null if it has no QC division.
               division = CountryCollection.Get(context).
                    FirstOrDefault(x => x.Abbreviation == "CA").
                    Divisions.FirstOrDefault(x => x.Abbreviation == "QC");
            }
            return division;
        }

        public static bool IsGSTOrHST(TaxDetails taxDetail, Context context)
        {
            // A detail whose tax cannot be resolved counts as neither GST nor HST.
            Tax tax = taxDetail.GetTax(context);
            if (tax == null)
            {
                return false;
            }

            return IsGSTOrHST(tax.SystemId);
        }

        /// <summary>
        /// True for GST and the five HST system ids listed below; any other id, QcPST included, is
        /// false. As an extension method it can be called as systemId.IsGSTOrHST().
        /// </summary>
        public static bool IsGSTOrHST(this int systemId)
        {
            if (systemId == TaxSystemId.GST)
            {
                return true;
            }

            if (systemId == TaxSystemId.NbHST)
            {
                return true;
            }

            if (systemId == TaxSystemId.NlHST)
            {
                return true;
            }

            if (systemId == TaxSystemId.NsHST)
            {
                return true;
            }

            if (systemId == TaxSystemId.OnHST)
            {
                return true;
            }

            if (systemId == TaxSystemId.PeHST)
            {
                return true;
            }

            return false;
        }

        public static bool IsTaxGroupTPSTaxable(ActivityDefinition definition, int? taxGroupTypeSystemId = null)
        {
            // With no explicit system id, a definition without a TaxGroupType cannot decide, so
            // the result is false.
            if (taxGroupTypeSystemId == null)
            { 
                if  (definition == null || definition.TaxGroupType == null)
                {
                    return false;
                }                
            }            

            int? groupeTypeSystemId = taxGroupTypeSystemId;

            // The definition's TaxGroupType wins over the taxGroupTypeSystemId argument whenever
            // both are present; the argument is used only when the definition has no type.
            if (definition != null && definition.TaxGroupType != null)
            {
                groupeTypeSystemId = definition.TaxGroupType.SystemId;
            }

            // Both GSTTaxOnly and the combined GSTPSTTaxes count as TPS-taxable.
            if (groupeTypeSystemId == TaxGroupTypeId.GSTTaxOnly ||
                groupeTypeSystemId == TaxGroupTypeId.GSTPSTTaxes)
            {
                return true;
            }

            return false;
        }

        public static bool IsTaxGroupTVQTaxable(ActivityDefinition definition, int? taxGroupTypeSystemId = null)
        {
            if (taxGroupTypeSystemId == null)
            {
                if (definition == null || definition.TaxGroupType == null)
                {
                    return false;
                }                
            }

            int? groupeTypeSystemId = taxGroupTypeSystemId;

            if (definition != null && definition.TaxGroupType != null)
            {
                groupeTypeSystemId = definition.TaxGroupType.SystemId;
            }

            // PSTTaxOnly and the combined GSTPSTTaxes count as TVQ-taxable, so a combined group is
            // taxable under both this check and the TPS one.
            if (groupeTypeSystemId == TaxGroupTypeId.PSTTaxOnly ||
                groupeTypeSystemId == TaxGroupTypeId.GSTPSTTaxes)
            {
                return true;
            }

            return false;
        }

        public static DateTime GetStartDateCoveringPeriodFromMetaData(TaxRebateReportParams metaData = null)
        {
            if (metaData == null)
            {
                // Without parameters the period starts on day 1 of the month three months back,
                // e.g. any day in month 5 gives day 1 of month 2.
                DateTime lastThreeMonthDate = DateTime.Now;
                lastThreeMonthDate = lastThreeMonthDate.AddMonths(-3);
                return lastThreeMonthDate.Date.FirstDayOfMonth();
            }
            else
            {
                // Stores the parameters' start for the end-date method and returns day 1 of the
                // month after the covered end, where the next period begins; e.g. an end in month
                // 3 gives day 1 of month 4.
                initStartDate = metaData.StartPeriodCoveringDate;
                DateTime endDate = metaData.EndPeriodCoveringDate;
                return endDate.AddMonths(1).FirstDayOfMonth();
            }
        }

        public static DateTime GetEndDateCoveringPeriodFromMetaData(TaxRebateReportParams metaData = null)
        {
            if (metaData == null)
            {
                // Without parameters the period ends on the last day of the previous month, found
                // as day 1 of this month minus one day.
                DateTime currentDate = DateTime.Now;
                currentDate = currentDate.Date.FirstDayOfMonth();
                return currentDate.AddDays(-1);
            }
            else
            {

                DateTime metaDataEndDate = metaData.EndPeriodCoveringDate;
                // Months from the stored initStartDate to the parameters' end, counted across
                // years; e.g. start month 1 and end month 3 of one year give 2, and start month 11
                // with end month 1 of the next year give 12 + 1 - 11 = 2. If the start method has
                // not run for these parameters, the span is counted from whatever initStartDate
                // holds.
                int nrOfMonthForTrimester = ((metaDataEndDate.Year - initStartDate.Year) * 12) + metaData.EndPeriodCoveringDate.Month - initStartDate.Month;
                DateTime metaDataDate = metaData.StartPeriodCoveringDate;
                // Start plus span plus one month, minus a day, is the last day of the final month;
                // e.g. day 1 of month 1 plus 3 months is day 1 of month 4, and one day less is the
                // last day of month 3.
                metaDataDate = metaDataDate.AddMonths(nrOfMonthForTrimester);
                metaDataDate = metaDataDate.AddMonths(1); 
                return metaDataDate.AddDays(-1);
            }
        }


        public static string GetTaxRegisteredNumber(int systemId, Context context)
        {
            string registeredNumber = "";

            if (string.IsNullOrEmpty(registeredNumber))
            {
                // Récupèrer les numéro d'enregistrement des taxes du bureau
                int numberId = -1;
                // GST and every HST system id map to the TPS identification number descriptor and
                // QcPST to TVQ; any other tax leaves numberId at -1 and skips the office lookup.
                if (systemId == TaxSystemId.GST ||
                systemId == TaxSystemId.NbHST ||
                systemId == TaxSystemId.NlHST ||
                systemId == TaxSystemId.NsHST ||
                systemId == TaxSystemId.OnHST ||
                systemId == TaxSystemId.PeHST)
                {
                    numberId = MoralActorIdNumbersSystemIds.TPS;

                }
                else if (systemId == TaxSystemId.QcPST)
                {
                    numberId = MoralActorIdNumbersSystemIds.TVQ;
                }

                if (numberId >= 0)
                {
                    InfoBureau officeInfo = BTInfoBureau.GetDefaultInfoBureau(context);

                    if (officeInfo != null)
                    {
                        // Only a MoralActor office is searched; the number used is the IdNumber
                        // whose descriptor SystemId equals the chosen descriptor id.
                        if (officeInfo.ActorRef is MoralActor)
                        {
                            // le def pour les tvd du bureau
                            IdNumber number = officeInfo.ActorRef.IdNumbers.FirstOrDefault(x => x.Descriptor.SystemId == numberId);
                            if (number != null)
                            {
                                registeredNumber = number.Value;
                            }
                        }
                    }
                }
            }

            // Fallback when the office has no matching number: the Number stored on the Tax row
            // with this system id; a load code other than 0 leaves the initial value in place.
            if (string.IsNullOrEmpty(registeredNumber))
            {
                Tax tax = new Tax(context);
                int rc = (int)tax.Load(new Criterion(LedgerEntity.Tax, TaxAttributes.SystemId, systemId));

                if (rc == 0)
                {
                    registeredNumber = tax.Number;
                }
            }

            return registeredNumber;
        }

        public static bool TaxGroupConfigIsValid(ClassificationItem taxGroupType, Division division, Context context)
        {
            TaxGroup taxGroup = BTTax.GetTaxGroup(taxGroupType, division, context);

            // No tax group configured for this type and division counts as valid; otherwise the
            // group checks its own configuration. The lookup goes through the cached GetTaxGroup.
            if (taxGroup == null)
            {
                return true;
            }

            return taxGroup.ConfigIsValid();
        }

    }
}
