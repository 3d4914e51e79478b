/*
 * Names the columns of a matter search result: which object matched and where, plus the matter's
 * dates, parties, office, type, restrictions and classifications.
 */
namespace OBVATO.Core.DataObjects
{
  public enum MatterSearchReportAttributes
  {
    Result,
    ObjectClassId,
    ObjectId,
    Where,
    Description,
    OpenedOn,
    ClosedOn,
    Number,
    Client,
    ERD,
    ERDId,
    ERC,
    Office,
    CourtNumber,
    MatterType,
    MatterIsRestricted,
    MatterTypeRestrictionIds,
    ClassificationItemIds,
    ClassificationDefIds,
    MatterState, //=> string;
    AssigneeIds, // MatterId/ActorId
    InfoBureauId // InfoBureauId/Id is default
  }
}
