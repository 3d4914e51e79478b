#pragma warning disable SYSLIB0014 // Type or member is obsolete
#pragma warning disable CS8602 
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Globalization;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Convertit le type de contenu en description affichable
    /// </summary>
    public class ContentTypeConverter : JCBaseConverter
    {
        #region Fields
        /// <summary>
        /// Defaults to false, so the parameterless constructor yields the singular labels.
        /// </summary>
        private bool m_Plural;
        #endregion
        
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ContentTypeConverter" /> class.
        /// </summary>
        /// <param name="plural">if set to <c>true</c> [plural].</param>
        public ContentTypeConverter(bool plural) : base()
        {
            m_Plural = plural;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ContentTypeConverter" /> class in singular form.
        /// </summary>
        public ContentTypeConverter() : base()
        { }
        #endregion
        
        #region IValueConverter Members
        /// <summary>
        /// Convertie le type en une form affichable
        /// </summary>
        /// <param name="value">La valeur</param>
        /// <param name="targetType">Le type retour</param>
        /// <param name="parameter">Un paramètre</param>
        /// <param name="culture">La culture</param>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Juste pour être certain que la valeur est bien un contentBase
            ContentType? type = null;
            // Accepts either a ContentBase (its ElemType is used) or a bare ContentType; any other
            // value, including null, leaves type empty and ends in an empty string.
            if (value is ContentBase)
            {
                // Évite le unboxing qui plante
                type = (value as ContentBase).ElemType;
            }
            else if (value is ContentType)
            {
                type = (ContentType)value;
            }
            
            // Selon le type et le pluriel on retourne la valeur du texte
            if (type.HasValue)
            {
                // Each case picks the singular or plural label from m_Plural; Text and Group
                // return the same label in both forms.
                switch (type.Value)
                {
                    case ContentType.Doc:
                        if (!m_Plural)
                            return JDUIStrings.TxtContentDoc;
                        else
                            return JDUIStrings.TxtContentDocPlur;
                    case ContentType.Text:
                        if (!m_Plural)
                            return JDUIStrings.TxtContentText;
                        else
                            return JDUIStrings.TxtContentText;
                    case ContentType.Group:
                        if (!m_Plural)
                            return JDUIStrings.TxtContentGroup;
                        else
                            return JDUIStrings.TxtContentGroup;
                    case ContentType.Paper:
                        if (!m_Plural)
                            return JDUIStrings.TxtContentPaper;
                        else
                            return JDUIStrings.TxtContentPaperPlur;
                    case ContentType.Template:
                        if (!m_Plural)
                            return JDUIStrings.TxtContentTemplate;
                        else
                            return JDUIStrings.TxtContentTemplatePlur;
                    case ContentType.Chain:
                        if (!m_Plural)
                            return JDUIStrings.TxtContentChain;
                        else
                            return JDUIStrings.TxtContentChainPlur;
                    case ContentType.Email:
                        if (!m_Plural)
                            return JDUIStrings.TxtContentEmail;
                        else
                            return JDUIStrings.TxtContentEmailPlur;
                }
            }
            // Reached for null, for unrelated value types and for any ContentType not listed in
            // the switch.
            return "";
        }

        /// <summary>
        /// ConvertBack. 
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter: bindings must not write the label back to the source.
            throw new NotSupportedException();
        }
        #endregion
    }
}
