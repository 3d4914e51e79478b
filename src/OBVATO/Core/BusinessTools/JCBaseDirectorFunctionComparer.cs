/*
 * Orders LocalizableString values for board and officer functions. It uses fixed rank tables keyed
 * on SystemId, and chooses the table by whether the first argument's Value appears in the
 * "board_position" string list, which is loaded once in the constructor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
    public class JCBaseDirectorFunctionComparer
    {
        private LocalizableStringList m_DirectorList;
        private Context m_Context;

        public JCBaseDirectorFunctionComparer(Context context)
        {
            m_Context = context;
            m_DirectorList = Singleton<LocalizableStringManager>.Instance.GetStringList("board_position", context);
        }
        
        /// <summary>
        /// Only x decides which table is used, so y is ranked by the table chosen for x. A null x
        /// or a value outside the director list falls back to the officer table.
        /// </summary>
        public int Compare(LocalizableString x, LocalizableString y)
        {
            if (x != null && m_DirectorList.Any(z=>z.Value == x.Value))
            {
                return Comparer.Default.Compare(GetDirectorOrder(x), GetDirectorOrder(y));
            }
            else
            {
                return Comparer.Default.Compare(GetOfficerOrder(x), GetOfficerOrder(y));
            }            
        }

        /// <summary>
        /// Ranks SystemId 0 to 6 by the SystemId itself; null or any other id gets -1 and sorts
        /// before all of them.
        /// </summary>
        private int GetDirectorOrder(LocalizableString LocString)
        {
            if (LocString != null)
            {
                if (LocString.SystemId == 5)
                {
                    return 5;
                }
                else if (LocString.SystemId == 0)
                {
                    return 0;
                }
                else if (LocString.SystemId == 2)
                {
                    return 2;
                }
                else if (LocString.SystemId == 4)
                {
                    return 4;
                }
                else if (LocString.SystemId == 3)
                {
                    return 3;
                }
                else if (LocString.SystemId == 1)
                {
                    return 1;
                }
                else if (LocString.SystemId == 6)
                {
                    return 6;
                }

            }
            return -1;

        }

        /// <summary>
        /// Reorders ids 0, 3, 2, 1 to ranks 0, 1, 2, 3, so 3 sorts right after 0; null or any other
        /// id gets -1.
        /// </summary>
        private int GetOfficerOrder(LocalizableString LocString)
        {
            if (LocString != null)
            {
                if (LocString.SystemId == 0)
                {
                    return 0;
                }
                else if (LocString.SystemId == 3)
                {
                    return 1;
                }
                else if (LocString.SystemId == 2)
                {
                    return 2;
                }
                else if (LocString.SystemId == 1)
                {
                    return 3;
                }
            }
            return -1;
        }
    }
}
