/*
 * Singleton factory for IdMapping objects, built either from an id or from an attribute collection
 * that has already been read.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;


namespace OBVATO.ImportExport.DataObjects
{
	public class IdMappingCreator : Singleton<IdMappingCreator>, IBusinessObjectCreator<IdMapping>
	{
        #region IBusinessObjectCreator implementation
        public IdMapping Create(int id, Context context)
        {
            IdMapping instance = new IdMapping(id, context);
            // Ids of zero or below give an unsaved object without touching storage. A positive id
            // is loaded, and a failed load returns null rather than a half-filled object.
            if (id > 0)
            {
                if (instance.Load() != Status.Success)
                {
                    return null;
                }
            }
            return instance;
        }

        /// <summary>
        /// No storage access here: the object is built directly from the given attributes.
        /// </summary>
        public IdMapping Create(OBVATO.Core.DataAccess.JCAttributeCollection attributes, Context context)
        {
            return new IdMapping(attributes, context);
        }
        #endregion
    }
}
