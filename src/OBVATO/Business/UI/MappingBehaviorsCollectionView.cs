/*
 * Edits the list of mapping behaviors for one activity code mapping. Adding opens a picker over
 * that mapping's output activity codes and appends a behavior, dated by invoice date, for each
 * picked code not already in the list. Rows are identified by their ActivityCodeId, the same key
 * used to skip duplicates.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Business.Model;
using OBVATO.Utilities;
using System.Linq;
using OBVATO.Core.UI;
using OBVATO.Core.MetaData;

namespace OBVATO.Business.UI
{
    public class MappingBehaviorsCollectionView : JCCollectionView
    {
        private int? m_CodeMappingId;
        public MappingBehaviorsCollectionView(ObservableItemCollection<MappingBehaviorCollectionItemModel> collection, int? CodeMappingId,
            Context context)
            : base(collection, context, null, false)
        {
            this.ModelUniqueTag = "MappingBehaviorsCollectionView";
            this.m_CodeMappingId = CodeMappingId;
        }

        protected override void ExecuteAddItem(object parameter)
        {
            // Without a mapping id there are no output codes to pick from, so adding does nothing.
            if (!this.m_CodeMappingId.HasValue) return;
            var activityCodeMapping = Singleton<ActivityCodeMappingCreator>.Instance.Create(this.m_CodeMappingId.Value, this.Context);
            ActivityCodeMappingModel mapingModel = new ActivityCodeMappingModel(activityCodeMapping);

            var view = new OutputActivityCodeCollectionView(mapingModel.OutputActivityCodes, this.Context, null, true);
            view.InitializeFind();
            if (view.ShowDialog())
            {
                ObservableItemCollection<MappingBehaviorCollectionItemModel> CurrentColl = (this.Collection as ObservableItemCollection<MappingBehaviorCollectionItemModel>);

                foreach (OutputActivityCodeCollectionItemModel output in view.SelectedItems)
                {
                    // A picked code that is already listed is skipped. For example, picking codes
                    // 5 and 7 when 5 is listed adds a behavior only for 7.
                    var behavior = CurrentColl.Where(x => x.ActivityCodeId == output.CodeId).FirstOrDefault();

                    if (behavior == null)
                    {
                        MappingBehaviorCollectionItemModel item = new MappingBehaviorCollectionItemModel(new MappingBehavior { ActivityCodeId = output.CodeId, DateOption = OBVATO.Core.MetaData.GroupingDateOption.InvoiceDate }, this.Context);
                        this.AddItem(item);
                    }
                }
            }
        }

        protected override object GetId(object item)
        {
            return (item as MappingBehaviorCollectionItemModel).ActivityCodeId;
        }
    }
}
