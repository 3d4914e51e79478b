using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The citizenships of a person, one country a row, edited on the person's card and saved
    /// with the person.
    /// </summary>
    public class JCCitizenshipCollectionView : JCBusinessObjectCollectionView<Citizenship>
    {
        private readonly Actor m_Actor;

        public JCCitizenshipCollectionView(CitizenshipCollection collection, Actor actor)
            : base(collection, false, actor?.Context)
        {
            m_Actor = actor;
            ModelUniqueTag = "JCCitizenshipCollectionView";
            ColumnDefinitions.Add(new JCListColumnDefinition(UIStrings.AddressCountry, "Country", CountryCollection.Get(Context), true)
            {
                Width = 0,
                UniqueTag = ModelUniqueTag + ".Country"
            });

            AddRemoveItemCommand();
        }

        protected override object CreateNewItem(object parameter)
        {
            return new Citizenship(Context) { Actor = m_Actor };
        }
    }
}
