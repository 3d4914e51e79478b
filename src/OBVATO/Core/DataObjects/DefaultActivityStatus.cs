namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An activity status the program creates for a new firm (an item of the ActivityStatus
    /// classification): its name in French and English and its system id (ActivityStatusIds).
    /// </summary>
    public class DefaultActivityStatus
    {
        public DefaultActivityStatus(string descFR, string descEN, int systemId)
        {
            DescFR = descFR;
            DescEN = descEN;
            SystemId = systemId;
        }

        public string DescFR { get; private set; }

        public string DescEN { get; private set; }

        public int SystemId { get; private set; }
    }
}
