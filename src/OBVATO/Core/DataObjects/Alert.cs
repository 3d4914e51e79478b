using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An alert of the services (e.g. the storage space of the documents): its kind, its title,
    /// its parameters (JSON, read by the kind's tool, e.g. BTAlert) and its state, which tells
    /// whether its last notification was the alert or its resolution.
    /// </summary>
    public class Alert : BusinessObject
    {
        public Alert(Context context = null) : base(context)
        {
        }

        public Alert(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Alert(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAAlert(Context.Storage);
        }

        public override string ToString()
        {
            return Title ?? string.Empty;
        }

        public int SystemId
        {
            get { return Attributes[AlertAttributes.SystemId].CastTo<int>(); }
            set { SetAttribute(AlertAttributes.SystemId, value); }
        }

        public string Title
        {
            get { return Attributes[AlertAttributes.Title] as string; }
            set { SetAttribute(AlertAttributes.Title, value); }
        }

        /// <summary>
        /// The parameters of the alert, as JSON.
        /// </summary>
        public string Parameters
        {
            get { return Attributes[AlertAttributes.Parameters] as string; }
            set { SetAttribute(AlertAttributes.Parameters, value); }
        }

        public AlertState AlertState
        {
            get { return Attributes[AlertAttributes.State].CastTo<AlertState>(); }
            set { SetAttribute(AlertAttributes.State, (int)value); }
        }
    }
}
