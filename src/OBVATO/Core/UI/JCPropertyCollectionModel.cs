/*
 * Lets a business object's properties be edited alongside placeholders for each property its class
 * defines but the object lacks. The placeholder list is built lazily from the parent's class
 * definitions and joined with the real properties for display. When a placeholder is modified, it
 * moves into the real collection. Attaching a collection again discards the placeholders so they
 * are rebuilt against the new data, and saving writes only the real properties.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
    public class JCPropertyCollectionModel : JCBusinessObjectCollectionView<BusinessObjectProperty>
    {
        public JCPropertyCollectionModel(ObservableCollection<BusinessObjectProperty> collection)
            : base(collection, false, null, null, false)
        {
            ModelUniqueTag = "JCPropertyCollectionModel";
        }

        public override void AttachCollection()
        {
            base.AttachCollection();
            // Unsubscribes before dropping the old placeholders, so edits to them no longer reach
            // this model.
            if (m_DummyProperties != null)
            {
                m_DummyProperties.CollectionItemModified -= m_DummyProperties_CollectionItemModified;
            }
            m_DummyProperties = null;
            NotifyPropertyChanged("CombinedCollection");
            NotifyPropertyChanged("CombinedCollectionView");
        }

        /// <summary>
        /// Runs for an edited placeholder: it joins Collection, leaves DummyProperties, and both
        /// combined views are told to reload.
        /// </summary>
        void m_DummyProperties_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            base.OnCollectionItemModified(sender, e);
            BusinessObjectProperty property = e.ModifiedItem as BusinessObjectProperty;
            if (property != null)
            {
                Collection.Add(property);
                this.DummyProperties.Remove(property);
                NotifyPropertyChanged("CombinedCollection");
                NotifyPropertyChanged("CombinedCollectionView");
            }
        }

        /// <summary>
        /// Saves in collection order and stops at the first result other than Status.OK, returning
        /// false; properties saved before that point stay saved. Placeholders are not saved.
        /// </summary>
        protected override bool ExecuteSave(object parameter)
        {
            foreach (var property in Properties)
            {
                if (property.Save() != Status.OK)
                {
                    return false;
                }
            }
            return true;
        }

        private BusinessObjectPropertyCollection Properties
        {
            get 
            {
                return Collection as BusinessObjectPropertyCollection;
            }
        }

        public override string Name
        {
            get
            {
                return UIStrings.PropertiesTitle;
            }
        }

        private BusinessObjectPropertyCollection m_DummyProperties;

        private BusinessObjectPropertyCollection DummyProperties
        {
            get
            {
                // Built on first access and cached until AttachCollection clears it.
                if (m_DummyProperties == null)
                {
                    m_DummyProperties = new BusinessObjectPropertyCollection(Context);
                    // Tracker is paused while placeholders are added, and the modified handler is
                    // attached only after Resume, so building the list moves nothing into
                    // Collection.
                    m_DummyProperties.Tracker.Pause();
                    if (Properties != null && Properties.Parent != null)
                    {
                        foreach (var definition in BusinessObjectPropertyDefCollection.Get(Properties.Parent.ClassId, Context))
                        {
                            // A definition is skipped when a real property already has its
                            // SystemId.
                            if (!Properties.Any(x => x.Definition.SystemId == definition.SystemId))
                            {
                                BusinessObjectProperty property = new BusinessObjectProperty(definition, Context);
                                if (property.Definition.DataType == PropertyDataType.Boolean)
                                {
                                    // Boolean placeholders start at false, and IsDirty is then
                                    // reset so every placeholder counts as unchanged.
                                    property.BoolValue = false;
                                }
                                property.IsDirty = false;
                                m_DummyProperties.Add(property);
                            }
                        }
                    }
                    m_DummyProperties.Tracker.Resume();
                    m_DummyProperties.CollectionItemModified += m_DummyProperties_CollectionItemModified;
                }
                return m_DummyProperties;
            }
        }

        public List<BusinessObjectProperty> CombinedCollection
        {
            get
            { 
                if (Properties != null)
                {
                    // Returns a new list on each read, with real properties first and then
                    // placeholders; without a real collection it holds only placeholders.
                    return Properties.Concat(DummyProperties).ToList();
                }
                return DummyProperties.ToList();
            }
        }

        public ICollectionView CombinedCollectionView
        {
            get
            {
                // Each read builds a view over a fresh list, sorted by definition description and
                // showing only properties whose definition BTBOProperty.CanEditBOPropertyDef
                // accepts.
                var view = CollectionViewSource.GetDefaultView(CombinedCollection);
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new SortDescription("Definition.Description", ListSortDirection.Ascending));
                view.Filter = x => BTBOProperty.CanEditBOPropertyDef(((BusinessObjectProperty)x).Definition);

                return view;
            }
        }
    }
}
