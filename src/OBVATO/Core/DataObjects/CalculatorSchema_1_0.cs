using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.0 of the "calculator" schema: the interest rates (calculator.interest_rate) that
    /// the account statements read. Its table and script come from DACalculatorSchema_1_0; its
    /// trigger uses the base schema's base.set_modified_on.
    /// </summary>
    public sealed class CalculatorSchema_1_0 : Schema
    {
        public CalculatorSchema_1_0()
            : base(DACalculatorSchema_1_0.c_name)
        {
            AddDependency("BaseSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACalculatorSchema_1_0(storage);
        }
    }
}
