/*
 * An object that validates itself and exposes its validation manager.
 */
namespace OBVATO.Core.DataObjects
{
    public interface IValidationManager
    {
        bool IsValid();

        ValidationManager ValidationManager { get; }
    }
}
