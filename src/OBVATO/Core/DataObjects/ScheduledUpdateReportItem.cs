/*
 * A read-only report row built from an attribute collection that the caller has already filled. It
 * exposes per-batch keys and long counters for scheduled, done and failed updates. Each getter
 * reads and casts its attribute on every access, so nothing is cached and there are no setters.
 */
using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class ScheduledUpdateReportItem : BaseReportItem
    {

        #region Constructor
        /// <summary>
        /// All values come from this attribute collection; the object never loads or changes them
        /// itself.
        /// </summary>
        public ScheduledUpdateReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }
        #endregion Constructor

        #region Properties

        public string BatchKey
        {
            get
            {
                return Attributes[ScheduledUpdateReportAttributes.BatchKey].CastTo<string>();
            }
        }

        public string DestAppEnvKey
        {
            get
            {
                return Attributes[ScheduledUpdateReportAttributes.DestAppEnvKey].CastTo<string>();
            }
        }

        public string DependencyBatchKey
        {
            get
            {
                return Attributes[ScheduledUpdateReportAttributes.DependencyBatchKey].CastTo<string>();
            }
        }

        /// <summary>
        /// The counters are long values, cast from whatever type the attribute holds.
        /// </summary>
        public long NumScheduled
        {
            get
            {
                return Attributes[ScheduledUpdateReportAttributes.NumScheduled].CastTo<long>();
            }
        }

        public long NumDone
        {
            get
            {
                return Attributes[ScheduledUpdateReportAttributes.NumDone].CastTo<long>();
            }
        }

        public long NumFailed
        {
            get
            {
                return Attributes[ScheduledUpdateReportAttributes.NumFailed].CastTo<long>();
            }
        }

        #endregion Properties
    }
}
