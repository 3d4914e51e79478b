using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An activity definition the program creates for a new firm: its code, its description in
    /// French and English, and what else to set on it.
    /// </summary>
    public class DefaultActivityDef
    {
        public DefaultActivityDef(string code, string descFR, string descEN, Action<ActivityDefinition> setPropsFunc = null)
        {
            Code = code;
            DescFR = descFR;
            DescEN = descEN;
            SetPropsFunc = setPropsFunc;
        }

        /// <summary>
        /// A definition that exists already (found by its code): only what setPropsFunc sets is
        /// changed.
        /// </summary>
        public DefaultActivityDef(string code, Action<ActivityDefinition> setPropsFunc)
            : this(code, null, null, setPropsFunc)
        {
        }

        public string Code { get; private set; }

        public string DescFR { get; private set; }

        public string DescEN { get; private set; }

        public Action<ActivityDefinition> SetPropsFunc { get; private set; }
    }
}
