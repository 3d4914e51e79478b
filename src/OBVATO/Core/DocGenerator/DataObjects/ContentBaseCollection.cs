using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// Content items of every kind. A list reads the shared base table; each item then reads
    /// its own detail row, so it is the derived class of its kind with all its values.
    /// </summary>
    public class ContentBaseCollection : BusinessObjectCollection<ContentBase>
    {
        public ContentBaseCollection(Context context = null) : base(context)
        {
        }

        public ContentBaseCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ContentBase> InstanceCreator
        {
            get { return Singleton<ContentBaseCreator>.Instance; }
        }

        protected override void InitializeInstance(ContentBase instance)
        {
            if (!instance.IsNew)
                instance.Load();
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAContentBase(Context.Storage);
        }

        /// <summary>
        /// Every content of these kinds, each as the class of its kind; a null context is the
        /// current one.
        /// </summary>
        public static List<ContentBase> GetContentOfTypes(Context context, params ContentType[] types)
        {
            var contents = new ContentBaseCollection(context ?? Singleton<Contexts>.Instance.CurrentContext);
            contents.Load(new Criterion(DocGeneratorEntity.ContentBase, ContentBaseAttributes.ContentType, types.Select(x => (int)x).ToArray(), Criterion.Operators.In));
            return contents.ToList();
        }
    }

    public class ContentBaseCreator : Singleton<ContentBaseCreator>, IBusinessObjectCreator<ContentBase>
    {
        /// <summary>
        /// The content of that id, as the class of its kind; null when it cannot be read.
        /// </summary>
        public ContentBase Create(int id, Context context)
        {
            ContentBase item = new ContentBase(id, context);
            return item.Load() == Status.Success ? Create(item.Attributes, context) : null;
        }

        /// <summary>
        /// The class of the kind that the attributes' content type names.
        /// </summary>
        public ContentBase Create(JCAttributeCollection attributes, Context context)
        {
            ContentType type = attributes[ContentBaseAttributes.ContentType] is ContentType t ? t : ContentType.Doc;
            switch (type)
            {
                case ContentType.Text:
                    return new ContentText(attributes, context);
                case ContentType.Group:
                    return new ContentGroup(attributes, context);
                case ContentType.Paper:
                    return new ContentPaper(attributes, context);
                case ContentType.Template:
                    return new ContentTemplate(attributes, context);
                case ContentType.Chain:
                    return new ContentChain(attributes, context);
                case ContentType.Email:
                    return new ContentEmail(attributes, context);
                default:
                    return new ContentDoc(attributes, context);
            }
        }
    }

    /// <summary>
    /// The parts of a group or chain, in their Position order.
    /// </summary>
    public class ContentPartsCollection : BusinessObjectCollection<ContentParts>
    {
        public ContentPartsCollection(Context context = null) : base(context)
        {
        }

        public ContentPartsCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
            SortDescriptor.Add(DocGeneratorEntity.ContentParts, ContentPartsAttributes.Position, SortOrder.Ascending);
        }

        protected override IBusinessObjectCreator<ContentParts> InstanceCreator
        {
            get { return Singleton<ContentPartsCreator>.Instance; }
        }

        protected override void InitializeInstance(ContentParts instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAContentParts(Context.Storage);
        }
    }

    public class ContentPartsCreator : Singleton<ContentPartsCreator>, IBusinessObjectCreator<ContentParts>
    {
        public ContentParts Create(int id, Context context)
        {
            ContentParts item = new ContentParts(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ContentParts Create(JCAttributeCollection attributes, Context context)
        {
            return new ContentParts(attributes, context);
        }
    }

    public class ContentPartsCollectionCreator : Singleton<ContentPartsCollectionCreator>, IBOCollectionCreator<ContentPartsCollection>
    {
        /// <summary>
        /// The parts of the parent content, read at once unless the parent is new.
        /// </summary>
        public ContentPartsCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ContentPartsCollection collection = new ContentPartsCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
