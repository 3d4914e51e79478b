using OBVATO.Utilities;
using System.Collections.Generic;

namespace OBVATO.Core.Report.Metadata
{
	/// <summary>
	/// Describes a section of a report result.
	/// </summary>
	public class ReportResultSection : JCBaseModel
	{
		#region Private Fields
		private string m_Name;
		private int m_NumberOfItems;
		private Dictionary<string, string> m_Mappings;
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the name
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set
			{
				// Assigning the current value raises no change notification.
				if (m_Name != value)
				{
					m_Name = value;

					NotifyPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of items
		/// </summary>
		public int NumberOfItems
		{
			get { return m_NumberOfItems; }
			set
			{
				if (m_NumberOfItems != value)
				{
					m_NumberOfItems = value;

					NotifyPropertyChanged("NumberOfItems");
				}
			}
		}

		/// <summary>
		/// Gets or sets the Mappings
		/// </summary>
		public Dictionary<string, string> Mappings
		{
			get { return m_Mappings; }
			set
			{
				// This compares references, so adding or removing entries in the same dictionary
				// raises no notification. Only assigning a different instance does.
				if (m_Mappings != value)
				{
					m_Mappings = value;

					NotifyPropertyChanged("Mappings");
				}
			}
		}


		#endregion
	}
}
