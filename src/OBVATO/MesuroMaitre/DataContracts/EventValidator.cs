/*
 * Checks a posted BenchmarkEvent by walking event, offices, matters, invoices with their
 * activities, then payments and radiations. Each level has an IsValid overload that stops at the
 * first failing item and stores one message in m_ErrorMessage. The static IsValid builds a
 * validator, runs the walk and hands that message back. An event with no offices fails, but null
 * or empty lists below the office level pass. Invoices and transactions must share the event
 * Date's year and month.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.MesuroMaitre.DataContracts
{
    public class EventValidator
    {
        private BenchmarkEvent m_MesuroMaitreEvent;
        private string m_ErrorMessage;
        /// <summary>
        /// Number of years of data kept; zero or less turns the age check off.
        /// </summary>
        private int m_DiscardDataOlderThan;

        public EventValidator(BenchmarkEvent mesuroMaitreEvent, int discardDataOlderThan)
        {
            m_MesuroMaitreEvent = mesuroMaitreEvent;
            m_DiscardDataOlderThan = discardDataOlderThan;
        }

        /// <summary>
        /// Returns true when the event passes or is old enough to be discarded; errorMessage holds
        /// the first problem found, or null when none was recorded.
        /// </summary>
        public static bool IsValid(BenchmarkEvent mesuroMaitreEvent, int discardDataOlderThan, out string errorMessage)
        {
            EventValidator oEventValidator = new EventValidator(mesuroMaitreEvent, discardDataOlderThan);
            bool bResult = oEventValidator.IsValid();
            errorMessage = oEventValidator.m_ErrorMessage;
            return bResult;
        }

        private bool IsValid()
        {
            if (string.IsNullOrWhiteSpace(m_MesuroMaitreEvent.AppID))
            {
                m_ErrorMessage = "Application ID is not defined.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(m_MesuroMaitreEvent.LawFirmID))
            {
                m_ErrorMessage = "Law firm ID is not defined.";
                return false;
            }

            // Example: with 2 and a current year of 2024, an event from 2021 gives 2021 < 2022 and
            // returns true without checking offices, while a 2022 event is fully validated.
            if (m_DiscardDataOlderThan > 0)
            {
                if (m_MesuroMaitreEvent.Date.Year < DateTime.Now.Year - m_DiscardDataOlderThan)
                {
                    // Return true as data is just out of the retention that we want to keep. We need to discard it because we don't keep data that is more older.
                    return true;
                }
            }

            return IsValid(m_MesuroMaitreEvent.Offices);
        }

        /// <summary>
        /// Unlike the lower levels, an event must carry at least one office.
        /// </summary>
        private bool IsValid(List<BenchmarkOffice> offices)
        {
            if (null == offices || offices.Count == 0)
            {
                m_ErrorMessage = "No office defined.";
                return false;
            }

            // One set for the whole event, so a repeated office ID anywhere in the list is caught;
            // the default comparer is case-sensitive, so IDs differing only in case both pass.
            HashSet<string> oIDs = new HashSet<string>();
            foreach (var office in offices)
            {
                if (!IsValid(office, oIDs))
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsValid(BenchmarkOffice office, HashSet<string> ids)
        {
            if (null == office)
            {
                m_ErrorMessage = "office is not defined.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(office.ID))
            {
                m_ErrorMessage = "office id is not defined.";
                return false;
            }

            if (!ids.Add(office.ID))
            {
                m_ErrorMessage = "There is duplicated office IDs int the posted data.";
                return false;
            }

            // Matters are checked only after the office ID has been accepted and recorded.
            return IsValid(office.Matters);
        }

        private bool IsValid(List<BenchmarkMatter> matters)
        {
            if (null == matters || matters.Count == 0)
            {
                // Lawyers that have no activity are sent from the app.
                return true;
            }

            foreach (var matter in matters)
            {
                if (!IsValid(matter))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks run as ID, ERDId, invoices, payments, radiations, so the message reported belongs
        /// to the first failure in that order.
        /// </summary>
        private bool IsValid(BenchmarkMatter matter)
        {
            if (string.IsNullOrWhiteSpace(matter.ID))
            {
                m_ErrorMessage = "A matter has no id";
                return false;
            }

            if (string.IsNullOrWhiteSpace(matter.ERDId))
            {
                m_ErrorMessage = $"Matter id {matter.ID} has no employee responsible of the matter id";
                return false;
            }

            if (!IsValid(matter.Invoices))
            {
                return false;
            }

            if (!IsValid(matter.Payments))
            {
                return false;
            }

            return IsValid(matter.Radiations);
        }

        /// <summary>
        /// Null or empty invoice lists pass; otherwise invoices are checked in order until one
        /// fails.
        /// </summary>
        private bool IsValid(List<BenchmarkInvoice> invoices)
        {
            if (null == invoices || invoices.Count == 0)
            {
                return true;
            }

            foreach (var invoice in invoices)
            {
                if (!IsValid(invoice))
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsValid(BenchmarkInvoice invoice)
        {
            if (string.IsNullOrWhiteSpace(invoice.ID))
            {
                m_ErrorMessage = "An invoice has no id";
                return false;
            }

            // Only year and month are compared, so any day passes: for an event dated 15 March, an
            // invoice dated 31 March passes and one dated 1 April fails.
            if (invoice.Date.Year != m_MesuroMaitreEvent.Date.Year || invoice.Date.Month != m_MesuroMaitreEvent.Date.Month)
            {
                m_ErrorMessage = $"Invoice id {invoice.ID} is not in the period of the data sent. {invoice.Date} ";
                return false;
            }

            return IsValid(invoice.Activities);
        }

        private bool IsValid(List<BenchmarkActivity> activities)
        {
            if (null == activities || activities.Count == 0)
            {
                return true;
            }

            foreach (var activity in activities)
            {
                if (!IsValid(activity))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A missing code gets its own message first. Otherwise the code is upper-cased before the
        /// lookup, so a value such as "jf" matches JF.
        /// </summary>
        private bool IsValid(BenchmarkActivity activity)
        {
            if (string.IsNullOrWhiteSpace(activity.Code))
            {
                m_ErrorMessage = $"Acitivity code is required and must be one of the following codes: {string.Join(",", ActivityCodes.GetAllCodes())}";
                return false;
            }

            if(string.IsNullOrWhiteSpace(activity.Code) || !ActivityCodes.GetAllCodes().Contains(activity.Code.ToUpper()))
            {
                m_ErrorMessage = $"{activity.Code} is not known activity code. You must specify an activity code among the following codes: {string.Join(",",ActivityCodes.GetAllCodes())}";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shared by payments and radiations; null or empty lists pass.
        /// </summary>
        private bool IsValid(List<BenchmarkTransaction> transactions)
        {
            if (null == transactions || transactions.Count == 0)
            {
                return true;
            }

            foreach (var transaction in transactions)
            {
                if (!IsValid(transaction))
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsValid(BenchmarkTransaction transaction)
        {
            if (string.IsNullOrWhiteSpace(transaction.ID))
            {
                m_ErrorMessage = "A transaction has no id";
                return false;
            }

            // Same year-and-month rule as invoices, applied to every payment and radiation.
            if (transaction.Date.Year != m_MesuroMaitreEvent.Date.Year || transaction.Date.Month != m_MesuroMaitreEvent.Date.Month)
            {
                m_ErrorMessage = $"The transaction id {transaction.ID} is not in the period of the data sent. {transaction.Date} ";
                return false;
            }

            return true;
        }
    }
}
