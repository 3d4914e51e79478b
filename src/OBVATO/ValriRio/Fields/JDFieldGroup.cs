namespace OBVATO.ValriRio.Fields
{
    public enum JDFieldGroup
    {
        /// <summary>
        /// None is 0, the default for an unset group.
        /// </summary>
        None,

        /// <summary>
        /// Members have no explicit values, so inserting one shifts the number of every member
        /// after it; append new groups at the end.
        /// </summary>
        GEN, // General
        USR, // Users 
        OFF, // Offices
        CLI, // Client
        CLC, // Client Contact
        MAT, // Matter
        AVP, // Adverse Party
        PER, // Person 
        PRS, // Professional
        PRC, // ProfessionalContact
        LWC, // Lawyer Corp
        LWM, // Lawyer corp contact
        BTX, // Business Tax
        BGR, // Barre group
        BDO, // BarreDossier
        CRP, // Box Representative
        ADM, // Administration
        DIR, // Directory
        SHR, // Search Result
        SHG, // Search Group
        SHT, // Search Tree
        SHL, // Search Line
        WRK, // Wrapper
        WKA, // Wrapper array
        WKC, // WrapperCollection
        RST, // Result
        RIN, // Reply Info
        PIN, // Person Info
        CRA, // CriteriaArray - generic criteria structure
        IRI, // Interaction Reply Info
        MCT, // MatterCustomTable
        EVT, // Event
    }
}
