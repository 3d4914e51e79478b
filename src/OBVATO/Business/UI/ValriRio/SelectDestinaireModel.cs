using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Choice of the recipients of an email: each recipient is checked as "To" or "Cc". The list
    /// keeps the order given (Position); employees are listed only with ShowEmploye. SaveCommand
    /// keeps the recipients checked among those the view shows, which ToActors and CcActors return.
    /// </summary>
    public class SelectDestinaireModel : JCCoreView
    {
        private readonly ObservableCollection<Destinataire> m_Destinataires;
        private readonly ICollectionView m_DestinatairesView;
        private bool m_ShowEmploye;
        private readonly bool m_AllowCc;
        private List<Destinataire> m_To = new List<Destinataire>();
        private List<Destinataire> m_Cc = new List<Destinataire>();
        private ICommand m_SaveCommand;

        public SelectDestinaireModel(IEnumerable<Destinataire> destinataires, bool showEmploye, bool allowCc)
        {
            m_Destinataires = new ObservableCollection<Destinataire>(destinataires ?? Enumerable.Empty<Destinataire>());
            int position = 0;
            foreach (Destinataire destinataire in m_Destinataires)
            {
                destinataire.Position = position++;
            }
            m_DestinatairesView = new ListCollectionView(m_Destinataires);
            m_ShowEmploye = showEmploye;
            m_AllowCc = allowCc;
        }

        public ObservableCollection<Destinataire> Destinataires
        {
            get { return m_Destinataires; }
        }

        public ICollectionView DestinatairesView
        {
            get { return m_DestinatairesView; }
        }

        /// <summary>
        /// Employees are listed too; the view's filter reads it, so the view is refreshed.
        /// </summary>
        public bool ShowEmploye
        {
            get { return m_ShowEmploye; }
            set
            {
                if (m_ShowEmploye != value)
                {
                    m_ShowEmploye = value;
                    NotifyPropertyChanged("ShowEmploye");
                    m_DestinatairesView.Refresh();
                }
            }
        }

        /// <summary>
        /// Recipients may be put in copy; otherwise only "To" counts.
        /// </summary>
        public bool AllowCc
        {
            get { return m_AllowCc; }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    m_SaveCommand = new RelayCommand(x => Save(), x => true);
                }
                return m_SaveCommand;
            }
        }

        private void Save()
        {
            List<Destinataire> shown = m_DestinatairesView.Cast<Destinataire>().OrderBy(x => x.Position).ToList();
            m_To = shown.Where(x => x.To).ToList();
            m_Cc = m_AllowCc ? shown.Where(x => x.Cc).ToList() : new List<Destinataire>();
        }

        public List<Actor> ToActors()
        {
            return m_To.Select(x => x.Actor).ToList();
        }

        public List<Actor> CcActors()
        {
            return m_Cc.Select(x => x.Actor).ToList();
        }
    }
}
