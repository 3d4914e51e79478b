/*
 * Creates ExternalReportData objects in two ways. One way loads a record from storage by its id.
 * The other way builds the object from attributes that are already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    public class ExternalReportDataCreator : Singleton<ExternalReportDataCreator>, IBusinessObjectCreator<ExternalReportData>
    {
        /// <summary>
        /// The ExternalReportData read by id; null when it cannot be read.
        /// </summary>
        public ExternalReportData Create(int id, Context context)
        {
            ExternalReportData item = new ExternalReportData(id, context);
            // The object is returned only when Load reports Status.Success; otherwise the result
            // is null.
            return item.Load() == Status.Success ? item : null;
        }

        /// <summary>
        /// Does not call Load: the object holds only the attributes that were passed in.
        /// </summary>
        public ExternalReportData Create(JCAttributeCollection attributes, Context context)
        {
            return new ExternalReportData(attributes, context);
        }
    }
}
