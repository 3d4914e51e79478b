/*
 * Describes one import item: its string value, contract type name, IDCObject contract and
 * IdMapping. Validation comes through IDataErrorInfo and a ValidationManager, and WPF preview
 * controls are created and refreshed for both contract and business-object sides.
 */
using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;
using OBVATO.ImportExport.DataObjects;
using System.ComponentModel;
using System.Windows;

namespace OBVATO.Business.UI
{
    public interface IJCImportItemModel : IDataErrorInfo
    {
        string StringValue { get; }
        string DCObjectType { get; }

        IDCObject DataContract { get; }
        IdMapping DataMapping { get; set; }

        ValidationManager ValidationManager { get; }

        bool IsValid(bool notify);

        FrameworkElement CreateDCPreviewControl();
        FrameworkElement CreateBOPreviewControl();

        void UpdateDCPreviewControl(FrameworkElement DCpreviewControl);
        void UpdateBOPreviewControl(FrameworkElement BOpreviewControl);
        IdMapping FindDataMapping();
        void UpdateModelData();
    }
}
