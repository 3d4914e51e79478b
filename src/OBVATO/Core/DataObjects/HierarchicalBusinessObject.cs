/*
 * Defines an abstract base for business objects that form a tree, where each node has one parent
 * and a collection of children. Subclasses supply the lazy holders for the parent and children
 * through two factory methods that Initialize calls. The public Parent and Children properties
 * read and write through those holders. PathValue builds a slash-separated path by walking up the
 * parents.
 */
using System.Collections;
using System.Text;

using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.DBAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// T is the node type and C the collection type that holds a node's children.
    /// </summary>
    public abstract class HierarchicalBusinessObject<T, C> : BusinessObject, IHierarchicalBusinessObject
                                                             where T : BusinessObject, IHierarchicalBusinessObject
                                                             where C : BusinessObjectCollection<T>
    {
        #region Protected Fields

        protected LazyBusinessObject<T> m_Parent;

        #endregion

        #region Private Fields

        private LazyBusinessObjectCollection<C> m_Children;

        #endregion

        #region Constructor

        public HierarchicalBusinessObject(Context context) : this(0, context)
        {
        }

        public HierarchicalBusinessObject(int internalId, Context context) : base(internalId, context)
        {
        }

        public HierarchicalBusinessObject(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }

        #endregion

        #region Public Properties

        public IHierarchicalBusinessObject Parent
        {
            get => (IHierarchicalBusinessObject) m_Parent.Value;
            // A value that is not a T becomes null here, so it is stored as no parent.
            set => SetObjectProperty<T>("Parent", m_Parent, value as T);
        }

        public IList Children
        {
            get => (IList) m_Children.Value;
            // A list that is not a C is stored as null.
            set => m_Children.Value = value as C;
        }

        public virtual bool IsSelectable
        {
            get => Attributes[HierarchicalAttributes.IsSelectable].CastTo<bool>();
            set => SetAttribute(HierarchicalAttributes.IsSelectable, value, "IsSelectable");
        }

        public virtual string StringValue => ToString();

        public virtual string PathValue
        {
            get
            {
                // Recurses up the parents until one is null: a root "A" with child "B" gives "A/B"
                // for the child.
                var objStrBuilder = new StringBuilder();
                if (Parent != null)
                {
                    objStrBuilder.Append(Parent.PathValue);
                    objStrBuilder.Append("/");
                }

                objStrBuilder.Append(StringValue);

                return objStrBuilder.ToString();
            }
        }

        #endregion

        #region Protected Methods

        protected override void Initialize()
        {
            base.Initialize();

            // Parent and Children read these fields, so they are null until Initialize has run.
            m_Children = CreateLazyChildrenCollection();
            m_Parent = CreateLazyParent();
        }

        protected abstract LazyBusinessObject<T> CreateLazyParent();

        protected abstract LazyBusinessObjectCollection<C> CreateLazyChildrenCollection();

        #endregion
    }
}
