/*
 * Builds a benchmark report from the firm's offices, matters, invoices, billed activities,
 * payments and radiations, one calendar month at a time, and either writes it to a file or posts
 * it through BenchmarkAPI. Offices are built once per run and serve as the roots. Each month's
 * pass fills shared dictionaries in a fixed order: activity codes, matters, invoices with their
 * activities, payments, then radiations. Later phases look matters and invoices up in those
 * dictionaries and attach their records to them. After each month the last sent date is saved in
 * the module settings and the offices' matter lists are cleared, so the next month starts from
 * empty offices.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Licensing;
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using OBVATO.Core.Filter;
using OBVATO.Core;

namespace OBVATO.Core.Benchmark
{
    /// <summary>
    /// Module that keeps the benchmark settings (account data, API URL, last sent date) and
    /// generates benchmark events; one instance is cached per Context under
    /// c_BenchmarkModuleInstanceName.
    /// </summary>
    public class BenchmarkModule : Module
    {
        #region constrains
        const string c_ModuleName = "Benchmark";
        const string c_SettingVersion = "1.0";
        const string c_SettingKey = "";
        /// <summary>
        /// Key under which GetModule, SetModule and CreateModule store the cached instance in the
        /// Context.
        /// </summary>
        const string c_BenchmarkModuleInstanceName = "BenchmarkModuleInstance";

        /// <summary>
        /// Sent as AppID in every BenchmarkEvent built by FinalizeBenchmark.
        /// </summary>
        public const string c_ApplicationID = "5AE36429-807F-4AD1-8E39-7F16B719E746";
        #endregion

        #region members
        /// <summary>
        /// Offices keyed by office id; rebuilt by GenerateOffices once per run and reused across
        /// months, with their Matters lists reset by CleanOffices after each month.
        /// </summary>
        Dictionary<int, BenchmarkOffice> m_Offices;
        /// <summary>
        /// Matters for the current month, keyed by matter id; invoices, payments and radiations
        /// attach themselves to these entries.
        /// </summary>
        Dictionary<int, BenchmarkMatter> m_Matters;
        /// <summary>
        /// Invoices for the current month, keyed by transaction id; GenerateActivities attaches
        /// activities to these entries.
        /// </summary>
        Dictionary<int, BenchmarkInvoice> m_Invoices;
        /// <summary>
        /// Activity totals keyed by the composite string from ComputeActivityId; repeated keys are
        /// summed into one entry.
        /// </summary>
        Dictionary<string, BenchmarkActivity> m_Activities;
        /// <summary>
        /// Payment and trust-withdraw transactions for the current month, keyed by transaction id.
        /// </summary>
        Dictionary<int, BenchmarkTransaction> m_Payments;
        /// <summary>
        /// Radiation transactions for the current month, keyed by transaction id, stored with their
        /// amount negated.
        /// </summary>
        Dictionary<int, BenchmarkTransaction> m_Radiations;
        /// <summary>
        /// Maps an activity definition id to one of the four codes chosen by ToCode;
        /// ComputeActivityId reads it.
        /// </summary>
        Dictionary<int, string> m_ActivityCodes;
        #endregion

        #region constructors
        /// <summary>
        /// Initializes an instance of benchmark module
        /// </summary>
        /// <param name="module">Module from which to create the instance</param>
        public BenchmarkModule(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }


        /// <summary>
        /// Initializes an instance of benchmark module
        /// </summary>
        /// <param name="context">The current context</param>
        public BenchmarkModule(Context context) : base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }


        /// <summary>
        /// Gets the BenchmarkModule object from the context.
        /// </summary>
        /// <param name="coreContext">Context to use. (optional)</param>
        /// <returns>Benchmark module instance</returns>
        public static BenchmarkModule GetModule(Context coreContext)
        {
            // get from current context if context is not specified
            if (null == coreContext)
            {
                // A null argument falls back to the current context, so callers can omit it.
                coreContext = Singleton<Contexts>.Instance.CurrentContext;
            }

            // get the instance
            if (null != coreContext)
            {
                // Reuses an instance already cached in this context; any other type stored under
                // the key counts as absent.
                BenchmarkModule module = coreContext[c_BenchmarkModuleInstanceName] as BenchmarkModule;

                // create the instance if none found
                if (null == module)
                {
                    // CreateModule returns null when Initialize fails and caches nothing, so each
                    // later GetModule call tries to create the module again.
                    module = CreateModule(coreContext);
                }

                // return the instance
                return module;
            }

            // Reached only when no context was given and there is no current context either.
            return null;
        }


        /// <summary>
        /// Sets the BenchmarkModule object in the context.
        /// </summary>
        /// <param name="coreContext">The context.</param>
        /// <param name="module">The instance to set.</param>
        public static void SetModule(Context coreContext, BenchmarkModule module)
        {
            // Replaces whatever is cached under the key, and passing null clears it, so the next
            // GetModule call creates a new instance.
            coreContext[c_BenchmarkModuleInstanceName] = module;
        }


        /// <summary>
        /// Creates a benchmark module instance.
        /// </summary>
        /// <param name="coreContext">The context.</param>
        /// <returns>Benchmark module instance</returns>
        public static BenchmarkModule CreateModule(Context coreContext)
        {
            // create the module object
            BenchmarkModule module = new BenchmarkModule(coreContext);

            // initialize module settings
            if (module.Initialize())
            {
                // store instance in core context
                coreContext[c_BenchmarkModuleInstanceName] = module;
            }
            else
            {
                // release reference
                module = null;
            }

            // return module instance
            return module;
        }
        #endregion

        /// <summary>
        /// Lower bound of the month being generated; the callers set it from each date range before
        /// GenerateNewBenchmark runs, and it also labels the progress display as year/month.
        /// </summary>
        public DateTime? PreviousDate { get; set; }

        /// <summary>
        /// Upper bound of the month being generated; GetDateRanges also reads it, falling back to
        /// now, to decide where the list of months stops.
        /// </summary>
        public DateTime? LimitDate { get; set; }

        /// <summary>
        /// Optional progress sink; each generation phase resets it, then counts one step per record
        /// loaded.
        /// </summary>
        public IJCProgress Progress { get; set; }

        /// <summary>
        /// Récupère les données du compte
        /// </summary>
        /// <returns>Données du compte</returns>
        public BenchmarkAccountData AccountData
        {
            get
            {
                // The account data is stored as a JSON string in the module settings; a missing,
                // null or empty value reads as null.
                var setting = this.Settings.GetSetting("BenchmarkAccountData");
                if (setting != null && setting.Value != null && !string.IsNullOrEmpty((setting.Value).ToString()))
                {
                    // Each read deserializes a new object, so changing a returned instance has no
                    // effect until it is assigned back.
                    return JsonConvert.DeserializeObject<BenchmarkAccountData>((setting.Value).ToString());
                }
                else
                {
                    return null;
                }
            }

            set
            {
                // Null clears the stored value instead of storing the JSON text for null.
                this.Settings.SetSettingValue("BenchmarkAccountData", value != null ? JsonConvert.SerializeObject(value) : null);
                // Each assignment also resyncs the benchmark job schedule from the settings, so
                // schedule changes that follow from the account data take effect when it is set.
                BTScheduledJobDef.SyncScheduleFromSettings("OBVATO.JE.JobSchedulers.BenchmarkJobScheduler", Context);
            }
        }


        /// <summary>
        /// Génère le benchmark et l'écrit dans le fichier
        /// </summary>
        public void GenerateNewBenchmark(string filename)
        {
            // If any office lacks a postal code, GenerateOffices logs the offices concerned and
            // the run stops before any month is generated or any date is saved.
            if (!GenerateOffices())
            {
                return;
            }

            // GetDateRanges builds its whole list before the loop body first sets LimitDate, so
            // the months covered depend on the LimitDate held at entry.
            foreach (DateTime[] dateRange in this.GetDateRanges())
            {
                this.PreviousDate = dateRange[0];
                this.LimitDate = dateRange[1];
                var benchmark = this.GenerateNewBenchmark();
                var payload = JsonConvert.SerializeObject(benchmark);

                // Each month opens the file with StreamWriter(filename), which replaces earlier
                // contents, so after the loop the file holds the payload of the last month
                // generated.
                using (StreamWriter outfile = new StreamWriter(filename))
                {
                    outfile.Write(payload);
                }
                // Saving the date after each month lets a later run's GetDateRanges continue from
                // the last month that got this far.
                this.SetPreviousEnvoyDate(LimitDate.HasValue ? LimitDate.Value : DateTime.Now);
                // The offices are shared across months, so their matter lists are cleared before
                // the next month attaches its own matters.
                CleanOffices();
            }
        }

        public void UploadNewBenchmark(Context context)
        {
            // Same office check and per-month loop as the file variant, but each month's payload
            // is posted instead of written.
            if (!GenerateOffices())
            {
                return;
            }


            foreach (DateTime[] dateRange in this.GetDateRanges())
            {
                this.PreviousDate = dateRange[0];
                this.LimitDate = dateRange[1];


                // Serialized and posted month by month, so one request carries one month.
                var benchmark = JsonConvert.SerializeObject(this.GenerateNewBenchmark());
                // The last sent date is saved only after PostBenchmark returns, so a month whose
                // post throws is not marked as sent.
                BenchmarkAPI.PostBenchmark(benchmark, context);

                // LimitDate here is the end of the month just posted, which is at most today
                // because of GetEndDate.
                this.SetPreviousEnvoyDate(LimitDate.HasValue ? LimitDate.Value : DateTime.Now);
                CleanOffices();
            }
        }


        /// <summary>
        /// Retourne le benchmark généré
        /// </summary>
        public BenchmarkEvent GenerateNewBenchmark()
        {
            // The order matters: codes are needed by GenerateActivities, and matters must exist
            // before invoices, payments and radiations look them up by matter id. Offices must
            // already be built by GenerateOffices, which this method does not call.
            this.GenerateActivityCodes();
            this.GenerateMatters();
            this.GenerateInvoices();
            this.GeneratePayments();
            this.GenerateRadiations();

            // Uses the offices, whose Matters lists were filled by the phases above.
            return this.FinalizeBenchmark();
        }


        /// <summary>
        /// Retourne l'adresse URL de l'API Benchmark
        /// </summary>
        /// <returns>L'adresse URL de l'API Benchmark définie.</returns>
        public string GetBenchmarkAPIURL()
        {
            var setting = this.Settings.GetSetting("BenchmarkAPIURL");
            if (setting != null)
            {
                // Missing setting or a non-string value both give an empty string, never null.
                return (setting.Value as string) ?? string.Empty;
            }
            return string.Empty;
        }


        /// <summary>
        /// Met à jour l'adresse URL de l'API Benchmark.
        /// </summary>
        /// <param name="url">Adresse URL de l'API Benchmark.</param>
        /// <returns>Indique si l'opération a réussi.</returns>
        public bool SetBenchmarkAPIURL(string url)
        {
            var setting = this.Settings.GetSetting("BenchmarkAPIURL");
            // Only updates an existing setting; when the setting is absent nothing is created and
            // false is returned.
            if (setting != null)
            {
                setting.Value = url;
                return this.Settings.SaveSettings();
            }
            // Settings are not saved on this path.
            return false;
        }


        /// <summary>
        /// Retourne l'adresse URL prédéfinie de l'API Benchmark
        /// </summary>
        /// <returns>L'adresse URL prédéfinie de l'API Benchmark</returns>
        public BenchmarkURLValues GetBenchmarkAPIURLValues()
        {
            var setting = this.Settings.GetSetting("BenchmarkAPIURLValues");
            if (setting != null)
            {
                // A missing setting or a value of another type both yield a new default
                // BenchmarkURLValues, so callers never receive null.
                return (setting.Value as BenchmarkURLValues) ?? new BenchmarkURLValues();
            }
            return new BenchmarkURLValues();
        }

        public DateTime? GetPreviousEnvoyDate()
        {
            var setting = this.Settings.GetSetting("BenchmarkPreviousEnvoyDate");
            if (setting != null)
            {
                // Null when the setting holds no value or holds something other than a DateTime;
                // GetDateRanges then falls back to GetStartDate.
                return (setting.Value as DateTime?);
            }
            return null;
        }

        public bool SetPreviousEnvoyDate(DateTime date)
        {
            var setting = this.Settings.GetSetting("BenchmarkPreviousEnvoyDate");
            if (setting != null)
            {
                // Returns false and stores nothing when the setting does not exist; the value is
                // written to storage through SaveSettings.
                setting.Value = date;
                return this.Settings.SaveSettings();
            }
            return false;
        }

        #region private methods

        BenchmarkEvent FinalizeBenchmark()
        {
            // LawFirmID comes from the licensing module's registered client number, and Date is
            // the end of the current month, or now when no LimitDate is set.
            var benchmarkEvent = new BenchmarkEvent()
            {
                AppID = c_ApplicationID,
                LawFirmID = LicensingModule.GetLicensingModule(this.Context).RegClientNo,
                Date = LimitDate ?? DateTime.Now,
                Offices = new List<BenchmarkOffice>()
            };

            // Every office is included, even one with no matters this month, whose Matters list
            // then stays null.
            foreach (var office in this.m_Offices.Values)
            {
                benchmarkEvent.Offices.Add(office);
            }
            return benchmarkEvent;
        }

        void GenerateActivityCodes()
        {
            // Starts from an empty map so that, if loading fails, lookups find nothing instead of
            // stale codes from a previous month.
            this.m_ActivityCodes = new Dictionary<int, string>();

            ActivityDefinitionCollection activityDefinitions = new ActivityDefinitionCollection(this.Context);

            // On success the map is replaced with one built from every loaded definition;
            // ToDictionary throws if two definitions share an id.
            if (activityDefinitions.Load() == Status.NoError)
            {
                this.m_ActivityCodes = activityDefinitions.ToDictionary(x => x.Id, x => ToCode(x));
            }
        }

        string ToCode(ActivityDefinition activityDef)
        {
            // Two flags pick among four codes: outlay with legal fees gives "JO", outlay without
            // gives "XJO", non-outlay with legal fees "JF", and non-outlay without "XJF".
            if (activityDef.IsOutlay)
            {
                return activityDef.IsLegalFees ? "JO" : "XJO";
            }
            else
            {
                return activityDef.IsLegalFees ? "JF" : "XJF";
            }
        }

        bool GenerateOffices()
        {
            var offices = new InfoBureauCollection(Context);
            offices.Load();
            // Each office carries its employee count from BTInfoBureau and a postal code only when
            // its address is a NorthAmericanAddress; any other address type, or no address, leaves
            // the code null.
            m_Offices = offices.ToDictionary(x => x.Id, x => new BenchmarkOffice()
            {
                ID = x.Id.ToString(),
                ERBId = x.ActorId.ToString(),
                NbEmploye = BTInfoBureau.GetEmployeeCount(x.Id, Context),
                PostalCode = x.AddressRef != null && x.AddressRef is NorthAmericanAddress ? ((NorthAmericanAddress)x.AddressRef).PostalCode.ToString() : null,
                ActorName = x.ActorRef.DisplayName
            });

            // A single office without a postal code fails the whole run, and the error log lists
            // every such office by actor name, one per line.
            if (this.m_Offices.Any(x => string.IsNullOrEmpty(x.Value.PostalCode)))
            {
                var missing = this.m_Offices.Where(x => string.IsNullOrEmpty(x.Value.PostalCode)).Select(x => x.Value.ActorName);

                this.Log.Error("Les bureaux suivants ne possèdent pas de code postal :" + Environment.NewLine + string.Join(Environment.NewLine, missing));
                return false;
            }

            return true;
        }

        Status GenerateMatters()
        {
            // Starts a new matter map each month, so invoices and payments only find matters built
            // during this month's pass.
            this.m_Matters = new Dictionary<int, BenchmarkMatter>();

            Status status = Status.NoError;
            uint batchSize = 999;

            if (Progress != null)
            {
                Progress.Reset("Génération benchmark " + (this.PreviousDate.HasValue ? this.PreviousDate.Value.ToString("yyyy/MM") : string.Empty));
                Progress.IncrementValue(null, "Dossiers..");
            }

            Criteria criteria = null;

            // With no bounds at all, criteria stays null and the query is not filtered by date.
            if (this.PreviousDate != null || this.LimitDate != null)
            {
                criteria = new Criteria();
                var startCrit = new Criteria();
                var endCrit = new Criteria();

                if (this.PreviousDate != null)
                {
                    startCrit.Add(new Criterion(MatterEntity.All, LifetimeAttributes.Start, this.PreviousDate.Value.Date, Criterion.Operators.GreaterOrEqual));
                    endCrit.Add(new Criterion(MatterEntity.All, LifetimeAttributes.End, this.PreviousDate.Value.Date, Criterion.Operators.GreaterOrEqual));
                }
                if (this.LimitDate != null)
                {
                    startCrit.Add(new Criterion(MatterEntity.All, LifetimeAttributes.Start, this.LimitDate.Value.Date, Criterion.Operators.LessOrEqual));
                    endCrit.Add(new Criterion(MatterEntity.All, LifetimeAttributes.End, this.LimitDate.Value.Date, Criterion.Operators.LessOrEqual));
                }
                // The start-date bounds form one group and the end-date bounds another, and the
                // two groups are joined with Or, so a matter is selected through either its
                // opening or its closing date.
                criteria.Add(startCrit, Criteria.LogicalOperartors.Or);
                criteria.Add(endCrit, Criteria.LogicalOperartors.Or);
            }


            // The total sets the progress maximum and the number of batches below.
            long totalCount = new MatterCollection(Context).QueryCount(criteria);
            if (Progress != null)
            {
                Progress.Value = 0;
                Progress.Maximum = totalCount;
            }

            // Integer division plus one: 1500 matters give 2 batches, at offsets 0 and 999. An
            // exact multiple such as 1998 gives 3, and the last load, at offset 1998, is empty.
            int iterations = ((int)(totalCount / batchSize)) + 1;
            for (int i = 0; i < iterations; i++)
            {
                MatterCollection matters = new MatterCollection(Context);
                // Sorting by id gives each batch the same order, so offset paging across separate
                // loads neither skips nor repeats rows.
                matters.SortDescriptor.Add(MatterEntity.All, StandardAttributes.ID);
                matters.Load(criteria, (uint)i * batchSize, batchSize);

                // Loads the intervenors, their classification links, items and definitions for the
                // whole batch, then wires them from the inside out, so the client, ERC and ERD
                // lookups in GenerateSingleMatter work on loaded data.
                var intervenors = matters.LoadRelatedIntervenors();
                var links = intervenors.LoadRelatedClassifications();
                var classificationItems = links.LoadRelatedClassificationItems();
                var classificationDefinitions = classificationItems.LoadRelatedClassificationDefs();
                classificationItems.AssignClassificationDefs(classificationDefinitions);
                links.AssignClassificationItems(classificationItems);
                intervenors.AssignClassifications(links);
                matters.AssignIntervenors(intervenors);

                foreach (var matter in matters)
                {
                    // Builds the matter record and hangs it under its office.
                    GenerateSingleMatter(matter);
                    if (Progress != null)
                    {
                        Progress.Value++;
                    }
                }
            }

            return status;
        }

        void GenerateSingleMatter(Matter matter)
        {
            // A matter without a client gets a null Client; the client's postal code comes from
            // the client's first NorthAmericanAddress, and Sex is set only for a PhysicalActor.
            var client = BTIntervenor.GetClient(matter);
            var actor = client?.Actor;
            var address = actor?.Addresses.FirstOrDefault(a => a is NorthAmericanAddress) as NorthAmericanAddress;
            var erc = BTIntervenor.GetERC(matter);
            var erd = BTIntervenor.GetERD(matter);
            // A missing ERC or ERD is sent as "0" instead of null.
            var benchmarkMatter = new BenchmarkMatter()
            {
                ID = matter.Id.ToString(),
                Client = actor == null ? null : new BenchmarkClient()
                {
                    ID = actor.Id.ToString(),
                    BirthDate = actor.Start,
                    PostalCode = address?.PostalCode.Format(),
                    Sex = actor is PhysicalActor ? ((PhysicalActor)actor).Gender.ToString() : null,
                    Type = actor.Type.ToString()
                },
                ERCId = erc is null ? "0" : erc.ActorId.ToString(),
                ERDId = erd is null ? "0" : erd.ActorId.ToString(),
                Type = matter.MatterTypeRef?.PathValue,
                Open = matter.Start,
                Closed = matter.End,
                BillingType = matter.PricingModeString != null ? matter.PricingModeString.Value : null
            };
            // Indexing with the key overwrites an existing entry, so rebuilding a matter replaces
            // its record in the map; the old record stays in its office's list.
            this.m_Matters[matter.Id] = benchmarkMatter;

            // A matter whose office id is not among the loaded offices is still kept in m_Matters,
            // but no office holds it, so it does not appear in the output.
            if (this.m_Offices.TryGetValue(matter.InfoBureauId, out BenchmarkOffice office))
            {
                if (office.Matters is null)
                {
                    office.Matters = new List<BenchmarkMatter>();
                }
                office.Matters.Add(benchmarkMatter);
            }
        }

        Status GenerateInvoices()
        {
            this.m_Invoices = new Dictionary<int, BenchmarkInvoice>();

            Status status = Status.NoError;
            uint batchSize = 999;

            if (Progress != null)
            {
                Progress.Reset("Génération benchmark " + (this.PreviousDate.HasValue ? this.PreviousDate.Value.ToString("yyyy/MM") : string.Empty));
                Progress.IncrementValue(null, "Factures..");
            }

            // Selects invoice sub-ledger transactions dated between the month bounds, compared on
            // the date part only.
            Criteria criteria = new Criteria();

            // The SubLedger filter keeps only invoice transactions.
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.SubLedger, (int)SubLedgerTransactionType.Invoice));
            if (this.PreviousDate != null)
            {
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, this.PreviousDate.Value.Date, Criterion.Operators.GreaterOrEqual));
            }
            if (this.LimitDate != null)
            {
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, this.LimitDate.Value.Date, Criterion.Operators.LessOrEqual));
            }

            SubLedgerTransactionCollection invoices = new SubLedgerTransactionCollection(Context);

            long totalCount = invoices.QueryCount(criteria);

            if (Progress != null)
            {
                Progress.Value = 0;
                Progress.Maximum = totalCount;
            }

            int iterations = ((int)(totalCount / batchSize)) + 1;
            for (int i = 0; i < iterations; i++)
            {
                invoices = new SubLedgerTransactionCollection(Context);
                invoices.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, StandardAttributes.ID);
                invoices.Load(criteria, (uint)i * batchSize, batchSize);
                // Loads each invoice's matter with its intervenor and classification graph, so a
                // matter missing from m_Matters can be built from invoice.MatterRef below.
                var matters = invoices.LoadMatters();
                var intervenors = matters.LoadRelatedIntervenors();
                var links = intervenors.LoadRelatedClassifications();
                var classificationItems = links.LoadRelatedClassificationItems();
                var classificationDefinitions = classificationItems.LoadRelatedClassificationDefs();
                classificationItems.AssignClassificationDefs(classificationDefinitions);
                links.AssignClassificationItems(classificationItems);
                intervenors.AssignClassifications(links);
                matters.AssignIntervenors(intervenors);
                invoices.AssignMatters(matters);

                foreach (var invoice in invoices)
                {
                    var benchmarkInvoice = new BenchmarkInvoice()
                    {
                        ID = invoice.Id.ToString(),
                        Date = invoice.TransDate.GetValueOrDefault(),
                        Amount = invoice.TotalTransAmount
                    };
                    // Every invoice is kept in m_Invoices, even when its matter cannot be built,
                    // so GenerateActivities can still attach activities to it.
                    this.m_Invoices[invoice.Id] = benchmarkInvoice;
                    if (this.m_Matters.TryGetValue(invoice.MatterId, out BenchmarkMatter matter))
                    {
                        if (matter.Invoices is null)
                        {
                            matter.Invoices = new List<BenchmarkInvoice>();
                        }
                        matter.Invoices.Add(benchmarkInvoice);
                    }
                    else
                    {
                        // An invoice can point to a matter that was neither opened nor closed this
                        // month; it is built here from the loaded reference and, if its office is
                        // known, added to that office.
                        this.GenerateSingleMatter(invoice.MatterRef);
                        if (this.m_Matters.TryGetValue(invoice.MatterId, out matter))
                        {
                            if (matter.Invoices is null)
                            {
                                matter.Invoices = new List<BenchmarkInvoice>();
                            }
                            matter.Invoices.Add(benchmarkInvoice);
                        }
                    }
                    if (Progress != null)
                    {
                        Progress.Value++;
                    }
                }
                // Runs per batch with only that batch's invoices, so the activity query stays
                // bounded by one batch of invoice ids.
                this.GenerateActivities(invoices);
            }

            return status;
        }

        Status GenerateActivities(IEnumerable<SubLedgerTransaction> invoices)
        {
            // An empty batch, such as the trailing batch after an exact multiple of 999, returns
            // before the query and before m_Activities is reset.
            if (!invoices.Any())
            {
                return Status.NoError;
            }


            // A new map each call means same-key activities are merged only within the invoices of
            // one batch.
            this.m_Activities = new Dictionary<string, BenchmarkActivity>();

            Status status = Status.NoError;
            uint batchSize = 999;
            // Selects every activity billed on any invoice of this batch, through a
            // list-membership filter on the invoice id.
            var invoIdCrit = new Criterion(EventEntity.Activity, ActivityAttributes.InvoiceId, invoices.Select(x => x.Id).ToArray(), Criterion.Operators.IncludedInValuesList);

            // Same batching scheme as the other phases: total divided by 999, plus one.
            int iterations = ((int)(new ActivityCollection(Context).QueryCount(invoIdCrit) / batchSize)) + 1;

            for (int i = 0; i < iterations; i++)
            {
                var activities = new ActivityCollection(Context);
                activities.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.ID);
                activities.Load(invoIdCrit, (uint)i * batchSize, batchSize);
                var definitions = activities.LoadActivityDefinitions();
                activities.AssignActivityDefinitions(definitions);
                var entries = activities.LoadTimeEntries();
                var actors = entries.LoadActors();
                var fees = entries.LoadFees();
                entries.AssignActors(actors);
                entries.AssignFees(fees);
                activities.AssignTimeEntries(entries);
                // Loads definitions, time entries, the entries' actors and fees, and the invoices,
                // and attaches them to the activities before they are aggregated.
                activities.AssignInvoices(invoices);

                foreach (var activity in activities)
                {
                    if (activity.Definition != null)
                    {
                        string code;
                        // Activities with no definition are skipped. Outlays are grouped by the
                        // matter's ERD and summed from the activity's own amount and quantity; fee
                        // activities are split per time entry instead.
                        if (activity.Definition.IsOutlay)
                        {
                            // With no ERD, the lawyer id 0 is used both in the key and in
                            // LawyerId.
                            Intervenor erd = BTIntervenor.GetERD(activity.Matter);
                            string key = ComputeActivityId(activity.InvoiceId.GetValueOrDefault(), erd?.ActorId ?? 0, activity.DefinitionId, true, out code);

                            // Several outlays on one invoice with the same lawyer and code add up
                            // into one entry; only a new entry is added to the invoice's list,
                            // because later ones change the same object.
                            if (this.m_Activities.TryGetValue(key, out BenchmarkActivity benchmarkActivity))
                            {
                                benchmarkActivity.Amount += activity.Amount;
                                benchmarkActivity.Unit += activity.Quantity;
                            }
                            else
                            {
                                benchmarkActivity = new BenchmarkActivity()
                                {
                                    Code = code,
                                    Amount = activity.Amount,
                                    Unit = activity.Quantity,
                                    LawyerId = (erd?.ActorId ?? 0).ToString()
                                };

                                this.m_Activities[key] = benchmarkActivity;
                                if (this.m_Invoices.TryGetValue(activity.InvoiceId.GetValueOrDefault(), out BenchmarkInvoice benchmarkInvoice))
                                {
                                    if (benchmarkInvoice.Activities is null)
                                    {
                                        benchmarkInvoice.Activities = new List<BenchmarkActivity>();
                                    }
                                    benchmarkInvoice.Activities.Add(benchmarkActivity);
                                }
                            }
                        }
                        else
                        {
                            // Each time entry counts on its own, so one fee activity worked by two
                            // lawyers yields two entries keyed by their actor ids.
                            foreach (var timeEntry in activity.TimeEntries)
                            {
                                var key = ComputeActivityId(activity.InvoiceId.GetValueOrDefault(), timeEntry.ActorId, activity.DefinitionId, false, out code);

                                if (this.m_Activities.TryGetValue(key, out BenchmarkActivity benchmarkActivity))
                                {
                                    // The amount is elapsed time times the fee rate: 1.5 at a rate
                                    // of 200 adds 300 to Amount and 1.5 to Unit.
                                    benchmarkActivity.Amount += timeEntry.ElapsedTime * timeEntry.FeeRate;
                                    benchmarkActivity.Unit += timeEntry.ElapsedTime;
                                }
                                else
                                {
                                    benchmarkActivity = new BenchmarkActivity()
                                    {
                                        Code = code,
                                        Amount = timeEntry.ElapsedTime * timeEntry.FeeRate,
                                        Unit = timeEntry.ElapsedTime,
                                        LawyerId = timeEntry.ActorId.ToString()
                                    };

                                    this.m_Activities[key] = benchmarkActivity;
                                    if (this.m_Invoices.TryGetValue(activity.InvoiceId.GetValueOrDefault(), out BenchmarkInvoice benchmarkInvoice))
                                    {
                                        if (benchmarkInvoice.Activities is null)
                                        {
                                            benchmarkInvoice.Activities = new List<BenchmarkActivity>();
                                        }
                                        benchmarkInvoice.Activities.Add(benchmarkActivity);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return status;
        }


        string ComputeActivityId(int invoiceId, int avocatId, int definitionId, bool isOutlay, out string code)
        {
            // TryGetValue resets code to null when the definition id is not in m_ActivityCodes;
            // the key then has an empty code segment and the record's Code is null.
            code = string.Empty;
            this.m_ActivityCodes.TryGetValue(definitionId, out code);
            // The key joins invoice, lawyer, code and kind: invoice 12, lawyer 7, code "JF" as a
            // fee gives "12_7_JF_fee".
            return invoiceId.ToString() + "_" + avocatId.ToString() + "_" + code + "_" + (isOutlay ? "outlay" : "fee");
        }

        Status GeneratePayments()
        {
            this.m_Payments = new Dictionary<int, BenchmarkTransaction>();

            Status status = Status.NoError;
            uint batchSize = 999;

            if (Progress != null)
            {
                Progress.Reset("Génération benchmark " + (this.PreviousDate.HasValue ? this.PreviousDate.Value.ToString("yyyy/MM") : string.Empty));
                Progress.IncrementValue(null, "Payments..");
            }

            Criteria criteria = new Criteria();
            // Payments cover both the Payment and the TrustWithdraw sub-ledger types, within the
            // same date bounds as invoices.
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.SubLedger, new[] { (int)SubLedgerTransactionType.Payment, (int)SubLedgerTransactionType.TrustWithdraw }, Criterion.Operators.IncludedInValuesList));
            if (this.PreviousDate != null)
            {
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, this.PreviousDate.Value.Date, Criterion.Operators.GreaterOrEqual));
            }
            if (this.LimitDate != null)
            {
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, this.LimitDate.Value.Date, Criterion.Operators.LessOrEqual));
            }

            long totalCount = new SubLedgerTransactionCollection(Context).QueryCount(criteria);

            if (Progress != null)
            {
                Progress.Value = 0;
                Progress.Maximum = totalCount;
            }

            int iterations = ((int)(totalCount / batchSize)) + 1;
            for (int i = 0; i < iterations; i++)
            {
                SubLedgerTransactionCollection payments = new SubLedgerTransactionCollection(Context);
                payments.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, StandardAttributes.ID);
                payments.Load(criteria, (uint)i * batchSize, batchSize);
                var matters = payments.LoadMatters();
                var intervenors = matters.LoadRelatedIntervenors();
                var links = intervenors.LoadRelatedClassifications();
                var classificationItems = links.LoadRelatedClassificationItems();
                var classificationDefinitions = classificationItems.LoadRelatedClassificationDefs();
                classificationItems.AssignClassificationDefs(classificationDefinitions);
                links.AssignClassificationItems(classificationItems);
                intervenors.AssignClassifications(links);
                matters.AssignIntervenors(intervenors);
                payments.AssignMatters(matters);

                foreach (var payment in payments)
                {
                    // The amount is TotalPayAmount, while invoices and radiations use
                    // TotalTransAmount.
                    var benchmarkPayment = new BenchmarkTransaction()
                    {
                        Amount = payment.TotalPayAmount,
                        Date = payment.TransDate.GetValueOrDefault(),
                        ID = payment.Id.ToString()
                    };
                    this.m_Payments[payment.Id] = benchmarkPayment;
                    if (this.m_Matters.TryGetValue(payment.MatterId, out BenchmarkMatter matter))
                    {
                        if (matter.Payments is null)
                        {
                            matter.Payments = new List<BenchmarkTransaction>();
                        }
                        matter.Payments.Add(benchmarkPayment);
                    }
                    else
                    {
                        // As with invoices, a payment whose matter is not yet known has its matter
                        // built from the loaded reference first.
                        this.GenerateSingleMatter(payment.MatterRef);
                        if (this.m_Matters.TryGetValue(payment.MatterId, out matter))
                        {
                            if (matter.Payments is null)
                            {
                                matter.Payments = new List<BenchmarkTransaction>();
                            }
                            matter.Payments.Add(benchmarkPayment);
                        }
                    }
                    if (Progress != null)
                    {
                        Progress.Value++;
                    }
                }
            }

            return status;
        }

        Status GenerateRadiations()
        {
            this.m_Radiations = new Dictionary<int, BenchmarkTransaction>();

            Status status = Status.NoError;
            uint batchSize = 999;

            if (Progress != null)
            {
                Progress.Reset("Génération benchmark " + (this.PreviousDate.HasValue ? this.PreviousDate.Value.ToString("yyyy/MM") : string.Empty));
                Progress.IncrementValue(null, "Radiations..");
            }

            Criteria criteria = new Criteria();

            // The SubLedger filter keeps only radiation transactions.
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.SubLedger, (int)SubLedgerTransactionType.Radiation));
            if (this.PreviousDate != null)
            {
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, this.PreviousDate.Value.Date, Criterion.Operators.GreaterOrEqual));
            }
            if (this.LimitDate != null)
            {
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, this.LimitDate.Value.Date, Criterion.Operators.LessOrEqual));
            }

            long totalCount = new SubLedgerTransactionCollection(Context).QueryCount(criteria);

            if (Progress != null)
            {
                Progress.Value = 0;
                Progress.Maximum = totalCount;
            }

            int iterations = ((int)(totalCount / batchSize)) + 1;
            for (int i = 0; i < iterations; i++)
            {
                SubLedgerTransactionCollection radiations = new SubLedgerTransactionCollection(Context);
                radiations.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, StandardAttributes.ID);
                radiations.Load(criteria, (uint)i * batchSize, batchSize);
                var matters = radiations.LoadMatters();
                var intervenors = matters.LoadRelatedIntervenors();
                var links = intervenors.LoadRelatedClassifications();
                var classificationItems = links.LoadRelatedClassificationItems();
                var classificationDefinitions = classificationItems.LoadRelatedClassificationDefs();
                classificationItems.AssignClassificationDefs(classificationDefinitions);
                links.AssignClassificationItems(classificationItems);
                intervenors.AssignClassifications(links);
                matters.AssignIntervenors(intervenors);
                radiations.AssignMatters(matters);

                foreach (var radiation in radiations)
                {
                    // The sign of TotalTransAmount is flipped before it is sent.
                    var benchmarkRadiation = new BenchmarkTransaction()
                    {
                        Amount = -radiation.TotalTransAmount,
                        Date = radiation.TransDate.GetValueOrDefault(),
                        ID = radiation.Id.ToString()
                    };
                    this.m_Radiations[radiation.Id] = benchmarkRadiation;
                    if (this.m_Matters.TryGetValue(radiation.MatterId, out BenchmarkMatter matter))
                    {
                        if (matter.Radiations is null)
                        {
                            matter.Radiations = new List<BenchmarkTransaction>();
                        }
                        matter.Radiations.Add(benchmarkRadiation);
                    }
                    else
                    {
                        this.GenerateSingleMatter(radiation.MatterRef);
                        if (this.m_Matters.TryGetValue(radiation.MatterId, out matter))
                        {
                            if (matter.Radiations is null)
                            {
                                matter.Radiations = new List<BenchmarkTransaction>();
                            }
                            matter.Radiations.Add(benchmarkRadiation);
                        }
                    }
                    if (Progress != null)
                    {
                        Progress.Value++;
                    }
                }
            }

            return status;
        }

        IEnumerable<DateTime[]> GetDateRanges()
        {
            // Where generation starts depends on the last sent date saved after each previous
            // month.
            var start = this.GetPreviousEnvoyDate();

            if (!start.HasValue)
            {
                start = this.GetStartDate();
            }
            else
            {
                // A saved date on the last day of a month means that month is done, so generation
                // starts on the first of the next month.
                if (start.Value == start.Value.LastDayOfMonth())
                {
                    start = start.Value.FirstDayOfMonth().AddMonths(1);
                }
                else
                {
                    // A saved date inside a month makes that whole month be generated again from
                    // its first day.
                    start = start.Value.FirstDayOfMonth();
                }
            }

            var result = new List<DateTime[]>();

            // Without a saved date and without any matter, GetStartDate returns null and no month
            // is generated.
            if (!start.HasValue)
            {
                return result;
            }

            DateTime current = start.Value;
            // The start is always the first of a month, so each range runs from the first to the
            // month's end, clamped to today.
            DateTime end = this.GetEndDate(current);

            // With no LimitDate the list goes up to the current month.
            DateTime limit = this.LimitDate.HasValue ? this.LimitDate.Value : DateTime.Now;
            // The bound is inclusive: when limit falls inside a month, that month is still added,
            // with its end cut to today.
            while (current <= limit)
            {
                result.Add(new[] { current, end });
                current = current.AddMonths(1);
                end = this.GetEndDate(current);
            }

            return result;
        }

        DateTime? GetStartDate()
        {
            // Floor for the first month: matters that started earlier do not pull generation back
            // past this date.
            DateTime limitStart = new DateTime(2010, 1, 1);
            MatterCollection matters = new MatterCollection(this.Context);
            // Loads one matter, the first after sorting by start date, and takes its start as the
            // earliest activity.
            matters.SortDescriptor.Add(MatterEntity.All, LifetimeAttributes.Start);
            Status status = matters.Load(0, 1);
            if (status != Status.NoError)
            {
                throw new Exception("Unable to load matters");
            }

            if (matters.Count == 0)
            {
                return null;
            }
            // The first day of that matter's start month is the candidate start.
            var begin = matters.First().Start.Value;
            var firstDayOfMonth = (begin).FirstDayOfMonth();
            // Returns the later of the candidate and the floor constant.
            return firstDayOfMonth > limitStart ? firstDayOfMonth : limitStart;
        }

        DateTime GetEndDate(DateTime start)
        {
            // The current month ends today, so a month still in progress is never reported as
            // covering future days.
            var end = start.LastDayOfMonth();
            if (end > DateTime.Today)
            {
                return DateTime.Today;
            }
            return end;
        }

        void CleanOffices()
        {
            // Only the matter lists are cleared; the offices themselves, with their ids, employee
            // counts and postal codes, are reused for the next month.
            foreach (var office in this.m_Offices.Values)
            {
                office.Matters = null;
            }
        }

        #endregion private methods

        #region properties
        /// <summary>
        /// Gets the logger instance.
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger is created on first use and kept for the life of the module.
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.Benchmark.BenchmarkModule");
                }
                return this.m_logger;
            }
        }
        /// <summary>
        /// Store the logger instance.
        /// </summary>
        private Logger m_logger;
        #endregion properties
    }
}
