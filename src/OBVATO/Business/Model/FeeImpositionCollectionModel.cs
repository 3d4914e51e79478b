/*
 * Turns a FeeImpositionCollection into a collection of FeeImpositionCollectionItemModel items.
 * CreateItem wraps each fee imposition, and GetSourceItem unwraps it again. SetCollectionParent
 * points an item's fee imposition at the matter that owns the source collection. The constructor
 * builds the items once the base constructor has taken the source collection.
 */
using OBVATO.Core;
using OBVATO.Core.CoreApp;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
  public class FeeImpositionCollectionModel : BusinessObjectCollectionModel<FeeImpositionCollectionItemModel, FeeImposition>
  {
    public FeeImpositionCollectionModel(FeeImpositionCollection feeImpostions)
      : base(feeImpostions)
    {
      InitializeCollection();
    }

    public override string Name
    {
      get
      {
        return ModelStrings.FeeImpositionCollectionModelName;
      }
    }

    protected override FeeImpositionCollectionItemModel CreateItem(FeeImposition sourceItem)
    {
      return new FeeImpositionCollectionItemModel(sourceItem);
    }

    protected override FeeImposition GetSourceItem(FeeImpositionCollectionItemModel item)
    {
      return item.FeeImposition;
    }

    protected override void SetCollectionParent(FeeImpositionCollectionItemModel item)
    {
      // If the source is of another type, or its parent is not a Matter, the item keeps no matter
      // link and no error is raised.
      FeeImpositionCollection collection = m_SourceCollection as FeeImpositionCollection;
      if (collection != null)
      {
        Matter matter = collection.Parent as Matter;
        if (matter != null)
        {
          FeeImposition addr = item.FeeImposition;
          addr.Matter = matter;
        }
      }
    }
  }
}
