/*
 * Gathers what a matter summary report shows: the main client, the matter's infos and
 * classifications, three lists of intervenors, and the custom metadata sections. The constructor
 * refreshes the matter and then fills the intervenor lists in a fixed order: adverse parties
 * first, then authorized parties, then the remaining intervenors. Each query receives the list of
 * actor ids found so far, which starts with the main client's id. Custom metadata labels are
 * picked by the current culture's language. Table sections become a header row and value rows, and
 * other sections become a list of label and value items.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Architecture;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools.TimeAndFee;
using OBVATO.Core.DataExporter;
using OBVATO.Core.DataExporter.Export;
using OBVATO.Core.DataExporter.Helper;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Mapper;
using OBVATO.Core.MetaData;
using OBVATO.Reporting;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpMatterSummary
    {

        public RpMatterClientRow MatterClient { get; set; }

        public RpMatterInfos MatterInfos { get; set; }

        public List<RpIntervenorRow> AdverseParty { get; set; }

        public List<RpIntervenorRow> Authorized { get; set; }

        public List<RpIntervenorRow> Intervenor { get; set; }
        public RpActorCardRowCollection Classifications { get; set; }


        public List<CustomMetadataSectionInfo> CustomMetaDataSections { get; set; }

        public RpMatterSummary(Matter matter)
        {
            #region MatterSummary

            #region Get Main Data
            matter.Refresh();
                             /*Get client Actor (for informations and for all intervenor lists*/
            Intervenor mainClient = null;
            IList<Intervenor> clients = BTMatter.GetIntervenorFromMatterBySystemId(matter, IntervenorRoleSystemIds.ClientsRoleIds);
            // A null client list ends construction early, so MatterInfos, every intervenor list,
            // Classifications and CustomMetaDataSections stay null. An empty list instead carries
            // on, with MatterClient left null.
            if (clients == null)
                return;

            // The first client in the returned order is used as the principal client. Its actor id
            // is the first entry in the id list passed to the intervenor queries.
            mainClient = clients.ToList().FirstOrDefault();/*Principal Client*/

            if (mainClient != null)
            {
                MatterClient = new RpMatterClientRow(mainClient, matter);

            }

            MatterInfos = new RpMatterInfos(matter);

            #endregion Get Main Data

            #region Get Intervenor And AdverseParty
            // This list of actor ids grows in step with the report. It holds the main client, then
            // the adverse-party ids, then the authorized ids, and each later query receives it.
            List<int> returnFoundIds = new List<int>();

            if (mainClient != null)
            {
                returnFoundIds.Add(mainClient.ActorId);
            }

            #region AdverseParty
            List<int> advIds = BTIntervenor.GetAdversePartyIntervenors(matter, returnFoundIds);

            AdverseParty = new List<OBVATO.Reporting.RpIntervenorRow>(from x in advIds select new RpIntervenorRow(x, matter));

            // Classifications are filled here and do not use the id list. Each link adds one row
            // holding the item value and the name of its definition.
            Classifications = new RpActorCardRowCollection();

            foreach (ClassificationItemLink classif in matter.Classifications)
            {
                Classifications.Add(classif.ClassificationItem.Value.ToString(), classif.ClassificationItem.Definition.Name.ToString(), null, null);
            }

            // Concat followed by ToList builds a new list rather than changing the one already
            // passed to GetAdversePartyIntervenors. Example: client actor 12 and adverse ids [30,
            // 31] give [12, 30, 31] for the authorized query.
            returnFoundIds = returnFoundIds.Concat(advIds).ToList();

            #endregion AdverseParty
            #region Autorized

            List<int> authIds = BTIntervenor.GetAuthorizedIntervenors(matter, returnFoundIds);

            Authorized = new List<OBVATO.Reporting.RpIntervenorRow>(from x in authIds select new RpIntervenorRow(x, matter));

            returnFoundIds = returnFoundIds.Concat(authIds).ToList();

            #endregion Autorized

            #region Intervenor

            // The last query receives every id gathered so far, authorized ids included. Its own
            // ids are not added to the list because no query follows.
            List<int> whi = BTIntervenor.GetReportIntervenors(matter, returnFoundIds);
            Intervenor = new List<OBVATO.Reporting.RpIntervenorRow>();

            Intervenor.AddRange(from x in whi select new RpIntervenorRow(x, matter));

            #endregion Intervenor
            #endregion Get Intervenor  And AdverseParty
            #endregion
            #region Get CustomMetadata
            this.CustomMetaDataSections = new List<CustomMetadataSectionInfo>();
            // Section names and labels are looked up by the current culture's two-letter language
            // code, such as "fr" or "en". A name with no entry for that code gives the default
            // value of the pair, which is null for a string.
            string currentLangCode = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            if (matter != null && matter.MatterTypeRef != null && matter.MatterTypeRef.MatterTypeDef != null)
            {
                List<CustomMatterMetaDataDefSection> cs = matter.MatterTypeRef.MatterTypeDef.CustomMetaDataDefSections;

                if (cs != null && cs.Any())
                {
                    // The sections are read only after this call, which receives both the
                    // definitions and the matter's stored CustomMetaData.
                    BTMatter.FillCustomMatterMetaDataDef(cs, matter.CustomMetaData);
                    foreach (CustomMatterMetaDataDefSection section in cs)
                    {
                        CustomMetadataSectionInfo csi = new CustomMetadataSectionInfo();
                        csi.Name = section.SectionName.FirstOrDefault(kv => kv.Key == currentLangCode).Value;

                        if (section.IsTable)
                        {
                            csi.IsTable = true;
                            // Headers and each row's Values follow CustomMetaDataDefs in the same
                            // order, so the header at index i labels the value at index i in every
                            // row.
                            csi.Headers = section.CustomMetaDataDefs.Select(def => def.Label.FirstOrDefault(kv => kv.Key == currentLangCode).Value).ToList();
                            csi.Rows = new List<CustomMetadataSectionRowInfo>();
                            foreach (CustomMatterMetaDataTableRow row in section.Rows)
                            {
                                CustomMetadataSectionRowInfo csrri = new CustomMetadataSectionRowInfo();
                                csrri.Values = new List<CustomMetadataSectionItemInfo>();
                                foreach (CustomMatterMetaDataDef def in section.CustomMetaDataDefs)
                                {
                                    CustomMetadataSectionItemInfo csii = new CustomMetadataSectionItemInfo();
                                    csii.Label = def.Label.FirstOrDefault(kv => kv.Key == currentLangCode).Value;


                                    // A row with no value for a column still gets an item with the
                                    // label and a null Value, which keeps the cells lined up with
                                    // the headers. A null Values list is handled the same as no
                                    // match.
                                    CustomMatterMetaDataKeyValue keyValue = row.Values != null ? row.Values.FirstOrDefault(kv => kv.Key == def.Key) : null;
                                    if (keyValue != null)
                                    {
                                        csii.Value = FormatCustomMetaDataKeyValue(def, keyValue, matter.Context);
                                    }
                                    csrri.Values.Add(csii);
                                }

                                csi.Rows.Add(csrri);
                            }
                        }
                        else
                        {
                            csi.Items = new List<CustomMetadataSectionItemInfo>();

                            foreach (CustomMatterMetaDataDef def in section.CustomMetaDataDefs)
                            {
                                CustomMetadataSectionItemInfo csii = new CustomMetadataSectionItemInfo();
                                csii.Label = def.Label.FirstOrDefault(kv => kv.Key == currentLangCode).Value;
                                // Unlike table cells, a plain item is added only when its
                                // definition has data. A section with no filled fields therefore
                                // still appears, with an empty Items list.
                                if (def.Data != null)
                                {
                                    csii.Value = FormatCustomMetaDataKeyValue(def, def.Data, matter.Context);
                                    csi.Items.Add(csii);
                                }
                            }
                        }

                        this.CustomMetaDataSections.Add(csi);
                    }
                }
            }
            #endregion
            return;
        }

        public static bool IsAlreadyInTheReport(Intervenor intervenor, RpMatterSummary summary)
        {
            return false;
        }

        /// <summary>
        /// Formats the value of a metadata with respect to its type and the actual metadata.
        /// </summary>
        /// <param name="def">The definition of the metadata field.</param>
        /// <param name="keyValue">The metadata containing the key and value pair for display.</param>
        /// <returns>The formatted content of the value.</returns>
        private string FormatCustomMetaDataKeyValue(CustomMatterMetaDataDef def, CustomMatterMetaDataKeyValue keyValue, Context context)
        {
            // Each data type reads one typed field. When that field is null, the method falls
            // through to the final empty string. Example: a Decimal definition with DecimalValue
            // 12.5 returns "12.5" in current culture formatting, while a null DecimalValue returns
            // string.Empty.
            if (def.DataType == CustomMatterMetaDataType.Boolean)
            {
                // Boolean never falls through: a null BoolValue prints as No, the same as false.
                return keyValue.BoolValue == true ? CoreStrings.TxtYes : CoreStrings.TxtNo;
            }
            else if (def.DataType == CustomMatterMetaDataType.Decimal && keyValue.DecimalValue != null)
            {
                return keyValue.DecimalValue.Value.ToString();
            }
            else if (def.DataType == CustomMatterMetaDataType.Integer && keyValue.IntegerValue != null)
            {
                return keyValue.IntegerValue.Value.ToString();
            }
            else if (def.DataType == CustomMatterMetaDataType.Date && keyValue.DateValue != null)
            {
                // Date prints only the short date, while Time prints the full DateTime.ToString of
                // the same DateValue field.
                return keyValue.DateValue.Value.ToShortDateString();
            }
            else if (def.DataType == CustomMatterMetaDataType.Time && keyValue.DateValue != null)
            {
                return keyValue.DateValue.Value.ToString();
            }
            else if (def.DataType == CustomMatterMetaDataType.Percentage && keyValue.DecimalValue != null)
            {
                // A percentage prints as the raw decimal with no scaling or sign, so 0.15 prints
                // as "0.15".
                return keyValue.DecimalValue.Value.ToString();
            }
            else if (def.DataType == CustomMatterMetaDataType.Classification && def.ObjectId != null && keyValue.IntegerValue != null)
            {
                // For a classification, IntegerValue holds the item key and def.ObjectId the
                // classification definition. The item's PathValue is returned, or string.Empty
                // when no item is found.
                ClassificationDef classifDef = Singleton<ClassificationDefCreator>.Instance.Create(def.ObjectId.Value, context);
                ClassificationItem classifItem = BTClassification.GetClassificationItem(classifDef, keyValue.IntegerValue.Value, 0, null);
                if (classifItem != null)
                {
                    return classifItem.PathValue;
                }
            }
            else if (def.DataType == CustomMatterMetaDataType.Text || def.DataType == CustomMatterMetaDataType.Text)
            {
                return keyValue.StringValue;
            }

            return string.Empty;
        }
    }



}
