namespace OBVATO.Classes
{
    /// <summary>
    /// System ids of the functions under the Director title (classification TitlesAndFunctions),
    /// as the corporate schema creates them (1000-1006) and the registry imports look them up.
    /// The values are stored: never change them.
    /// </summary>
    public enum AdministratorPositionEnum
    {
        President = 1000,
        VicePresident = 1001,
        Secretary = 1002,
        Treasurer = 1003,
        AssistantSecretary = 1004,
        GeneralManager = 1005
    }
}
