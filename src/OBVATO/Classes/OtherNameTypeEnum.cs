namespace OBVATO.Classes
{
    /// <summary>
    /// System ids of the other_name_type string list: 0 is the other name of a corporation (the
    /// type that the registry profile and the H33 import give to alternate names).
    /// </summary>
    public static class OtherNameTypeEnum
    {
        public const int OtherName = 0;
    }
}
