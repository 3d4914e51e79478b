/*
 * Keeps an indexed copy of each business object in step with that object. Sync loads the object by
 * id, then DoSyncDataObject finds or creates the matching indexed object and calls SyncFrom on it.
 * Remove deletes that copy. The background variants start the same calls on tasks that nobody
 * awaits.
 */
using System.Threading.Tasks;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Utils
{
    public class IndexSynchro<T> where T : BusinessObject
    {
        Context m_Context;
        IBusinessObjectCreator<T> m_BOCreator;
        IBusinessObjectCreator<IndexedObject<T>> m_IOCreator;

        public IndexSynchro(Context context, IBusinessObjectCreator<T> businessObjectcreator, IBusinessObjectCreator<IndexedObject<T>> indexedObjectCreator)
        {
            m_Context = context;
            m_BOCreator = businessObjectcreator;
            m_IOCreator = indexedObjectCreator;
        }

        public void Sync(T businessObject, bool firstSync = false)
        {
            if (businessObject != null)
                DoSyncDataObject(businessObject, firstSync);
        }

        public void Sync(int objectId, bool firstSync = false)
        {
            var businessObject = m_BOCreator.Create(objectId, m_Context);
            Sync(businessObject, firstSync);
        }

        /// <summary>
        /// Fire-and-forget: the task is not returned, so the caller cannot see when it ends or any
        /// exception it throws.
        /// </summary>
        public void SyncInBackgroud(int objectId, bool firstSync = false)
        {
            Task.Factory.StartNew(() => Sync(objectId, firstSync));
        }


        public void Remove(int objectId)
        {
            if (objectId == 0)
                return;

            var indexedObject = m_IOCreator.Create(objectId, m_Context);
            if (indexedObject == null)
                return;

            indexedObject.Delete();
        }

        public void RemoveInBackgroud(int objectId)
        {
            Task.Factory.StartNew(() => Remove(objectId));
        }

        
        private void DoSyncDataObject(T dataobject, bool firstSync)
        {
            // On a first sync no lookup is made, so a new indexed object is always built.
            var indexedObject = !firstSync ? m_IOCreator.Create(dataobject.Id, m_Context) : null;
            if (indexedObject == null)
            {
                // A deleted object with no indexed copy is skipped, but one that already has a
                // copy still gets SyncFrom.
                if (dataobject.IsDeleted == true)
                    return;

                indexedObject = m_IOCreator.Create(0, m_Context);
                indexedObject.Id = dataobject.Id;
            }

            indexedObject.SyncFrom(dataobject);
        }
        
    }
}
