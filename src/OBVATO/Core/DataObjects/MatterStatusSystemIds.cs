namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Enumeration quick access class
  /// </summary>
  public static class MatterStatusSystemIds
    {
      /// <summary>
      /// Matter Status New
      /// </summary>
      public const int New = 1;
      /// <summary>
      /// Values must match stored status ids, so existing numbers must never change.
      /// </summary>
      public const int Done = 2;
      public const int Blocked = 3;
      public const int Waiting = 4;
      public const int Recovering = 5;
      public const int Processing = 6;
      public const int Declined = 7;
    }
}
