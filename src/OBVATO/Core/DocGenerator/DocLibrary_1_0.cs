/*
 * Defines the document library kind of Library_2_0, which carries content entries and plural
 * forms. It also holds a factory registration that supplies its constructor to the serialization
 * base, and the plain data shapes of a content entry and its repeat settings.
 */
using OBVATO.Core.Serialization;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DocGenerator
{
    public class DocLibrary_2_0 : Library_2_0
    {
        public List<Content_1_0> Contents { get; set; }
        public List<Plural_1_0> Plurals { get; set; }
    }

    /// <summary>
    /// Supplies the constructor used to create DocLibrary_2_0 instances through the
    /// SerializableObjectFactoryRegister base.
    /// </summary>
    public class DocLibrary_2_0Factory : SerializableObjectFactoryRegister<DocLibrary_2_0>
    {
        public DocLibrary_2_0Factory() : base(() => new DocLibrary_2_0())
        {
        }
    }

    public class Content_1_0
    {
        public string ContentType { get; set; }
        public string ContentName { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string UniqueGuid { get; set; }
        public List<string> Keywords { get; set; }
        public string FileGuid { get; set; }
        public string Paper { get; set; }
        public List<string> Childs { get; set; }
        public Repeat_1_0 RepeatParams { get; set; }
        public string TutorialHelpId { get; set; }
        public List<string> Classifications { get; set; }
        public string Text { get; set; }
        public string Subject { get; set; }
        public bool TextNoConfirmation { get; set; }
        
    }

    public class Repeat_1_0
    {
        public string RepeatType { get; set; }
        public string RepeatFormat { get; set; }
    }
}
