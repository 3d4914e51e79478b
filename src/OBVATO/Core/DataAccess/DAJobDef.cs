/*
 * Converts job definition fields between their database form and typed values. State and Status
 * are stored as integers and JobVersion as a string. ToAttribute reads database values into
 * JobState, Status and Version. FromAttribute writes them back, and other attributes go to the
 * base.
 */
using System;
using System.Data.Common;

using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    internal class DAJobDef : DataAccessBase
    {
        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.MultiEntities.DataAccess.DAJob");
                return m_logger;
            }
        }

        public DAJobDef(DbStorage storage) : base(ServicesEntities.JobDef, storage) { }

        public override object ToAttribute(Enum attribute, object value)
        {
            // Each branch casts the raw database value. The version text is parsed into a Version
            // through the ToVersion extension.
            if (attribute.Equals(JobDefAttributes.State))
                return value.CastTo<JobState>();
            else if (attribute.Equals(JobDefAttributes.Status))
                return value.CastTo<Status>();
            else if (attribute.Equals(JobDefAttributes.JobVersion))
                return value.CastTo<String>().ToVersion(false, true);
            else
                return base.ToAttribute(attribute, value);
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            // State can also arrive as an array, and each element is then cast to int. For
            // example, an array of two states becomes an int[2] in the same order. For JobVersion,
            // a null value is written as DBNull.Value so the column is stored as SQL NULL.
            if (attribute.Equals(JobDefAttributes.State))
                if (value is Array)
                {
                    Array arr = value as Array;
                    int[] states = new int[arr.Length];
                    for (int iState = 0; iState < states.Length; iState++)
                    {
                        states[iState] = arr.GetValue(iState).CastTo<Int32>();
                    }

                    return states;
                }
                else
                    return value.CastTo<Int32>();
            else if (attribute.Equals(JobDefAttributes.Status))
                return value.CastTo<Int32>();
            else if (attribute.Equals(JobDefAttributes.JobVersion))
                if (value != null)
                    return VersionExtension.ToString(value.CastTo<Version>(), false);
                else
                    return DBNull.Value;
            else
                return base.FromAttribute(attribute, value);
        }
    }
}
