using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The result of the last check of a web link of an object (its class and id): the URL
    /// checked, when, and whether the page answered. Kept so that other sessions skip the web
    /// request until the link changes or an invalid link is a day old.
    /// </summary>
    public class WebLinkStatus : BusinessObject
    {
        public WebLinkStatus(Context context = null) : base(context)
        {
        }

        public WebLinkStatus(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public WebLinkStatus(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAWebLinkStatus(Context.Storage);
        }

        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[WebLinkStatusAttributes.ObjectClassId]); }
            set { SetAttribute(WebLinkStatusAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[WebLinkStatusAttributes.ObjectId]); }
            set { SetAttribute(WebLinkStatusAttributes.ObjectId, value); }
        }

        public string URL
        {
            get { return Attributes[WebLinkStatusAttributes.URL] as string; }
            set { SetAttribute(WebLinkStatusAttributes.URL, value); }
        }

        /// <summary>
        /// When the link was last checked; null when it never was.
        /// </summary>
        public DateTime? LastCheck
        {
            get { return Attributes[WebLinkStatusAttributes.LastCheck].CastTo<DateTime?>(); }
            set { SetNullableAttribute(WebLinkStatusAttributes.LastCheck, value); }
        }

        public bool IsValid
        {
            get { return Convert.ToBoolean(Attributes[WebLinkStatusAttributes.IsValid]); }
            set { SetAttribute(WebLinkStatusAttributes.IsValid, value); }
        }
    }
}
