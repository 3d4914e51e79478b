/*
 * Edits a matter's number in one of two shapes. With a versioned number expression, the number is
 * a list of parts that are edited one by one. Otherwise the matter type's number expression splits
 * the number into prefix, sequence number and suffix, and only the sequence number and client
 * number rebuild it. AttachData loads the expression and client number before splitting, because
 * the split needs both. Every edit calls SynchSequenceNumber, which writes the rebuilt number back
 * onto the matter. DetachData clears the cached state and unhooks the parts event, so the next
 * attach starts fresh.
 */
using System;
using System.Linq;
using System.Data;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.MetaData;
using OBVATO.Core.BusinessTools;
using OBVATO.Core;

namespace OBVATO.Business.Model
{
  public class MatterChangeNumberModel : BusinessObjectModel
  {
    protected Matter MatterRef
    {
      get
      {
        return Data as Matter;
      }
    }

    public bool CanEdit
    {
      get
      {
        return BTMatter.CanEditMatter(MatterRef);
      }
    }

    #region Number

    public string FullNumber
    {
      // Reads the matter's live number, so it always shows whatever SynchSequenceNumber last
      // wrote.
      get { return MatterRef.Number; }
    }

    public string SequenceNumber
    {
      get { return m_SequenceNumber; }
      set
      {
        if (m_SequenceNumber != value)
        {
          m_SequenceNumber = value;
          // The rebuilt number is written to the matter before the notices go out, so FullNumber
          // bindings read the new value.
          SynchSequenceNumber();
          NotifyPropertyChanged("SequenceNumber");
          NotifyPropertyChanged("FullNumber");
        }
      }
    }

    public string Prefixe
    {
      get { return m_Prefixe; }
      set
      {
        if (m_Prefixe != value)
        {
          m_Prefixe = value;
          // Prefix and suffix are only stored here and never rebuild the number, because
          // SynchSequenceNumber uses just the sequence and client numbers.
          NotifyPropertyChanged("Prefixe");
        }
      }
    }
    public string Suffixe
    {
      get { return m_Suffixe; }
      set
      {
        if (m_Suffixe != value)
        {
          m_Suffixe = value;
          NotifyPropertyChanged("Suffixe");
        }
      }
    }
    public ObservableItemCollection<NumberExpressionPart> NumberExpressionParts
    {
      get { return m_NumberExpressionParts; }
      set
      {
        // The subscription moves from the old list to the new one, so edits in a replaced list no
        // longer trigger syncs and the handler is never attached twice.
        if (!ReferenceEquals(m_NumberExpressionParts, value))
        {
          if (m_NumberExpressionParts != null)
          {
            m_NumberExpressionParts.CollectionItemModified -= m_NumberExpressionParts_CollectionItemModified;
          }
          m_NumberExpressionParts = value;

          if (m_NumberExpressionParts != null)
          {
            m_NumberExpressionParts.CollectionItemModified += m_NumberExpressionParts_CollectionItemModified;
          }
        }
      }
    }
    #endregion

    public bool IsVersionedNumberExpression
    {
      // True only when a stored number expression exists with a non-empty string. After
      // IntializeSequenceNumber has built a missing expression, this holds, since the built string
      // is never empty.
      get { return MatterRef.MatterNumberExpression != null && !String.IsNullOrEmpty(MatterRef.MatterNumberExpression.NumberExpression); }
    }

    protected override void DetachData()
    {
      base.DetachData();
      // Clearing the expression makes the next AttachData load it again, because
      // InitializeNumberExpression fetches it only when it is null.
      m_SequenceNumber = null;
      m_NumberExpression = null;
      if (m_NumberExpressionParts != null)
      {
        m_NumberExpressionParts.CollectionItemModified -= m_NumberExpressionParts_CollectionItemModified;
        m_NumberExpressionParts = null;
      }
    }

    protected override void AttachData()
    {
      base.AttachData();
      // The expression and client number must exist before the sequence number is split with them.
      InitializeNumberExpression();
      IntializeSequenceNumber();
      NotifyPropertyChanged(null);
    }

    protected override void InitializeValidationManager()
    {
      base.InitializeValidationManager();
      ValidationManager.Register("FullNumber", ValidateFullNumber);
    }

    private void InitializeNumberExpression()
    {
      m_ClientNumber = "";
      if (m_NumberExpression == null)
      {
        // Matters whose type system id is 14 take their client number from the supplier
        // intervenor; every other type takes it from the client intervenor.
        if (MatterRef.MatterTypeSystemId == 14)
        {
          SupplierBO _supplier = GetSupplierMetaData();
          if (_supplier != null)
          {
            m_ClientNumber = _supplier.Number;
          }
        }
        else
        {
          ClientBO _client = GetClientMetaData();
          if (_client != null)
          {
            m_ClientNumber = _client.Number;
          }
        }
        // The template is chosen by the data object's class id and the matter's type.
        m_NumberExpression = BTNumberExpression.GetForMatter(Data.ClassId, MatterRef.MatterTypeRef, Context);
      }
    }

