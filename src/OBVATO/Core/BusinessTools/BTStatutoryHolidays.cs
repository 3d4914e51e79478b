using OBVATO.Classes;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.Storage;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Looks up holiday calendars by system id and picks the product's default calendar.
    /// </summary>
    public static class BTStatutoryHolidays
    {
        /// <summary>
        /// Get StatutoryHolidays with its system id
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="context">context</param>
        /// <returns>found block, null otherwize</returns>
        public static StatutoryHolidays GetBySystemId(int id, Context context)
        {
            var list = new StatutoryHolidaysCollection(context);
            var status = list.Load(new Criterion(EventEntity.StatutoryHolidays, StatutoryHolidaysAttributes.SystemId, id, Criterion.Operators.Equal));

            // Null is returned when the load fails or when the id matches zero rows or more than
            // one.
            return status == Status.Success ? list.Count == 1 ? list[0] : null : null;
        }

        /// <summary>
        /// Gets the default statutory holiday file for the product.
        /// </summary>
        /// <param name="context">context</param>
        /// <returns>the statutory holiday file</returns>
        public static StatutoryHolidays GetDefaultStatutoryHolidays(Context context)
        {
            // This applies the same product rule as
            // BTTimetableTemplate.GetDefaultStatutoryHolidays, but returns null instead of an
            // unloaded object.
            if (Singleton<ProductID>.Instance.ID() == ProductID.Product.JCBeta)
            {
                return BTStatutoryHolidays.GetBySystemId(StatutoryHolidaysSystemId.Quebec, context);
            }
            else
            {
                return BTStatutoryHolidays.GetBySystemId(StatutoryHolidaysSystemId.QuebecNonJuridicalDays, context);
            }
        }
    }
}
