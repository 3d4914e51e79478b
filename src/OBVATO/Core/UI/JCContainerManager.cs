using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq;
using OBVATO.Core.Interfaces;
using OBVATO.Utilities;
using OBVATO.Utilities.UI.Helpers;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// 
	/// </summary>
	public class JCContainerManager : JCBaseModel
	{
		/// <summary>
		/// 
		/// </summary>
		public event System.ComponentModel.CancelEventHandler PreviewPreviousContent;
		
		/// <summary>
		/// 
		/// </summary>
		private ContainerModel m_ContainerModel;
		
		/// <summary>
		/// 
		/// </summary>
		private bool m_CanCloseParentWindow;

		/// <summary>
		/// 
		/// </summary>
		private Stack<FrameworkElement> m_ContentHistory = new Stack<FrameworkElement>();
		
		/// <summary>
		/// 
		/// </summary>
		private Stack<FrameworkElement> m_PreviousContentHistory = new Stack<FrameworkElement>();

		/// <summary>
		/// 
		/// </summary>
		public JCContainerManager(ContainerModel containerModel = null)
		{
			m_ContainerModel = containerModel;
		}

		#region ContainerModel Methods
		
		/// <summary>
		/// Gets the Container Model.
		/// </summary>
		/// <value>
		/// The container model.
		/// </value>
		public ContainerModel ContainerModel
		{
			get
			{
				if (m_ContainerModel == null)
					m_ContainerModel = new ContainerModel();
				
				return m_ContainerModel;
			}
		}
		#endregion

		#region Content Methods

		/// <summary>
		/// Sets the content.
		/// </summary>
		/// <param name="newContent">The new content.</param>
		public void SetContent(FrameworkElement newContent)
		{
			// Reselecting the content already on top only refreshes it and adds no duplicate
			// history entry. Peek is safe here because CanRefreshContent ensures the stack is not
			// empty.
			if (CanRefreshContent() && m_ContentHistory.Peek() == newContent)
			{
				RefreshContent();
				return;
			}

			ContainerModel.Content = newContent;

			// History changes only if the content change was not cancelled by OnContentChanging
			// and was not null.
			if (newContent != null && ContainerModel.Content == newContent)
			{
				m_ContentHistory.Push(newContent);
				// A new navigation drops the forward history and disposes the DataContexts in it,
				// like a browser.
				DisposeContents(m_PreviousContentHistory);
				NotifyPropertyChanged("CurrentContent");
			}
		}

		/// <summary>
		/// Sets the content.
		/// </summary>
		/// <param name="newContent">The new content.</param>
		/// <param name="title">The title.</param>
		public void SetContent(FrameworkElement newContent, string title)
		{
			SetContent(newContent);
			// The title is set only when the content was accepted and the container is a window.
			if (ContainerModel.Content == newContent && ContainerModel.Container != null && ContainerModel.Container is Window)
				(ContainerModel.Container as Window).Title = title;
		}

		/// <summary>
		/// Gets the current view.
		/// </summary>
		/// <value>
		/// The current content.
		/// </value>
		public FrameworkElement CurrentContent
		{
			get
			{
				if (m_ContentHistory.Any())
					return m_ContentHistory.Peek();
				return null;
			}
		}
		
		/// <summary>
		/// Refreshes the content.
		/// </summary>
		public void RefreshContent()
		{
			// Throws if nothing has been shown yet; call CanRefreshContent first.
			ContainerModel.Content = m_ContentHistory.Peek();																	
		}

		/// <summary>
		/// Previous Content.
		/// </summary>
		public void PreviousContent()
		{
			if (BeforePreviousContent())
			{
				// The current view moves to the forward stack so NextContent can bring it back.
				// Needs two entries, otherwise Peek throws on an empty stack.
				m_PreviousContentHistory.Push(m_ContentHistory.Pop());
				ContainerModel.Content = m_ContentHistory.Peek();
				NotifyPropertyChanged("CurrentContent");
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		private bool BeforePreviousContent()
		{
			bool cancel = false;
			System.ComponentModel.CancelEventHandler invoker = PreviewPreviousContent;
			if (invoker != null)
			{
				var args = new System.ComponentModel.CancelEventArgs(cancel);
				// Handlers run one at a time and the first one that cancels stops the rest.
				foreach (System.ComponentModel.CancelEventHandler component in invoker.GetInvocationList())
				{
					component.Invoke(this, args);
					if (args.Cancel)
					{
						cancel = true;
						break;
					}
				}
			}
			return !cancel;
		}
		
		/// <summary>
		/// Nexts the content.
		/// </summary>
		public void NextContent()
		{
			// No guard: throws on an empty forward stack, so check HasNextContent first. This step
			// raises no PreviewPreviousContent.
			m_ContentHistory.Push(m_PreviousContentHistory.Pop());
			ContainerModel.Content = m_ContentHistory.Peek();
			NotifyPropertyChanged("CurrentContent");
		}

		/// <summary>
		/// Determines whether this instance [can refresh content].
		/// </summary>
		/// <returns></returns>
		public bool CanRefreshContent()
		{
			return m_ContentHistory.Count > 0;
		}

		/// <summary>
		/// Determines whether this instance [has previous content].
		/// </summary>
		/// <returns></returns>
		public bool HasPreviousContent()
		{
			// The first entry is the root view, so going back needs at least two entries.
			return m_ContentHistory.Count > 1;
		}

		/// <summary>
		/// Determines whether this instance [has next content].
		/// </summary>
		/// <returns></returns>
		public bool HasNextContent()
		{
			return m_PreviousContentHistory.Count > 0;
		}

		#endregion

		#region Show (Window, Popup) Methods

		
		/// <summary>
		/// Shows the window.
		/// </summary>
		/// <param name="window">The parent.</param>
		/// <param name="title">The title.</param>
		/// <param name="content">The content.</param>
		/// <param name="dataContext">The data context.</param>
		public void ShowNonModal(JCCoreWindow window, string title, FrameworkElement content, Object dataContext)
		{
			if(ContainerModel.Icon != null)
			{
				window.Icon = ContainerModel.Icon;
			}
			else
			{
				// Used only when the container model has no icon of its own.
				window.Icon = Singleton<JCCoreResource>.Instance.Dictionary["IxdeVexImageSource"] as System.Windows.Media.ImageSource;
			}

			// The close handler disposes both histories, so content must not outlive the window.
			window.Closed += window_Closed;
			ContainerModel.Container = window;
			// Content is set before the window is shown so it is in place when the window opens.
			SetContent(content);
			window.ShowModless(title, new JCContainerControl() { DataContext = ContainerModel }, window.Owner != null ? window.Owner : JCWindowHelper.GetActiveWndow(), dataContext);
		}
		
		/// <summary>
		/// Shows the window.
		/// </summary>
		/// <param name="window">The parent.</param>
		/// <param name="title">The title.</param>
		/// <param name="content">The content.</param>
		/// <returns></returns>
		public bool ShowModal(JCCoreWindow window, string title, FrameworkElement content, Object dataContext)
		{
			if (ContainerModel.Icon != null)
			{
				window.Icon = ContainerModel.Icon;
			}
			else
			{
				window.Icon = Singleton<JCCoreResource>.Instance.Dictionary["IxdeVexImageSource"] as System.Windows.Media.ImageSource;
			}
			window.Closed += window_Closed;
			ContainerModel.Container = window;
			
			// Null leaves the current content in place, so a caller can show a window around a
			// view that was set earlier.
			if(content != null)
				SetContent(content);

			bool? result = window.ShowModal(title, new JCContainerControl() { DataContext = ContainerModel }, window.Owner != null ? window.Owner : JCWindowHelper.GetActiveWndow(), dataContext, false);
			// Null, meaning no dialog result, counts the same as false.
			if (!(result == true)) return false;
			
			return true;
		}

		/// <summary>
		/// Shows the window modally (the form with the window's type).
		/// </summary>
		public bool ShowModal<T>(T window, string title, FrameworkElement content, Object dataContext) where T : JCCoreWindow
		{
			return ShowModal((JCCoreWindow)window, title, content, dataContext);
		}

		/// <summary>
		/// Windows the closed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		void window_Closed(object sender, EventArgs e)
		{
			JCCoreWindow window = sender as JCCoreWindow;
			if (ContainerModel.Container == window)
				ContainerModel.Container = null;

			// Both histories are disposed and emptied on close, so this manager starts fresh if it
			// is shown again.
			DisposeContents(m_ContentHistory);
			DisposeContents(m_PreviousContentHistory);
			window.Closed -= window_Closed;
		}


		
		/// <summary>
		/// Shows a popup.
		/// </summary>
		/// <param name="popup">The popup.</param>
		/// <param name="content">The content.</param>
		/// <param name="dataContext">The data context.</param>
		public void ShowPopup(Popup popup, FrameworkElement content, Object dataContext)
		{
			ContainerModel.Container = popup;
			SetContent(content);
			popup.Child = new JCContainerControl() { DataContext = ContainerModel };
			popup.DataContext = dataContext;
			popup.IsOpen = true;
		}

		#endregion

		#region Close Methods

		/// <summary>
		/// Determines whether this instance can close container.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this instance can close container; otherwise, <c>false</c>.
		/// </returns>
		public bool CanCloseContainer()
		{
			if (ContainerModel.Container != null && (ContainerModel.Container is Window || ContainerModel.Container is Popup))
				return CanCloseParentWindow;

			return false;
		}

		/// <summary>
		/// Closes the container.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public void CloseContainer(Boolean dialogResult)
		{
			// Setting DialogResult closes a modal window but throws for one shown non-modally; the
			// fallback then closes it directly and passes the result through JCDialogResult.
			if (ContainerModel.Container as Window != null)
			{
				Boolean closeSucceeds = false;
				try
				{
					(ContainerModel.Container as Window).DialogResult = dialogResult;
					closeSucceeds = true;
				}
				catch
				{
				}

				if (!closeSucceeds)
				{
					try
					{
						if (ContainerModel.Container is JCCoreWindow)
						{
							(ContainerModel.Container as JCCoreWindow).JCDialogResult = dialogResult;
						}

						(ContainerModel.Container as Window).Close();
						closeSucceeds = true;
					}
					catch
					{
					}
				}
			}
			else if (ContainerModel.Container as Popup != null)
			{
				(ContainerModel.Container as Popup).IsOpen = false;
			}
		}

		/// <summary>
		/// Disposes the contents.
		/// </summary>
		/// <param name="contents">The contents.</param>
		private void DisposeContents(Stack<FrameworkElement> contents)
		{
			// Only DataContexts that implement IDisposable are disposed; the elements themselves
			// are just dropped from the stack.
			foreach (var item in contents)
			{
				if (item.DataContext is IDisposable)
				{
					((IDisposable)item.DataContext).Dispose();
				}
			}
			contents.Clear();
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether [can close window].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [can close window]; otherwise, <c>false</c>.
		/// </value>
		public bool CanCloseParentWindow
		{
			get { return m_CanCloseParentWindow; }
			set
			{
				if (m_CanCloseParentWindow != value)
				{
					m_CanCloseParentWindow = value;
				}
			}
		}
	#endregion
	}
}
