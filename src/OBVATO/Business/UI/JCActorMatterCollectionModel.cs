/*
 * A collection view model over an actor's matter report. Opening an item opens that matter's edit
 * form, item ids are matter ids, and a command shows all of the actor's matters together in a
 * multi-matter window. ActorId must be set before that command runs, because it reloads the
 * matters by ActorId instead of reusing the displayed rows. The command's availability depends
 * only on the displayed collection having rows.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using System.Linq;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class JCActorMatterCollectionModel : JCCollectionView
    {
        #region Field members

        private int m_ActorId;
        private ICommand m_OpenMultiMatterCommand;

        #endregion

        #region Constructors
        public JCActorMatterCollectionModel(ActorMatterReport actorMatters, Context context)
           : base(actorMatters, context, null, false)
        {
            ModelUniqueTag = "JCActorMatterCollectionModel";
        }
        #endregion

        #region Base class override

        /// <summary>
        /// A null parameter, or one that is not an ActorMatterReportItem, is ignored.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            if(parameter != null && parameter is ActorMatterReportItem)
            {
                ActorMatterReportItem selectedActMatter = parameter as ActorMatterReportItem;
                MatterHelper.EditMatter(selectedActMatter.MatterId, Context);
            }
        }

        protected override object GetId(object item)
        {
            return (item as ActorMatterReportItem).MatterId;
        }

        #endregion

        #region Properties


        public int ActorId
        {
            get
            {
                return m_ActorId;
            }

            set
            {
                if (m_ActorId != value)
                {
                    m_ActorId = value;
                    NotifyPropertyChanged("ActorId");
                }
            }
        }

        public ICommand OpenMultiMatterCommand
        {
            get
            {
                if (m_OpenMultiMatterCommand == null)
                {
                    m_OpenMultiMatterCommand = new RelayCommand(x =>
                    {
                        ExecuteOpenMultiMatterCommand();
                    }, x=> ActorMatters != null && ActorMatters.Count > 0);
                }

                return m_OpenMultiMatterCommand;
            }
        }

        private void ExecuteOpenMultiMatterCommand()
        {
            ActorMatterReport matters = new ActorMatterReport(Context);
            // Loads a fresh report filtered by ActorId rather than reusing the rows currently
            // bound to this view.
            matters.Load(new Criterion(ActorMatterReportAttributes.ActorId, ActorId));
            JCMultiMatterModel multiMatter = new JCMultiMatterModel(matters.Select(x => x.MatterId).ToArray(), Context);
            ActorMatterReportItem firstActMatter = matters.First();
            // The title uses the first row's actor name. The second argument joins the Actor class
            // id and the actor id, giving one key per actor.
            multiMatter.ShowDialog(string.Format(BUIStrings.MultiMatterWindowTitle, firstActMatter.ActorName), $"MultiMatter_{ClassIds.Get(typeof(Actor))}_{firstActMatter.ActorId}");
        }
        #endregion

        #region Content properties

        /// <summary>
        /// Null when the base Collection is not an ActorMatterReport, which keeps the multi-matter
        /// command disabled.
        /// </summary>
        private ActorMatterReport ActorMatters
        {
            get
            {
                return Collection as ActorMatterReport;
            }
        }
        #endregion
    }
}
