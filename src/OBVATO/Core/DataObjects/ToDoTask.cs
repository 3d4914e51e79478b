using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A task to do for an actor before its deadline; its end is stamped when it is completed
    /// (BTToDoTask.MarkAsComplete).
    /// </summary>
    public class ToDoTask : BusinessObject
    {
        public ToDoTask(Context context = null) : base(context)
        {
        }

        public ToDoTask(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ToDoTask(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAToDoTask(Context.Storage);
        }

        #region Properties

        /// <summary>
        /// When the task was completed; null while it is still to do.
        /// </summary>
        public DateTime? End
        {
            get { return Attributes[ToDoTaskAttributes.End].CastTo<DateTime?>(); }
            set { SetAttribute(ToDoTaskAttributes.End, value); }
        }

        #endregion
    }
}
