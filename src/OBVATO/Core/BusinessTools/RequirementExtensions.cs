using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Preconditions the business tools check on their parameters before they query: a missing
    /// (or, where asked, default) value throws an ArgumentException naming the parameter.
    /// </summary>
    public static class RequirementExtensions
    {
        /// <summary>
        /// The value is given: not null and, when <paramref name="rejectDefault"/> is true, not its
        /// type's default either (an id of 0 is no id).
        /// </summary>
        public static void RequiresDefined<T>(this T value, bool rejectDefault, string variableName)
        {
            if (value == null)
                throw new ArgumentNullException(variableName);
            if (rejectDefault && value.Equals(default(T)))
                throw new ArgumentException("The value must be defined.", variableName);
        }

        public static void RequiresDefined<T>(this T value, string variableName)
        {
            RequiresDefined(value, true, variableName);
        }

        /// <summary>
        /// The reference is assigned (not null).
        /// </summary>
        public static void RequiresAssigned(this object value, string variableName = null)
        {
            if (value == null)
                throw new ArgumentNullException(variableName);
        }

        /// <summary>
        /// The business object is assigned and loaded from the storage (not a new, unsaved one).
        /// </summary>
        public static void RequiresComplete(this BusinessObject value, string variableName = null)
        {
            RequiresAssigned(value, variableName);
            if (value.IsNew)
                throw new ArgumentException("The object must be loaded.", variableName);
        }
    }
}
