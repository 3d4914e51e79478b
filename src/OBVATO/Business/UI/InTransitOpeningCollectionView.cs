using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// View for In transit adjustment details
    /// </summary>
    public class InTransitOpeningCollectionView : BusinessObjectCollectionView
    {
        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="details">opening and adjustment amounts</param>
        /// <param name="context">the context</param>
        /// <param name="containerManager">container manager</param>
        public InTransitOpeningCollectionView(InTransitOpeningCollectionModel details, Context context = null, JCContainerManager containerManager = null)
            : base(details, context, containerManager)
        {
        }
        #endregion

        #region methods

        /// <summary>
        /// the items are loaded as part of constructor and can't be added or edited.
        /// </summary>
        /// <param name="parameter"></param>
        protected override void ExecuteAddItem(object parameter)
        {
        }
        /// <summary>
        /// the items are loaded as part of constructor and can't be added or edited.
        /// </summary>
        /// <param name="parameter"></param>
        protected override void ExecuteOpenItem(object parameter)
        {
        }

        /// <summary>
        /// return the collection item unique id
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override object GetId(object item)
        {
            // Rows have no stored id, so the hash code serves as their identity; identical rows
            // can share it.
            return item.GetHashCode();
        }

        /// <summary>
        /// in GL Posting, this message is used to feed the NewItemToolTipMessage label if something is wrong with the collection.
        /// </summary>
        /// <param name="errorLvl"></param>
        /// <returns></returns>
        protected override string GetCollectionErrorMsg(int errorLvl = 0)
        {
            // Null means this collection never shows a new-item error tooltip.
            return null;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the collection of business object on which we operate
        /// </summary>
        public InTransitOpeningCollectionModel Details
        {
            get { return Collection as InTransitOpeningCollectionModel; }
        }
        #endregion
    }
}
