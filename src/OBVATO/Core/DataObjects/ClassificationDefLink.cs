/*
 * Gives a classification to a class of objects by pairing an ObjectClassId with a
 * ClassificationDefId. The definition id feeds a lazy Definition reference resolved through the
 * ClassificationDefCreator singleton. Changing the id resets that reference and raises a change
 * notice for Definition, while assigning a definition goes through SetObjectProperty.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Gives a classification to a class of objects: the objects of that class may be given items
    /// of the classification.
    /// </summary>
    public class ClassificationDefLink : BusinessObject
    {
        private LazyBusinessObject<ClassificationDef> m_Definition;

        public ClassificationDefLink(Context context = null) : base(context)
        {
        }

        public ClassificationDefLink(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ClassificationDefLink(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The property is named DefinitionId but stores ClassificationDefId, the same
            // attribute this lazy reference reads.
            m_Definition = new LazyBusinessObject<ClassificationDef>(Singleton<ClassificationDefCreator>.Instance, this, ClassificationDefLinkAttributes.ClassificationDefId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAClassificationDefLink(Context.Storage);
        }

        public int DefinitionId
        {
            // A null attribute reads as 0 through Convert.ToInt32.
            get { return Convert.ToInt32(Attributes[ClassificationDefLinkAttributes.ClassificationDefId]); }
            set
            {
                // The reset and the notice follow only a real change, as SetAttribute reports it.
                if (SetAttribute(ClassificationDefLinkAttributes.ClassificationDefId, value))
                {
                    m_Definition.Reset();
                    NotifyPropertyChanged(nameof(Definition));
                }
            }
        }

        /// <summary>
        /// The classification given to the class.
        /// </summary>
        public ClassificationDef Definition
        {
            get { return m_Definition.Value; }
            set { SetObjectProperty(nameof(Definition), m_Definition, value); }
        }

        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[ClassificationDefLinkAttributes.ObjectClassId]); }
            // A plain id, with no lazy object and no change handling beyond SetAttribute.
            set { SetAttribute(ClassificationDefLinkAttributes.ObjectClassId, value); }
        }
    }
}
