using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A system activity definition to create or update: its system id and what to set on it.
    /// </summary>
    public class SystemActivityDef
    {
        public SystemActivityDef(int systemId, Action<ActivityDefinition> setPropsFunc)
        {
            SystemId = systemId;
            SetPropsFunc = setPropsFunc;
        }

        public int SystemId { get; private set; }

        /// <summary>
        /// Sets the values of the definition before it is saved (none: the defaults).
        /// </summary>
        public Action<ActivityDefinition> SetPropsFunc { get; private set; }
    }
}
