/*
 * Provides the employee-related queries: visibility restrictions, lookups by actor, searches by
 * view type, deletion and access checks, and report listing, counting and filter syncing. Most
 * methods follow the same pattern: they build Criteria or Criterion objects, then hand them to an
 * entity or collection's Load, GetIds or QueryCount, which runs the query against the Context's
 * storage. GetEmployeeRestrictionCriteria and HasReadAccessToEmployee apply the same two
 * restrictions from the Context, bureau ids and the employee restriction level.
 * GetEmployeeReportList, GetEmployeeReportIds, GetEmployeeReportCount and
 * SyncEmployeeReportFilters all build their criteria through BuildEmployeeReportCriteria, so a
 * list, its ids and its count always use the same filtering.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.Core.Storage;
using OBVATO.Core.ApplicationService;

namespace OBVATO.Core.BusinessTools
{
    public static class BTEmployee
    {
        /// <summary>
        /// Combines two restrictions from the Context into one criteria: an actor-id filter taken
        /// from the employee restriction level, and the info bureau filter from the
        /// PermissionManager, joined by BTCriteria.JoinCriteria.
        /// </summary>
        public static ICriteria GetEmployeeRestrictionCriteria(Context context)
        {
            //Create a criteria for both restrictions on actor id and IB
            Criteria criteria = new Criteria();
            RestrictionLevel level = context.GetCurrentRestrictionEmployee();
            // At RestrictionLevel.All no actor filter is added, so only the bureau restriction can
            // limit the result.
            if(level != RestrictionLevel.All)
            {
                IEnumerable<int> actorIds = Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(level, context);
                // A null or empty actor id list adds no actor filter rather than an empty In
                // clause.
                if(actorIds != null && actorIds.Any())
                {
                    criteria.Add(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, actorIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                }
            }
            Criteria IBCriteria = Singleton<PermissionManager>.Instance.GetBureauIdsRestriction(context, BusinessEntity.Employee, EmployeeAttributes.InfoBureauId);
            return BTCriteria.JoinCriteria(criteria, IBCriteria);
        }

        /// <summary>
        /// Returns 0 without querying when actorId is 0 or negative.
        /// </summary>
        public static int GetEmployeeIdFromActorId(int actorId, Context context)
        {
            int employeeId = 0;
            if (actorId > 0)
            {
                Employee employee = new Employee(0, context);
                employee.Load(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, actorId, Criterion.Operators.Equal));
                // The Id is read after Load whatever status Load returned, and the object started
                // with the 0 passed to its constructor.
                employeeId = employee.Id;
            }
            return employeeId;
        }

        /// <summary>
        /// Loads the employee linked to actorId; if none loads and createNew is true, the same
        /// object is returned with ActorId and the default info bureau filled in, and nothing is
        /// saved here; otherwise null.
        /// </summary>
        public static Employee GetEmployee(int actorId, Context context, bool createNew = true)
        {
            Employee employee = new Employee(context);
            if (employee.Load(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, actorId, Criterion.Operators.Equal)) == Status.Success)
            {
                return employee;
            }
            else if (createNew)
            {
                employee.ActorId = actorId;
                employee.InfoBureauRef = BTInfoBureau.GetDefaultInfoBureau(context);
                return employee;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same as the actor-id overload, except that the Employee is built from the Actor object
        /// and the lookup uses actor.Id.
        /// </summary>
        public static Employee GetEmployee(Actor actor, Context context, bool createNew = true)
        {
            Employee employee = new Employee(actor, context);
            if (employee.Load(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, actor.Id, Criterion.Operators.Equal)) == Status.Success)
            {
                return employee;
            }
            else if (createNew)
            {
                employee.ActorId = actor.Id;
                employee.InfoBureauRef = BTInfoBureau.GetDefaultInfoBureau(context);
                return employee;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Loads employees according to viewType, always ANDed with the optional caller criteria.
        /// CurrentUser ignores searchName and keeps only the current user's employee; the other
        /// view types apply the name search first, then the team or info bureau restriction.
        /// </summary>
        public static EmployeeCollection GetEmployees(string searchName, EmployeeViewType viewType, Context context, ICriteria criteria = null)
        {
            int userActorID = context.GetCurrentUserActorId();
            EmployeeCollection employees = new EmployeeCollection(context);
            Criteria employeeCriteria = new Criteria();
            if (criteria != null)
            {
                employeeCriteria.Add(criteria, Criteria.LogicalOperartors.And);
            }
            if (viewType == EmployeeViewType.CurrentUser)
            {
                employeeCriteria.Add(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, userActorID, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            else
            {
                if(!String.IsNullOrEmpty(searchName))
                {
                    // For example "Smith, John" splits into "Smith" and "John"; runs of separators
                    // produce no empty words.
                    string[] searchWords = searchName.Split(new char[] { ',', ' ', '.', '-', '\'', '\"', '/', '\\', '`' }, StringSplitOptions.RemoveEmptyEntries);
                    if (searchWords.Length > 0)
                    {
                        //Build criteria for search
                        Criteria actorCriteria = new Criteria();
                        foreach (string word in searchWords)
                        {
                            // Words are ORed, so an actor whose indexed name is Like any single
                            // word is a match.
                            actorCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, word, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                        }
                        //Match on Actor level
                        IndexedActorCollection actorCollection = new IndexedActorCollection(context);

                        List<int> actorIds = actorCollection.GetIds(StandardAttributes.Id, actorCriteria);
                        if (actorIds.Count==0)
                        {
                            // When no actor matches, the empty collection is returned without
                            // running the employee load.
                            return employees;
                        }
                        Criterion searchCriterion = new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, actorIds.ToArray(), Criterion.Operators.In);
                        employeeCriteria.Add(searchCriterion, Criteria.LogicalOperartors.And);
                    }
                }
                if (viewType == EmployeeViewType.Team)
                {
                    Employee employee = new Employee(0, context);
                    if(employee.Load(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, userActorID, Criterion.Operators.Equal)) == Status.Success)
                    {
                        // If the current user has no employee record or no colleagues, no team
                        // filter is added and the other criteria alone decide the result.
                        if(employee.Colleagues.Any())
                        {
                            List<int> employeeIds = employee.Colleagues.Select(x => x.EmployeeId).ToList();
                            // The user's own employee id is added so the team view includes the
                            // user; Distinct drops it if a colleague entry already carries the
                            // same id.
                            employeeIds.Add(employee.Id);
                            employeeCriteria.Add(new Criterion(BusinessEntity.Employee, StandardAttributes.Id, employeeIds.Distinct().ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                        }
                    }
                }
                else if(viewType == EmployeeViewType.InfoBureau)
                {
                    InfoBureau infoB = context.GetCurrentInfoBureau();
                    if(infoB != null)
                    {
                        employeeCriteria.Add(new Criterion(BusinessEntity.Employee, EmployeeAttributes.InfoBureauId, infoB.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                    }
                }
            }
            employees.Load(employeeCriteria);
            return employees;
        }

        /// <summary>
        /// Returns false for null, and false when any login linked to the employee, by ActorId or
        /// by employee id, has at least one session; otherwise true, including when there is no
        /// login at all.
        /// </summary>
        public static bool CanDeleteEmploye(Employee employee)
        {
            //has login
            if (employee == null)
            {
                return false;
            }
            UserLoginCollection userLoginCol = new UserLoginCollection(employee.Context);
            Criteria critLogin = new Criteria();
            critLogin.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, employee.ActorId, Criterion.Operators.Equal));
            // OR catches a login linked through either column, so one matching on only the actor
            // id still counts.
            critLogin.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.EmployeId, employee.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
            userLoginCol.Load(critLogin);
            if (userLoginCol.Any())
            {
                //has connection
                Criteria critSession = new Criteria();
                critSession.Add(new Criterion(CoreLoginEntity.UserSession, UserSessionAttributes.UserId, userLoginCol.Select(x => x.Id).ToArray(), Criterion.Operators.In));
                UserSessionCollection session = new UserSessionCollection(employee.Context);
                session.SortDescriptor.Add(CoreLoginEntity.UserSession, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
                // Only the existence of a session matters here, so one row is enough for
                // QueryCount to exceed 0.
                session.MaxCount = 1;
                if (session.QueryCount(critSession) > 0)
                {
                    return false;
                }
            }            
            return true;
        }

        /// <summary>
        /// Applies the Context's two restrictions to one employee: the bureau id list, when it is
        /// non-empty, must contain the employee's bureau, and unless the level is All, the actor
        /// ids allowed by the PermissionManager must contain the employee's actor id.
        /// </summary>
        public static bool HasReadAccessToEmployee(Employee employee)
        {
            Context context = employee.Context;
            int[] IBs = context.GetCurrentRestrictionBureauIds();
            if (IBs != null && IBs.Any() && !IBs.Contains(employee.InfoBureauId))
            {
                return false;
            }

            RestrictionLevel level = context.GetCurrentRestrictionEmployee();
            if (level != RestrictionLevel.All && !Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(level, context).Contains(employee.ActorId))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds the classification item for the employee intervenor role, the matter ids where
        /// this actor holds that role, then loads only EmployeeMatter-type matters among them.
        /// Sorting by Id ascending makes the returned matter the one with the lowest id. Null is
        /// returned at any step that finds nothing or fails.
        /// </summary>
        public static EmployeeMatter GetEmployeeMatter(int actorId, Context context)
        {
            ClassificationItem classificationItem = BTClassification.GetClassificationItemBySystemId(OBVATO.Classes.IntervenorRoleSystemIds.Employee, OBVATO.Classes.ClassificationSystemIds.IntervenorRole, context);
            if(classificationItem == null)
            {
                return null;
            }

            IndexedMatterActorCollection matterActorCollection = new IndexedMatterActorCollection(context);
            Criteria critIndMatAct = new Criteria();
            critIndMatAct.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.ActorId, actorId));
            // Contains matches matter-actor rows whose relation item ids include the employee role
            // item.
            critIndMatAct.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassItemIds, new Int32[] { classificationItem.Id }, Criterion.Operators.Contains), Criteria.LogicalOperartors.And);

            List<int> matterIds = matterActorCollection.GetIds(IndexedMatterActorAttributes.MatterId, critIndMatAct);
            if (matterIds == null || matterIds.Count == 0)
            {
                return null;
            }
            Criteria critMatter = new Criteria();
            critMatter.Add(new Criterion(MatterEntity.Matter, StandardAttributes.Id, matterIds.ToArray(), Criterion.Operators.In));
            critMatter.Add(new Criterion(MatterEntity.Matter, MatterAttributes.Type, ClassIds.Get(typeof(EmployeeMatter)), Criterion.Operators.Equal));
            MatterCollection matterCollection = new MatterCollection(context);
            matterCollection.SortDescriptor.Add(MatterEntity.Matter, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
            if (matterCollection.Load(critMatter) == Status.Success && matterCollection.Count > 0)
            {
                return matterCollection.First().CastTo<EmployeeMatter>();
            }
            return null;
        }
        
        /// <summary>
        /// Searches colleagues with no End, ordered by Rank, for the role codes "SSS", then "SST",
        /// then "SEC"; a higher-priority code wins even over a better-ranked colleague with a later
        /// code. Null employee or no match gives null.
        /// </summary>
        public static Colleague GetAssistant(Employee employee)
        {
            Colleague assistant = null;
            if (employee != null)
            {
                var colItts = employee.Colleagues.Where(x => !x.End.HasValue).OrderBy(x => x.Rank);
                assistant = colItts.FirstOrDefault(x => x.Role != null && x.Role.Code == "SSS");
                if (assistant == null)
                {
                    assistant = colItts.FirstOrDefault(x => x.Role != null && x.Role.Code == "SST");
                }
                if (assistant == null)
                {
                    assistant = colItts.FirstOrDefault(x => x.Role != null && x.Role.Code == "SEC");
                }
            }
            return assistant;
        }

        /// <summary>
        /// Returns the employee's own bureau id followed by those of colleagues that have an
        /// EmployeeRef, with duplicates removed, e.g. own 3 and colleagues 3 and 7 give 3, 7. A
        /// null employee gives null.
        /// </summary>
        public static IEnumerable<int> GetColleaguesBureauIds(Employee employee)
        {
            if (employee == null)
                return null;
            List<int> ids = new List<int> { employee.InfoBureauId };
            IEnumerable<int> ids2 = employee.Colleagues.Where(x => x.EmployeeRef != null).Select(x => x.EmployeeRef.InfoBureauId);
            ids.AddRange(ids2);
            return ids.Distinct();
        }

        /// <summary>
        /// When attributes is given, Query fetches only those attributes; otherwise Load fetches
        /// full records. Offset and limit are passed through unchanged, and a failed status returns
        /// null instead of a partly filled report.
        /// </summary>
        public static EmployeeReport GetEmployeeReportList(Context context, SortDescriptor sortDescriptor = null
            , string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null
            , Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            EmployeeReport employeesNode = new EmployeeReport(context); 
            Criteria crit = BuildEmployeeReportCriteria(searchWords, filters, additionalCriteria, context);

            employeesNode.SortDescriptor = sortDescriptor;
            Status stat = Status.Success;
            if (attributes != null)
            {
                stat = employeesNode.Query(attributes, crit, offset, limit);
            }
            else
            {
                stat = employeesNode.Load(crit, offset, limit);
            }
            
            if(stat != Status.Success)
            {
                employeesNode = null;
            }
            return employeesNode;
        }

        /// <summary>
        /// A true isActive keeps employees whose End is null, false keeps those with an End set,
        /// and null adds no activity filter. A given presetCriteria is extended in place and
        /// returned, not copied.
        /// </summary>
        public static ICriteria GetEmployeeReportAdditionalCriteria(bool? isActive, Context context, ICriteria presetCriteria=null)
        {
            Criteria crit = null;
            if(presetCriteria == null)
            {
                crit = new Criteria();
            }
            else 
            {
                crit = presetCriteria as Criteria;
            }
            if (isActive.HasValue)
            {
                if (isActive.Value)
                {
                    crit.Add(new Criterion(BusinessEntity.Employee, LifetimeAttributes.End, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
                }
                else
                {
                    crit.Add(new Criterion(BusinessEntity.Employee, LifetimeAttributes.End, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
                }
            }

            return crit;
        }

        /// <summary>
        /// Returns the values of idAttribute for the report rows, ordered by sortDescriptor.
        /// </summary>
        public static List<int> GetEmployeeReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            EmployeeReport report = new EmployeeReport(context);
            Criteria crit = BuildEmployeeReportCriteria(searchWords, filters, additionalCriteria, context);
            report.SortDescriptor = sortDescriptor;
            return report.GetIds(BusinessEntity.Employee, idAttribute, criteria: crit);
        }

        public static long GetEmployeeReportCount(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            EmployeeReport report = new EmployeeReport(context);
            Criteria crit = BuildEmployeeReportCriteria(searchWords, filters, additionalCritria, context);
            return report.QueryCount(crit);
        }

        /// <summary>
        /// Initialize is called with true before the filters are returned.
        /// </summary>
        public static EmployeeReportFilters CreateEmployeeReportFilters(Context context)
        {
            EmployeeReportFilters employeeReportFilters = new EmployeeReportFilters(context);
            employeeReportFilters.Initialize(true);
            return employeeReportFilters;
        }

        public static void SyncEmployeeReportFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null)
        {
            // Filter syncing is skipped entirely when the PermissionManager says the context could
            // not have this access to Employee.
            if(Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Employee), 1, context))
            {
                DAEmployeeReport employee = new DAEmployeeReport(context.Storage);
                ICriteria criteria = BuildEmployeeReportCriteria(searchWords, filters, additionalCriteria, context);
                // Filters are synced against the data access object with the same criteria the
                // report uses, including the filters themselves.
                BTFilter.SyncFilters(employee, criteria, filters, context);
            }
        }


        #region Helper functions

        /// <summary>
        /// With null searchWords the base is an empty criteria; otherwise it starts from the
        /// similar-actor criteria for physical actors built by BTActor. Filters and additional
        /// criteria are then ANDed onto it, and either may be null.
        /// </summary>
        public static Criteria BuildEmployeeReportCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria, Context context)
        {
            Criteria crit = null;
            if (searchWords == null)
            {
                crit = new Criteria();
            }
            else
            {
                crit = BTActor.BuildSimilarActorCriteria(context, searchWords, ActorType.Physical);
            }
            if (filters != null)
            {
                crit.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }
            if (additionalCritria != null)
            {
                crit.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }
            return crit;
        }


        #endregion
    }
}
