/*
 * Contract for turning a JDFieldOption into a string through GetValue.
 */
namespace OBVATO.ValriRio.Fields
{
    public interface IFieldFormatter
    {
        string GetValue( JDFieldOption info );
    }
}
