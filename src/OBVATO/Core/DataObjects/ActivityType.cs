using OBVATO.Classes;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// System ids of the activity definitions that mark a matter's life (BTActivityDefinition
    /// .GetActivityDefinition by system id): its opening and its closing.
    /// </summary>
    public static class ActivityType
    {
        public const int OTHER_OUV = ActivityDefSystemId.OpeningMatter;
        public const int CLOSE = ActivityDefSystemId.ClosingMatter;
    }
}
