namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// The actions on an object that the screens ask the permission manager about, as action ids
    /// (BTFeaturePermission.Actions): Display is the right to see it.
    /// </summary>
    public static class ObjectAction
    {
        public const int Display = BTFeaturePermission.Actions.Read;
    }
}
