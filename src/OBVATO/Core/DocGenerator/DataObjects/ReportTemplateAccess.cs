/*
 * Business object that ties a report template to usage and visibility rules. It stores an object
 * id, an object class id, an optional user id and a visibility flag in the inherited attribute
 * collection, keyed by ReportTemplateAccessAttributes. Persistence goes through
 * DAReportTemplateAccess over the context's storage. Initialize, FinishLoad and DoSave only
 * delegate to the base class.
 */
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// Décrit la relation entre un modèle de rapport et les règles d'utilisation/visibilité.
    /// </summary>
    public class ReportTemplateAccess : OBVATO.Core.DataObjects.BusinessObject
    {
        private Logger m_logger = null;

        /// <summary>
        /// Chains to the id-based constructor, passing 0 as the internal id.
        /// </summary>
        public ReportTemplateAccess(OBVATO.Core.DataObjects.Context context = null)
            : this(0, context)
        {
        }

        public ReportTemplateAccess(int internalId, OBVATO.Core.DataObjects.Context context = null)
            : base(internalId, context)
        {
        }

        public ReportTemplateAccess(OBVATO.Core.DataAccess.JCAttributeCollection attributes, OBVATO.Core.DataObjects.Context context = null)
            : base(attributes, context)
        {
        }

        private Logger Log
        {
            get
            {
                // Created on first use and then reused from m_logger.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.ReportTemplateAccess");
                return m_logger;
            }
        }

        internal override DataAccessBase GetDAInstance()
        {
            // A new data-access object is built on each call, using this object's Context storage.
            return new OBVATO.Core.DocGenerator.DataAccess.DAReportTemplateAccess(this.Context.Storage);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        internal override void FinishLoad()
        {
            base.FinishLoad();
        }

        // ObjectId

        public int ObjectId
        {
            get { return Attributes[ReportTemplateAccessAttributes.ObjectId].CastTo<int>(); }
            set { SetAttribute(ReportTemplateAccessAttributes.ObjectId, value, "ObjectId"); }
        }

        // ObjectClassId

        public int ObjectClassId
        {
            get { return Attributes[ReportTemplateAccessAttributes.ObjectClassId].CastTo<int>(); }
            set { SetAttribute(ReportTemplateAccessAttributes.ObjectClassId, value, "ObjectClassId"); }
        }

        // UserId

        public int? UserId
        {
            // The value is null when no user is set, because the getter casts to int? rather than
            // int.
            get { return Attributes[ReportTemplateAccessAttributes.UserId].CastTo<int?>(); }
            // Written through SetNullableAttribute so that a null user id can be stored.
            set { SetNullableAttribute(ReportTemplateAccessAttributes.UserId, value, "UserId"); }
        }

        // IsVisible

        public bool IsVisible
        {
            get { return Attributes[ReportTemplateAccessAttributes.IsVisible].CastTo<bool>(); }
            // The setter uses SetNullableAttribute even though the property is a plain bool, and
            // the getter converts with CastTo<bool>.
            set { SetNullableAttribute(ReportTemplateAccessAttributes.IsVisible, value, "IsVisible"); }
        }

        public override OBVATO.Core.DataObjects.Status DoSave()
        {
            return base.DoSave();
        }
    }
}
