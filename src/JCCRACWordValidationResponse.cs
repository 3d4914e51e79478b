/*
 * Holds a validated name and the words that still need a precision.
 */
using OBVATO.SYRANOR;
using System.Collections.Generic;

public class JCCRACWordValidationResponse
{
    public string Name { get; set; }
    public List<JCCRACWordsToPrecise> WordsToPrecise { get; set; }
}
