using OBVATO.Utilities;
using OBVATO.Core.DataAccess;
using System.Runtime.CompilerServices;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Quy tắc kiểm tra dữ liệu
    /// </summary>
    public class ValidationRule
    {
        ///<summary>
        /// Khởi tạo validation rule, 1 rule tương ứng với 1 field
        /// </summary>
        ///<param name="property">Tên thực thể cần kiểm tra</param>
        ///<param name="rule">Lambda để tạo rule check</param>
        public ValidationRule(string property, ValidationRuleMethod rule)
        {
            // One rule checks one property; the name is stored exactly as given.
            PropertyName = property;
            Rule = rule;
        }

        /// <summary>
        /// Tên trường đc kiểm tra
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        ///  Quy tắc kiểm tra
        /// </summary>
        public ValidationRuleMethod Rule { get; set; }
    }
}
