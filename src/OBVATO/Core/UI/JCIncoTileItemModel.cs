/*
 * Tile model for starting an incorporation from a form tile. It exposes a jurisdiction whose
 * display text falls back to a federal label when none is set. The tile control is created once
 * and bound to this model. Running the tile executes the externally assigned ExecuteIncoCommand
 * and marks the tile opened, and enlarging the tile moves keyboard focus to the control's
 * dropdown.
 */
using OBVATO.Business.UI;
using OBVATO.Core.DataObjects;
using OBVATO.ESCCRAC.UI;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
    public class JCIncoTileItemModel : JCFormTileItemModel
    {
        #region member

        private List<System.Tuple<string, OBVATO.Core.DataObjects.Division>> m_Juridictions;

        private OBVATO.Core.DataObjects.Division m_Juridiction;

        private FrameworkElement m_TileControl;

        private ICommand m_ExecuteInco;
        #endregion

        public JCIncoTileItemModel(OBVATO.Core.DataObjects.Context context) : base(context)
        {
        }

        #region propeties
        public List<System.Tuple<string, Division>> Juridictions
        {
            get
            {
                return m_Juridictions;
            }
        }

        public Division Juridiction
        {
            get
            {
                return m_Juridiction;
            }
            set
            {
                // Notifies only on a real change. JuridictionText is raised too because it is
                // computed from this value.
                if (this.m_Juridiction != value)
                {
                    this.m_Juridiction = value;
                    this.NotifyPropertyChanged("Juridiction");
                    this.NotifyPropertyChanged("JuridictionText");
                }
            }
        }

        public string JuridictionText
        {
            get
            {
                // With no jurisdiction selected, the federal label is shown.
                if (Juridiction == null)
                {
                    return OBVATO.Business.UI.ESCCRACUIStrings.TxtFederal;
                }
                return Juridiction.Name.Value;
            }
        }

        public override System.Windows.FrameworkElement TileControl
        {
            get
            {
                if (m_TileControl == null)
                {
                    m_TileControl = new OBVATO.ESCCRAC.UI.JCIncoTileControl() { DataContext = this };
                }
                return m_TileControl;
            }
        }

        public override ICommand DoCommand
        {
            get
            {
                // A new RelayCommand wrapping Do is returned on each read.
                return new RelayCommand(x => Do(x));
            }
        }

        private void Do(object parameter)
        {
            // ExecuteIncoCommand must be assigned before the tile is run, and it receives null as
            // its parameter.
            this.ExecuteIncoCommand.Execute(null);
            this.TileOpened = true;
        }

        /// <summary>
        /// Focus is queued at Input priority so it runs after pending layout and rendering of the
        /// enlarged tile, when the dropdown can take focus.
        /// </summary>
        protected override void EnlargeTile()
        {
            (this.TileControl as JCIncoTileControl).Dispatcher.BeginInvoke(new System.Action(() =>
            {
                (this.TileControl as JCIncoTileControl).Dropdown.Focus();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        protected override void DecreaseTile()
        {

        }


        public ICommand ExecuteIncoCommand
        {
            get { return m_ExecuteInco; }
            set
            {
                if (m_ExecuteInco != value)
                {
                    m_ExecuteInco = value;
                    NotifyPropertyChanged("ExecuteInco");
                }
            }
        }
        #endregion
    }
}
