/*
 * Hosts a JCSearchPanelControl in an 800 by 600 overlay window and closes the window once the
 * panel raises ItemFound.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
	public class JCSearchPanelWindow : JCOverlay
	{
		#region Constructors and destructor

		public JCSearchPanelWindow()
			: base()
		{
			m_searchPanel = new JCSearchPanelControl();
			this.Control = m_searchPanel;
			this.Height = 600;
			this.Width = 800;

            // Subscribed in the constructor, so the window reacts to its own panel for its whole
            // lifetime.
            m_searchPanel.ItemFound += new EventHandler(searchPanel_ItemFound);
		}

		#endregion Constructors and destructor

		#region Private methods

        void searchPanel_ItemFound(object sender, EventArgs e)
        {
            // Setting DialogResult to true before Close marks the window as accepted for the code
            // that showed it.
            this.DialogResult = true;
            this.Close();
        }

        #endregion Private methods

		#region Public properties

		public JCSearchPanelControl SearchPanel
		{
			get
			{
				return m_searchPanel;
			}
		}

		#endregion Public properties

		#region Fields (1) 

        private JCSearchPanelControl m_searchPanel;

		#endregion Fields 
	}
}
