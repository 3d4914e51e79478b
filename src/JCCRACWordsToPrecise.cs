/*
 * Represents one word awaiting a precision, with its offered choices and the user's pick.
 */
using System;
using System.Collections.Generic;
using OBVATO.Utilities;

public class JCCRACWordsToPrecise : JCBaseModel
{
    public string Word { get; set; }
    public string Type { get; set; }
    public const string NotAllowedCode = "INT";
    public List<JCCRACPrecisionChoice> PrecisionChoices { get; set; }
    /// <summary>
    /// True only when Type equals "INT" exactly, since the comparison is case-sensitive.
    /// </summary>
    public bool IsNotAllowed { get { return Type == NotAllowedCode; } }

    private JCCRACPrecisionChoice m_SelectedPrecision;
    public JCCRACPrecisionChoice SelectedPrecision
    {
        get { return m_SelectedPrecision; }
        set
        {
            // Both notifications fire only on a real change, because SelectedPrecisionName is
            // derived from SelectedPrecision and has no setter of its own.
            if (m_SelectedPrecision != value)
            {
                m_SelectedPrecision = value;
                NotifyPropertyChanged("SelectedPrecision");
                NotifyPropertyChanged("SelectedPrecisionName");
            }
        }
    }

    public string SelectedPrecisionName { get { return SelectedPrecision != null ? SelectedPrecision.Description : string.Empty; } }

    public JCCRACWordsToPrecise()
    {

    }
}
