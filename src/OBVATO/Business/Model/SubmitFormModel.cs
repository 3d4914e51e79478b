/*
 * Builds a form through the FormCreator singleton and turns each of its items into an answer model
 * once, in the constructor. Validation and error text are collected from those answers.
 */
using OBVATO.Business.Model.Helper;
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
  public class SubmitFormModel : ValidableObjectModel
  {
    #region Fields
    private Context m_Context;
    private List<SubmitAnswerCollectionItemModel> m_Answers;
    private Form m_Form;
    #endregion Fields

    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="formId"></param>
    /// <param name="context"></param>
    public SubmitFormModel(int formId, Context context)
    {
      this.m_Context = context;

      // Create the Form
      this.m_Form = Utilities.Singleton<FormCreator>.Instance.Create(formId, context);

      // Init the Answers
      this.m_Answers = new List<SubmitAnswerCollectionItemModel>();
      foreach (var item in this.m_Form.Items)
      {
        // One answer is created per form item, in the form's item order.
        this.m_Answers.Add(FormHelper.ConvertToAnswer(item));
      }
    }
    #endregion Constructors

    #region Properties
    public int FormId
    {
      get { return m_Form.Id; }
    }

    public LocalizableString FormName
    {
      get { return m_Form.Name; }
    }

    public List<SubmitAnswerCollectionItemModel> Answers
    {
      // A new list is returned on each read, so adding or removing entries does not change the
      // model, but the answer objects are shared.
      get { return m_Answers.ToList(); }
    }
    #endregion Properties

    #region Method
    public override bool IsValid()
    {
      // Stops at the first invalid answer; base validation runs only when all answers are valid.
      foreach (var item in this.Answers)
      {
        if (!item.IsValid())
          return false;
      }
      return base.IsValid();
    }

    public override string GetErrorMsg(int errorLevel = 0, string specifiedSeparator = null)
    {
      var errors = new List<string>();
      foreach (var item in this.Answers)
      {
        if (item.ValidationManager.GetErrorMessages().Any())
        {
          // Each answer with messages gives one block: the question on the first line, followed by
          // one message per line. Neither errorLevel nor specifiedSeparator affects the result.
          errors.Add(string.Format("{0}" + Environment.NewLine + "{1}", item.Question, string.Join(Environment.NewLine, item.ValidationManager.GetErrorMessages())));
        }
      }
      return string.Join(Environment.NewLine, errors);
    }
    #endregion Method
  }
}
