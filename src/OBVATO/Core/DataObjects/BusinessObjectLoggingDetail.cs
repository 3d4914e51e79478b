/*
 * Stores one logged change as a flat record of attributes. Each property maps one attribute
 * straight to its get and set, with no references loaded. The ids are converted with CastTo. The
 * labels and values are read as text and come back null when the stored attribute is missing or is
 * not a string.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// One change recorded in a business object log entry: the object changed (class, id), the property, the action, and the old and new values as text.
    /// </summary>
    public class BusinessObjectLoggingDetail : BusinessObject
    {
        public BusinessObjectLoggingDetail(Context context = null) : base(context)
        {
        }

        public BusinessObjectLoggingDetail(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public BusinessObjectLoggingDetail(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DABusinessObjectLoggingDetail(Context.Storage);
        }

        #region Properties

        /// <summary>
        /// The log entry the change belongs to.
        /// </summary>
        public int BusinessObjectLoggingId
        {
            // The stored attribute is converted with CastTo, because its raw type depends on how
            // the attributes were filled.
            get { return Attributes[BusinessObjectLoggingDetailAttributes.BusinessObjectLoggingId].CastTo<int>(); }
            set { SetAttribute(BusinessObjectLoggingDetailAttributes.BusinessObjectLoggingId, value); }
        }

        public int? ObjectClassId
        {
            get { return Attributes[BusinessObjectLoggingDetailAttributes.ObjectClassId].CastTo<int?>(); }
            // ObjectClassId may be absent, so it is written through SetNullableAttribute and read
            // back as int?.
            set { SetNullableAttribute(BusinessObjectLoggingDetailAttributes.ObjectClassId, value); }
        }

        public string ObjectClassLabel
        {
            // The as string cast turns a missing or non-text attribute into null rather than
            // throwing.
            get { return Attributes[BusinessObjectLoggingDetailAttributes.ObjectClassLabel] as string; }
            set { SetAttribute(BusinessObjectLoggingDetailAttributes.ObjectClassLabel, value); }
        }

        public int ObjectId
        {
            get { return Attributes[BusinessObjectLoggingDetailAttributes.ObjectId].CastTo<int>(); }
            set { SetAttribute(BusinessObjectLoggingDetailAttributes.ObjectId, value); }
        }

        public int PropertyId
        {
            get { return Attributes[BusinessObjectLoggingDetailAttributes.PropertyId].CastTo<int>(); }
            set { SetAttribute(BusinessObjectLoggingDetailAttributes.PropertyId, value); }
        }

        public string PropertyName
        {
            get { return Attributes[BusinessObjectLoggingDetailAttributes.PropertyName] as string; }
            set { SetAttribute(BusinessObjectLoggingDetailAttributes.PropertyName, value); }
        }

        public LoggingActions Action
        {
            // The action is stored under the ActionId attribute and converted to LoggingActions on
            // each read.
            get { return Attributes[BusinessObjectLoggingDetailAttributes.ActionId].CastTo<LoggingActions>(); }
            set { SetAttribute(BusinessObjectLoggingDetailAttributes.ActionId, value); }
        }

        /// <summary>
        /// ActionLabel is a separate stored text. It is not derived from Action, so the two can be
        /// set apart.
        /// </summary>
        public string ActionLabel
        {
            get { return Attributes[BusinessObjectLoggingDetailAttributes.ActionLabel] as string; }
            set { SetAttribute(BusinessObjectLoggingDetailAttributes.ActionLabel, value); }
        }

        public string OldValue
        {
            // The old and new values are kept only as text, whatever the type of the property that
            // changed.
            get { return Attributes[BusinessObjectLoggingDetailAttributes.OldValue] as string; }
            set { SetAttribute(BusinessObjectLoggingDetailAttributes.OldValue, value); }
        }

        public string NewValue
        {
            get { return Attributes[BusinessObjectLoggingDetailAttributes.NewValue] as string; }
            set { SetAttribute(BusinessObjectLoggingDetailAttributes.NewValue, value); }
        }

        #endregion
    }
}
