/*
 * Builds the published file list report. FetchData picks its source by priority: explicit FileIds
 * are queried by ID, otherwise a supplied PublishedFileReport is used, otherwise every published
 * file is fetched. Each entry of the chosen report is then wrapped as an RpPublishedFile.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.Types;
using OBVATO.Core.Filter;
using OBVATO.Core.JZ;
using OBVATO.Core.Reporting;
using OBVATO.Core.Statistics;
using OBVATO.Core.Types;

namespace OBVATO.Reporting.Builder
{
	public class PublishedFileListReport : BaseReport, IReportBuilder
	{
		
		public PublishedFileListReport(Context context)
			: base(context)
		{
			Title = "JurisZone";
			SubTitle = "";
		}


        private int[] m_FileIds;
        public int[] FileIds
        {
            get { return m_FileIds; }
            // Assignment happens only when the reference differs, which gives the same result as a
            // plain assignment.
            set { if (m_FileIds != value) { m_FileIds = value; } }
        }

        /// <summary>
        /// si définit , le rapport sera exécuté depuis les donnés de cette collection
        /// </summary>
        public PublishedFileReport PublishedFileReport { get; set; }

		public override int GetReportSystemId()
		{
			return Classes.ReportSystemIds.PublishedFileList;
		}

		public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
		{
            var files = new List<RpPublishedFile>();
            
            PublishedFileReport publishedFileList = null;
            // FileIds wins over a supplied PublishedFileReport. Even an empty array selects this
            // branch and filters on an empty ID list.
            if (FileIds != null)
            {
                Criterion critFile = new Criterion(PublishingEntity.PublishedFile, StandardAttributes.ID, FileIds, Criterion.Operators.In);
                publishedFileList = BTPublishing.GetPublishedFileReport(Context, null, null, null, critFile, null, 0, 0);
                
            }
            else if (PublishedFileReport != null)
            {
                publishedFileList = PublishedFileReport;
            }
            else
            {
                // With neither set, the publishing query runs without any file criterion.
                publishedFileList = BTPublishing.GetPublishedFileReport(Context, null, null, null, null, null, 0, 0);
            }

            // Entries are wrapped in the order the chosen report lists them.
            foreach (var file in publishedFileList.ToList())
			{
                files.Add(new RpPublishedFile(file ));
			}
            
            return files;
		}

		public override long GetCount()
		{
			
			return 0 ;

		}

		public override string DataName
		{
			get
			{
				return  "PublishedFiles"; 
			}
		}

    
	}
}
