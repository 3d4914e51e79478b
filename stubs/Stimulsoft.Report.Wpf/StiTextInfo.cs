// Stand-in for Stimulsoft.Report.Wpf.StiTextInfo (Stimulsoft's WPF text measuring, not served). The program
// creates one before rendering with WPF so that texts are measured with WPF; the stand-in measures nothing.
namespace Stimulsoft.Report.Wpf
{
    public class StiTextInfo
    {
    }
}
