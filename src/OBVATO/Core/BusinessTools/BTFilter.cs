/*
 * Builds filter objects for classification trees, enum values and localizable string lists, and
 * combines search words, filters and extra criteria into one AND-joined query criterion.
 * SyncFilters builds a single SELECT that aggregates the distinct values of every filter column
 * under the current criteria and view permissions. It loads that result inside an opened storage
 * reference and passes the same attribute list to each filter's SetHasMatches. The storage
 * reference is opened before Load and closed afterwards; on failure the exception is handed to
 * Close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools
{
	public static class BTFilter
	{
		private const string c_Ellipsis = "...";
		public const string c_SystemRoleKey = "systemroles";

		#region Classifications Filter
		/// <summary>
		/// Each definition id yields at most one filter, even when it is returned for several class
		/// ids. When loadItems is true, definitions without items are skipped; when false, every
		/// definition gets an item-less filter. For definition 12 the key is "classdef12", and the
		/// optional empty item gets id -12.
		/// </summary>
		public static List<ClassificationFilter> CreateAllClassificationFilters(int[] classIds, Enum entity, Enum attribute, Enum attributeOnEmpty, Context context, bool loadItems, Enum asAlias = null, Enum asAliasOnEmpty = null, String tableAlias = null, bool allowEmptyItem = true)
		{
			List<ClassificationFilter> filters = new List<ClassificationFilter>();
			HashSet<int> hashClassIds = new HashSet<int>();

			foreach (int classId in classIds)
			{
				ClassificationDefCollection definitions = ClassificationDefCollection.Get(classId, context);
				if (definitions != null)
				{
					foreach (ClassificationDef classificationDef in definitions)
					{
						// These load flags are set before Items is first read in the check below.
						classificationDef.LoadCustomSorted = true;
						classificationDef.LoadAllItems = true;

						// With loadItems false the short-circuit means Items.Count is never
						// evaluated.
						if (!loadItems || classificationDef.Items.Count != 0)
						{
							// utilisation de la HashSet pour éviter de dupliquer des filtres pour la même classification
							if (hashClassIds.Add(classificationDef.Id))
							{
								ClassificationFilter classificationFilter = new ClassificationFilter(classificationDef.Name != null ? classificationDef.Name.Value : String.Empty,
																									 "classdef" + classificationDef.Id,
																									 entity, attribute, allowEmptyItem, attributeOnEmpty)
								{
									AsAlias = asAlias,
									AsAliasOnEmpty = asAliasOnEmpty,
									TableAlias = tableAlias,
									GroupKey = "classdef",
									GroupName = CoreStrings.ClassificationsFilterGroup
								};

								if (allowEmptyItem)
								{
									classificationFilter.Add(new TreeViewEmptyFilterItem(-classificationDef.Id, CoreStrings.EmptyFilterItemName));
								}

								// Include only the classifications that have at least one ClassificationItems or based on the parameter loadItems flag
								if (loadItems)
								{
									// Default-ranked definitions list their top-level items
									// alphabetically by StringValue; otherwise the collection
									// order is kept.
									if (classificationDef.IsDefaultRank)
									{
										foreach (ClassificationItem item in classificationDef.Items.OrderBy(x => x.StringValue))
										{
											AddClassificationChildFilterItem(classificationFilter, item, null);
										}
									}
									else
									{
										foreach (ClassificationItem item in classificationDef.Items)
										{
											AddClassificationChildFilterItem(classificationFilter, item, null);
										}
									}
								}
								filters.Add(classificationFilter);
							}
						}
					}
				}
			}

			return filters;
		}

		/// <summary>
		/// Adds the item under parent (null places it at the root), then recurses depth-first into
		/// its children, so the filter mirrors the classification tree. Children are sorted by
		/// StringValue only when the item itself is default-ranked.
		/// </summary>
		public static void AddClassificationChildFilterItem(ClassificationFilter classificationFilter, ClassificationItem classItem, TreeViewFilterItem parent)
		{
			TreeViewFilterItem filterItem = new TreeViewFilterItem(classItem.Id, classItem.StringValue, false);
			classificationFilter.Add(filterItem, parent);

			IEnumerable<ClassificationItem> children = classItem.IsDefaultRank ? classItem.Children.Cast<ClassificationItem>().OrderBy(x => x.StringValue) : classItem.Children.Cast<ClassificationItem>();

			foreach (ClassificationItem childItem in children)
			{
				AddClassificationChildFilterItem(classificationFilter, childItem, filterItem);
			}
		}
		#endregion

		public static EnumFilter<T> CreateEnumFilter<T>(String name, Enum entity, Enum attribute, bool allowEmpty, Context context, bool loadItems)
		{
			// The key is the lower-cased type name, e.g. a type named PhoneType gives "phonetype".
			EnumFilter<T> enumFilter = new EnumFilter<T>(name, typeof(T).Name.ToLower(), entity, attribute, allowEmpty, null);

			if (loadItems)
			{
				foreach (T item in Enum.GetValues(typeof(T)))
				{
					// Unboxing through Object to int only succeeds for int-backed enums; any other
					// underlying type throws InvalidCastException here.
					enumFilter.Add(new FilterItem((int)(Object)item, ((Enum)(Object)item).GetEnumDescription(), false));
				}
			}
			return enumFilter;
		}

		public static LocalizableStringFilter CreateLocalizableStringFilter(String name, String key, String stringType, Enum entity, Enum attribute, bool allowEmpty, Context context, bool loadItems)
		{
			LocalizableStringFilter localStringFilter = new LocalizableStringFilter(name, key, entity, attribute, allowEmpty, null);

			// The string list is fetched even when loadItems is false.
			LocalizableStringList items = Singleton<LocalizableStringManager>.Instance.GetStringList(stringType, context);
			if (allowEmpty)
			{
				// The empty item uses int.MinValue as its id and is added before any loaded item.
				localStringFilter.Add(new EmptyFilterItem(int.MinValue, CoreStrings.EmptyFilterItemName));
			}
			if (loadItems)
			{
				foreach (LocalizableString item in items)
				{
					localStringFilter.Add(new FilterItem(item.Id, item.Value, false));
				}
			}
			return localStringFilter;
		}

		#region Specialized Helper Methods

		/// <summary>
		/// When no filter contributes a column the query is null, nothing is loaded, and the
		/// filters' match state is left as it was. Every filter reads the same loaded attribute
		/// list. Exceptions are passed to Close(ex) and are not rethrown by this method.
		/// </summary>
		public static void SyncFilters(Type businessObjectType, DataAccessBase dataAccess, ICriteria criteria, FilterCollection filters, DataObjects.Context context)
		{
			QueryBuilder queryBuilder = BuildQueryForSyncFilters(businessObjectType, dataAccess, criteria, filters, context);

			if (queryBuilder != null)
			{
				DbStorageRef storageRef = context.Storage.NewReference();

				try
				{
					storageRef.Open(true);

					List<JCAttributeCollection> attributeList = null;
					dataAccess.Load(queryBuilder, out attributeList);

					// On initialise les checkhasmatches de tous les items de filtres
					foreach (IFilter filter in filters)
					{
						filter.SetHasMatches(attributeList);
					}
					
					storageRef.Close();
				}
				catch (Exception ex)
				{
					storageRef.Close(ex);
				}
			}
		}
		
		public static void SyncFilters(DataAccessCollector dataAccess, ICriteria criteria, FilterCollection filters, Context context)
		{
			// Returns early on an empty collection; otherwise the collector's query is used
			// without a null check.
			if (filters.Count == 0)
				return;

			QueryBuilder queryBuilder = dataAccess.BuildQueryForSyncFilters(criteria, filters);

			DbStorageRef storageRef = context.Storage.NewReference();

			try
			{
				storageRef.Open(true);

				List<JCAttributeCollection> attributeList = null;
				dataAccess.Load(queryBuilder, out attributeList);

				// On initialise les checkhasmatches de tous les items de filtres
				foreach (IFilter filter in filters)
				{
					filter.SetHasMatches(attributeList);
				}

				storageRef.Close();
			}
			catch (Exception ex)
			{
				storageRef.Close(ex);
			}
		}


		/// <summary>
		/// Construit un critère pour une requête
		/// </summary>
		public static Criteria BuildCriteria(String[] searchWords, FilterCollection filters, ICriteria additionalCriteria, Enum indexEntity)
		{
			// Each non-blank search word adds its own Similar criterion on SearchString, all
			// joined with AND, so every word must match; ["foo", " ", "bar"] yields two criteria.
			Criteria criteria = new Criteria();

			if (searchWords != null)
			{
				foreach (string searchWord in searchWords.Where(x => !String.IsNullOrWhiteSpace(x)))
				{
					criteria.Add(new Criterion(indexEntity, StandardIndexedAttributes.SearchString, searchWord, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
				}
			}

			if (filters != null)
			{
				criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
			}

			if (additionalCriteria != null)
			{
				criteria.Add(additionalCriteria, Criteria.LogicalOperartors.And);
			}

			// Null rather than an empty criteria is returned when nothing was added, e.g. all
			// three inputs null or only blank words.
			return criteria.IsEmpty ? null: criteria;
		}

		/// <summary>
		/// Emits one aggregate column per distinct filter attribute, plus a second column for
		/// multi-filters that allow an empty item and define AttributeOnEmpty. Date-range filters
		/// and filters without an attribute contribute nothing, and null is returned if no column
		/// was written. With no GROUP BY, the aggregates return a single row.
		/// </summary>
		private static QueryBuilder BuildQueryForSyncFilters(Type businessObjectType, DataAccessBase dataAccess, ICriteria criteria, FilterCollection filters, DataObjects.Context context)
		{
			QueryBuilder queryBuilder = context.Storage.CreateQueryBuilder();
			HashSet<Enum> attributesAdded = new HashSet<Enum>();
			bool hasAttribute = false;

			queryBuilder += "SELECT ";
			foreach (IFilter filter in filters)
			{
				// Only non-date filters that have an attribute produce a column.
				if ( !(filter is DateRangeFilter) && !(filter is MultiDateRangeFilter) && filter.Attribute != null  )
				{
					hasAttribute = true;
					AddColumn(dataAccess, queryBuilder, filter, filter.Entity, filter.Attribute, attributesAdded, filter.AsAlias, filter.TableAlias);
					if ( filter is MultiFilter && ((MultiFilter)filter).AllowEmptyItem && ((MultiFilter)filter).AttributeOnEmpty != null  )
						AddColumn(dataAccess, queryBuilder, filter, filter.Entity, ((MultiFilter)filter).AttributeOnEmpty, attributesAdded, ((MultiFilter)filter).AsAliasOnEmpty ?? filter.AsAlias, filter.TableAlias, true);
				}
			}

			if ( !hasAttribute )
				return null;
			
			// FROM is appended after all columns, so the comma logic in AddColumn has finished.
			queryBuilder += "FROM " + dataAccess.BuildFromTableQuery(queryBuilder);

			if ( criteria != null && !criteria.IsEmpty )
				queryBuilder += "WHERE " + criteria.ToString(dataAccess);

			FeaturePermissionAccess permissions = Singleton<PermissionManager>.Instance.GetAccess(businessObjectType, StandardPermissionFlags.View, context);

			// For restricted view access a permission clause on the table's Id column is joined
			// with WHERE or AND, depending on whether a WHERE already exists.
			if (permissions == FeaturePermissionAccess.Restricted)
			{
				queryBuilder.AppendWhereOrAnd();
				Singleton<PermissionManager>.Instance.AppendPermissionQuery(queryBuilder, businessObjectType, dataAccess.TableName + "." + dataAccess.ColumnName(StandardAttributes.Id), StandardPermissionFlags.View, context);
			}
			return queryBuilder;
		}

		/// <summary>
		/// Columns are deduplicated by attribute: a later filter with an already added attribute
		/// adds nothing, even if its alias or table alias differ.
		/// </summary>
		private static void AddColumn(DataAccessBase dataAccess, QueryBuilder queryBuilder, IFilter filter, Enum entity, Enum attribute, HashSet<Enum> attributesAdded, Enum asAlias = null, String tableAlias = null, bool isEmptyFilterAttribute = false)
		{
			if (attributesAdded.Contains(attribute))
				return;

			// A comma is written only once a column has already been added, so the first column is
			// never preceded by one.
			if (attributesAdded.Count > 0)
				queryBuilder += ",";

			string colName = "";
			string asColname = "";
			
			// A multi-filter's literal expression and literal alias take precedence over the
			// column name resolved from entity and attribute.
			if (filter is MultiFilter && (filter as MultiFilter).AttributeLitteral != null)
				colName = (filter as MultiFilter).AttributeLitteral.ToString();
			else
				colName = dataAccess.ColumnName(entity, attribute, tableAlias);

			if (filter is MultiFilter && !string.IsNullOrEmpty((filter as MultiFilter).AttributeLitteralAlias))
				asColname = (filter as MultiFilter).AttributeLitteralAlias;
			else
				asColname = dataAccess.ColumnName(asAlias != null ? asAlias : attribute);

			// Array-overlap filters read array columns. The empty-attribute column aggregates each
			// distinct array flattened to a ';'-joined string. The main column concatenates the
			// arrays, turning null arrays into ARRAY[NULL], and deduplicates the result.
			if (filter is IntArrayOVERLAPFilter || filter is IntArrayOVERLAPTreeViewFilter )
			{
				if(isEmptyFilterAttribute)
					queryBuilder += "Array_agg(DISTINCT array_to_string(" + colName + ", ';')) :: Text[]  AS " + asColname;
				else
					queryBuilder += "Array_distinct(array_cat_agg(DISTINCT COALESCE(" + colName + ", ARRAY[NULL::integer]))) :: Text[]  AS " + asColname;
			}
			else
			{
				// Casting to Text[] gives every column the same text-array shape that
				// SetHasMatches reads.
				queryBuilder += "Array_agg(DISTINCT " + colName + ") :: Text[]  AS " + asColname;
			}
			attributesAdded.Add(attribute);
		}

		#endregion
	}
}
