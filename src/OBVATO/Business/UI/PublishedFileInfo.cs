/*
 * Plain data holder that pairs a definition's name with its FileDefinition object and an optional
 * last publication time, which may be null.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.Base;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.UI.Toolkit.Extensibility;
using OBVATO.Reporting;
using OBVATO.Utilities;
using System;

namespace OBVATO.Business.UI
{
    public class PublishedFileInfo
    {
        public string DefinitionName { get; set; }
        public DateTime? LastPublication { get; set; }
        public FileDefinition Definition { get; set; }
    }
}
