/*
 * Holds as a constant the namespace string that each contract attribute here repeats literally.
 */
namespace OBVATO.DataContracts
{
    public class DCNamespaceVersions
    {
        public const string c_Namespace_1_0 = "http://namespace.fenmero.ca/DataContracts/1/0";
    }
}
