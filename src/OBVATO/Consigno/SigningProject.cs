/*
 * Describes a signing project: its name, optional expiration, matter, documents, signers and
 * requesting user, and whether it targets the Notaire account or a notarial act.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Consigno
{
    public class SigningProject
    {
        public string Name { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public int MatterId { get; set; }
        public IEnumerable<int> DocumentsIds { get; set; }
        public IEnumerable<SignerInfo> Signers { get; set; }
        public int RequestByUserId { get; set; }
        public bool ForConsignoNotaire { get; set; } = false;
        public bool IsNotarialAct { get; set; } = false;
    }
}
