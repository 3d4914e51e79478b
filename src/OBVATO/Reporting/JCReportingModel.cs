namespace OBVATO.Reporting
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.IO;

	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.DocGenerator.DataObjects;
	using OBVATO.Core.Utils;

	/// <summary>
	/// Represent the main mode for OBVATO Reporting.
	/// </summary>
	public class JCReportingModel : JCBaseModel
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the JCReportingModel class.
		/// </summary>
		public JCReportingModel(IReportBuilder builder)
		{
			// Templates are listed by name so the screen order does not depend on the builder's
			// order.
			foreach(var td in builder.AvailableTemplates.OrderBy(x => x.Name.ToString()))
			{
				ReportFiles.Add(new JCReportFileModel(td));
			}
		}

		#endregion

		#region Properities

		/// <summary>
		/// Gets or sets the report builder
		/// </summary>
		public IReportBuilder Builder
		{
			get
			{
				return m_Builder;
			}
			set
			{
				// Notifies only on an actual change, so rebinding the same builder raises no
				// event.
				if(m_Builder != value)
				{
					m_Builder = value;
					NotifyPropertyChanged("Builder");
				}
			}
		}
		private IReportBuilder m_Builder;

		/// <summary>
		/// Gets or sets the list of report files.
		/// </summary>
		public IList<JCReportFileModel> ReportFiles
		{
			get
			{
				// Created on first read, so the constructor's Add calls never hit a null list.
				if(m_ReportFiles == null)
				{
					m_ReportFiles = new ObservableCollection<JCReportFileModel>();
				}
				return m_ReportFiles;
			}
			set
			{
				if(m_ReportFiles != value)
				{
					m_ReportFiles = value;
					NotifyPropertyChanged("ReportFiles");
				}
			}
		}
		private IList<JCReportFileModel> m_ReportFiles;

		/// <summary>
		/// Gets or sets if computing.
		/// </summary>
		public bool IsComputing
		{
			get
			{
				return m_IsComputing;
			}
			set
			{
				if(m_IsComputing != value)
				{
					m_IsComputing = value;
					NotifyPropertyChanged("IsComputing");
				}
			}
		}
		private bool m_IsComputing;

		#endregion
	}

	/// <summary>
	/// Represent the information regarding the report files.
	/// </summary>
	public class JCReportFileModel : JCBaseModel
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the JCReportFileModel class.
		/// </summary>
		public JCReportFileModel(ReportTemplate template)
		{
			// The full path is the server report-model folder for the template's context plus the
			// template file name.
			FileName = Path.Combine( JCPathHelper.GetJcSrvPathFromContext( template.Context, JCPathHelper.c_ReportModele ), template.Filename );
			ReportName = template.Name.Value.ToString();
			ReportId = template.Id;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets FileName
		/// </summary>
		public string FileName
		{
			get
			{
				return m_FileName;
			}
			set
			{
				if(m_FileName != value)
				{
					m_FileName = value;
					NotifyPropertyChanged("FileName");
				}
			}
		}
		private string m_FileName;

		/// <summary>
		/// Gets or sets ReportName
		/// </summary>
		public string ReportName
		{
			get
			{
				return m_ReportName;
			}
			set
			{
				if(m_ReportName != value)
				{
					m_ReportName = value;
					NotifyPropertyChanged("ReportName");
				}
			}
		}
		private string m_ReportName;

		/// <summary>
		/// Gets or sets the report Id.
		/// </summary>
		public int ReportId
		{
			get
			{
				return m_ReportId;
			}
			set
			{
				if(m_ReportId != value)
				{
					m_ReportId = value;
					NotifyPropertyChanged("ReportId");
				}
			}
		}
		private int m_ReportId;
		#endregion

		/// <summary>
		/// Removes the prefix case-insensitively from the name without extension, e.g.
		/// "rpt_Sales.mrt" with "rpt_" gives "Sales"; a name without the prefix is returned without
		/// its extension.
		/// </summary>
		private string ParseFileName( string name, string prefixe )
		{
			string result = System.IO.Path.GetFileNameWithoutExtension( name );
			if(!string.IsNullOrEmpty( name ) && result.StartsWith( prefixe, StringComparison.OrdinalIgnoreCase ))
			{
				result = result.Substring( prefixe.Length );
			}
			return result;
		}
	}
}
