/*
 * Formats a Version as text in two layouts for the program's own version strings.
 */
using System;

namespace OBVATO.Utilities.Extensions
{
    public static class VersionExtension
    {
        /// <summary>
        /// Obtener la versión en String como se necesita
        /// </summary>
        public static string ToJCStringVersion(this Version version, bool oldFormat = false)
        {
            string stringVersion = string.Empty;
            if (oldFormat)
                stringVersion = string.Format("{0}.{1}{2}{3,2:00}", version.Major, version.Minor, version.Build, version.Revision);
            else
                stringVersion = string.Format("{0}.{1}.{2}.{3:00000}", version.Major, version.Minor, version.Build, version.Revision);

            return stringVersion;
        }

        public static string ToString(this Version version, bool includeBuild)
        {
            string strVersion = string.Empty;

            // An unset revision, reported as -1, is written as "00000", so Version(1,2,3) gives
            // "1.2.3.00000".
            if (includeBuild)
                strVersion = string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision < 0 ? "00000" : version.Revision.ToString("D5"));
            else
                strVersion = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);

            return strVersion;
        }
    }
}
