/*
 * One row per pair of document and login, holding the two ids and the read date. It has no lazy
 * references, so the document and the login are known here only by id. Values are read from
 * Attributes, written through SetAttribute or SetNullableAttribute, and stored through
 * DAJaltetroDocUser.
 */
using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A document as seen by a login: when the login read it.
    /// </summary>
    public class JaltetroDocUser : BusinessObject
    {
        public JaltetroDocUser(Context context = null) : base(context)
        {
        }

        public JaltetroDocUser(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public JaltetroDocUser(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAJaltetroDocUser(Context.Storage);
        }

        public int JaltetroDocId
        {
            // Convert.ToInt32 maps an unset id to 0, and the same holds for UserLoginId below.
            get { return Convert.ToInt32(Attributes[JaltetroDocUserAttributes.JaltetroDocId]); }
            set { SetAttribute(JaltetroDocUserAttributes.JaltetroDocId, value); }
        }

        public int UserLoginId
        {
            get { return Convert.ToInt32(Attributes[JaltetroDocUserAttributes.UserLoginId]); }
            set { SetAttribute(JaltetroDocUserAttributes.UserLoginId, value); }
        }

        /// <summary>
        /// When the login read the document (null: not read yet).
        /// </summary>
        public DateTime? ReadOn
        {
            // The as cast yields null for a missing value or for any stored value that is not a
            // DateTime.
            get { return Attributes[JaltetroDocUserAttributes.ReadOn] as DateTime?; }
            set { SetNullableAttribute(JaltetroDocUserAttributes.ReadOn, value); }
        }
    }
}
