using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Documents;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Turns a message with simple inline markup into text elements: &lt;Bold&gt; (or &lt;b&gt;),
	/// &lt;Italic&gt; (&lt;i&gt;), &lt;Underline&gt; (&lt;u&gt;), &lt;LineBreak/&gt; (&lt;br/&gt;) and line
	/// breaks; everything else is plain text.
	/// </summary>
	public static class FormattedTextBehavior
	{
		private static readonly Regex s_Tokens = new Regex(@"<(/?)(Bold|b|Italic|i|Underline|u|LineBreak|br)\s*(/?)>|\r\n|\n", RegexOptions.IgnoreCase);

		public static Inline Traverse(string text)
		{
			var root = new Span();
			var stack = new Stack<Span>();
			stack.Push(root);
			if (string.IsNullOrEmpty(text))
				return root;

			int position = 0;
			foreach (Match match in s_Tokens.Matches(text))
			{
				if (match.Index > position)
					stack.Peek().Inlines.Add(new Run(text.Substring(position, match.Index - position)));
				position = match.Index + match.Length;

				string tag = match.Groups[2].Value.ToLowerInvariant();
				if (tag.Length == 0 || tag == "linebreak" || tag == "br")
				{
					stack.Peek().Inlines.Add(new LineBreak());
				}
				else if (match.Groups[1].Value == "/")
				{
					// A closing tag without its opening one is ignored.
					if (stack.Count > 1)
						stack.Pop();
				}
				else if (match.Groups[3].Value != "/")
				{
					Span span;
					if (tag == "bold" || tag == "b")
						span = new Bold();
					else if (tag == "italic" || tag == "i")
						span = new Italic();
					else
						span = new Underline();
					stack.Peek().Inlines.Add(span);
					stack.Push(span);
				}
			}
			if (position < text.Length)
				stack.Peek().Inlines.Add(new Run(text.Substring(position)));
			return root;
		}
	}
}
