using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edits the parameters of a report before it runs (ReportParams): the period, the actors and
    /// offices chosen and the custom parameters, each as a model; GetData writes them back into
    /// the parameters. The period is checked when the report asks for one.
    /// </summary>
    public class ReportParamsModel : ValidableObjectModel
    {
        private readonly ReportParams m_Data;
        private ObservableCollection<Actor> m_Actors;
        private ObservableCollection<InfoBureau> m_InfoBureaux;
        private readonly ObservableCollection<CustomReportParamModel> m_CustomReportParams;

        /// <summary>
        /// With throwException, a custom parameter that no model edits throws; else it is kept as is.
        /// </summary>
        public ReportParamsModel(Context context, ReportParams data, bool throwException = false)
        {
            Context = context;
            m_Data = data ?? new ReportParams();
            m_CustomReportParams = new ObservableCollection<CustomReportParamModel>();
            if (m_Data.CustomParams != null)
            {
                foreach (var param in m_Data.CustomParams)
                {
                    var model = CustomReportParamModel.Create(param, context, throwException);
                    if (model != null)
                        m_CustomReportParams.Add(model);
                }
            }
        }

        public Context Context { get; private set; }

        public ReportBuilderParams BuilderParams
        {
            get { return m_Data.BuilderParams; }
        }

        public int ReportSystemId
        {
            get { return m_Data.SystemId; }
        }

        public DateTime? StartDate
        {
            get { return m_Data.StartDate; }
            set
            {
                if (m_Data.StartDate != value)
                {
                    m_Data.StartDate = value;
                    NotifyPropertyChanged(nameof(StartDate));
                }
            }
        }

        public DateTime? EndDate
        {
            get { return m_Data.EndDate; }
            set
            {
                if (m_Data.EndDate != value)
                {
                    m_Data.EndDate = value;
                    NotifyPropertyChanged(nameof(EndDate));
                }
            }
        }

        /// <summary>
        /// The period is chosen by month (quarter range) and both dates are set.
        /// </summary>
        public bool QuarterRangeIsAvailable
        {
            get { return BuilderParams.HasFlag(ReportBuilderParams.QuarterRange) && StartDate.HasValue && EndDate.HasValue; }
        }

        /// <summary>
        /// The months (number, name in the current culture) the period pickers offer.
        /// </summary>
        public List<KeyValuePair<int, string>> AvailableMonthsName
        {
            get
            {
                var names = CultureInfo.CurrentCulture.DateTimeFormat.MonthNames;
                return Enumerable.Range(1, 12).Select(x => new KeyValuePair<int, string>(x, names[x - 1])).ToList();
            }
        }

        public bool IsMultiBureau
        {
            get { return BTInfoBureau.IsMultiBureau(Context); }
        }

        /// <summary>
        /// The actors chosen, loaded from the parameters' actor ids.
        /// </summary>
        public ObservableCollection<Actor> Actors
        {
            get
            {
                if (m_Actors == null)
                {
                    m_Actors = new ObservableCollection<Actor>();
                    if (m_Data.ActorIds != null && m_Data.ActorIds.Length > 0)
                    {
                        var actors = new ActorCollection(Context);
                        actors.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, m_Data.ActorIds, Criterion.Operators.In), 0, 0);
                        foreach (var actor in actors)
                            m_Actors.Add(actor);
                    }
                }
                return m_Actors;
            }
        }

        /// <summary>
        /// The offices chosen, loaded from the parameters' office ids.
        /// </summary>
        public ObservableCollection<InfoBureau> InfoBureaux
        {
            get
            {
                if (m_InfoBureaux == null)
                {
                    m_InfoBureaux = new ObservableCollection<InfoBureau>();
                    if (m_Data.InfoBureauIds != null && m_Data.InfoBureauIds.Length > 0)
                    {
                        var offices = new InfoBureauCollection(Context);
                        offices.Load(new Criterion(BusinessEntity.InfoBureau, StandardAttributes.Id, m_Data.InfoBureauIds, Criterion.Operators.In), 0, 0);
                        foreach (var office in offices)
                            m_InfoBureaux.Add(office);
                    }
                }
                return m_InfoBureaux;
            }
        }

        public ObservableCollection<CustomReportParamModel> CustomReportParams
        {
            get { return m_CustomReportParams; }
        }

        /// <summary>
        /// The parameters with what was chosen here: actors, offices and custom parameters (those
        /// that no model edits are kept).
        /// </summary>
        public ReportParams GetData()
        {
            if (m_Actors != null)
                m_Data.ActorIds = m_Actors.Select(x => x.Id).ToArray();
            if (m_InfoBureaux != null)
                m_Data.InfoBureauIds = m_InfoBureaux.Select(x => x.Id).ToArray();

            var edited = m_CustomReportParams.Select(x => x.CustomReportParam).ToList();
            var kept = (m_Data.CustomParams ?? new CustomReportParam[0])
                .Where(x => CustomReportParamModel.Create(x, Context) == null && !edited.Any(y => y.Key == x.Key));
            m_Data.CustomParams = kept.Concat(edited).ToArray();
            if (m_Data.CustomParams.Length > 0)
                m_Data.BuilderParams |= ReportBuilderParams.CustomParams;
            return m_Data;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register(nameof(StartDate), ValidateDates);
            ValidationManager.Register(nameof(EndDate), ValidateDates);
        }

        private void ValidateDates(ValidationResult result)
        {
            if ((BuilderParams.HasFlag(ReportBuilderParams.DateRange) || BuilderParams.HasFlag(ReportBuilderParams.QuarterRange))
                && StartDate.HasValue && EndDate.HasValue && StartDate.Value > EndDate.Value)
            {
                result.ErrorMessage = CoreStrings.ErrorStartDateGreaterThanEnd;
            }
        }
    }
}
