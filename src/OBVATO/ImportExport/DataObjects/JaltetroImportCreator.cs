using OBVATO.Core.DataObjects;
using OBVATO.Utilities;


namespace OBVATO.ImportExport.DataObjects
{
	/// <summary>
	/// Builds JaltetroImport instances for the collections; a positive id means a stored record that is
	/// loaded at once.
	/// </summary>
	public class JaltetroImportCreator : Singleton<JaltetroImportCreator>, IBusinessObjectCreator<JaltetroImport>
	{
        #region IBusinessObjectCreator implementation
        public JaltetroImport Create(int id, Context context)
        {
            JaltetroImport instance = new JaltetroImport(id, context);
            // An id of zero or less gives a new, unsaved instance with nothing loaded.
            if (id > 0)
            {
                // A failed load yields null rather than an empty object, so callers must check for
                // null.
                if (instance.Load() != Status.Success)
                {
                    return null;
                }
            }
            return instance;
        }

        /// <summary>
        /// Builds an instance from attributes already read from storage, with no extra load.
        /// </summary>
        public JaltetroImport Create(OBVATO.Core.DataAccess.JCAttributeCollection attributes, Context context)
        {
            return new JaltetroImport(attributes, context);
        }
        #endregion
    }
}
