/*
 * Answers licensing questions: code registration, allowed counts, server time, temporary password
 * lifespan, access type definitions, and access for a feature and action.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Types
{
    /// <summary>
    /// Licencing validator
    /// </summary>
    public interface ILicencingValidator
    {
        bool IsRegistered(string code);

        int GetAllowedCount(string code, bool CS = true);

        /// <summary>
        /// The return type is nullable, as is the lifespan's.
        /// </summary>
        DateTime? GetServerTime();

        TimeSpan? GetTempPasswordLifeSpan();

        IEnumerable<AccessType> GetAccessTypeDefinitions();

        bool HasAccess(string accessTypeCode, int systemFeatureId, int actionId);
    }
}
