using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A text block that marks each occurrence of the searched text with a background.
	/// </summary>
	public class JCHighlightTextBlock : TextBlock
	{
		public static new readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(JCHighlightTextBlock), new PropertyMetadata(null, OnChanged));

		public static readonly DependencyProperty SearchTextProperty =
			DependencyProperty.Register("SearchText", typeof(string), typeof(JCHighlightTextBlock), new PropertyMetadata(null, OnChanged));

		public static readonly DependencyProperty IsHighlightProperty =
			DependencyProperty.Register("IsHighlight", typeof(bool), typeof(JCHighlightTextBlock), new PropertyMetadata(true, OnChanged));

		public static readonly DependencyProperty IsMatchCaseProperty =
			DependencyProperty.Register("IsMatchCase", typeof(bool), typeof(JCHighlightTextBlock), new PropertyMetadata(false, OnChanged));

		public static readonly DependencyProperty HighlightBackgroundProperty =
			DependencyProperty.Register("HighlightBackground", typeof(Brush), typeof(JCHighlightTextBlock), new PropertyMetadata(Brushes.Yellow, OnChanged));

		public new string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public string SearchText
		{
			get { return (string)GetValue(SearchTextProperty); }
			set { SetValue(SearchTextProperty, value); }
		}

		public bool IsHighlight
		{
			get { return (bool)GetValue(IsHighlightProperty); }
			set { SetValue(IsHighlightProperty, value); }
		}

		public bool IsMatchCase
		{
			get { return (bool)GetValue(IsMatchCaseProperty); }
			set { SetValue(IsMatchCaseProperty, value); }
		}

		public Brush HighlightBackground
		{
			get { return (Brush)GetValue(HighlightBackgroundProperty); }
			set { SetValue(HighlightBackgroundProperty, value); }
		}

		private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((JCHighlightTextBlock)d).UpdateInlines();
		}

		private void UpdateInlines()
		{
			Inlines.Clear();
			string text = Text ?? string.Empty;
			string search = SearchText;
			if (!IsHighlight || string.IsNullOrEmpty(search))
			{
				Inlines.Add(new Run(text));
				return;
			}

			var comparison = IsMatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
			int position = 0;
			int index;
			while ((index = text.IndexOf(search, position, comparison)) >= 0)
			{
				if (index > position)
					Inlines.Add(new Run(text.Substring(position, index - position)));
				Inlines.Add(new Run(text.Substring(index, search.Length)) { Background = HighlightBackground });
				position = index + search.Length;
			}
			if (position < text.Length)
				Inlines.Add(new Run(text.Substring(position)));
		}
	}
}