    private void IntializeSequenceNumber()
    {
      if (MatterRef.MatterNumberExpression == null)
      {
        // Tracking is paused while a default expression is built for a matter that has none, and
        // resumed right after.
        Data.Tracker.Pause();
        MatterRef.MatterNumberExpression = new MatterNumberExpressionMetaData();
        MatterRef.MatterNumberExpression.Expression = "[]";
        // The current number is wrapped in brackets unless it already has them. For example,
        // "A-12" becomes "[A-12]", and "[A-12" only gains the closing "]".
        bool startWithBracket = MatterRef.Number.IndexOf('[') >= 0;
        bool endWithBracket = MatterRef.Number.IndexOf(']') >= 0;
        string value = MatterRef.Number;
        if (!startWithBracket)
        {
          value = "[" + value;
        }
        if (!endWithBracket)
        {
          value = value + "]";
        }

        MatterRef.MatterNumberExpression.NumberExpression = value;
        Data.Tracker.Resume();
      }
      if (m_NumberExpression != null)
      {
        if (IsVersionedNumberExpression)
        {
          // Parts are parsed from the stored expression and watched, so editing any part resyncs
          // the matter number.
          m_NumberExpressionParts = new ObservableItemCollection<NumberExpressionPart>(m_NumberExpression.GetNumberExpressionParts(MatterRef.MatterNumberExpression.NumberExpression));
          m_NumberExpressionParts.CollectionItemModified += m_NumberExpressionParts_CollectionItemModified;
        }
        else
        {
          if (MatterRef.MatterNumberExpression != null && !String.IsNullOrEmpty(MatterRef.MatterNumberExpression.Expression))
          {
            // A stored expression, when present, overrides the template's expression before the
            // number is split.
            m_NumberExpression.Expression = MatterRef.MatterNumberExpression.Expression;
          }
          // Fills prefix, sequence number and suffix out of the current matter number, using the
          // client number.
          m_NumberExpression.SplitNumberParts(MatterRef.Number, out m_Prefixe, out m_SequenceNumber, out m_Suffixe, m_ClientNumber);
        }
      }
    }

    void m_NumberExpressionParts_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
    {
      // Any edit to a part rebuilds the matter number and refreshes FullNumber.
      SynchSequenceNumber();
      NotifyPropertyChanged("FullNumber");
    }

    public void SynchSequenceNumber()
    {
      if (m_NumberExpression != null)
      {
        if (IsVersionedNumberExpression)
        {
          // Parts are joined with no separator; "AB", "-" and "0042" give "AB-0042". The stored
          // expression is then recomputed from the same parts.
          MatterRef.Number = String.Join("", m_NumberExpressionParts.Select(x => x.Part).ToArray());
          MatterRef.MatterNumberExpression.NumberExpression = BTMatter.GetMatterNumberExpression(m_NumberExpressionParts);
        }
        else
        {
          // Only the sequence number and client number go into the template, and the result is
          // trimmed.
          MatterRef.Number = m_NumberExpression.GetNumber(new string[] { m_SequenceNumber }, m_ClientNumber).Trim();
        }
      }
    }

    private ClientBO GetClientMetaData()
    {
      // Returns null when the matter has no client intervenor or that intervenor has no actor.
      var intervenor = BTIntervenor.GetClient(MatterRef);
      if (intervenor == null)
      {
        return null;
      }
      var actor = intervenor.Actor;
      if (actor == null)
      {
        return null;
      }
      return BTActor.GetClientBO(actor, false);
    }

    private SupplierBO GetSupplierMetaData()
    {
      // Returns null when the matter has no supplier intervenor or that intervenor has no actor.
      var intervenor = BTIntervenor.GetSupplier(MatterRef);
      if (intervenor == null)
      {
        return null;
      }
      var actor = intervenor.Actor;
      if (actor == null)
      {
        return null;
      }
      return BTActor.GetSupplierBO(actor, true);
    }

    private void ValidateFullNumber(ValidationResult result)
    {
      // The lookup gets the matter's own id along with the number being checked.
      if (BTMatter.IsUsedMatterNumber(MatterRef.Id, FullNumber, Context))
      {
        result.ErrorMessage = OBVATO.Core.CoreStrings.ErrorExistMatterNumber;
      }

      if (NumberExpressionParts != null && NumberExpressionParts.Count > 0)
      {
        // This check runs second and overwrites any duplicate-number message, so when both checks
        // fail only the empty-part error is shown.
        if (NumberExpressionParts.Any(x => x.IsEditable && String.IsNullOrEmpty(x.Part)))
        {
          result.ErrorMessage = OBVATO.Core.CoreStrings.OneOrManyEditablePartEmpty;
        }
      }
    }

    public MatterChangeNumberModel(Matter matter)
      : base(matter)
    {
    }

    private NumberExpression m_NumberExpression;
    /// <summary>
    /// Stays empty when no client or supplier number is found.
    /// </summary>
    private string m_ClientNumber;
    private ObservableItemCollection<NumberExpressionPart> m_NumberExpressionParts;
    private string m_SequenceNumber;
    private string m_Prefixe;
    private string m_Suffixe;

  }
}
