/*
 * Holds ExternalReportData rows either as a standalone list or as children of a parent object,
 * such as a report template. Items are made through the shared ExternalReportDataCreator and
 * persisted through a DAExternalReportData on the context's storage. InitializeInstance adds
 * nothing to new items.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// Data rows that external sources stored for a report template.
    /// </summary>
    public class ExternalReportDataCollection : BusinessObjectCollection<ExternalReportData>
    {
        public ExternalReportDataCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// parentIdAttribute is the column that ties each row to its parent. Like
        /// assignParentTracker, it is passed straight to the base class.
        /// </summary>
        public ExternalReportDataCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ExternalReportData> InstanceCreator
        {
            get { return Singleton<ExternalReportDataCreator>.Instance; }
        }

        protected override void InitializeInstance(ExternalReportData instance)
        {
        }

        /// <summary>
        /// A new DAExternalReportData is built on every call, using the storage of this
        /// collection's Context.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAExternalReportData(Context.Storage);
        }
    }
}
