using System;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.ValriRio.Fields;

namespace OBVATO.Business.UI.ValriRio
{
	/// <summary>
	/// Quick entry of the document fields in the text boxes of the edit screens: a field code
	/// typed between braces ("{MAT_NUMBER}") is replaced by its value for the objects the screen
	/// edits (a matter, an actor, a corporation...), and F6 asks for a field to insert.
	/// </summary>
	public class CSRHandler : ICSRHandler
	{
		private readonly Context m_Context;
		private readonly object[] m_Parameters;
		private FieldLoader90 m_FieldLoader;

		/// <param name="parameters">The objects whose fields are merged; null items are left out.</param>
		public CSRHandler(Context context, params object[] parameters)
		{
			m_Context = context;
			m_Parameters = (parameters ?? new object[0]).Where(x => x != null).ToArray();
		}

		/// <summary>
		/// The field values, loaded once for the objects given, in the language of the matter when
		/// there is one.
		/// </summary>
		private FieldLoader90 FieldLoader
		{
			get
			{
				if (m_FieldLoader == null)
				{
					Matter matter = m_Parameters.OfType<Matter>().FirstOrDefault();
					string languageCode = matter != null && matter.Language != null ? matter.Language.Code : m_Context.Culture.TwoLetterISOLanguageName;
					m_FieldLoader = new FieldLoader90(m_Context);
					m_FieldLoader.IsFrench = languageCode == "fr";
					m_FieldLoader.EnumerateAllField();
					if (m_Parameters.Length > 0)
						m_FieldLoader.ForceValues(m_Parameters);
				}
				return m_FieldLoader;
			}
		}

		/// <summary>
		/// Asks for the code of a field; returns it between braces, or an empty string when the
		/// user cancels or gives a code that no field has.
		/// </summary>
		public string FindCSR()
		{
			string code = string.Empty;
			if (!JCInputDialog.AskInput(ref code, JDUIStrings.TxtFieldModel, JDUIStrings.TxtFieldModel, UIStrings.BtnOK, UIStrings.BtnCancel))
				return string.Empty;

			code = (code ?? string.Empty).Trim().Trim('{', '}').Trim();
			IField field = FieldLoader.GetFieldList(true).FirstOrDefault(x => string.Equals(x.Code, code, StringComparison.OrdinalIgnoreCase));
			return field != null ? "{" + field.Code + "}" : string.Empty;
		}

		/// <summary>
		/// Replaces each field between braces by its value; the caret moves with the text before it.
		/// </summary>
		public string ProcessText(string text, ref int caretIndex)
		{
			if (string.IsNullOrEmpty(text) || text.IndexOf('{') < 0)
				return text;

			int caret = Math.Max(0, Math.Min(caretIndex, text.Length));
			CSRFusionHelper helper = new CSRFusionHelper(FieldLoader, m_Context);
			string before = helper.FusionText(text.Substring(0, caret));
			string after = helper.FusionText(text.Substring(caret));
			caretIndex = before.Length;
			return before + after;
		}
	}
}
