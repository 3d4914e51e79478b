/*
 * Adapts a FormItemConditionCollection into a collection of FormItemConditionCollectionItemModel.
 * CreateItem wraps each source condition and GetSourceItem unwraps it back to its
 * FormItemCondition. SetCollectionParent stamps an item with the id of the Form that owns the
 * source collection.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Represente la collection de FormItemCondition associe a un parent FormItemCollection
    /// </summary>
    public class FormItemConditionCollectionModel : BusinessObjectCollectionModel<FormItemConditionCollectionItemModel, FormItemCondition>
    {        
        public FormItemConditionCollectionModel(FormItemConditionCollection formitemConditionCollection)
            : base(formitemConditionCollection)
        {
            InitializeCollection();            
        }
        
        protected override FormItemConditionCollectionItemModel CreateItem(FormItemCondition sourceItem)
        {
            return new FormItemConditionCollectionItemModel(sourceItem);
        }

        protected override FormItemCondition GetSourceItem(FormItemConditionCollectionItemModel item)
        {
            return item.Condition;
        }

        public override string Name
        {
            get
            {
                return "Conditions";
            }
        }

        public Form Parent
        {
            get
            {
                // Returns null when the source collection is not a FormItemConditionCollection or
                // when its parent is not a Form.
                FormItemConditionCollection coll = m_SourceCollection as FormItemConditionCollection;
                if (coll != null)
                    return coll.Parent as Form;

                return null;
            }
        }

        protected override void SetCollectionParent(FormItemConditionCollectionItemModel item)
        {
            // Without a Form parent, the item keeps whatever ParentFormItemId it already had.
            if (Parent != null)
            {            
                item.ParentFormItemId = Parent.Id;
            }
        }
    }
}
