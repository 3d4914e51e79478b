using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A kind of file the documents show: its extension (Name, without its dot), its icon (File) and the icon it goes back to (DefaultFile).
    /// </summary>
    public class JaltetroFileExtension : BusinessObject
    {
        public JaltetroFileExtension(Context context = null) : base(context)
        {
        }

        public JaltetroFileExtension(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public JaltetroFileExtension(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAJaltetroFileExtension(Context.Storage);
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        #region Properties

        /// <summary>
        /// The extension, without its dot.
        /// </summary>
        public string Name
        {
            get { return Attributes[JaltetroDocFileExtensionAttributes.Name] as string; }
            set { SetAttribute(JaltetroDocFileExtensionAttributes.Name, value); }
        }

        /// <summary>
        /// The icon shown for the extension.
        /// </summary>
        public string File
        {
            get { return Attributes[JaltetroDocFileExtensionAttributes.File] as string; }
            set { SetAttribute(JaltetroDocFileExtensionAttributes.File, value); }
        }

        /// <summary>
        /// The icon of the extension as installed.
        /// </summary>
        public string DefaultFile
        {
            get { return Attributes[JaltetroDocFileExtensionAttributes.DefaultFile] as string; }
            set { SetAttribute(JaltetroDocFileExtensionAttributes.DefaultFile, value); }
        }

        #endregion
    }
}
