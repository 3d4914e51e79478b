/*
 * Abstract base that requires each matter type to render itself as note text.
 */
namespace OBVATO.Core.MetaData
{
    public abstract class MatterTypeBaseMetaData : BaseMetaData
    {
        public abstract string ToNote();
    }
}
