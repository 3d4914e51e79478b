/*
 * Lists corporate actor entries grouped and sorted by their actor's display name, and opens a
 * modal actor editor when an entry is opened from the list. The source is copied into a list when
 * the model is built, so later changes to the original sequence are not seen.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
    ///<summary>
    /// Model for the list of CorpoActors
    ///</summary>
    public class JCCorpoActorCollectionModel : JCCollectionView
    {
        #region Constructors

        /// <summary>
        /// Builds a JCCorpoActorCollectionModel instance
        /// </summary>
        /// <param name="collection">the collection's source</param>
        public JCCorpoActorCollectionModel(IEnumerable<CorpoActor> collection)
            : base(collection != null ? collection.ToList(): null, null, null, false)
        {
         
        }
        #endregion
        #region JCCollectionModel Implementation
        public override void AttachCollection()
        {
            base.AttachCollection();
            if (CollectionView != null)
            {
                // DeferRefresh postpones the view refresh until the using block ends, so adding
                // both the grouping and the sort triggers one refresh instead of one per change.
                using (CollectionView.DeferRefresh())
                {
                    CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Actor.DisplayName"));
                    CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Actor.DisplayName", ListSortDirection.Ascending));
                }
            }
        }
        /// <summary>
        /// When double-clicking on a row, open the matching view
        /// </summary>
        /// <param name="parameter">the current selected row</param>
        protected override void ExecuteOpenItem(object parameter)
        {
            // Anything that is not a CorpoActor, null included, does nothing.
            if ((parameter != null) && parameter is CorpoActor)
            {
                var cam = new JCEditActorModel((parameter as CorpoActor).Actor, false);

                cam.ShowDialog();
                cam.Data = null;
            }
        
        }

        /// <summary>
        /// Every item that is not a CorpoActor gets the same id, 0.
        /// </summary>
        protected override object GetId(object item) => (item is CorpoActor) ? (item as CorpoActor).Id : 0;

        #endregion
    }
}
