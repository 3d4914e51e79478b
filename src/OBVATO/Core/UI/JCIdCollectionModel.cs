using System;
using System.Linq;
using OBVATO.Core.DataObjects;
using System.Collections.ObjectModel;
using OBVATO.Utilities;
using System.Windows;
using OBVATO.Classes;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Implements the IdNumber management using the collection view framework.
    /// </summary>
    public class JCIdCollectionModel : JCBusinessObjectCollectionView<IdNumber>
    {
        /// <summary>
        /// Call the base constructor with a delete method, and set the column name and widths.
        /// </summary>
        public JCIdCollectionModel(ObservableCollection<IdNumber> collection, bool showSaveCancel = false)
            : base(collection, showSaveCancel)
        {
            // Tag that separates this model's saved settings from those of other models.
            this.ModelUniqueTag = "JCIdCollectionModel";
        }

        /// <summary>
        /// Creates our default new IdNumber item based on the parent of the collection.
        /// </summary>
        /// <param name="parameter">The parameter is disregarded in this case.</param>
        /// <returns>A new id number bound to the context, parent of the collection, and type of items.</returns>
        protected override object CreateNewItem(object parameter)
        {
            /// Get the parent and create the IdNumber return item. 
            return new IdNumber(this.Context)
            {
                ObjectId = Ids.Parent.Id,
                ObjectClassId = ClassIds.Get(this.AssociatedType),
                Descriptor = GetFirstUnusedDescriptor()
            };
        }

        /// <summary>
        /// We will only be able to add a new IdNumber if the there is an unused IdNumberDescriptor
        /// for the associated object type.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool CanExecuteAddItem(object parameter)
        {
            // Each descriptor may be used only once per parent, so adding stops when all are
            // taken.
            return GetFirstUnusedDescriptor() != null;
        }

        /// <summary>
        /// Returns the first available descriptor in our collection for the IdNumber type,
        /// or null.
        /// </summary>
        /// <returns>Available Descriptor, or null</returns>
        private IdNumberDescriptor GetFirstUnusedDescriptor()
        {
            IdNumberDescriptorCollection descriptors =  AssociatedType != null ? IdNumberDescriptorCollection.Get(AssociatedType, this.Context): null;

            if(descriptors != null && Ids != null)
            {
                // Descriptors come in collection order; the first one without an existing id
                // number is chosen.
                return descriptors.Where(x => !Ids.Any(y => y.Descriptor.Id == x.Id)).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Gets the Id Collection data source.
        /// </summary>
        private IdNumberCollection Ids
        {
            get { return Collection as IdNumberCollection; }
        }

        /// <summary>
        /// Returns the associated type of the IdCollectionView.
        /// </summary>
        public Type AssociatedType
        {
            get
            {
                if (Ids != null && Ids.Parent != null)
                {
                    // The runtime type of the parent picks both the descriptor set and the class
                    // id.
                    return Ids.Parent.GetType();
                }

                return null;
            }
        }

        /// <summary>
        /// Overridden to trigger a notify for the AssociatedType binding to reevaluate.
        /// </summary>
        public override void AttachCollection()
        {
            base.AttachCollection();

            // AssociatedType depends on the newly attached collection, so bindings to it must be
            // refreshed.
            NotifyPropertyChanged("AssociatedType");
        }

        public override string Name
        {
            get { return UIStrings.IdsTitle; }
        }
    }
}
