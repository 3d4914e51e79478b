namespace OBVATO.Classes
{
    /// <summary>
    /// System ids of the functions under the Officer title (classification TitlesAndFunctions),
    /// as the corporate schema creates them (2000-2003) and the registry imports look them up.
    /// The values are stored: never change them.
    /// </summary>
    public enum DirectorPositionEnum
    {
        /// <summary>Chairman.</summary>
        CEO = 2000,
        /// <summary>Vice chairman.</summary>
        ViceCEO = 2001,
        Secretary = 2002,
        /// <summary>Principal officer (first director).</summary>
        Director = 2003
    }
}
