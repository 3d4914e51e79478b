using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	/// <summary>
	///     Provides a custom suggestions popup listing the bound suggestions, from which the user can pick one
	///     with the keyboard or the mouse.
	///     Interaction logic for SuggestionsPopupControl.xaml
	/// </summary>
	public partial class JCSuggestionsPopupControl : JCCoreControl
	{
		public JCSuggestionsPopupControl()
		{
			InitializeComponent();
			// The inner list binds against this control rather than the inherited DataContext.
			PART_ItemsPresenter.DataContext = this;
			LostFocus += control_LostFocus;
		}

		private void control_LostFocus(object sender, RoutedEventArgs e)
		{
			// LostFocus also arrives when focus moves between parts of this control, such as into
			// the list. The selection is applied only once both focus and mouse capture have left
			// the whole control.
			if (!IsMouseCaptureWithin && !IsKeyboardFocusWithin)
			{
				applySelection(e);
			}
		}

		private void newList_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				// Return applies the selection but leaves the key unhandled, so it keeps routing.
				// Tab is marked handled so focus does not move on after applying.
				case Key.Return:
					applySelection(e);
					break;
				case Key.Tab:
					applySelection(e);
					e.Handled = true;
					break;

			}
		}

		private void newList_MouseClick(object sender, MouseButtonEventArgs e)
		{
			var clickedCont = sender as ListBoxItem;
			if (clickedCont != null)
			{
				// The item is taken from the clicked container, not from the list's SelectedItem.
				// The list is then synced to it, and the applied event fires right away.
				SelectedSuggestion = PART_ItemsPresenter.ItemContainerGenerator.ItemFromContainer(clickedCont);
				PART_ItemsPresenter.SelectedItem = SelectedSuggestion;
				if (SelectedSuggestionApplied != null)
				{
					SelectedSuggestionApplied(this, e);
				}
				e.Handled = true;
			}
			else
			{
				// A click whose sender is not a ListBoxItem clears the suggestion without raising
				// the applied event.
				SelectedSuggestion = null;
			}
		}
		

		#region SuggestionsProperty

		/// <summary>
		///     Identifies the Suggestions dependency property
		/// </summary>
		public static readonly DependencyProperty SuggestionsProperty =
			DependencyProperty.Register("Suggestions", typeof(IList), typeof(JCSuggestionsPopupControl),
				new PropertyMetadata(null, SuggestionsChanged));

		/// <summary>
		///     Gets or sets the Suggestions attribute. IList that will be the data source for the suggestions popup.
		/// </summary>
		/// <value>The suggestions.</value>
		public IList Suggestions
		{
			get { return (IList)GetValue(SuggestionsProperty); }
			set { SetValue(SuggestionsProperty, value); }
		}

		#endregion SuggestionsProperty

		#region Control Property Handlers

		/// <summary>
		///     Occurs when the selected suggestion changes.
		/// </summary>
		public event DependencyPropertyChangedEventHandler SelectedSuggestionChanged;

		/// <summary>
		///     May be subscribed to, to be notified when a suggestion is applied
		///     by the suggestion popup control.
		/// </summary>
		public event EventHandler SelectedSuggestionApplied;

		/// <summary>
		///     Identifies the SelectedSuggestion dependency property
		/// </summary>
		public static readonly DependencyProperty SelectedSuggestionProperty =
			DependencyProperty.Register("SelectedSuggestion", typeof(object), typeof(JCSuggestionsPopupControl),
				new PropertyMetadata(null, OnSelectedSuggestionChanged));

		/// <summary>
		///     Gets or sets the selected suggestion.
		/// </summary>
		/// <value>The selected suggestion.</value>
		public object SelectedSuggestion
		{
			get { return GetValue(SelectedSuggestionProperty); }
			set { SetValue(SelectedSuggestionProperty, value); }
		}

		/// <summary>
		///     What to hightlight in a search get set when suggestions are bound to the control
		/// </summary>

		#region Property HighlightedText
		public string HighlightedText
		{
			get { return (string)GetValue(HighlightedTextProperty); }
			set { SetValue(HighlightedTextProperty, value); }
		}

		/// <summary>
		///     The HighlightedText DependencyProperty
		/// </summary>
		public static readonly DependencyProperty HighlightedTextProperty =
			DependencyProperty.Register(
			"HighlightedText",
				typeof(string),
				typeof(JCSuggestionsPopupControl),
			new PropertyMetadata(""));
		#endregion

		#region Property SearchDelimiter
		/// <summary>
		/// If not empty this is used to separate out suggestions further so users can enter
		/// mult-words delimited by used this and get recursive suggestions down the list.
		/// </summary>
		public string SearchDelimiter
		{
			get { return (string)GetValue(SearchDelimiterProperty); }
			set { SetValue(SearchDelimiterProperty, value); }
		}

		/// <summary>
		///     The SearchDelimiter DependencyProperty
		/// </summary>
		public static readonly DependencyProperty SearchDelimiterProperty =
			DependencyProperty.Register(
			"SearchDelimiter",
				typeof(string),
				typeof(JCSuggestionsPopupControl),
			new PropertyMetadata(""));
		#endregion
		#endregion Control Property Handlers

		#region DependecyPropertyMethods

		/// <summary>
		///     Called when [suggestions changed].
		/// </summary>
		/// <param name="element">The element being sourced.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
		private static void SuggestionsChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
		{
			JCSuggestionsPopupControl control = element as JCSuggestionsPopupControl;
			// A null or empty list clears the items the list already had and returns early.
			if (control.Suggestions == null || control.Suggestions.Count == 0)
			{
				control.PART_ItemsPresenter.ItemsSource = control.Suggestions;
				return;
			}
			control.PART_ItemsPresenter.ItemsSource = control.Suggestions;
		}

		/// <summary>
		/// Called when the selected suggestion changed.
		/// </summary>
		/// <param name="element">The element being computed.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void OnSelectedSuggestionChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
		{
			JCSuggestionsPopupControl control = element as JCSuggestionsPopupControl;
			// This fires on every change, including a clear to null. SelectedSuggestionApplied
			// fires only when a selection is applied.
			if (control.SelectedSuggestionChanged != null)
			{
				control.SelectedSuggestionChanged(control, e);
			}
		}
		#endregion DependecyPropertyMethods

		#region Helper Methods

		/// <summary>
		///     A helper method that moves the keyboard focus to the inner list so the user can select
		///     a suggestion using the keyboard.
		/// </summary>
		/// <returns>True if focus was set.</returns>
		public bool FocusSuggestions()
		{
			return PART_ItemsPresenter.Focus();
		}

		/// <summary>
		///     Applies the selected item of the list as the selected suggestion and notifies subscribers,
		///     or clears the selected suggestion when nothing is selected.
		/// </summary>
		private void applySelection(EventArgs e)
		{

			// A SelectedIndex of -1 means nothing is selected. In that case the suggestion is
			// cleared and no applied event is raised.
			if (PART_ItemsPresenter.ItemsSource != null && PART_ItemsPresenter.SelectedIndex != -1)
			{
				SelectedSuggestion = PART_ItemsPresenter.SelectedItem;
				if (SelectedSuggestionApplied != null)
				{
					SelectedSuggestionApplied(this, e);
				}
			}
			else
			{
				SelectedSuggestion = null;
			}
		}
		#endregion Helper Methods
	}
}
