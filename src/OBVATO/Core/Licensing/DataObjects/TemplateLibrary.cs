/*
 * Describes a template library entry as a business object: name, license, version, relative path,
 * the product version range it applies to and its TemplateLibraryType. Every property is a typed
 * view over one TemplateLibraryAttributes key in the inherited attribute collection. Values are
 * converted with CastTo on read and stored with SetAttribute on write. GetDAInstance supplies the
 * DATemplateLibrary used to persist the entry through the context's storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class TemplateLibrary : BusinessObject
    {
        private Logger m_logger;

        public TemplateLibrary(Context context = null) : this(0, context)
        { }
        public TemplateLibrary(int internalId, Context context = null) : base(internalId, context)
        { }
        public TemplateLibrary(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        { }
 
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.Licensing.DataObjects.TemplateLibrary");
                return m_logger;
            }
        }
 
        /// <summary>
        /// A new data access object is made on each call, tied to whatever Context.Storage holds at
        /// that moment.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new OBVATO.Core.Licensing.DataAccess.DATemplateLibrary(Context.Storage);
        }
 
        protected override void Initialize()
        {
            base.Initialize();
        }
 
        public string Name
        {
            get { return Attributes[TemplateLibraryAttributes.Name].CastTo<string>(); }
            set { SetAttribute(TemplateLibraryAttributes.Name, value); }
        }
        public string License
        {
            get { return Attributes[TemplateLibraryAttributes.License].CastTo<string>(); }
            set { SetAttribute(TemplateLibraryAttributes.License, value); }
        }
        public string Version
        {
            get { return Attributes[TemplateLibraryAttributes.Version].CastTo<string>(); }
            set { SetAttribute(TemplateLibraryAttributes.Version, value); }
        }
        public string RelativePath
        {
            get { return Attributes[TemplateLibraryAttributes.RelativePath].CastTo<string>(); }
            set { SetAttribute(TemplateLibraryAttributes.RelativePath, value); }
        }
        /// <summary>
        /// The minimum and maximum product versions are kept as strings. Nothing here parses or
        /// compares them, or checks that the minimum does not exceed the maximum.
        /// </summary>
        public string MinProductVersion
        {
            get { return Attributes[TemplateLibraryAttributes.MinProductVersion].CastTo<string>(); }
            set { SetAttribute(TemplateLibraryAttributes.MinProductVersion, value); }
        }
        public string MaxProductVersion
        {
            get { return Attributes[TemplateLibraryAttributes.MaxProductVersion].CastTo<string>(); }
            set { SetAttribute(TemplateLibraryAttributes.MaxProductVersion, value); }
        }
        /// <summary>
        /// Read through CastTo&lt;TemplateLibraryType&gt;, which converts the stored attribute
        /// value into the enum on each get.
        /// </summary>
        public TemplateLibraryType Type
        {
            get { return Attributes[TemplateLibraryAttributes.Type].CastTo<TemplateLibraryType>(); }
            set { SetAttribute(TemplateLibraryAttributes.Type, value); }
        }
    }
}
