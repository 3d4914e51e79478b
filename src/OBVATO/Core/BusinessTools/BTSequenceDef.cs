/*
 * Manages sequence definitions, the counters behind numbering. It creates them with start and step
 * of 1, looks them up by name and office, and attaches office-less ones to an office. It also
 * fetches a definition's non-discriminated sequences and moves a sequence's next value. Deletion
 * runs inside a storage transaction. After deleting, it reloads every number expression and
 * refuses the result if any of them is no longer valid.
 */
using System;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.BusinessTools
{
    public static class BTSequenceDef
    {

        /// <summary>
        /// Deletes first, then validates. The check asks whether any number expression still refers
        /// to the deleted sequence. Any invalid expression, or a failed load, returns InvalidObject
        /// and a message to the Transaction wrapper instead of Success.
        /// </summary>
        private static Status DeleteItem(Object parameter, Context context, ref string error)
        {            
            SequenceDef sequenceDef = parameter as SequenceDef;

            sequenceDef.Delete();

            NumberExpressionCollection numberExpressionCollection = new NumberExpressionCollection(context);
            Status status = numberExpressionCollection.Load();

            if (status == Status.Success)
            {
                foreach (NumberExpression numberExpression in numberExpressionCollection)
                {
                    if (!numberExpression.IsValid())
                    {
                        error = "Un des composante de numérotation d'élément est utilisé par cette séquence";
                        return Status.InvalidObject;
                    }
                }
            }
            else
            {
                error = "Incapable de loader les composantes de numérotation des éléments";
                return Status.InvalidObject;
            }

            return Status.Success;
        }

        /// <summary>
        /// Returns null when the deletion succeeds. Otherwise it returns the message set inside
        /// DeleteItem; the wrapper's own status is not returned to the caller.
        /// </summary>
        public static string DeleteItemTransaction(SequenceDef sequence, Context context)
        {
                       
            string error = null;

            context.Storage.Transaction(() => { return DeleteItem(sequence, context, ref error); });

            return error;

        }

        public static SequenceDef CreateSequenceDef(Context context, InfoBureau bureau = null)
        {
            // The office defaults to the current office when bureau is null.
            return new SequenceDef(context) { InitialValue = 1, IncrementValue = 1, InfoBureauRef = (bureau != null) ? bureau : context.GetCurrentInfoBureau() };
        }

        /// <summary>
        /// Matches the name and the exact office id. When several rows match, the first loaded is
        /// returned, and no match gives null.
        /// </summary>
        public static SequenceDef Get(string name, int infoBureauId, Context context )
        {
            SequenceDefCollection col = new SequenceDefCollection(context);

            Criteria crit = new Criteria();

            crit.Add(new Criterion(BaseEntity.SequenceDef, SequenceDefAttributes.Name, name), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(BaseEntity.SequenceDef, SequenceDefAttributes.InfoBureauId, infoBureauId), Criteria.LogicalOperartors.And);

            col.Load(crit);

            if (col.Count == 0)
                return null;

            return col.First();
        }


        /// <summary>
        /// Gives every definition with office id 0 the office's id, saving one by one. It stops at
        /// the first failed save, so earlier saves remain.
        /// </summary>
        public static Status SetInfoBureauOnAll(InfoBureau infoBureau)
        {
            SequenceDefCollection sequenceDefCollection = new SequenceDefCollection(infoBureau.Context);
            Status status = sequenceDefCollection.Load();

            if (status != Status.Success) return status;

            foreach (SequenceDef sequenceDef in sequenceDefCollection.Where(x => x.InfoBureauId == 0))
            {
                sequenceDef.InfoBureauId = infoBureau.Id;
                status = sequenceDef.Save();

                if (status != Status.Success) return status;
            }

            return status;
        }

        /// <summary>
        /// Returns the sequences of this definition whose Discriminator equals string.Empty. It
        /// returns null, rather than an empty collection, when the definition is null or the load
        /// fails.
        /// </summary>
        public static SequenceCollection GetNonDiscriminatedSequences(SequenceDef sequenceDef)
        {
            if (sequenceDef == null)
                return null;
            
            Criteria crit = new Criteria();

            crit.Add(new Criterion(BaseEntity.Sequence, SequenceAttributes.DefinitionId, sequenceDef.Id), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(BaseEntity.Sequence, SequenceAttributes.Discriminator, string.Empty), Criteria.LogicalOperartors.And);

            SequenceCollection col = new SequenceCollection(sequenceDef.Context);
            
            if (col.Load(crit)!= Status.Success)
                return null;

            return col;

        }

        /// <summary>
        /// Moves the definition's single non-discriminated sequence, once it has issued numbers, so
        /// that nextValue is the next number it gives; an unused sequence starts at InitialValue.
        /// </summary>
        public static Status SetNextValue(SequenceDef sequenceDef, int nextValue)
        {
            SequenceCollection col = GetNonDiscriminatedSequences(sequenceDef);
            // Nothing is changed, and Success is still returned, when there is no such sequence or
            // there are several.
            if (col == null || col.Count != 1 || col.First().CurrentValue == 0)
                return Status.Success;

            OBVATO.Core.DataObjects.Sequence sequence = col.First();
            // Stores the value just before the target. For example, nextValue 100 with
            // IncrementValue 5 stores 95, so the next step of 5 gives 100.
            sequence.CurrentValue = nextValue - sequenceDef.IncrementValue;
            return sequence.Save();
        }
    }
}
