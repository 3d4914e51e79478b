/*
 * Loads intervenor role ids from a text file that holds one role name per line, resolving each
 * name through BTClassification in the IntervenorRole classification system. GetRoleIds places the
 * caller's Context in m_Context only for the duration of the base Refresh call, because DoRefresh
 * needs it to resolve names, and then clears it. The resolved ids replace the stored list only
 * when the whole file is read without an exception.
 */
using System;
using System.Collections.Generic;

using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Events;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Core.BusinessTools;
using System.IO;

namespace OBVATO.Core
{
    public class IntervenorRoleIds : RefreshableObject
    {
        private Context m_Context;
        private Logger m_logger;
        private List<int> m_IntervenorRolesToNotify = new List<int>();

        public IntervenorRoleIds(string fileName)
            : base(fileName)
        {
        }

        public IEnumerable<int> GetRoleIds(Context context)
        {
            // Returns null when the refresh fails, rather than the previous list.
            if (Refresh(context) == false)
                return null;

            // The internal list itself is returned, so it reflects later refreshes.
            return m_IntervenorRolesToNotify;
        }

        protected override bool DoRefresh()
        {
            // Without a context the names cannot be resolved, so the refresh fails and the list is
            // left unchanged.
            bool ret = Preconditions.Create().Requires(m_Context != null,
                     "m_Context is not defined!").CheckNoThrowException();
            if (ret == false)
            {
                Log.Error("Preconditions check failed!");
                return false;
            }

            try
            {
                if (File.Exists(FileName) == false)
                {
                    Log.Error("{0} does not exists!", FileName);
                    // A missing file empties the list as well as failing.
                    m_IntervenorRolesToNotify.Clear();
                    return false;
                }

                string[] splits = File.ReadAllLines(FileName);

                List<int> notifyToRoleIds = new List<int>();
                foreach (string item in splits)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    {
                        continue;
                    }

                    ClassificationItem role = BTClassification.GetClassificationItemByName(item, Classes.ClassificationSystemIds.IntervenorRole, m_Context, true);
                    if (role == null)
                    {
                        // Unknown names are logged and skipped; the remaining names still count.
                        Log.Error("{0} is not a knowm intervenor role (check file: {1})", item, FileName);
                        continue;
                    }

                    notifyToRoleIds.Add(role.Id);
                }

                // An empty result is logged but still counts as success, leaving an empty list.
                if (notifyToRoleIds.Count == 0)
                {
                    Log.Error("No intervenor roles defined in {0}.", FileName);
                }

                // The ids are built in a separate list first, so an exception part-way through
                // leaves the previous ids intact.
                m_IntervenorRolesToNotify.Clear();
                m_IntervenorRolesToNotify.AddRange(notifyToRoleIds);

                ret = true;
            }
            catch (Exception ex)
            {
                ret = false;
                Log.Error(ex);
            }

            return ret;
        }

        private bool Refresh(Context context)
        {
            m_Context = context;
            bool ret = Refresh();
            // Cleared afterwards so the Context is held only during the refresh.
            m_Context = null;
            return ret;
        }

        private Logger Log
        {
            get
            {
                return m_logger ?? (m_logger = Logger.GetLogger("IntervenorRoleIds"));
            }
        }
    }
}
