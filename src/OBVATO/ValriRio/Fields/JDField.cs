/*
 * Holds one document field: its code, a description looked up from resources, a group derived from
 * the code, and a value kept either as text or as an object whose ToString supplies the text.
 */
using OBVATO.Core.Types;
using System.Text;

namespace OBVATO.ValriRio.Fields
{
    public class JDField : IField
    {
        #region Constructors
        public JDField()
        {
            Code = "";
            Description = "";
            Value = "";
        }

        public JDField(string code, string description = null)
        {
            Code = code;
            // A null description is replaced by the WordFieldDesc resource named by the code.
            Description = description ?? WordFieldDesc.ResourceManager.GetString(Code);
            Value = "";
        }
        #endregion

        #region Private fields
        private string m_Value;
        private object m_ObjectValue;
        #endregion

        #region Public properties
        public string Code { get; set; }
        public string Description { get; set; }
        public string GroupDescription
        {
            get
            {
                return WordFieldDesc.ResourceManager.GetString(this.GroupCode);
            }
        }
        public long GroupValue
        {
            get
            {
                return (int)JDFieldHelper.GroupAsEnum(this.GroupCode);
            }
        }
        public string GroupCode
        {
            get
            {
                // The group is the first three characters of Code; for example, "ABCDEF" gives
                // "ABC". A Code shorter than three characters makes Substring throw.
                return Code.Substring(0, 3);
            }
        }

        public string Value
        {
            get
            {
                // The text wins when it is not empty; otherwise a set ObjectValue is rendered
                // through its ToString on each read.
                if (ObjectValue != null && string.IsNullOrEmpty(m_Value))
                    return ObjectValue.ToString();
                else
                    return m_Value;
            }
            set
            {
                // Setting the text clears ObjectValue, and setting ObjectValue sets the text to
                // empty, so at most one of them is in effect.
                m_Value = value;
                m_ObjectValue = null;
            }
        }
        public object ObjectValue
        {
            get
            {
                return m_ObjectValue;
            }
            set
            {
                m_ObjectValue = value;
                m_Value = "";
            }
        }
        #endregion
    }
}
