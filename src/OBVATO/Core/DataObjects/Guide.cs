using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A guide of an object (a form item, a template...): a link (IsUrl, Url) or a text, or a
    /// document kept in the documents under the guide (virtual type "GUIDE"). One guide of an
    /// object at most is active.
    /// </summary>
    public class Guide : BusinessObject
    {
        public Guide(Context context = null) : base(context)
        {
        }

        public Guide(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Guide(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAGuide(Context.Storage);
        }

        public override string ToString()
        {
            return Url ?? string.Empty;
        }

        /// <summary>
        /// The document of the guide; null for a new guide or one without a document.
        /// </summary>
        public JaltetroDoc GetJaltetroDoc()
        {
            return BTCoreGuide.GetJaltetroDoc(this);
        }

        #region Properties

        /// <summary>
        /// The class of the object the guide belongs to.
        /// </summary>
        public int ObjectClassId
        {
            get { return Attributes[GuideAttributes.ObjectClassId].CastTo<int>(); }
            set { SetAttribute(GuideAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Attributes[GuideAttributes.ObjectId].CastTo<int>(); }
            set { SetAttribute(GuideAttributes.ObjectId, value); }
        }

        public bool IsActive
        {
            get { return Attributes[GuideAttributes.IsActive].CastTo<bool>(); }
            set { SetAttribute(GuideAttributes.IsActive, value); }
        }

        /// <summary>
        /// Url holds a link (true) or a text (false).
        /// </summary>
        public bool IsUrl
        {
            get { return Attributes[GuideAttributes.IsUrl].CastTo<bool>(); }
            set { SetAttribute(GuideAttributes.IsUrl, value); }
        }

        public string Url
        {
            get { return Attributes[GuideAttributes.Url] as string; }
            set { SetAttribute(GuideAttributes.Url, value); }
        }

        #endregion
    }
}
