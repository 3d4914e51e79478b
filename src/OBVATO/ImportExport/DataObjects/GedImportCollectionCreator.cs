/*
 * Singleton factory that builds a JaltetroImportCollection tied to a parent object and loads its
 * rows from storage only when that parent has already been saved.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.ImportExport.DataObjects
{
    public class GedImportCollectionCreator : Singleton<GedImportCollectionCreator>, IBOCollectionCreator<JaltetroImportCollection>
    {
        public JaltetroImportCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker,
            Context context, Object parameter = null)
        {
            JaltetroImportCollection instance = new JaltetroImportCollection(parent, parentIdAttribute, assignParentTracker, context);

            // A new parent has nothing stored under it yet, so loading is skipped. parent must not
            // be null because IsNew is read on it, and parameter is not used.
            if (!parent.IsNew)
            {
                instance.Load();
            }

            return instance;
        }
    }
}
