/*
 * Turns an ExternalMandateCollection into a collection of item models. CreateItem wraps each
 * mandate, and GetSourceItem hands back the wrapped mandate when the base class needs the source
 * object. SetCollectionParent links an item's mandate to the matter that owns the source
 * collection. The constructor builds the items only after the base constructor has received the
 * source collection.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
  public class ExternalMandateCollectionModel : BusinessObjectCollectionModel<ExternalMandateCollectionItemModel, ExternalMandate>
  {
    public ExternalMandateCollectionModel(ExternalMandateCollection externalMandates)
      : base(externalMandates)
    {
      InitializeCollection();
    }

    protected override ExternalMandateCollectionItemModel CreateItem(ExternalMandate sourceItem)
    {
      return new ExternalMandateCollectionItemModel(sourceItem);
    }

    protected override ExternalMandate GetSourceItem(ExternalMandateCollectionItemModel item)
    {
      return item.ExternalMandate;
    }

    public override string Name
    {
      get
      {
        return ModelStrings.ExternalMandateCollectionModelName;
      }
    }
    
    protected override void SetCollectionParent(ExternalMandateCollectionItemModel item)
    {
      // When the source is not an ExternalMandateCollection, or its parent is not a Matter, the
      // item is left unlinked and no error is raised.
      ExternalMandateCollection collection = m_SourceCollection as ExternalMandateCollection;
      if (collection != null)
      {
        Matter matter = collection.Parent as Matter;
        if (matter != null)
        {
          ExternalMandate addr = item.ExternalMandate;
          addr.Matter = matter;
        }
      }
    }
  }
}
