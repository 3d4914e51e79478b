namespace OBVATO.Classes
{
    /// <summary>
    /// System ids of the functions under the Director title (classification TitlesAndFunctions,
    /// 1000-1006 as the corporate schema creates them) that the enterprise registry's function
    /// codes map to: PR President, VP, SE Secretary, ST secretary-treasurer (Treasurer), TR
    /// treasurer (Treasury), AD director, AU other. Constants, for switch cases.
    /// </summary>
    public static class DataFunctionsSysIds
    {
        public const int President = 1000;
        public const int VP = 1001;
        public const int Secretary = 1002;
        /// <summary>Treasurer (the registry's TR).</summary>
        public const int Treasury = 1003;
        /// <summary>Secretary-treasurer (the registry's ST).</summary>
        public const int Treasurer = 1004;
        public const int Director = 1005;
        public const int Other = 1006;
    }
}
