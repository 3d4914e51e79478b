/*
 * Exposes a form dependency's stored values as typed properties over its attribute set, and reads
 * and writes through a DAFormDependency on the context's storage. Each setter goes through
 * SetAttribute, or SetNullableAttribute for FormGroupId.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A dependency of the forms of an object (a form group): the classification items (and
    /// their texts) that a matter must hold, and how many forms it takes.
    /// </summary>
    public class FormDependency : BusinessObject
    {
        /// <summary>
        /// Three ways in: an empty object, one identified by its internal id, or one wrapping an
        /// attribute set already read.
        /// </summary>
        public FormDependency(Context context = null) : base(context)
        {
        }

        public FormDependency(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public FormDependency(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAFormDependency(Context.Storage);
        }

        #region Properties

        /// <summary>
        /// The class of the object the dependency belongs to.
        /// </summary>
        public int ObjectClassId
        {
            // CastTo turns the stored value into the property type; ObjectId and Quantity read the
            // same way.
            get { return Attributes[FormDependencyAttributes.ObjectClassId].CastTo<int>(); }
            set { SetAttribute(FormDependencyAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Attributes[FormDependencyAttributes.ObjectId].CastTo<int>(); }
            set { SetAttribute(FormDependencyAttributes.ObjectId, value); }
        }

        public int[] ClassificationItemIds
        {
            // The "as" cast gives null when the attribute is unset or holds something other than
            // an int array; the text ids read the same way.
            get { return Attributes[FormDependencyAttributes.ClassificationItemIds] as int[]; }
            set { SetAttribute(FormDependencyAttributes.ClassificationItemIds, value); }
        }

        public int[] ClassificationItemTextIds
        {
            get { return Attributes[FormDependencyAttributes.ClassificationItemTextIds] as int[]; }
            set { SetAttribute(FormDependencyAttributes.ClassificationItemTextIds, value); }
        }

        public int Quantity
        {
            get { return Attributes[FormDependencyAttributes.Quantity].CastTo<int>(); }
            set { SetAttribute(FormDependencyAttributes.Quantity, value); }
        }

        public int? FormGroupId
        {
            // Null means the dependency is not tied to a form group; the setter stores that null
            // through SetNullableAttribute.
            get { return Attributes[FormDependencyAttributes.FormGroupId].CastTo<int?>(); }
            set { SetNullableAttribute(FormDependencyAttributes.FormGroupId, value); }
        }

        #endregion
    }
}
