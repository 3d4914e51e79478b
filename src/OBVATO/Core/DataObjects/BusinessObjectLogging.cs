/*
 * Holds one entry of the business-object history as a business object whose values all live in the
 * shared attribute collection, keyed by BusinessObjectLoggingAttributes, and are stored through
 * DABusinessObjectLogging on the context's storage. Ids are kept next to their labels, and the
 * action is kept both as an enum and as a label. The property changes are a separate collection
 * that is tied to the entry by the details' BusinessObjectLoggingId attribute and is only loaded
 * when Detail is read.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An entry of the history of the business objects: the object (class, id and their labels at
    /// the time), its parent object, the action, when and by whom, and the changes of its
    /// properties (Detail).
    /// </summary>
    public class BusinessObjectLogging : BusinessObject
    {
        /// <summary>
        /// Stays null until Initialize runs, so Detail depends on that call.
        /// </summary>
        private LazyBusinessObjectCollection<BusinessObjectLoggingDetailCollection> m_Detail;

        public BusinessObjectLogging(Context context = null) : base(context)
        {
        }

        public BusinessObjectLogging(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public BusinessObjectLogging(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The singleton creator builds the detail collection when it is first needed. The
            // BusinessObjectLoggingId attribute of the details is the key that links them back to
            // this entry.
            m_Detail = CreateLazyDependency(Singleton<BusinessObjectLoggingDetailCollectionCreator>.Instance, BusinessObjectLoggingDetailAttributes.BusinessObjectLoggingId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DABusinessObjectLogging(Context.Storage);
        }

        public override string ToString()
        {
            // String concatenation treats a null label as empty, so an entry with ObjectLabel
            // "Order 7" and no ActionLabel gives "Order 7 " with a trailing space.
            return ObjectLabel + " " + ActionLabel;
        }

        #region Properties

        public int ObjectClassId
        {
            get { return Attributes[BusinessObjectLoggingAttributes.ObjectClassId].CastTo<int>(); }
            set { SetAttribute(BusinessObjectLoggingAttributes.ObjectClassId, value); }
        }

        /// <summary>
        /// The name of the kind of object, as it was when the entry was made.
        /// </summary>
        public string ObjectClassLabel
        {
            // The as cast returns null when the attribute is missing or not a string, instead of
            // throwing.
            get { return Attributes[BusinessObjectLoggingAttributes.ObjectClassLabel] as string; }
            set { SetAttribute(BusinessObjectLoggingAttributes.ObjectClassLabel, value); }
        }

        public int ObjectId
        {
            get { return Attributes[BusinessObjectLoggingAttributes.ObjectId].CastTo<int>(); }
            set { SetAttribute(BusinessObjectLoggingAttributes.ObjectId, value); }
        }

        /// <summary>
        /// The text of the object, as it was when the entry was made.
        /// </summary>
        public string ObjectLabel
        {
            get { return Attributes[BusinessObjectLoggingAttributes.ObjectLabel] as string; }
            set { SetAttribute(BusinessObjectLoggingAttributes.ObjectLabel, value); }
        }

        public LoggingActions Action
        {
            // Action and ActionLabel are separate attributes with separate setters, and nothing
            // here keeps them in step.
            get { return Attributes[BusinessObjectLoggingAttributes.ActionId].CastTo<LoggingActions>(); }
            set { SetAttribute(BusinessObjectLoggingAttributes.ActionId, value); }
        }

        public string ActionLabel
        {
            get { return Attributes[BusinessObjectLoggingAttributes.ActionLabel] as string; }
            set { SetAttribute(BusinessObjectLoggingAttributes.ActionLabel, value); }
        }

        /// <summary>
        /// When the action was made (local time).
        /// </summary>
        public DateTime ActionTimestamp
        {
            get { return Attributes[BusinessObjectLoggingAttributes.ActionTimestamp].CastTo<DateTime>(); }
            set { SetAttribute(BusinessObjectLoggingAttributes.ActionTimestamp, value); }
        }

        public string UserName
        {
            get { return Attributes[BusinessObjectLoggingAttributes.UserName] as string; }
            set { SetAttribute(BusinessObjectLoggingAttributes.UserName, value); }
        }

        public int? ParentObjectClassId
        {
            get { return Attributes[BusinessObjectLoggingAttributes.ParentObjectClassId].CastTo<int?>(); }
            // SetNullableAttribute is used so that null can be stored for an entry without a
            // parent object, while the parent labels use the plain SetAttribute.
            set { SetNullableAttribute(BusinessObjectLoggingAttributes.ParentObjectClassId, value); }
        }

        public string ParentObjectClassLabel
        {
            get { return Attributes[BusinessObjectLoggingAttributes.ParentObjectClassLabel] as string; }
            set { SetAttribute(BusinessObjectLoggingAttributes.ParentObjectClassLabel, value); }
        }

        public int? ParentObjectId
        {
            get { return Attributes[BusinessObjectLoggingAttributes.ParentObjectId].CastTo<int?>(); }
            set { SetNullableAttribute(BusinessObjectLoggingAttributes.ParentObjectId, value); }
        }

        public string ParentObjectLabel
        {
            get { return Attributes[BusinessObjectLoggingAttributes.ParentObjectLabel] as string; }
            set { SetAttribute(BusinessObjectLoggingAttributes.ParentObjectLabel, value); }
        }

        /// <summary>
        /// The changes of the properties recorded with the entry.
        /// </summary>
        public BusinessObjectLoggingDetailCollection Detail
        {
            // There is no setter. Reading this property the first time loads the collection
            // through the lazy holder, and later reads return the same instance.
            get { return m_Detail.Value; }
        }

        #endregion
    }
}
