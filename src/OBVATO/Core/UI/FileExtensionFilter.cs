/*
 * Holds a display name and an ordered list of file extensions for one filter entry; the first
 * extension added serves as the default, and ToString returns the name.
 */
using System.Collections.Generic;

namespace OBVATO.Core.UI
{
    public class FileExtensionFilter
    {
        string m_name = null;
        List<string> m_extensions = null;
        string[] m_invalidCharacters = null;

        /// <summary>
        /// Every other constructor chains to this one, so the list is never null.
        /// </summary>
        public FileExtensionFilter(string name)
        {
            m_invalidCharacters = new string[] { "?", "\\", "/", "<", ">", "|", ":" };
            m_name = name;
            m_extensions = new List<string>();
        }

        public FileExtensionFilter(string name, string extension)
            : this(name)
        {
            Add(extension);
        }

        /// <summary>
        /// A null params array leaves the list empty; a call with exactly one extension binds to
        /// the two-string constructor instead, which adds it the same way.
        /// </summary>
        public FileExtensionFilter(string name, params string[] extensions)
            : this(name)
        {
            if (extensions != null)
            {
                foreach (string e in extensions)
                {
                    Add(e);
                }
            }
        }

        /// <summary>
        /// Appends the value as given, keeping duplicates and order.
        /// </summary>
        public void Add(string extension)
        {
            m_extensions.Add(extension);
        }

        public string Name 
        {
            get { return m_name; }
            set { m_name = value; }
        }
        /// <summary>
        /// Returns the live list, so a caller's changes alter this filter and its DefaultExtension.
        /// </summary>
        public List<string> Extensions { get { return m_extensions; } }
        /// <summary>
        /// Example: after Add(".txt") and Add(".log") this is ".txt"; with no extensions it is
        /// empty.
        /// </summary>
        public string DefaultExtension { get { return m_extensions.Count > 0 ? m_extensions[0] : string.Empty; } }

        private bool IsValid(string extension)
        {
            bool isValid = true;
            if (!extension.StartsWith("."))
            {
                isValid = false;
            }
            for (int i = 0; i < m_invalidCharacters.Length && isValid; i++)
            {
                if (extension.Contains(m_invalidCharacters[i]))
                {
                    isValid = false;
                }
            }
            return isValid;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
