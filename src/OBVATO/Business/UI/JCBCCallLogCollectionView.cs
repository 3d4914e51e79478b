/*
 * Shows a given call collection as a read-only grid with date, direction, parties, duration and
 * result columns. It can open that grid in a modal window and, once the window closes, return the
 * selected call.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The Business Connect call log (the indexed calls of the firm's phone accounts), shown in the
    /// Business Connect screen or as a dialog to pick one call (CloseOnSelect).
    /// </summary>
    public class JCBCCallLogCollectionView : JCCollectionView
    {
        public JCBCCallLogCollectionView(IndexedBCCallCollection calls, Context context, JCContainerManager containerManager = null)
            : base(calls, context, containerManager)
        {
            ModelUniqueTag = "JCBCCallLogCollectionView";
            // The date column gets a null context, unlike the date columns built with a Context
            // elsewhere.
            ColumnDefinitions.Add(new JCDateColumnDefinition(ColumnStrings.Col_DateTime, "StartTime", null, true) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".StartTime" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Type, "Direction", true) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Direction" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.BCFrom, "From", true) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".From" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.BCTo, "To", true) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".To" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.BCDuration, "Duration") { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Duration" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.BCResult, "Result", true) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Result" });
        }

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow();
            // Blocks until the window closes and returns the container's result; read
            // GetSelectedCallLog after this returns.
            return ContainerManager.ShowModal(window, BUIStrings.BCCallLogTitle, ControlView, this);
        }

        public IndexedBCCall GetSelectedCallLog()
        {
            // Gives null when no row is selected or the selected item is not an IndexedBCCall.
            return SelectedItem as IndexedBCCall;
        }

        protected override object GetId(object item)
        {
            // Rows are identified by call Id; the cast throws for an item of another type.
            return ((IndexedBCCall)item).Id;
        }
    }
}
