using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A login of the file sharing service, for an object of the program (an actor): its key and
    /// its name on the service.
    /// </summary>
    public class PublishedLogin : BusinessObject
    {
        public PublishedLogin(Context context = null) : base(context)
        {
        }

        public PublishedLogin(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public PublishedLogin(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAPublishedLogin(Context.Storage);
        }

        public override string ToString()
        {
            return LoginName ?? string.Empty;
        }

        #region Properties

        public int ObjectClassId
        {
            get { return Attributes[PublishedLoginAttributes.ObjectClassId].CastTo<int>(); }
            set { SetAttribute(PublishedLoginAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Attributes[PublishedLoginAttributes.ObjectId].CastTo<int>(); }
            set { SetAttribute(PublishedLoginAttributes.ObjectId, value); }
        }

        /// <summary>
        /// The object of the login (read by its class and id); set, it gives both.
        /// </summary>
        public BusinessObject ObjectRef
        {
            get { return ObjectId > 0 ? BTClassId.GetBusinessObject(ObjectClassId, ObjectId, Context) : null; }
            set
            {
                ObjectClassId = value != null ? value.ClassId : 0;
                ObjectId = value != null ? value.Id : 0;
            }
        }

        /// <summary>
        /// The key of the login on the sharing service.
        /// </summary>
        public string LoginKey
        {
            get { return Attributes[PublishedLoginAttributes.LoginKey] as string; }
            set { SetAttribute(PublishedLoginAttributes.LoginKey, value); }
        }

        public string LoginName
        {
            get { return Attributes[PublishedLoginAttributes.LoginName] as string; }
            set { SetAttribute(PublishedLoginAttributes.LoginName, value); }
        }

        #endregion
    }
}
