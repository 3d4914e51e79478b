/*
 * Decides whether LEDES invoice export is licensed, which tracker formats may be used, and which
 * tracker settings apply to an office and to a matter. LEDESIsEnabled caches its answer in the
 * context. GetTrackerNames maps registered licence keys to tracker names, and those exact names
 * are what the other methods compare against. GetMatterTracker combines a matter's LEDES
 * parameters with those of its client. DoCreateLEDESFile picks a file creator from the tracker
 * name and attaches the matter settings, office settings and activity code mapping to it. The two
 * Create methods write the export to disk or to a JaltetroDoc, record the result on the invoice
 * and save it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.RelationMap;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools
{
    public static class BTLEDES
    {
        public const string c_CMPAFileExtension = ".medical.txt";
        public const string c_LEDES98BFileExtension = ".ledes98B.txt";
        public const string c_LEDES98BIFileExtension = ".ledes98BI.txt";
        public const string c_LEDESXml20FileExtension = ".ledesXmlV20.xml";
        public const string c_LEDESXml21FileExtension = ".ledesXmlV21.xml";

        /// <summary>
        /// The answer is stored in context["LEDESIsEnabled"], so the licence check and schema
        /// registration happen once per context. If no licencing validator is present, false is
        /// cached. LEDES counts as enabled as soon as any key from GetLicenceLEDES is registered.
        /// </summary>
        public static bool LEDESIsEnabled(Context context)
        {
            var result = context["LEDESIsEnabled"] as bool?;

            if (!result.HasValue)
            {
                var licencingValidator = context["LicencingValidator"] as ILicencingValidator;

                if (licencingValidator != null)
                {
                    result = GetLicenceLEDES().Any(x => licencingValidator.IsRegistered(x));

                    if (result.Value)
                    {
                        var schema = new Data_LEDES_Schema_1_2();
                        // The data_ledes 1.2 schema is registered only when it does not exist yet,
                        // and only on the first check that finds LEDES licensed.
                        if (!context.Storage.IsSchemaCreated("data_ledes", "1.2"))
                        {
                            context.Storage.RegisterSchema(schema);
                        }
                    }
                }
                else
                {
                    result = false;
                }

                context["LEDESIsEnabled"] = result;
            }

            return result.GetValueOrDefault();
        }

        /// <summary>
        /// Any one of these keys enables LEDES. A key listed here but not checked in
        /// GetTrackerNames would enable LEDES without adding any tracker name.
        /// </summary>
        private static string[] GetLicenceLEDES()
        {
            return new[]{
                "LEDES_SRGI",
                "LEDES_SRGI_BIV1",
                "LEDES_TYMX2",
                "LEDES_TYM98",
                "LEDES_CBRT98",
                "LEDES_CSC98",
                "LEDES_BOTLN98",
                "LEDES_TYMX2_TAX",
                "LEDES_TYMX21",
                "LEDES_TYM98_BIV2",
                "MEDICAL_EISV7",
                "LEDES_TYMX21_WK"
            };
        }

        /// <summary>
        /// Each registered licence key adds one fixed tracker name, and the list is sorted
        /// alphabetically. These strings must match exactly the names tested in DoCreateLEDESFile
        /// and in the configuration checks below.
        /// </summary>
        public static List<string> GetTrackerNames(Context context)
        {
            var results = new List<string>();

            if (LEDESIsEnabled(context))
            {
                var licencingValidator = context["LicencingValidator"] as ILicencingValidator;

                if (licencingValidator != null)
                {
                    if (licencingValidator.IsRegistered("LEDES_SRGI"))
                    {
                        results.Add("Serengeti");
                    }

                    if (licencingValidator.IsRegistered("LEDES_SRGI_BIV1"))
                    {
                        results.Add("Serengeti BI v1");
                    }

                    if (licencingValidator.IsRegistered("LEDES_TYMX2"))
                    {
                        results.Add("TyMetricXml");
                    }

                    if (licencingValidator.IsRegistered("LEDES_TYMX21"))
                    {
                        results.Add("TyMetricXml 2.1");
                    }

                    if (licencingValidator.IsRegistered("LEDES_TYMX21_WK"))
                    {
                        results.Add("TyMetricXml-WoltersKluwer 2.1");
                    }

                    if (licencingValidator.IsRegistered("LEDES_TYMX2_TAX"))
                    {
                        results.Add("TyMetricXml-TaxExpense");
                    }

                    if (licencingValidator.IsRegistered("LEDES_TYM98"))
                    {
                        results.Add("TyMetrix98B");
                    }

                    if (licencingValidator.IsRegistered("LEDES_TYM98_BIV2"))
                    {
                        results.Add("TyMetrix98BI v2");
                    }

                    if (licencingValidator.IsRegistered("LEDES_CBRT98"))
                    {
                        results.Add("Collaborati98B");
                    }

                    if (licencingValidator.IsRegistered("LEDES_CSC98"))
                    {
                        results.Add("CSC98B");
                    }

                    if (licencingValidator.IsRegistered("LEDES_BOTLN98"))
                    {
                        results.Add("BottomLine98B");
                    }

                    if (licencingValidator.IsRegistered("MEDICAL_EISV7"))
                    {
                        results.Add("Medical-EISV7");
                    }
                }
            }

            // When LEDES is disabled or no key is registered, the method returns null rather than
            // an empty list, so callers must check for null.
            if (!results.Any())
            {
                return null;
            }
            else
            {
                return results.OrderBy(x => x).ToList();
            }
        }

        /// <summary>
        /// Returns the trackers configured on the master office that are also licensed, in the
        /// order of the office metadata. The list is empty, never null, when there is no master
        /// office or when nothing matches.
        /// </summary>
        public static List<string> GetBureauTrackers(Context context)
        {
            var results = new List<string>();

            var masterOffice = BTInfoBureau.GetMasterInfoBureau(context);

            if (masterOffice != null)
            {
                var bureauTrackers = masterOffice.MetaDataCollection.Select(x => x.MetaDataObject).OfType<LEDESBureauMetaData>();

                if (bureauTrackers.Any())
                {
                    var trackerNames = GetTrackerNames(context);

                    foreach (var bureauTracker in bureauTrackers.Select(x => x.Tracker))
                    {
                        if (trackerNames != null && trackerNames.Any(x => x == bureauTracker))
                        {
                            results.Add(bureauTracker);
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// An officeId that is null, zero or negative, or that cannot be loaded, falls back to the
        /// master office. For example, officeId 0 uses the master office. Tracker names are
        /// compared here without regard to case.
        /// </summary>
        public static LEDESBureauMetaData GetBureauTracker(Context context, string tracker, int? officeId)
        {
            if (string.IsNullOrEmpty(tracker))
            {
                return null;
            }

            InfoBureau officeToCheck = null;
            if (officeId.GetValueOrDefault() > 0)
            {
                officeToCheck = Singleton<InfoBureauCreator>.Instance.Create(officeId.Value, context);
            }

            if (officeToCheck == null)
            {
                officeToCheck = BTInfoBureau.GetMasterInfoBureau(context);
            }

            if (officeToCheck != null)
            {
                return officeToCheck.MetaDataCollection.Select(x => x.MetaDataObject).OfType<LEDESBureauMetaData>()
                    .FirstOrDefault(x => tracker.Equals(x.Tracker, StringComparison.OrdinalIgnoreCase));
            }

            return null;
        }

        /// <summary>
        /// The tracker name always comes from the client's LEDESParamsMetaData, while other
        /// settings come from the matter. The method returns null when there is no client, no
        /// client parameters, an empty tracker, or a tracker name missing from GetTrackerNames.
        /// Setting Tracker changes the matter's own metadata object in memory.
        /// </summary>
        public static LEDESParamsMetaData GetMatterTracker(Matter matter, bool completeWithClient = false)
        {
            LEDESParamsMetaData clienttracker = null;
            DataObjects.MetaData clientMetaData = null;

            var client = BTIntervenor.GetClient(matter);

            if (client != null)
            {
                var clientBO = BTActor.GetClientBO(client.Actor, false);

                if (clientBO != null)
                {
                    // Only the first LEDESParamsMetaData on the client is used.
                    clientMetaData = clientBO.MetaDataCollection.Where(x => x.MetaDataObject is LEDESParamsMetaData).FirstOrDefault();

                    if (clientMetaData != null)
                    {
                        clienttracker = (clientMetaData.MetaDataObject).CastTo<LEDESParamsMetaData>();
                    }
                }
            }

            if (clienttracker == null || string.IsNullOrEmpty(clienttracker.Tracker))
            {
                return null;
            }

            var trackerNames = GetTrackerNames(matter.Context);

            if (trackerNames == null || !trackerNames.Contains(clienttracker.Tracker))
            {
                return null;
            }

            var result = matter.MetaDataCollection.Select(x => x.MetaDataObject).OfType<LEDESParamsMetaData>().FirstOrDefault();

            if (result != null)
            {
                result.Tracker = clienttracker.Tracker;
            }

            if (completeWithClient)
            {
                if (result == null)
                {
                    // When the matter has no parameters of its own, the client's parameters are
                    // used only if the matter was created after the client metadata. A missing
                    // matter date counts as now, and a missing client date counts as MaxValue, so
                    // that case never falls back to the client. For example, a matter created on
                    // day 10 with client metadata from day 5 takes the client's parameters.
                    if (clientMetaData != null && matter.CreatedOn.GetValueOrDefault(DateTime.Now) > clientMetaData.CreatedOn.GetValueOrDefault(DateTime.MaxValue))
                    {
                        result = clienttracker;
                    }
                    else
                    {
                        result = null;
                    }
                }
                else
                {
                    // Client values fill MappingId only when it is missing and TrackedID only when
                    // it is empty. TrackedClientID, the tax expense codes and TrackedOfficeID are
                    // always overwritten. clienttracker cannot be null here, so each ternary takes
                    // the client value.
                    if (!result.MappingId.HasValue)
                    {
                        result.MappingId = clienttracker.MappingId;
                    }

                    result.TrackedClientID = clienttracker != null ? clienttracker.TrackedClientID : string.Empty;

                    if (string.IsNullOrEmpty(result.TrackedID))
                    {
                        result.TrackedID = clienttracker != null ? clienttracker.TrackedID : string.Empty;
                    }

                    result.ExpCodeGST = clienttracker.ExpCodeGST;
                    result.ExpCodeHST = clienttracker.ExpCodeHST;
                    result.ExpCodePST = clienttracker.ExpCodePST;

                    result.TrackedOfficeID = clienttracker != null ? clienttracker.TrackedOfficeID : string.Empty;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null when LEDES is disabled, when the matter has no usable tracker, when
        /// GenerateFile is false, when no mapping is found, or when the tracker name is unknown. An
        /// office without tracker settings gets an empty LEDESBureauMetaData. The mapping is the
        /// office's CodeMappingId if that loads; otherwise it is the LEDES mapping with the lowest
        /// Id.
        /// </summary>
        public static ILedesFileCreator DoCreateLEDESFile(ClientTransaction invoice)
        {
            var context = invoice.Context;

            if (!BTLEDES.LEDESIsEnabled(context))
            {
                return null;
            }

            var ledesParam = BTLEDES.GetMatterTracker(invoice.MatterRef, true);

            if (ledesParam == null || !ledesParam.GenerateFile)
            {
                return null;
            }

            var bureauTracker = BTLEDES.GetBureauTracker(context, ledesParam.Tracker, null) ?? new LEDESBureauMetaData();

            ActivityCodeMapping mapping = null;

            if (bureauTracker.CodeMappingId.HasValue)
            {
                mapping = Singleton<ActivityCodeMappingCreator>.Instance.Create(bureauTracker.CodeMappingId.Value, context);
            }

            if (mapping == null)
            {
                var mappings = new ActivityCodeMappingCollection(context);

                mappings.Load();

                mapping = mappings.Where(x => x.RelationType == ActivityCodeMappingType.LEDES)
                            .OrderBy(x => x.Id)
                            .FirstOrDefault();
            }

            if (mapping == null)
            {
                return null;
            }

            ILedesFileCreator fileCreator = null;

            // Names are compared with case sensitivity. Several trackers share
            // LEDES1998BFileCreator and differ only in the properties set on it.
            if (ledesParam.Tracker == "Serengeti")
            {
                fileCreator = new LEDES1998BFileCreator();
            }
            else if (ledesParam.Tracker == "Serengeti BI v1")
            {
                fileCreator = new LEDES1998BIv1FileCreator();
            }
            else if (ledesParam.Tracker == "TyMetricXml")
            {
                fileCreator = new LEDESXML20FileCreator();
            }
            else if (ledesParam.Tracker == "TyMetricXml 2.1")
            {
                fileCreator = new LEDESXML21FileCreator();
            }
            else if (ledesParam.Tracker == "TyMetricXml-WoltersKluwer 2.1")
            {
                fileCreator = new LEDESWoltersKluwerXML21FileCreator();
            }
            else if (ledesParam.Tracker == "TyMetricXml-TaxExpense")
            {
                fileCreator = new LEDESXML20TaxExpenseFileCreator();
            }
            else if (ledesParam.Tracker == "TyMetrix98B")
            {
                // The TyMetrix 98B variants set explicit PST and GST expense codes and
                // descriptions on the creator.
                fileCreator = new LEDES1998BFileCreator
                                {
                                    PSTExpenseCode = "E667",
                                    PSTExpenseDesc = "TOTAL PST",
                                    GSTExpenseCode = "E666",
                                    GSTExpenseDesc = "TOTAL GST"
                                };
            }
            else if (ledesParam.Tracker == "TyMetrix98BI v2")
            {
                fileCreator = new LEDES1998BIv2FileCreator
                                {
                                    PSTExpenseCode = "E667",
                                    PSTExpenseDesc = "TOTAL PST",
                                    GSTExpenseCode = "E666",
                                    GSTExpenseDesc = "TOTAL GST"
                                };
            }
            else if (ledesParam.Tracker == "Collaborati98B")
            {
                // Collaborati uses the 1998B creator with a fixed two-decimal unit cost format.
                fileCreator = new LEDES1998BFileCreator
                                {
                                    UnitCostFormat = "0.00"
                                };
            }
            else if (ledesParam.Tracker == "CSC98B")
            {
                fileCreator = new LEDES1998BFileCreator();
            }
            else if (ledesParam.Tracker == "BottomLine98B")
            {
                fileCreator = new LEDES1998BFileCreator();
            }
            else if (ledesParam.Tracker == "Medical-EISV7")
            {
                fileCreator = new CMPAFileCreatorCSVv8_2();
            }
            else
            {
                return null;
            }

            fileCreator.MatterTracker = ledesParam;
            fileCreator.OfficeTracker = bureauTracker;
            fileCreator.Mapping = mapping;

            return fileCreator;
        }

        /// <summary>
        /// The file name keeps its path and base name, but its extension is replaced with the
        /// creator's. FileMode.Create overwrites an existing file. The path is stored on the
        /// invoice and the invoice is saved. When no creator applies, nothing is written and the
        /// invoice is left unchanged.
        /// </summary>
        public static void CreateLEDESFile(ClientTransaction invoice, string name)
        {
            var fileCreator = DoCreateLEDESFile(invoice);

            if (fileCreator == null)
            {
                return;
            }

            var fileName = Path.ChangeExtension(name, fileCreator.GetFileExtension());

            using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
            {
                fileCreator.ExportInvoice(fileStream, invoice);
            }

            invoice.Invoice.LEDESFilePath = fileName;
            invoice.Save();
        }

        /// <summary>
        /// The export is written to memory, and the stream returned by ExportInvoice is stored as a
        /// JaltetroDoc for the matter, under the name with the creator's extension. The new
        /// document's Id is then recorded on the invoice, which is saved.
        /// </summary>
        public static void CreateJaltetroDocLEDESFile(ClientTransaction invoice, string fileName, Matter matter)
        {
            var fileCreator = DoCreateLEDESFile(invoice);

            if (fileCreator == null)
            {
                return;
            }

            var stream = fileCreator.ExportInvoice(new MemoryStream(), invoice);
            JaltetroDoc jaltetroDoc = null;

            var shortFileName = Path.ChangeExtension(fileName, fileCreator.GetFileExtension());
            BTJaltetro.CreateJALTETRODoc(out jaltetroDoc, matter, shortFileName, stream);

            invoice.Invoice.LEDESJaltetroDocId = jaltetroDoc.Id;
            invoice.Save();
        }

        /// <summary>
        /// Code page 1252 is the default. "Allegiant98B" uses Encoding.UTF8, which writes a
        /// byte-order mark, and "TyMetrix98BI v2" uses UTF-8 without one.
        /// </summary>
        public static Encoding GetLEDES1998EncodingType(string tracker)
        {
            var encoding = Encoding.GetEncoding(1252);
            if (tracker == "Allegiant98B")
            {
                encoding = Encoding.UTF8;
            }
            else if (tracker == "TyMetrix98BI v2")
            {
                encoding = new UTF8Encoding(false);  // exclude byte-order mark
            }

            return encoding;
        }

        /// <summary>
        /// Lists the tracker names that have an office-level parameter configuration. The names
        /// must match the strings from GetTrackerNames exactly.
        /// </summary>
        public static bool LEDESTypeHasOfficeParamsConfiguration(string tracker)
        {
            return tracker == "TyMetricXml" ||
                    tracker == "TyMetricXml 2.1" ||
                    tracker == "TyMetricXml-WoltersKluwer 2.1" ||
                    tracker == "TyMetricXml-TaxExpense" ||
                    tracker == "Medical-EISV7" ||
                    tracker == "TyMetrix98BI v2";
        }

        /// <summary>
        /// Only "Medical-EISV7" has a matter-level parameter configuration.
        /// </summary>
        public static bool LEDESTypeHasMatterParamsConfiguration(string tracker)
        {
            return tracker == "Medical-EISV7";
        }
    }
}
