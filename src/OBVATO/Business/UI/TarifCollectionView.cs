/*
 * Editable list of fees (tarifs) with lifetime handling from its base. It supplies the selectable
 * fee levels, read once from the fee classification. New fees get a default level when no
 * open-ended fee without a level exists. Fees that are still in use cannot be removed, and
 * collection errors are shown as a bulleted message.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Classes;
using System.Collections.Generic;
using System.Linq;


namespace OBVATO.Business.UI
{
    public class TarifCollectionView : LifetimeModelCollectionView
    {
        #region Fields

        private ICSRHandler m_CSRHandler;
        private List<ClassificationItem> m_TarifLevels;

        #endregion

        #region Constructors

        public TarifCollectionView(TarifCollectionModel tarifs, Context context = null, JCContainerManager containerManager = null) : base(tarifs, context, containerManager)
        {

        }

        #endregion

        /// <summary>
        /// If no handler is assigned, a default one for this context is created on first read;
        /// assigning a different handler raises a change notice.
        /// </summary>
        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                    m_CSRHandler = new OBVATO.Business.UI.ValriRio.CSRHandler(this.Context);
                return m_CSRHandler;
            }
            set
            {
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }

        public List<ClassificationItem> TarifLevels //On regarde le seul pour l'instant.
        {
            get
            {
                // The levels are loaded once, on first read, and kept for the life of the view.
                if (m_TarifLevels == null)
                {
                    m_TarifLevels = new List<ClassificationItem>();
                    ClassificationDef def = new ClassificationDef(this.Context);
                    // Only the classification whose SystemId equals FeeClassification is loaded.
                    def.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, ClassificationSystemIds.FeeClassification, Criterion.Operators.Equal));

                    // The tree is flattened, and only selectable items are kept, sorted by
                    // PathValue; a definition with no items leaves the list empty.
                    if (def.Items.Count > 0)
                        m_TarifLevels.AddRange(def.Items.GetFlatDictionaryItems().Select(x => x.Value).Where(x => x.IsSelectable).OrderBy(x => x.PathValue));

                }
                // Each read returns a copy, so callers cannot change the cached list.
                return m_TarifLevels.ToList();
            }
        }

        protected override object GetId(object item)
        {
            return (item as TarifCollectionItemModel).Id;
        }

        /// <summary>
        /// Ajoute un nouveau tarif...
        /// </summary>
        /// <param name="parameter"></param>
        protected override void ExecuteAddItem(object parameter)
        {
            int? level = null;

            // A default level applies only when no existing fee has both no LevelId and no End
            // date.
            if (!Tarifs.Any(x => !x.LevelId.HasValue && !x.End.HasValue))
            {
                // Example: if every fee has a level or an end date, the new fee gets the Id of the
                // level with SystemId 1; if any fee lacks both, the level stays null.
                var def = TarifLevels.FirstOrDefault(x => x.SystemId == 1);
                if (def != null) //Au cas ou le AnySystemItem aurait été supprimer...
                    level = def.Id;
            }


            // The new fee is wrapped in an item model before it is added, and its level may still
            // be null.
            AddItem(new TarifCollectionItemModel(new Fee(Context) { LevelId = level }
            ));
        }


        protected override bool CanExecuteRemoveItem(object parameter)
        {
            // The command is enabled for any non-null selection; the type check happens in
            // ExecuteRemoveItem.
            return parameter != null;
        }

        protected override void ExecuteRemoveItem(object parameter)
        {
            // A parameter that is not a tarif item model becomes null here, so the removal does
            // nothing.
            TarifCollectionItemModel tarif = parameter as TarifCollectionItemModel;
            if (tarif != null)
            {
                // A fee that is in use is never passed to the base removal; the user gets an error
                // message instead.
                if (tarif.IsUsedTarif())
                {
                    JCMsgBox.ShowError(BUIStrings.FeeCodeUsedAndCantDelete);
                    return;
                }


                base.ExecuteRemoveItem(parameter);

            }

        }

        protected override string GetCollectionErrorMsg(int errorLvl = 0)
        {
            // Each error line gets a bullet prefix; null means there is no message, including when
            // the collection is not a TarifCollectionModel.
            if (Tarifs != null)
                return Tarifs.GetCollectionErrorMsg("  • ", errorLvl);

            return null;
        }

        #region Properties

        protected TarifCollectionModel Tarifs
        {
            // This is null when the base collection is of a different type.
            get { return Collection as TarifCollectionModel; }
        }

        #endregion

    }
}
