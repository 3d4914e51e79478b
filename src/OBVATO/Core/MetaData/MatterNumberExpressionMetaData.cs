/*
 * Stores two strings, NumberExpression and Expression, as metadata that raises a change only on a
 * real difference, and registers a factory for empty instances.
 */
using System;

namespace OBVATO.Core.MetaData
{
    public class MatterNumberExpressionMetaData: BaseMetaData
    {
        private String m_NumberExpression;
        public String NumberExpression
        {
            get
            {
                return m_NumberExpression;
            }
            set
            {
                // String comparison is ordinal and by value. A change of case alone raises a
                // change, and null versus empty string also counts as one.
                if (m_NumberExpression != value)
                {
                    m_NumberExpression = value;
                    NotifyPropertyChanged("NumberExpression");
                }
            }
        }

        private String m_Expression;
        public String Expression
        {
            get
            {
                return m_Expression;
            }
            set
            {
                // Independent of NumberExpression; setting one never updates or notifies the
                // other.
                if (m_Expression != value)
                {
                    m_Expression = value;
                    NotifyPropertyChanged("Expression") ;
                }
            }
        }
    }

    public class MatterNumberExpressionMetaDataMetaDataFactory: MetaDataFactoryRegister<MatterNumberExpressionMetaData>
    {
        public MatterNumberExpressionMetaDataMetaDataFactory()
            : base(() => new MatterNumberExpressionMetaData())
        {
        }
    }
}
