using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the MetaData items of the collections, loaded by id or from their attributes.
    /// </summary>
    public class MetaDataCreator : Singleton<MetaDataCreator>, IBusinessObjectCreator<MetaData>
    {
        public MetaData Create(int id, Context context)
        {
            MetaData metaData = new MetaData(id, context);
            return metaData.Load() == Status.Success ? metaData : null;
        }

        public MetaData Create(JCAttributeCollection attributes, Context context)
        {
            return new MetaData(attributes, context);
        }
    }
}
