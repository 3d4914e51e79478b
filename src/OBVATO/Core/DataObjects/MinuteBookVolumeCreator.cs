/*
 * Creates MinuteBookVolume objects in two ways: by id, read from storage at once, or from
 * attribute values already at hand, with no read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class MinuteBookVolumeCreator : Singleton<MinuteBookVolumeCreator>, IBusinessObjectCreator<MinuteBookVolume>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public MinuteBookVolume Create(int id, Context context)
        {
            MinuteBookVolume item = new MinuteBookVolume(id, context);
            // Any load status other than Success gives null, so callers of the id overload must
            // check for null.
            return item.Load() == Status.Success ? item : null;
        }

        public MinuteBookVolume Create(JCAttributeCollection attributes, Context context)
        {
            return new MinuteBookVolume(attributes, context);
        }
    }
}
