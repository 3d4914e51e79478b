using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class ToDoTaskReportItem : BaseReportItem
    {
        public ToDoTaskReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }
        public int ActorId
        {
            get
            {
                return Attributes[ToDoTaskReportAttributes.ActorId].CastTo<int>();
            }
        }

        public string ActorName
        {
            get
            {
                return Attributes[ToDoTaskReportAttributes.ActorName].CastTo<string>();
            }
        }

        /// <summary>
        /// Deadline and EndDate are DateTime? and read from separate keys; no ordering between them
        /// is checked here.
        /// </summary>
        public DateTime? Deadline
        {
            get
            {
                return Attributes[ToDoTaskReportAttributes.Deadline].CastTo<DateTime?>();
            }
        }

        public DateTime? EndDate
        {
            get
            {
                return Attributes[ToDoTaskReportAttributes.EndDate].CastTo<DateTime?>();
            }
        }

        public string Content
        {
            get
            {
                return Attributes[ToDoTaskReportAttributes.Content].CastTo<string>();
            }
        }
    }
}
