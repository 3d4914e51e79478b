using OBVATO.Utilities;
using OBVATO.Core.DataAccess;
using System.Runtime.CompilerServices;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Kết quả xử lý sau khi thực thi validation
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// Trả về true nếu có lỗi
        /// </summary>
        public bool HasError { get; set; }
      
        /// <summary>
        /// Trả về true nếu không có lỗi
        /// </summary>
        public bool IsValid { get { return !HasError; } set {  HasError = !value; } }

        private string m_ErrorMessage;
        /// <summary>
        /// Nội dung lỗi
        /// </summary>
        public string ErrorMessage
        {
            get { return m_ErrorMessage; }
            set
            {
                m_ErrorMessage = value;
                // Setting a non-empty message also sets HasError; clearing it does not reset
                // HasError.
                if (!string.IsNullOrEmpty(value)) HasError = true;
            }
        }

        private int m_ErrorLevel;
        /// <summary>
        /// Mức độ lỗi
        /// </summary>
        public int ErrorLevel
        {
            get { return m_ErrorLevel; }
            set { m_ErrorLevel = value; }
        }
    }
}
