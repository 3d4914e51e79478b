using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using OBVATO.Core.Interfaces;
using OBVATO.Utilities;
using OBVATO.Utilities.UI.Helpers;
using System.Windows.Controls.Primitives;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// 
	/// </summary>
	public class ContainerModel : JCBaseModel
	{
		/// <summary>
		/// Occurs when [on container closing].
		/// </summary>
		public event CancelEventHandler OnContainerClosing;
		
		/// <summary>
		/// Occurs when [on container closed].
		/// </summary>
		public event EventHandler OnContainerClosed;

		/// <summary>
		/// Occurs when [on content changing].
		/// </summary>
		public event CancelEventHandler OnContentChanging;

		/// <summary>
		/// Occurs when [on content changed].
		/// </summary>
		public event EventHandler OnContentChanged;

		/// <summary>
		/// 
		/// </summary>
		private FrameworkElement m_Content;
		
		/// <summary>
		/// 
		/// </summary>
		private FrameworkElement m_Container;

		/// <summary>
		/// 
		/// </summary>
		private ImageSource m_Icon;

		/// <summary>
		/// 
		/// </summary>
		public ContainerModel()
		{

		}

		/// <summary>
		/// Gets or sets the content.
		/// </summary>
		/// <value>
		/// The content.
		/// </value>
		public FrameworkElement Content
		{
			get
			{
				return m_Content;
			}
			set
			{
				// Setting the same instance again raises no events and no change notice.
				if (m_Content != value)
				{
					if (OnContentChanging != null)
					{
						CancelEventArgs e = new CancelEventArgs();
						// Any handler can veto the change by setting Cancel; the content then
						// stays as it was and no notice is raised. Callers check Content
						// afterwards to see whether it took.
						OnContentChanging(this, e);
						if (e.Cancel)
							return;
					}

					m_Content = value;
					NotifyPropertyChanged("Content");

					if (OnContentChanged != null)
						OnContentChanged(this, new EventArgs());
				}
			}
		}

		/// <summary>
		/// Gets or sets the container.
		/// </summary>
		/// <value>
		/// The container.
		/// </value>
		public FrameworkElement Container
		{
			get
			{
				return m_Container;
			}
			set
			{
				if (m_Container != value)
				{
					// Only Window containers forward Closing and Closed; handlers are moved from
					// the old window to the new one so a replaced window no longer raises this
					// model's events.
					if (m_Container != null && m_Container is Window)
					{
						((Window)m_Container).Closing -= ContainerModel_Closing;
						((Window)m_Container).Closed -= ContainerModel_Closed;
					}

					m_Container = value;

					if (m_Container != null && m_Container is Window)
					{
						((Window)m_Container).Closing += ContainerModel_Closing;
						((Window)m_Container).Closed += ContainerModel_Closed;
					}
					
					NotifyPropertyChanged("Container");
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the Menu Icon.
		/// </summary>
		/// <value>
		/// The Container Icon.
		/// </value>
		public ImageSource Icon
		{
			get
			{
				return m_Icon;
			}
			set
			{
				if (m_Icon != value)
				{
					m_Icon = value;
					NotifyPropertyChanged("Icon");
				}
			}
		}
		#region Event Handlers

		/// <summary>
		/// Forwards the window's cancel args unchanged, so a subscriber that sets Cancel keeps the
		/// window open.
		/// </summary>
		private void ContainerModel_Closing(object sender, CancelEventArgs e)
		{
			if (OnContainerClosing != null)
				OnContainerClosing(sender, e);
		}

		private void ContainerModel_Closed(object sender, EventArgs e)
		{
			if (OnContainerClosed != null)
				OnContainerClosed(sender, e);
		}
		#endregion
	}
}
