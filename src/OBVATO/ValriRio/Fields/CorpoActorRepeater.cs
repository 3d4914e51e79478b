/*
 * Drives a repeated document section over the corpo actors of the loader's current corpo.
 * InitRepeater builds the list once from a "TITLE|FUNCTION" repeat type, filters it by the
 * loader's date range, CorpoDateRef, voting rights and duplicates, and sorts it by display name.
 * Each NextRepeatRecord call pushes the next actor into the loader under CRA, a CRA-<Tag>_ prefix
 * and PER_; after the last one it puts back the loader's earlier selector and reloads CRA. The
 * filter properties must be set before the first InitRepeater call, since later calls reuse the
 * list.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;

namespace OBVATO.ValriRio.Fields
{
    public class CorpoActorRepeater : IFieldRepeater
    {
        /// <summary>
        /// The defaults apply no filtering; CorpoDateRef stays DateTime.MinValue until set.
        /// </summary>
        public CorpoActorRepeater(IFieldLoader loader)
        {
            m_Loader = loader as FieldLoader90;
            m_CorpoTitle = "";
            m_CorpoFunction = "";
            RemoveDuplicate = false;
            ActiveOnly = false;
            ShareholderVoting = 0;
        }

        private int m_currentIndex;
        private FieldLoader90 m_Loader { get; set; }
        private string m_CorpoTitle { get; set; }
        private string m_CorpoFunction { get; set; }
        public bool RemoveDuplicate { get; set; }
        public bool ActiveOnly { get; set; }
        public int ShareholderVoting { get; set; }
        public DateTime CorpoDateRef { get; set; }
        private List<CorpoActor> ResultList;
        private CorpoActorSelector oldSelector;

        public int InitRepeater(string repeatType, string name = "")
        {
            // The list is built only on the first call that has a non-empty repeat type and a
            // loaded corpo; otherwise ResultList is left as it was, and the count is 0 if it was
            // never built.
            if (!string.IsNullOrEmpty(repeatType) && ResultList == null && m_Loader.CorpoRef != null)
            {
                ResultList = new List<CorpoActor>();
                // Exactly two parts split title and function, e.g. "A,B|C" gives title "A,B" and
                // function "C"; "A|B|C" keeps the whole string as the title.
                string[] xTitleFunct = repeatType.Split(new char[] { '|' });
                if (xTitleFunct != null && xTitleFunct.Length == 2)
                {
                    m_CorpoTitle = xTitleFunct[0].ToUpper();
                    m_CorpoFunction = xTitleFunct[1].ToUpper();
                }
                else
                {
                    m_CorpoTitle = repeatType.ToUpper();
                    m_CorpoFunction = "";
                }
                // Only actors whose lifetime touches the loader's corpo date range are considered.
                IEnumerable<CorpoActor> xQuery = BTCorpoActorSelector.GetActors(m_CorpoTitle,
                    m_CorpoFunction, m_Loader.CorpoRef.CorpoActors.Where(x => x.Lifetime.IsTouching(m_Loader.CorpoDateRange, true, true)), m_Loader.Context);

                // ActiveOnly keeps actors whose lifetime includes CorpoDateRef; otherwise any
                // actor started by then stays, and one with no start date always stays.
                if (ActiveOnly)
                {
                    xQuery = xQuery.Where(x => x.Lifetime.Include(CorpoDateRef, true, true));
                }
                else
                {
                    xQuery = xQuery.Where(x => x.Start.GetValueOrDefault(DateTime.MinValue) <= CorpoDateRef);
                }

                // The voting filters only drop shareholders; non-shareholders always pass, and
                // values other than 1 and 2 change nothing.
                if (ShareholderVoting != 0 && !string.IsNullOrEmpty(m_CorpoTitle))
                {
                    if (ShareholderVoting == 1) // les actionnaires avec droit de vote uniquement
                        xQuery = xQuery.Where(x => !BTCorpoActor.IsShareholder(x) || BTCorpoActor.IsShareholderVoting(x, CorpoDateRef));
                    if (ShareholderVoting == 2) // les actionnaires sans droit de vote uniquement
                        xQuery = xQuery.Where(x => !BTCorpoActor.IsShareholder(x) || !BTCorpoActor.IsShareholderVoting(x, CorpoDateRef));
                }

                if (RemoveDuplicate)
                {
                    // Sorting before Distinct decides which entry survives for each ActorId: the
                    // latest end (an open end counts as DateTime.MaxValue), then the earliest
                    // start, then the lowest Id.
                    xQuery = xQuery.OrderByDescending(x => x.End.GetValueOrDefault(DateTime.MaxValue)).ThenBy(x => x.Start.GetValueOrDefault(DateTime.MinValue)).ThenBy(x => x.Id).Distinct(new DelegateEquity<CorpoActor>(
                        delegate (CorpoActor x, CorpoActor y) { return x.ActorId == y.ActorId; },
                        delegate (CorpoActor x) { return x.ActorId; })
                   );
                }

                // This final sort by display name sets the output order; the earlier sort only
                // chose among duplicates.
                ResultList.AddRange(xQuery.OrderBy(x => x.Actor.DisplayName));

                // With no actors CRA is forced to null; otherwise the loader's selector is saved
                // and cleared until the iteration ends.
                if (ResultList.Count == 0)
                {
                    m_Loader.ForceValue("CRA", null);
                }
                else
                {
                    oldSelector = m_Loader.SelectCorpoActor;
                    m_Loader.SelectCorpoActor = null;
                }
            }
            // Every call rewinds to the first record, so the same list can be replayed without
            // rebuilding it.
            m_currentIndex = 0;
            return ResultList?.Count ?? 0;
        }

        public bool NextRepeatRecord(bool isNextField = false)
        {
            bool xResult = false;
            if (ResultList != null)
            {
                if (m_currentIndex < ResultList.Count)
                {
                    CorpoActor xCurrentActor = ResultList[m_currentIndex++];
                    m_Loader.ForceValue("CRA", new object[] { xCurrentActor });
                    // The actor is loaded under its tag prefix, PER is marked loaded, and then the
                    // actor is loaded again under PER_.
                    m_Loader.LoadValueCorpoActor(xCurrentActor, "CRA-" + Tag + "_" );
                    m_Loader.SetLoaded(JDFieldGroup.PER);
                    m_Loader.LoadValueCorpoActor(xCurrentActor, "PER_");
                    xResult = true;
                }
                else
                {
                    // This branch runs on the call after the last record: it restores the saved
                    // selector, reloads CRA and returns false.
                    m_Loader.SelectCorpoActor = oldSelector;
                    m_Loader.ReloadValue("CRA");
                }
            }
            return xResult;
        }

        /// <summary>
        /// Example: title "A" with function "B" gives "A|B"; with no function the tag is just "A".
        /// </summary>
        public string Tag
        {
            get
            {
                string xResult = m_CorpoTitle;
                if (!string.IsNullOrEmpty(m_CorpoFunction))
                {
                    xResult += "|" + m_CorpoFunction;
                }
                return xResult;
            }
        }

        /// <summary>
        /// Returns one entry per listed actor, each with a single group naming CRA, CRA-&lt;Tag&gt;
        /// and PER plus the actor's class and id; the list is empty before the actors have been
        /// gathered.
        /// </summary>
        public IEnumerable<FusionRepeaterData> GetRepeaterData()
        {
            List<FusionRepeaterData> result = new List<FusionRepeaterData>();
            if (ResultList != null)
            {
                foreach (var item in ResultList)
                {
                    FusionRepeaterData x = new FusionRepeaterData() { DataGroups = new List<FusionRepeaterGroup>() };
                    x.DataGroups.Add(new FusionRepeaterGroup()
                    {
                        GroupCode = new string[] { "CRA", "CRA-" + Tag, "PER" },
                        ObjectClassId = item.ClassId,
                        ObjectId = item.Id
                    });
                    result.Add(x);
                }
            }
            return result;
        }


    }
}
