/*
 * Contract of objects that register themselves when Register is called.
 */
namespace OBVATO.Core.DataObjects
{
    public interface IRegister
    {
        void Register();
    }
}
