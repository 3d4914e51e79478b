/*
 * Represents an external report record whose values live in the inherited attribute collection,
 * keyed by ExternalReportDataAttributes. The properties read those attributes through CastTo and
 * write them through the base class setters. Saving and loading go through the
 * DAExternalReportData instance built over the context's storage. The logger is created lazily.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    public class ExternalReportData: BusinessObject
    {
        private Logger m_logger;

        /// <summary>
        /// Chains to the id constructor with an internal id of 0.
        /// </summary>
        public ExternalReportData(Context context = null) : this(0, context)
        {
        }
        public ExternalReportData(int internalId, Context context = null)
            : base(internalId, context)
        {
        }
        public ExternalReportData(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {
        }
        private Logger Log
        {
            get
            {
                // The logger is created on first access and then reused by the same instance.
                if (this.m_logger == null)
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.ExternalReportData");
                return this.m_logger;
            }
        }
        /// <summary>
        /// Each call builds a new data-access object over the current context's storage.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            // return a concrete data implementation class
            return new DAExternalReportData(this.Context.Storage);
        }
        protected override void Initialize()
        {
            base.Initialize();
        }

        public int ReportTemplateId
        {
            get
            {
                return this.Attributes[ExternalReportDataAttributes.ReportTemplateId].CastTo<int>();
            }
            set
            {
                // The integer template id uses SetAttribute, while the two string properties below
                // use SetNullableAttribute.
                this.SetAttribute(ExternalReportDataAttributes.ReportTemplateId, value);
            }


        }
        public string ReportData
        {
            get
            {
                return this.Attributes[ExternalReportDataAttributes.ReportData].CastTo<string>();
            }
            set
            {
                // Written with SetNullableAttribute, as UserFilter is.
                this.SetNullableAttribute(ExternalReportDataAttributes.ReportData, value);
            }


        }
        public string UserFilter
        {
            get
            {
                return this.Attributes[ExternalReportDataAttributes.UserFilter].CastTo<string>();
            }
            set
            {
                this.SetNullableAttribute(ExternalReportDataAttributes.UserFilter, value);
            }


        }
    }
}
