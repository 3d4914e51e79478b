// Stand-in for Stimulsoft.Base.StiLicense (Stimulsoft reporting, not served): keeps the licence key that
// the program hands to the reporting engine. The stand-in checks nothing with it.
namespace Stimulsoft.Base
{
    public static class StiLicense
    {
        public static string Key { get; set; }
    }
}
