/*
 * Wraps one ClassificationDefLink for display and passes the link's Context to the base, using
 * null when the link itself is null. It builds a JCClassificationDefModel for the link's
 * definition on demand. It also holds a free-text StringValue that raises a change notification.
 */
namespace OBVATO.Core.UI
{
  using OBVATO.Core.DataObjects;
  using System;

  public class JCClassificationDefLinkModel : JCBusinessObjectModel<ClassificationDefLink>
  {
    #region Private Members

    private JCClassificationDefModel m_classificationDef;
    /// <summary>
    /// Backing field for StringValue. It may hold null, but the getter never returns null.
    /// </summary>
    private string m_StringValue;
    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the JCClassificationDefLinkModel class.
    /// </summary>
    /// <param name="classificationDefLink">Classification definition link to display.</param>
    public JCClassificationDefLinkModel(ClassificationDefLink classificationDefLink) : base(classificationDefLink?.Context, classificationDefLink, true)
    {
    }
    #endregion

    #region Public Properties

    public string StringValue
    {
      get
      {
        // A null backing value is replaced with an empty string on read. After setting null,
        // reading gives "", and a later set to "" then notifies because null differs from "".
        if (m_StringValue == null)
        {
          m_StringValue = string.Empty;
        }

        return m_StringValue;
      }

      set
      {
        if (m_StringValue != value)
        {
          m_StringValue = value;
          NotifyPropertyChanged("StringValue");
        }
      }
    }

    public JCClassificationDefModel ClassificationDef
    {
      get
      {
        // The definition model is built once and cached. If Data is not a ClassificationDefLink,
        // the result stays null and the build is tried again on each read.
        if (m_classificationDef == null)
        {
          ClassificationDefLink classificationDefLink = Data as ClassificationDefLink;
          if (classificationDefLink != null)
          {
            m_classificationDef = new JCClassificationDefModel(classificationDefLink.Definition);
          }
        }

        return m_classificationDef;
      }
    }
    #endregion

    #region Protected Method

    protected override bool ExecuteCreateNew(object parameter)
    {
      throw new NotImplementedException();
    }
    #endregion
  }
}
