using System;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Shorthands for the usual conditions on a column of an entity.
    /// </summary>
    public static class CriteriaOperators
    {
        /// <summary>
        /// The column equals the value.
        /// </summary>
        public static Criterion Equal(Enum entity, Enum attribute, object value)
        {
            return new Criterion(entity, attribute, value, Criterion.Operators.Equal);
        }

        /// <summary>
        /// The column is one of the values (an array or list of them).
        /// </summary>
        public static Criterion In(Enum entity, Enum attribute, object values)
        {
            return new Criterion(entity, attribute, values, Criterion.Operators.In);
        }
    }
}
