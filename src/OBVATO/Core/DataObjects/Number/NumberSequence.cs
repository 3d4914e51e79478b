/*
 * Defines three internal number-format classes that share an abstract base. The base holds an
 * Order and an abstract LinkCode property, which each subclass overrides as a plain auto-property.
 * Each subclass then adds its own data: an Index, a Width with a Discriminator, or a Width alone.
 * All of them carry only properties and no behavior.
 */
namespace OBVATO.Core.DataObjects.Number
{
    #region NumberParameterFormat
    internal class NumberParameterFormat : FormatNextNumberBase
    {
        internal int Index { get; set; }
        internal override string LinkCode { get; set; }
    }
    #endregion 

    #region NumberSequenceFormat
    internal class NumberSequenceFormat : FormatNextNumberBase
    {
        internal int Width { get; set; }
        internal string Discriminator { get; set; }
        internal override string LinkCode { get; set; }
    }
    #endregion

    #region NumberOtherFormat 
    internal class NumberOtherFormat : FormatNextNumberBase
    {
        internal int Width { get; set; }
        internal override string LinkCode { get; set; } 
    }
    #endregion

    #region FormatNextNumberBase
    internal abstract class FormatNextNumberBase {
        internal int Order { get; set; }
        internal abstract string LinkCode { get; set; }
    } 
    #endregion
}
