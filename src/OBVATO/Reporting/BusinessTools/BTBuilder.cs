/*
 * Maps numeric report system ids to report builder classes and creates builders on demand. On
 * first use, GetBuilderTypes scans the executing assembly and builds two static maps: one from id
 * to builder type, and one from id to parent id. It instantiates each concrete IReportBuilder that
 * has a single-Context constructor to read those ids. The other methods read these maps, so each
 * calls GetBuilderTypes first to make sure they are filled. Types added through Register are
 * consulted only after the scanned map misses.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;



using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities;

namespace OBVATO.Reporting.BusinessTools
{
	public static class BTBuilder
	{
		static Dictionary<int, Type> m_BuilderTypes = null;
		/// <summary>
		/// Child system id to parent system id, as reported by each builder during the scan.
		/// </summary>
		static Dictionary<int, int> m_BuilderParents = null;
		static Dictionary<int, Type> m_ExtraBuilderTypes = null;
		static Dictionary<int, Type> GetBuilderTypes(Context context)
		{
			// The scan runs only while the map is null, so only the first caller's Context is used
			// to construct builders; later calls return the cached maps whatever context they
			// pass.
			if (m_BuilderTypes == null)
			{
				m_BuilderTypes = new Dictionary<int, Type>();
				m_BuilderParents = new Dictionary<int, int>();
				try
				{
					Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
					Type iType = typeof(IReportBuilder);
					foreach (Type type in assembly.GetTypes())
					{
						if (type.IsClass && !type.IsAbstract && iType.IsAssignableFrom(type))
						{
							try
							{
								foreach (ConstructorInfo cInfo in type.GetConstructors())
								{
									ParameterInfo[] cInfoParams = cInfo.GetParameters();
									// Only the first constructor taking exactly one Context is
									// used, and the break ends the search even when the cast
									// yields null.
									if (cInfoParams.Length == 1 && cInfoParams.First().ParameterType == typeof(Context))
									{
										IReportBuilder builder = cInfo.Invoke(new object[] { context }) as IReportBuilder;
										if (builder != null)
										{
											int id = builder.GetReportSystemId();
											// When two builders report the same id, the one
											// scanned later overwrites the earlier entry.
											m_BuilderTypes[id] = type;
											m_BuilderParents[id] = builder.GetParentSystemId();
										}
										break;
									}
								}
							}
							catch (Exception err)
							{
								Console.WriteLine(err.Message);
							}
						}
					}
				}
				catch
				{

				}
			}
			return m_BuilderTypes;
		}

		public static void Register(int id, Type type)
		{
			if (m_ExtraBuilderTypes == null)
				m_ExtraBuilderTypes = new Dictionary<int, Type>();
			m_ExtraBuilderTypes[id] = type;
		}


		public static IReportBuilder NewInstance(int reportId, Context context)
		{
			IReportBuilder brp = null;
			Type type = null;
			var lst = GetBuilderTypes(context);
			if (!lst.TryGetValue(reportId, out type))
			{
				if (m_ExtraBuilderTypes != null)
					m_ExtraBuilderTypes.TryGetValue(reportId, out type);

				// When no type is found, the id is treated as a parent and the first builder whose
				// parent is reportId is created instead, recursively.
				if (type == null && m_BuilderParents.Any(x => x.Value == reportId))
				{
					int parentReportId = m_BuilderParents.First(x => x.Value == reportId).Key;
					if (parentReportId != reportId) // detection de boucle
						return NewInstance(parentReportId, context);
				}
			}
			if (type != null)
			{
				brp = Activator.CreateInstance(type, new object[] { context }) as IReportBuilder;
			}

			return brp;
		}

		public static IEnumerable<int> GetParentAndChilds(int reportId, Context context)
		{
			List<int> lst = new List<int> { reportId };
			var blst = GetBuilderTypes(context);
			if (m_BuilderParents != null)
			{
				if (m_BuilderParents.ContainsKey(reportId)) // cas ou le parent est le parent d'un parent
				{
					// Adds every id sharing reportId's parent, which includes reportId itself;
					// with A and B both under P, asking for A yields A, A, B before A's own
					// children.
					lst.AddRange(m_BuilderParents.Where(x => x.Value == m_BuilderParents[reportId]).Select(x => x.Key));
				}
				lst.AddRange(m_BuilderParents.Where(x => x.Value == reportId).Select(x => x.Key));
			}
			return lst;
		}

		public static int GetParentSystemId(int reportSystemId, Context context)
		{
			var lst = GetBuilderTypes(context);

			if (m_BuilderParents != null && m_BuilderParents.ContainsKey(reportSystemId))
			{
				return m_BuilderParents[reportSystemId];
			}

			// An unregistered id is its own parent.
			return reportSystemId;
		}

		public static ReportParams CreateReportParams(Context context, ReportBuilderParams builderParams, int reportSystemId, int? reportId = null)
		{
			ReportParams par = new ReportParams
			{
				SystemId = reportSystemId,
				ParentAndChildSystemIds = BTBuilder.GetParentAndChilds(reportSystemId, context).ToArray(),
				ReportId = reportId,
				BuilderParams = builderParams
			};
			return par;
		}
		
	}
}
