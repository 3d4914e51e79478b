using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.JaltetroBucket
{
    /// <summary>
    /// Définition de plages temporelles pour chaqu'un des buckets.
    /// P.ex.:
    ///     low:  Start=0, End=30  ( du jour de création jusq'au 30 jours compris)
    ///     med:  Start=31, End=60 (31 à 60 jours après création)
    ///     high: Start=61, End=0  (61 jours et plus)
    /// </summary>
    public class BucketsInverals : BaseMetaData
    {
        #region Lifetime
        public BucketsInverals()
        {
            Intervals = new Dictionary<string, Interval>();
        }
        #endregion

        #region properties
        public Dictionary<string, Interval> Intervals { get; set; }
        #endregion

        #region Static methodes
        /// <summary>
        /// The default gives the first defined bucket the range starting at day 0 with no end, so
        /// every age maps to that bucket.
        /// </summary>
        public static BucketsInverals CreateDefault(Context context)
        {
            BucketDefinitions bucketDefinitions = Singleton<BucketDefinitionsManager>.Instance.Get();
            // Null when there are no definitions, for example before the definitions file has
            // loaded.
            if (bucketDefinitions == null || bucketDefinitions.Definitions == null || bucketDefinitions.Definitions.Count == 0) return null;

            BucketsInverals intervals = new BucketsInverals();

            int start = 0;
            int end = 0; // 0 = infinity
            intervals.Intervals.Add(bucketDefinitions.Definitions.First().Key, new Interval() { Start = start, End = end });

            return intervals;
        }

        #endregion
    }

    public class Interval
    {
        /// <summary>
        /// inclusive
        /// </summary>
        public int Start { get; set; }
        /// <summary>
        /// exclusive. zero means infinity
        /// </summary>
        public int End { get; set; }

        /// <summary>
        /// Example: Start=31, End=61 matches 31 through 60; End=0 makes the range open-ended.
        /// </summary>
        public bool Matches(int numOfDays)
        {
            /* Start is inclusive and End is exclusive */
            return (numOfDays >= Start && ((End == 0) || (numOfDays < End)));
        }
    }

    public class BucketsInveralsMetaDataFactory : MetaDataFactoryRegister<BucketsInverals> 
    {
        public BucketsInveralsMetaDataFactory()
            :base(
               () => { return new BucketsInverals(); }
            )
        { }
    }
}
