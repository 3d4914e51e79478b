/*
 * Static helpers for the document generator: an empty InitializeAssembly and GetLibraryVersion,
 * which queries the contents of one library and reports the highest version found among them.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Types;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using ezLivre.DataObjects;
using ezLivre.DataAccess;
using OBVATO.Core.Report;
using Ionic.Zip;
using OBVATO.Core.DocGenerator.Classes;
    
    
    
using OBVATO.Core.Export;
using OBVATO.Core.Step;
using OBVATO.Core.Evaluation;
using OBVATO.Core.Sequence;

using OBVATO.Core.DocGenerator.BusinessTools.TemplateWriterRoles;
using OBVATO.Core.DataInterfaces;

namespace OBVATO.Core.DocGenerator.BusinessTools
{
    #region BTDocGenerator


	public static class BTDocGenerator
	{


		public static void InitializeAssembly()
		{
		}






		
		
		
		/// <summary>
		/// Returns the highest VersionObj among contents whose Library equals the argument, as
		/// Version.ToString. With no match or a failed query it returns "0.0". Example: versions
		/// 1.2 and 1.10 give "1.10", because Version compares each part as a number.
		/// </summary>
		public static string GetLibraryVersion(string library)
		{
			var maxVersion = new Version(0, 0);

			var contentCollection = new ContentBaseCollection();

			var criteria = new OBVATO.Core.Filter.Criteria();

				                                criteria.Add(new OBVATO.Core.Filter.Criterion
				                                    (
				                                        DocGeneratorEntity.ContentBase, ContentBaseAttributes.Library, library, OBVATO.Core.Filter.Criterion.Operators.Equal
				                                    ), Criteria.LogicalOperartors.And);

			// Only ContentType and Version are queried, not whole records.
			var attributes = new Enum[]
			{
				ContentBaseAttributes.ContentType,
				ContentBaseAttributes.Version
			};
			if (contentCollection.Query(attributes, criteria) == Status.Ok)
			{
				foreach (var content in contentCollection)
				{
					var version = content.VersionObj;
					if (version > maxVersion) maxVersion = version;
				}
			}

			return maxVersion.ToString();
		}
	}
    #endregion

    

    
}
