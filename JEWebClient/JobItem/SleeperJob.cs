/*
 * Test job that blocks its thread for a set number of seconds, raising notifications on state
 * changes and never splitting into sub-jobs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using OBVATO.AuthenticationApi.Client;
using AlvoBex.Client;
using OBVATO.Utilities;

namespace JEWebClient.JobItem
{
    public class SleeperJob : JCBaseModel, IJobItem
    {
        private int m_RunningTime;
        private JobState m_CurrentState;


        public SleeperJob(int? runningTime = null)
        {
            // The ?? binds looser than +, so with no argument the time is 5 plus the current
            // second modulo 8, giving 5 to 12 seconds; at second 43, 43 % 8 is 3, so the job
            // sleeps 8 s.
            m_RunningTime = runningTime ?? 5 + DateTime.Now.Second % 8;
        }

        #region Propriétés

        public JobState State
        {
            get
            {
                return m_CurrentState;
            }

            set
            {
                if (m_CurrentState != value)
                {
                    m_CurrentState = value;
                    NotifyPropertyChanged("State");
                }
            }
        }
        public string Name
        {
            get
            {
                return "Sleep : " +  m_RunningTime.ToString() + "s.";
            }
        }

        public string ResultInfo
        {
            get;set;
        }
        
        #endregion

        public void Execute()
        {
            Thread.Sleep(m_RunningTime * 1000);
        }

        public IEnumerable<IJobItem> MultiJobs
        {
            get
            {
                return null;
            }
        }

    }
}
