/*
 * Looks up and maintains numbering rules (NumberExpression records) by office. A lookup loads the
 * candidate rules for the current office and the master office. When several rows match, it
 * prefers the current office's row. It then follows the parent chain while a rule's expression
 * text is blank, so a child rule can inherit its numbering format. Matter-type lookups fall back
 * from a rule tied to the classification item to the class-level rule. AddForMatterType creates
 * such a child rule from a base rule, and SetInfoBureauOnAll attaches rules that have office id 0
 * to a given office.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTNumberExpression
    {
        /// <summary>
        /// Finds a rule by name. The office used is infoBureauId, or the current office when that
        /// is null; the master office is added as a second candidate.
        /// </summary>
        public static NumberExpression Get(string name, Context context, int? infoBureauId = null)
        {            
            NumberExpressionCollection expressionsCollection = new NumberExpressionCollection(context);

            List<int> infoBureauIds = new List<int>();

            if (infoBureauId == null && context.GetCurrentInfoBureau() != null)
                infoBureauId = context.GetCurrentInfoBureau().Id;

            if (infoBureauId != null)
                infoBureauIds.Add((int)infoBureauId);

            if (context.GetMasterInfoBureau() != null)
                infoBureauIds.Add(context.GetMasterInfoBureau().Id);


            Criteria numberCriteria = new Criteria();
            numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.Name, name), Criteria.LogicalOperartors.And);

            // Only the first id in the list decides the filter. For example, passing infoBureauId
            // 0 with master 5 gives [0,5], and because the first id is 0 the filter becomes
            // InfoBureauId IS NULL instead of IN. An empty list, meaning no office at all, also
            // gives IS NULL.
            if (infoBureauIds.Count > 0 && infoBureauIds.First() != 0)
                numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.InfoBureauId, infoBureauIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            else
                numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.InfoBureauId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);

            expressionsCollection.Load(numberCriteria);


            if (expressionsCollection.Count == 0)
                return null;

            // With two rows, such as an office rule and a master rule of the same name, the row
            // whose office equals infoBureauId wins. That row is then passed on to resolve its
            // parents.
            NumberExpression temp = expressionsCollection.Count == 1 ? expressionsCollection.First() : expressionsCollection.First(x => x.InfoBureauId == infoBureauId);

            return Get (temp);
        }

        /// <summary>
        /// Finds the rule for an object class. A null classDefSystemId or classItemSystemId becomes
        /// an IS NULL filter, so omitting them matches only the generic rule, not the type-specific
        /// ones.
        /// </summary>
        public static NumberExpression Get(int classId, Context context, int? classDefSystemId = null, int? classItemSystemId = null)
        {
            NumberExpressionCollection expressionsCollection = new NumberExpressionCollection(context);

            // A HashSet is used so that the current office and the master office collapse into one
            // id when they are the same office.
            HashSet<int> infoBureauIds = new HashSet<int>();

            infoBureauIds.Add(context.GetCurrentInfoBureau().Id);

            BTInfoBureau.GetDefaultInfoBureau(context);
            if (context.GetMasterInfoBureau() != null)
                infoBureauIds.Add(context.GetMasterInfoBureau().Id);


            Criteria numberCriteria = new Criteria();
            numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.ObjectClassId, classId), Criteria.LogicalOperartors.And);
            numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.InfoBureauId, infoBureauIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                        
            if (classDefSystemId != null)
                numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.ClassDefSystemId, classDefSystemId), Criteria.LogicalOperartors.And);
            else
                numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.ClassDefSystemId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);

            if (classItemSystemId != null)
                numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.ClassItemSystemId, classItemSystemId), Criteria.LogicalOperartors.And);
            else
                numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.ClassItemSystemId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);

            
            expressionsCollection.Load(numberCriteria);

            if (expressionsCollection.Count == 0) return null;            

            // When both offices have a matching rule, the current office's rule is preferred over
            // the master's.
            var temp = expressionsCollection.Count == 1 ? expressionsCollection.First() : expressionsCollection.First(x => x.InfoBureauId == context.GetCurrentInfoBureau().Id);

            return Get(temp);
        }

        /// <summary>
        /// Loads every rule and gives each one with office id 0 the office's id, saving each in
        /// turn. It stops at the first failed save and returns that status; rules saved before the
        /// failure keep the new id. When no rule has id 0, the status of the load is returned.
        /// </summary>
        public static Status SetInfoBureauOnAll(InfoBureau infoBureau)
        {
            NumberExpressionCollection expressionsCollection = new NumberExpressionCollection(infoBureau.Context);
            Status status = expressionsCollection.Load();

            if (status != Status.Success) return status;

            foreach (NumberExpression expression in expressionsCollection.Where(x => x.InfoBureauId == 0))
            {
                expression.InfoBureauId = infoBureau.Id;
                status = expression.Save();

                if (status != Status.Success) return status;
            }

            return status;
        }

        /// <summary>
        /// Creates a rule for a matter-type classification item that points at a base rule as its
        /// parent. The base is the rule of the system type the item is based on, or else the
        /// class-level Matter rule. Items from another classification system, or a missing base,
        /// give InvalidArguments.
        /// </summary>
        public static Status AddForMatterType(ClassificationItem matterType, Context context)
        {
            if (matterType.Definition.SystemId != ClassificationSystemIds.MatterTypes) return Status.InvalidArguments;

            NumberExpression matterTypeBasedExpression = null;
            if (matterType.BasedOnSystemId != null)
                matterTypeBasedExpression = GetForSystemMatter((int)matterType.BasedOnSystemId, context);

            if (matterTypeBasedExpression == null)
                matterTypeBasedExpression = Get(ClassIds.Get(typeof(Matter)), context);

            if (matterTypeBasedExpression == null) return Status.InvalidArguments;

            
            string successMessage = matterTypeBasedExpression.Name;

            // When the base rule is bound to a specific classification item, its comment text uses
            // that item's value instead of the base rule's name. For this, both system ids must be
            // non-zero.
            if (matterTypeBasedExpression.ClassDefSystemId.GetValueOrDefault() != 0 && matterTypeBasedExpression.ClassItemSystemId.GetValueOrDefault() != 0)
            {
                ClassificationItem temp = BTClassification.GetClassificationItem(context, (int)matterTypeBasedExpression.ClassDefSystemId, 0, (int)matterTypeBasedExpression.ClassItemSystemId);
                if (temp != null)
                    successMessage = "Dossier - " + temp.Value.Value;
            }


            // The new rule sets no Expression text. Get(NumberExpression) therefore resolves it
            // through ParentId to the base rule's format, and the rule inherits the base rule's
            // office.
            NumberExpression number = new NumberExpression(context) { ClassificationItemId = matterType.Id, 
                                                                       ParentId = matterTypeBasedExpression.Id, 
                                                                       Name = "Dossier - " + matterType.Value.Value, 
                                                                       ObjectClassId = matterTypeBasedExpression.ObjectClassId, 
                                                                       ClassDefSystemId = ClassificationSystemIds.MatterTypes, 
                                                                       Comment = "Même que " + successMessage,
                                                                       InfoBureauId = matterTypeBasedExpression.InfoBureauId};

            // A system matter type narrows the rule to the class derived from its system id, and
            // stores the item's system id. A user-defined type (SystemId 0) keeps the base rule's
            // class and no item system id.
            if (matterType.SystemId != 0)
            {
                number.ObjectClassId = BTMatter.GetClassIdFromTypeSystemId(matterType.SystemId);
                number.ClassItemSystemId = matterType.SystemId;
            }
          
            return number.Save();
        }

        /// <summary>
        /// Looks for the rule created for this exact matter-type item, using the classification
        /// item id, in the current or master office.
        /// </summary>
        public static NumberExpression GetForMatter(int classId, ClassificationItem matterType, Context context)
        {
            if (matterType.Definition.SystemId != ClassificationSystemIds.MatterTypes) return null;

            NumberExpressionCollection expressionsCollection = new NumberExpressionCollection(context);

            HashSet<int> infoBureauIds = new HashSet<int>();

            infoBureauIds.Add(context.GetCurrentInfoBureau().Id);

            BTInfoBureau.GetDefaultInfoBureau(context);
            if (context.GetMasterInfoBureau() != null)
                infoBureauIds.Add(context.GetMasterInfoBureau().Id);

            Criteria numberCriteria = new Criteria();            
            numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.ObjectClassId, classId), Criteria.LogicalOperartors.And);
            numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.InfoBureauId, infoBureauIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);

            numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.ClassificationItemId, matterType.Id), Criteria.LogicalOperartors.And);

            expressionsCollection.Load(numberCriteria);

           // When no item-specific rule exists, the lookup falls back to the class-level lookup. A
           // system type passes its classification ids, so it matches the rule for that system
           // type. A user type passes nulls, and the IS NULL filters then select the generic rule.
           if (expressionsCollection.Count == 0 )
            {
                int? classificationItemId = null, classificationDefId = null;
                if (matterType.SystemId != 0)
                {
                    classificationItemId = matterType.SystemId;
                    classificationDefId = ClassificationSystemIds.MatterTypes;
                }
                return Get(BTMatter.GetClassIdFromTypeSystemId(matterType.SystemId), context, classificationDefId, classificationItemId);
            }
                

            var temp = expressionsCollection.Count == 1 ? expressionsCollection.First() : expressionsCollection.First(x => x.InfoBureauId == context.GetCurrentInfoBureau().Id);

            return Get(temp);
        }

        /// <summary>
        /// Finds the rule for a system case type across all case-file classes. Unlike the other
        /// lookups it returns the rule as stored, without resolving parents. On a database with no
        /// office yet (during its creation), the rules without an office (id 0) are looked up.
        /// </summary>
        public static NumberExpression GetForSystemMatter(int classItemSystemId, Context context)
        {
            NumberExpressionCollection expressionsCollection = new NumberExpressionCollection(context);

            HashSet<int> infoBureauIds = new HashSet<int>();

            // Before any office exists, id 0 stands in for the current office, so rules stored
            // with office 0 can still match.
            infoBureauIds.Add(context.GetCurrentInfoBureau()?.Id ?? 0);

            BTInfoBureau.GetDefaultInfoBureau(context);
            if (context.GetMasterInfoBureau() != null)
                infoBureauIds.Add(context.GetMasterInfoBureau().Id);

            Criteria numberCriteria = new Criteria();
            // The class filter accepts Matter and the classes derived from it, because a system
            // type's rule may be stored under a derived matter class.
            numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.ObjectClassId, ClassIds.GetDerivedClassIds(typeof(Matter), true), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.InfoBureauId, infoBureauIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);

            numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.ClassDefSystemId, ClassificationSystemIds.MatterTypes), Criteria.LogicalOperartors.And);
            numberCriteria.Add(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.ClassItemSystemId, classItemSystemId), Criteria.LogicalOperartors.And);

            expressionsCollection.Load(numberCriteria);

            if (expressionsCollection.Count == 0)
                return null;


            var temp = expressionsCollection.Count == 1 ? expressionsCollection.First() : expressionsCollection.First(x => x.InfoBureauId == (context.GetCurrentInfoBureau()?.Id ?? 0));

            return temp;
        }

        /// <summary>
        /// Walks up the parent chain while the expression text is blank and a parent id is set. For
        /// example, if A is blank with parent B, and B is blank with parent C, which has text, the
        /// result is C. A blank rule with ParentId 0 is returned as is, and null stays null.
        /// </summary>
        private static NumberExpression Get(NumberExpression expression)
        {
            if (expression != null && string.IsNullOrWhiteSpace(expression.Expression) && expression.ParentId != 0)
                return Get(expression.Parent);

            return expression;
        }
    }
}
