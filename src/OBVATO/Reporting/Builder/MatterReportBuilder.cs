using System.Threading;
 using OBVATO.Business.Model;
 using OBVATO.Core;
 using OBVATO.Core.BusinessTools;
 using OBVATO.Core.DataObjects;
 using OBVATO.Core.Extensions;
 using OBVATO.Core.ReportBuilder;
 using OBVATO.Core.Types;
 using OBVATO.SYRANOR.DataObjects;
 using OBVATO.Utilities;
 using System;
 
namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Build the legal matter summary
    /// </summary>
    public class LaborMatterSummaryReport : MatterSummaryReport, IReportBuilder
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context"></param>
        public LaborMatterSummaryReport(Context context) : this(context, null)
        {
        }

        /// <summary>
        /// Passing the model lets the base load the matter and set the language at construction.
        /// </summary>
        public LaborMatterSummaryReport(Context context, MatterModel model) : base(context, model)
        {
        }

        /// <summary>
        /// Get the report system id
        /// </summary>
        /// <returns></returns>
        public override int GetReportSystemId()
        {
            // Report id for the labour summary; each practice area returns a different id.
            return 39;
        }

        /// <summary>
        /// Fetch the data
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpLaborMatterSummary rp = null;
            // The matter comes from the base cache, so this reuses what the constructor already
            // loaded when a model was given.
            rp = new RpLaborMatterSummary(GetMatter());
            return rp;
        }
    }
    /// <summary>
    /// Build the legal matter summary
    /// </summary>
    public class ConsultationMatterSummaryReport : MatterSummaryReport, IReportBuilder
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context"></param>
        public ConsultationMatterSummaryReport(Context context) : this(context, null)
        {
        }

        public ConsultationMatterSummaryReport(Context context, MatterModel model) : base(context, model)
        {
        }

        /// <summary>
        /// Get the report system id
        /// </summary>
        /// <returns></returns>
        public override int GetReportSystemId()
        {
            // Report id for the consultation summary.
            return 38;
        }

        /// <summary>
        /// Fetch the data
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpMatterSummary rp = null;
            // Consultation uses the general RpMatterSummary rather than a type of its own.
            rp = new RpMatterSummary(GetMatter());
            return rp;
        }
    }
    /// <summary>
    /// Build the legal matter summary
    /// </summary>
    public class CorporateBookMatterSummaryReport : MatterSummaryReport, IReportBuilder
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context"></param>
        public CorporateBookMatterSummaryReport(Context context) : this(context, null)
        {
        }

        public CorporateBookMatterSummaryReport(Context context, MatterModel model) : base(context, model)
        {
        }

        /// <summary>
        /// Get the report system id
        /// </summary>
        /// <returns></returns>
        public override int GetReportSystemId()
        {
            // Report id for the corporate minute book summary.
            return 35;
        }

        /// <summary>
        /// Fetch the data
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpCorporateBookMatterSummary rp = null;
            rp = new RpCorporateBookMatterSummary(GetMatter());
            return rp;
        }
    }
    /// <summary>
    /// Build the legal matter summary
    /// </summary>
    public class BusinessLawMatterSummaryReport : MatterSummaryReport, IReportBuilder
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context"></param>
        public BusinessLawMatterSummaryReport(Context context) : this(context, null)
        {
        }

        public BusinessLawMatterSummaryReport(Context context, MatterModel model) : base(context, model)
        {
        }

        /// <summary>
        /// Get the report system id
        /// </summary>
        /// <returns></returns>
        public override int GetReportSystemId()
        {
            // Report id for the business law summary.
            return 36;
        }

        /// <summary>
        /// Fetch the data
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpMatterSummary rp = null;
            rp = new RpMatterSummary(GetMatter());
            return rp;
        }
    }
    /// <summary>
    /// Build the legal matter summary
    /// </summary>
    public class CriminalMatterSummaryReport : MatterSummaryReport, IReportBuilder
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context"></param>
        public CriminalMatterSummaryReport(Context context) : this(context, null)
        {
        }

        public CriminalMatterSummaryReport(Context context, MatterModel model) : base(context, model)
        {
        }

        /// <summary>
        /// Get the report system id
        /// </summary>
        /// <returns></returns>
        public override int GetReportSystemId()
        {
            // Report id for the criminal summary.
            return 34;
        }

        /// <summary>
        /// Fetch the data
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpCriminalMatterSummary rp = null;
            rp = new RpCriminalMatterSummary(GetMatter());
            return rp;
        }
    }
    /// <summary>
    /// Build the legal matter summary
    /// </summary>
    public class FamilyMatterSummaryReport : MatterSummaryReport, IReportBuilder
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context"></param>
        public FamilyMatterSummaryReport(Context context) : this(context, null)
        {
        }

        public FamilyMatterSummaryReport(Context context, MatterModel model) : base(context, model)
        {
        }

        /// <summary>
        /// Get the report system id
        /// </summary>
        /// <returns></returns>
        public override int GetReportSystemId()
        {
            // Report id for the family summary.
            return 33;
        }

        /// <summary>
        /// Fetch the data
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpFamilyMatterSummary rp = null;
            rp = new RpFamilyMatterSummary(GetMatter());
            return rp;
        }
    }
    /// <summary>
    /// Build the legal matter summary
    /// </summary>
    public class CivilMatterSummaryReport : MatterSummaryReport, IReportBuilder
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context"></param>
        public CivilMatterSummaryReport(Context context) : this(context, null)
        {
        }

        public CivilMatterSummaryReport(Context context, MatterModel model) : base(context, model)
        {
        }

        /// <summary>
        /// Get the report system id
        /// </summary>
        /// <returns></returns>
        public override int GetReportSystemId()
        {
            // Report id for the civil summary.
            return 32;
        }

        /// <summary>
        /// Fetch the data
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpCivilMatterSummary rp = null;
            rp = new RpCivilMatterSummary(GetMatter());
            return rp;
        }
    }
    /// <summary>
    /// Build the legal matter summary
    /// </summary>
    public abstract class MatterSummaryReport : BaseReport
    {
        /// <summary>
        /// Set only by the constructor; null when the single-argument constructor was used.
        /// </summary>
        MatterModel m_MatterModel;
        Matter m_Matter = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context"></param>
        public MatterSummaryReport(Context context) : this(context,null)
        {
        }

        /// <summary>
        /// Without a model the matter is not loaded here and LanguageCode keeps whatever the base
        /// constructor set. With a model, the matter is loaded and cached now, so FetchData later
        /// reuses it instead of loading it again.
        /// </summary>
        public MatterSummaryReport(Context context, MatterModel model) : base(context)
        {
            // Must be assigned before GetMatter is called below, because GetMatter reads Model.Id.
            m_MatterModel = model;
            Title = "Fiche dossier";
            SubTitle = "";

            if (model != null)
            {
                Matter matter = GetMatter();
                if (matter != null)
                {
                    // The matter's own language wins; only when it has none is BTMatter's default
                    // for the matter used. Either code is lower-cased, so "FR" and "fr" select the
                    // same report language.
                    LanguageCode = matter.Language == null ? BTMatter.GetDefaultLanguage(matter).Code.ToLower() : matter.Language.Code.ToLower();
                }
            }
        }

        /// <summary>
        /// Get the count of records
        /// </summary>
        /// <returns></returns>
        public override long GetCount()
        {
            // Always zero.
            return 0;
        }

        /// <summary>
        /// Get the data name 
        /// </summary>
        public override string DataName
        {
            // All practice-area summaries share this data name; only the report id and data type
            // differ.
            get { return "MatterSummary"; }
        }

        /// <summary>
        /// Get the Model
        /// </summary>
        public MatterModel Model
        {
            get
            {
                return m_MatterModel;
            }
        }
        /// <summary>
        /// Loads the matter on first call and returns the same instance afterwards: the model's
        /// matter, or without a model (a report made by its id) the first of MatterIds. If Create
        /// returns null, nothing is cached and the next call tries again.
        /// </summary>
        public Matter GetMatter()
        {
            if (m_Matter == null)
            {
                // The cache lives on this report instance only, so each new report loads the
                // matter afresh.
                m_Matter = Singleton<MatterCreator>.Instance.Create(Model != null ? Model.Id : MatterIds[0], Context);
            }

            return m_Matter;
        }
    }
}
