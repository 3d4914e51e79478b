/*
 * Names a minute-book volume's matter, document, name and update flag.
 */
namespace OBVATO.Core.DataObjects
{
  public enum MinuteBookVolumeAttributes
  {
    MatterId,
    JaltetroDocId,
    VolumeName,
    NeedUpdate
  }
}
