/*
 * Base for library importers. Create picks DocLibraryImporter for a DocLibrary_2_0,
 * ReportLibraryImporter for a ReportLibrary_1_0, and null for any other type. Subclasses import
 * the library data and then the zip's files.
 */
using Ionic.Zip;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Utils;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DocGenerator
{
    public abstract class LibraryImporter
    {
        public LibraryImporter(Library_2_0 library, Core.DataObjects.Context context)
        {
            m_Library = library;
            this.Context = context;
        }

        public static LibraryImporter Create(Library_2_0 library, Context context)
        {
            if (library is DocLibrary_2_0)
            {
                return new DocLibraryImporter(library, context);
            }
            if (library is ReportLibrary_1_0)
            {
                return new ReportLibraryImporter(library, context);
            }
            return null;
        }
        public abstract Status ImportData(Library_2_0 library);

        public abstract Status ImportFiles(ZipFile zip);

        protected Core.DataObjects.Context Context { get; set; }

        protected Library_2_0 m_Library;
        /// <summary>
        /// A list of string pairs available to subclasses; it starts empty.
        /// </summary>
        protected List<Tuple<string, string>> m_Files = new List<Tuple<string, string>>();

        /// <summary>
        /// The model folder path comes from the context; it is computed on first use and then kept.
        /// </summary>
        protected string ModelPath { get => m_ModelPath ?? (m_ModelPath = JCPathHelper.GetJcSrvPathFromContext(Context, JCPathHelper.c_Modele)); }

        private string m_ModelPath = null;
    }
}
