using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The tasks to do with their actor (DAToDoTaskReport rows as ToDoTaskReportItem).
    /// </summary>
    public class ToDoTaskReport : BaseReport<ToDoTaskReportItem>
    {
        public ToDoTaskReport(Context context) : base(context) { }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAToDoTaskReport(Context.Storage);
        }

        protected override ToDoTaskReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ToDoTaskReportItem(attributes, Context);
        }
    }
}
