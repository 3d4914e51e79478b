/*
 * Acts as a singleton registry that maps job type strings to functions building a Job from a
 * JobDef. Register stores or replaces the function for a type. Create looks a type up, and for
 * unknown types it logs an error and returns null.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core
{
    public class JobFactories : Singleton<JobFactories>
    {
        private Dictionary<string, Func<JobDef, Job>> m_Creators;
        private Logger m_logger;

        private JobFactories()
        {
            m_Creators = new Dictionary<string, Func<JobDef, Job>>();
        }

        public Job Create(JobDef jobDef)
        {
            using (var logger = LoggerHelper.CreateMethodLogger(Log, nameof(Create)))
            {
                if (!m_Creators.ContainsKey(jobDef.Type))
                {
                    logger.Error("{0} is an unknown job type!", jobDef.Type);
                    return null;
                }
            }

            // The type is checked here and then again by the overload it delegates to.
            return Create(jobDef.Type, jobDef);
        }

        /// <summary>
        /// When only a type is given, jobDef defaults to null and the creator receives null.
        /// </summary>
        public Job Create(string jobType, JobDef jobDef = null)
        {
            using (var logger = LoggerHelper.CreateMethodLogger(Log, nameof(Create)))
            {
                if (!m_Creators.ContainsKey(jobType))
                {
                    logger.Error("{0} is an unknown job type!", jobType);
                    return null;
                }
            }

            return m_Creators[jobType](jobDef);
        }

        public void Register(string jobType, Func<JobDef, Job> factory)
        {
            // The indexer overwrites any previous entry, so the last registration for a type wins.
            m_Creators[jobType] = factory;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("JobFactories");
                }

                return m_logger;
            }
        }
    }
}
