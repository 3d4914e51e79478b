using System;
using System.Text;

namespace OBVATO.Utilities
{
    /// <summary>
    /// OBVATO File Tree IO
    /// </summary>
    internal abstract class JCFileTreeIO
    {
        #region Definitions

        /// <summary>
        /// Header (Version 2)
        /// </summary>
        protected const string c_Version2Header = "JCFILETREE_2";

        /// <summary>
        /// Header (Version 3)
        /// </summary>
        protected const string c_Version3Header = "JCFILETREE_3";

        /// <summary>
        /// File Tree Index Size
        /// </summary>
        protected const int c_IndexInfoSize = 25;

        /// <summary>
        /// Date Time Format
        /// </summary>
        protected const string c_DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Version 2 Header
        /// </summary>
        protected static readonly byte[] Version2Header = Encoding.UTF8.GetBytes(c_Version2Header);

        /// <summary>
        /// Version 3 Header
        /// </summary>
        protected static readonly byte[] Version3Header = Encoding.UTF8.GetBytes(c_Version3Header);

        #endregion Definitions

        #region Variables

        /// <summary>
        /// Header Info
        /// </summary>
        protected int HeaderSize => Version2Header.Length + 4;

        #endregion Variables
    }
}
