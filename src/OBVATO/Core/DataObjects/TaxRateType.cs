using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// How a tax rate computes its tax; stored, so the values stay fixed (1 fixed, 2 variable as
    /// the sample data creates them).
    /// </summary>
    public enum TaxRateType
    {
        /// <summary>A fixed amount, whatever the taxed amount.</summary>
        Fixed = 1,
        /// <summary>A percentage of the taxed amount.</summary>
        Variable = 2,
        /// <summary>A percentage of the taxed amount plus another tax on it.</summary>
        Compound = 3,
    }
}
