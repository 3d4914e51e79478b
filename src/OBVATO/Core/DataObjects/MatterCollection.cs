using System;
using OBVATO.Core.Filter;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Matters, each built as its type attribute names; under a matter, its children.
    /// </summary>
    public class MatterCollection : BusinessObjectCollection<Matter>
    {
        public MatterCollection(Context context = null) : base(context)
        {
            // The subclasses of Matter share the data access of the matter table.
            OverrideItemDataAccessInstance = true;
        }

        public MatterCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
            OverrideItemDataAccessInstance = true;
        }

        protected override IBusinessObjectCreator<Matter> InstanceCreator
        {
            get { return Singleton<MatterCreator>.Instance; }
        }

        /// <summary>
        /// A matter read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(Matter instance)
        {
            if (Parent is Matter)
                instance.Parent = (Matter)Parent;
        }

        #region Bulk load

        /// <summary>
        /// The intervenors of all the matters, read in one query.
        /// </summary>
        public IntervenorCollection LoadRelatedIntervenors(IEnumerable<Enum> attributes = null)
        {
            return RelatedObjectsLoader.Load<IntervenorCollection, Intervenor>(new IntervenorCollection(Context), MatterEntity.Intervenor, IntervenorAttributes.MatterId, this.Select(x => x.Id), attributes);
        }

        /// <summary>
        /// Gives each matter its intervenors among those given, without reading them again.
        /// </summary>
        public void AssignIntervenors(IEnumerable<Intervenor> intervenors)
        {
            RelatedObjectsLoader.Assign(this, intervenors, x => x.MatterId, x => new IntervenorCollection(x, IntervenorAttributes.MatterId, false, Context), (x, c) => x.SetLoadedIntervenors(c));
        }

        /// <summary>
        /// The fee impositions of all the matters, read in one query.
        /// </summary>
        public FeeImpositionCollection LoadRelatedFeeImpositions(IEnumerable<Enum> attributes = null)
        {
            return RelatedObjectsLoader.Load<FeeImpositionCollection, FeeImposition>(new FeeImpositionCollection(Context), MatterEntity.FeeImposition, FeeImpositionAttributes.MatterId, this.Select(x => x.Id), attributes);
        }

        /// <summary>
        /// Gives each matter its fee impositions among those given, without reading them again.
        /// </summary>
        public void AssignFeeImpositions(IEnumerable<FeeImposition> impositions)
        {
            RelatedObjectsLoader.Assign(this, impositions, x => x.MatterId, x => new FeeImpositionCollection(x, FeeImpositionAttributes.MatterId, false, Context), (x, c) => x.SetLoadedFeeImpositions(c));
        }

        /// <summary>
        /// The classification links of all the matters, read in one query.
        /// </summary>
        public ClassificationItemLinkCollection LoadRelatedClassifications(IEnumerable<Enum> attributes = null)
        {
            return RelatedObjectsLoader.Load<ClassificationItemLinkCollection, ClassificationItemLink>(new ClassificationItemLinkCollection(Context), ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectId, this.Select(x => x.Id), attributes, ClassificationItemLinkAttributes.ObjectClassId, this.Select(x => x.ClassId));
        }

        public void AssignClassifications(IEnumerable<ClassificationItemLink> links)
        {
            RelatedObjectsLoader.Assign(this, links, x => x.ObjectId, x => new ClassificationItemLinkCollection(x, ClassificationItemLinkAttributes.ObjectId, false, Context), (x, c) => x.SetLoadedClassifications(c));
        }

        /// <summary>
        /// The notes of all the matters, read in one query.
        /// </summary>
        public NoteCollection LoadRelatedNotes(IEnumerable<Enum> attributes = null)
        {
            return RelatedObjectsLoader.Load<NoteCollection, Note>(new NoteCollection(Context), BusinessEntity.Note, NoteAttributes.ObjectId, this.Select(x => x.Id), attributes, NoteAttributes.ObjectClassId, this.Select(x => x.ClassId));
        }

        public void AssignNotes(IEnumerable<Note> notes)
        {
            RelatedObjectsLoader.Assign(this, notes, x => x.ObjectId, x => new NoteCollection(x, NoteAttributes.ObjectId, false, Context), (x, c) => x.SetLoadedNotes(c));
        }

        /// <summary>
        /// The meta data of all the matters, read in one query.
        /// </summary>
        public MetaDataCollection LoadRelatedMetaDatas(IEnumerable<Enum> attributes = null)
        {
            return RelatedObjectsLoader.Load<MetaDataCollection, MetaData>(new MetaDataCollection(Context), BusinessEntity.MetaData, MetaDataAttributes.ObjectId, this.Select(x => x.Id), attributes, MetaDataAttributes.ObjectClassId, this.Select(x => x.ClassId));
        }

        public void AssignMetaDatas(IEnumerable<MetaData> metaDatas)
        {
            RelatedObjectsLoader.Assign(this, metaDatas, x => x.ObjectId, x => new MetaDataCollection(x, MetaDataAttributes.ObjectId, false, Context), (x, c) => x.SetLoadedMetaDatas(c));
        }

        /// <summary>
        /// The parent matters of all the matters, read in one query.
        /// </summary>
        public MatterCollection LoadRelatedParents(IEnumerable<Enum> attributes = null)
        {
            return RelatedObjectsLoader.Load<MatterCollection, Matter>(new MatterCollection(Context), MatterEntity.Matter, StandardAttributes.Id, this.Select(x => x.ParentId), attributes);
        }

        public void AssignParents(IEnumerable<Matter> parents)
        {
            Dictionary<int, Matter> byId = parents.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (Matter matter in this)
            {
                Matter parent;
                if (matter.ParentId != 0 && byId.TryGetValue(matter.ParentId, out parent))
                {
                    matter.Tracker.Pause();
                    matter.Parent = parent;
                    matter.Tracker.Resume();
                }
            }
        }

        #endregion

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAMatter(Context.Storage);
        }
    }
}
