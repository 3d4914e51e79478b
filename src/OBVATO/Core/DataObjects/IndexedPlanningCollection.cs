using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entries of the plannings, searched by the words of their name and matter number.
    /// </summary>
    public class IndexedPlanningCollection : IndexedObjectCollection<Planning>
    {
        public IndexedPlanningCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<Planning>> InstanceCreator
        {
            get { return Singleton<IndexedPlanningCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedPlanning(Context.Storage);
        }
    }
}
