using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Choice of a bloc (a document or text content, named in Word by its field code) to insert
    /// or to put in place of the bloc of a field.
    /// </summary>
    public class JDocBlockCollectionModel : JCCollectionView
    {
        public JDocBlockCollectionModel(IEnumerable<ContentBase> blocs, Context context)
            : base(new ObservableCollection<ContentBase>(blocs ?? new List<ContentBase>()), context)
        {
            Title = OBVATO.Business.UI.JDUIStrings.TxtBlockTitle;
            ModelUniqueTag = "JDocBlockCollection";
            ColumnDefinitions.Add(new JCTextColumnDefinition("Nom", "Name") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition("Description", "Description") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition("Code", "FieldCode") { IsReadOnly = true, IsSortable = true });
            InitializeFind();
        }

        /// <summary>
        /// True when a bloc was accepted.
        /// </summary>
        public bool ShowDialog()
        {
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(new JCEmptyWindow(), Title, ControlView, this) && SelectedItem != null;
        }
    }
}
