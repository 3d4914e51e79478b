/*
 * Corporate-request data whose inner payload sits in the Data slot of a JCCorpoRequestBaseMetaData
 * and is a JCDataExtractBaseMetaData that carries a matter id. MatterId reads and writes through
 * that inner payload and notifies only on a real change.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class DataExtractData : CorpoRequestData
    {
        public DataExtractData(Context context = null) : this(0, context)
        {
        }


        public DataExtractData(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public DataExtractData(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }
        public int MatterId
        {
            get => DataExtractMetaData.MatterId;
            set
            {
                if (DataExtractMetaData.MatterId != value)
                {
                    DataExtractMetaData.MatterId = value;
                    NotifyPropertyChanged(nameof(MatterId));
                }
            }
        }

        private JCDataExtractBaseMetaData DataExtractMetaData
        {
            get
            {
                // ObjectData must already be a JCCorpoRequestBaseMetaData, because otherwise the
                // as-cast gives null and this member access throws. An inner payload of any other
                // type is thrown away and replaced with an empty one, and its contents are lost.
                if (!((ObjectData as JCCorpoRequestBaseMetaData).Data is JCDataExtractBaseMetaData))
                    (ObjectData as JCCorpoRequestBaseMetaData).Data = new JCDataExtractBaseMetaData();

                return (ObjectData as JCCorpoRequestBaseMetaData).Data as JCDataExtractBaseMetaData; ;
            }
        }
    }
}
