using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an interest rate of the calculator: one row of its table per object.
    /// </summary>
    internal class DAInterestRate : DataAccessBase
    {
        public DAInterestRate(DbStorage storage)
            : base(CalculatorEntities.InterestRate, storage)
        {
        }
    }
}
