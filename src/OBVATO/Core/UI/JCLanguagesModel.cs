/*
 * Shows the supported languages in a collection view that uses the model tag "JCLanguagesModel".
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    public class JCLanguagesModel : JCCollectionView
    {
        public JCLanguagesModel(JCSupportedLanguages languages)
            : base(languages)
        {
            this.ModelUniqueTag = "JCLanguagesModel";
        }

        protected override object GetId(object item)
        {
            // Each item is identified by its language Code, and any item that is not a JCLanguage
            // fails the cast.
            return ((JCLanguage)item).Code;
        }
    }
}
