using System;
using System.IO;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Reads an ini file: "[Section]" lines open a section, "Key=Value" lines give its values;
	/// lines starting with ';' or '#' are comments.
	/// </summary>
	public class JCIniFile
	{
		private readonly string m_Path;

		public JCIniFile(string path)
		{
			m_Path = path;
		}

		public bool IniFileExists()
		{
			return File.Exists(m_Path);
		}

		/// <summary>
		/// The value of the key in the section (names compared without case), or an empty string
		/// when the file, the section or the key is missing.
		/// </summary>
		public string ReadValue(string section, string key)
		{
			if (!IniFileExists())
				return string.Empty;

			string currentSection = null;
			foreach (var rawLine in File.ReadAllLines(m_Path))
			{
				var line = rawLine.Trim();
				if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
					continue;
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					currentSection = line.Substring(1, line.Length - 2).Trim();
					continue;
				}
				int equal = line.IndexOf('=');
				if (equal > 0 && string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase)
					&& string.Equals(line.Substring(0, equal).Trim(), key, StringComparison.OrdinalIgnoreCase))
				{
					return line.Substring(equal + 1).Trim();
				}
			}
			return string.Empty;
		}
	}
}
