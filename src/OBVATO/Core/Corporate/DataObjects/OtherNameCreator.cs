using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class OtherNameCreator : Singleton<OtherNameCreator>, IBusinessObjectCreator<OtherName>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public OtherName Create(int id, Context context)
        {
            OtherName item = new OtherName(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public OtherName Create(JCAttributeCollection attributes, Context context)
        {
            return new OtherName(attributes, context);
        }
    }
}
