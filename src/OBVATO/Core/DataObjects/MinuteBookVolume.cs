using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A volume of the minute book of a matter, for a period: the document generated for it, and
    /// whether it must be generated again.
    /// </summary>
    public class MinuteBookVolume : LifetimeBusinessObject
    {
        public MinuteBookVolume(Context context = null) : base(context)
        {
        }

        public MinuteBookVolume(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public MinuteBookVolume(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAMinuteBookVolume(Context.Storage);
        }

        public override string ToString()
        {
            return VolumeName ?? string.Empty;
        }

        public int MatterId
        {
            get { return Convert.ToInt32(Attributes[MinuteBookVolumeAttributes.MatterId]); }
            set { SetAttribute(MinuteBookVolumeAttributes.MatterId, value); }
        }

        /// <summary>
        /// The document of the volume (0 before its first generation).
        /// </summary>
        public int JaltetroDocId
        {
            get { return Convert.ToInt32(Attributes[MinuteBookVolumeAttributes.JaltetroDocId]); }
            set { SetAttribute(MinuteBookVolumeAttributes.JaltetroDocId, value == 0 ? null : (object)value); }
        }

        public string VolumeName
        {
            get { return Attributes[MinuteBookVolumeAttributes.VolumeName] as string; }
            set { SetAttribute(MinuteBookVolumeAttributes.VolumeName, value); }
        }

        public bool NeedUpdate
        {
            get { return Convert.ToBoolean(Attributes[MinuteBookVolumeAttributes.NeedUpdate]); }
            set { SetAttribute(MinuteBookVolumeAttributes.NeedUpdate, value); }
        }
    }
}
