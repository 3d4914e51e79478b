/*
 * Turns one actor's stenography collection into a list of item models. It wraps each record in an
 * item model and maps each item model back to its record. Items placed in the collection are
 * stamped with the actor id. When items join or leave the list, a per-item "Duplicate" rule on
 * Code is added or removed. That rule asks the source collection whether the item's code repeats.
 */
using System.Collections.Specialized;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class StenographyCollectionModel : BusinessObjectCollectionModel<StenographyCollectionItemModel, Stenography>
    {
        /// <summary>
        /// This is the actor that owns every record in this collection. It is written onto items
        /// when they are stamped as children and onto clones.
        /// </summary>
        private int m_ActorId;

        public StenographyCollectionModel(StenographyCollection StenographyCollection, int actorId)
            :base(StenographyCollection)
        {
            InitializeCollection();
            m_ActorId = actorId;
        }

        #region Overriden methods

        protected override StenographyCollectionItemModel CreateItem(Stenography sourceItem)
        {
            return new StenographyCollectionItemModel(sourceItem);
        }

        protected override Stenography GetSourceItem(StenographyCollectionItemModel item)
        {
            return item.Stenography;
        }

        protected override void InsertItem(int index, StenographyCollectionItemModel item)
        {
            base.InsertItem(index, item);
        }
        #endregion

        #region Public Members
        public override string Name => ModelStrings.StenographyTitle;

        protected override void SetItem(int index, StenographyCollectionItemModel item)
        {
            base.SetItem(index, item);
        }

        public StenographyCollectionItemModel CloneItem(Stenography stenography)
        {
            // The clone is stamped with this collection's actor and wrapped in a new item model,
            // but it is not added to the collection.
            Stenography clone = stenography.Clone();
            clone.ActorId = m_ActorId;
            return new StenographyCollectionItemModel(clone);
        }

        protected override void SetCollectionParent(StenographyCollectionItemModel item)
        {
            Stenography Stenography = item.Stenography;
            // Parent stamping only sets the actor id on the underlying record.
            Stenography.ActorId = m_ActorId;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Removed items lose the duplicate rule, so they no longer check their code against a
            // collection they have left.
            if (e.OldItems != null)
            {
                foreach (StenographyCollectionItemModel item in e.OldItems)
                    item.ValidationManager.UnRegisterBR("Code", "Duplicate");
            }

            if (e.NewItems != null)
            {
                // Each new item gets a rule that asks the source collection to check that item's
                // record for duplicates. Because of foreach scoping, every lambda captures its own
                // item.
                foreach (StenographyCollectionItemModel item in e.NewItems)
                    item.ValidationManager.RegisterBR("Code", "Duplicate", (result) => ((StenographyCollection)m_SourceCollection).ValidateDuplicates(item.Stenography, result));
            }

            // The rules are updated before the base handler runs, so anything it triggers already
            // sees the current rules.
            base.OnCollectionChanged(e);
        }
        #endregion
    }
}
