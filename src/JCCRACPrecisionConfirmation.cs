/*
 * Builds the payload that confirms, for one name-validation reference, the code chosen for each
 * word, turning every word to precise into a Word/Code pair. A word whose Type marks it not
 * allowed gets the fixed code "0" whatever was selected. Otherwise the selected choice's Code is
 * sent, or an empty string when nothing is selected.
 */
using OBVATO.SYRANOR;
using Newtonsoft.Json;
using System.Collections.Generic;

public class JCCRACPrecisionConfirmation
{
    public string ReferenceId { get; set; }
    public List<JCCRACWordClientPrecision> Precisions { get; set; }

    public JCCRACPrecisionConfirmation()
    {

    }

    public JCCRACPrecisionConfirmation(JCCRACNameToPrecise name)
    {
        ReferenceId = name.NameValidationRefNumber;
        Precisions = new List<JCCRACWordClientPrecision>();
        // A null word list still yields an empty, non-null Precisions list.
        if (name.WordsToPrecise != null)
        {
            foreach (JCCRACWordsToPrecise wordToPrecise in name.WordsToPrecise)
            {
                Precisions.Add(new JCCRACWordClientPrecision(wordToPrecise));
            }
        }
    }
}

public class JCCRACWordClientPrecision
{
    public string Word { get;  set; }
    public string Code { get;  set; }

    private const string NotAllowedCodePrecision = "0";

    public JCCRACWordClientPrecision()
    {

    }

    public JCCRACWordClientPrecision(JCCRACWordsToPrecise word)
    {
        Word = word.Word;
        if (word.IsNotAllowed)
        {
            Code = NotAllowedCodePrecision;
        }
        else
        {
            Code = word.SelectedPrecision != null ? word.SelectedPrecision.Code : string.Empty;
        }
        
    }
}

public class JCCRACPrecisionChoice
{
    public string Code {  get; set; }
    public string Description { get;set; }
}
