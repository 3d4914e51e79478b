using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A numbering rule of an office for a class of objects (matters, clients, invoices...): its
    /// expression is fixed text with "{0}" for the client number and sequence tokens
    /// "{SequenceName:length}" (the next value of that sequence, zero-padded to the length), or
    /// "{SequenceName:length,x}" for a sequence kept per client number. Text between brackets is
    /// the part of the number that the user may edit; only a versioned rule keeps the brackets in
    /// the number it gives (the matter keeps that form in its number expression meta data).
    /// </summary>
    public class NumberExpression : BusinessObject
    {
        public const string c_MatterExpressionName = "Dossier";
        public const string c_ClientExpressionName = "Client";

        private static readonly Regex s_SequenceToken = new Regex(@"\{(?<name>[A-Za-z_]\w*)(?::(?<length>\d+)(?<perClient>,[^}]*)?)?\}");
        private const string c_ClientNumberToken = "{0}";

        private LazyBusinessObject<NumberExpression> m_Parent;
        private LazyBusinessObject<InfoBureau> m_InfoBureauRef;

        public NumberExpression(Context context = null) : base(context)
        {
        }

        public NumberExpression(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public NumberExpression(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Parent = new LazyBusinessObject<NumberExpression>(Singleton<NumberExpressionCreator>.Instance, this, NumberExpressionAttributes.ParentId, false, Context);
            m_InfoBureauRef = new LazyBusinessObject<InfoBureau>(Singleton<InfoBureauCreator>.Instance, this, NumberExpressionAttributes.InfoBureauId, false, Context);
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register(nameof(Expression), ValidateExpression);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DANumberExpression(Context.Storage);
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        /// <summary>
        /// Each sequence that the expression names must exist for the office.
        /// </summary>
        public void ValidateExpression(ValidationResult result)
        {
            foreach (Match token in s_SequenceToken.Matches(Expression ?? string.Empty))
            {
                if (FindSequenceDef(token.Groups["name"].Value) == null)
                {
                    result.ErrorMessage = string.Format(CoreStrings.ErrorNumberExpressionSequenceMissing, token.Groups["name"].Value);
                    return;
                }
            }
        }

        #region Numbers

        /// <summary>
        /// The next number of the rule: each sequence moves on.
        /// </summary>
        public string GetNextNumber(string clientNumber = null)
        {
            return Build(clientNumber, (token, index) => NextSequenceValue(token, clientNumber, true));
        }

        /// <summary>
        /// The number that GetNextNumber would give now, without moving the sequences.
        /// </summary>
        public string PeekNextNumber(string clientNumber = null)
        {
            return Build(clientNumber, (token, index) => NextSequenceValue(token, clientNumber, false));
        }

        /// <summary>
        /// The number made with the given values of the sequences (in the order of the tokens).
        /// </summary>
        public string GetNumber(string[] sequenceValues, string clientNumber)
        {
            return Build(clientNumber, (token, index) =>
            {
                string value = sequenceValues != null && index < sequenceValues.Length ? sequenceValues[index] ?? string.Empty : string.Empty;
                int number;
                return int.TryParse(value, out number) ? (int?)number : null;
            }, sequenceValues);
        }

        /// <summary>
        /// Splits a number made by the rule into the text before its sequence, the sequence and
        /// the text after it. A number that the rule did not make is all prefix.
        /// </summary>
        public void SplitNumberParts(string number, out string prefix, out string sequence, out string suffix, string clientNumber)
        {
            prefix = number ?? string.Empty;
            sequence = string.Empty;
            suffix = string.Empty;

            string expression = RemoveBrackets(Expression ?? string.Empty);
            StringBuilder pattern = new StringBuilder("^");
            int position = 0;
            bool first = true;
            foreach (Match token in s_SequenceToken.Matches(expression))
            {
                pattern.Append(EscapeText(expression.Substring(position, token.Index - position), clientNumber));
                pattern.Append(first ? @"(?<sequence>\d+)" : @"\d+");
                first = false;
                position = token.Index + token.Length;
            }
            if (first)
                return;
            pattern.Append(EscapeText(expression.Substring(position), clientNumber)).Append("$");

            Match match = Regex.Match(number ?? string.Empty, pattern.ToString());
            if (!match.Success)
                return;

            System.Text.RegularExpressions.Group group = match.Groups["sequence"];
            prefix = number.Substring(0, group.Index);
            sequence = group.Value;
            suffix = number.Substring(group.Index + group.Length);
        }

        /// <summary>
        /// The parts of a number kept with its brackets: the text between brackets is editable.
        /// </summary>
        public IEnumerable<NumberExpressionPart> GetNumberExpressionParts(string numberExpression)
        {
            List<NumberExpressionPart> parts = new List<NumberExpressionPart>();
            foreach (Match part in Regex.Matches(numberExpression ?? string.Empty, @"\[(?<editable>[^\]]*)\]?|(?<fixed>[^\[]+)"))
            {
                if (part.Groups["editable"].Success)
                    parts.Add(new NumberExpressionPart(part.Groups["editable"].Value, true));
                else
                    parts.Add(new NumberExpressionPart(part.Groups["fixed"].Value, false));
            }
            return parts;
        }

        /// <summary>
        /// The number without the brackets that mark its editable part.
        /// </summary>
        public string RemoveBrackets(string number)
        {
            return number?.Replace("[", string.Empty).Replace("]", string.Empty);
        }

        private string Build(string clientNumber, Func<Match, int, int?> sequenceValue, string[] rawValues = null)
        {
            string expression = Expression ?? string.Empty;
            StringBuilder number = new StringBuilder();
            int position = 0;
            int index = 0;
            foreach (Match token in s_SequenceToken.Matches(expression))
            {
                number.Append(expression.Substring(position, token.Index - position).Replace(c_ClientNumberToken, clientNumber ?? string.Empty));
                int? value = sequenceValue(token, index);
                if (value.HasValue)
                {
                    int length;
                    int.TryParse(token.Groups["length"].Value, out length);
                    number.Append(value.Value.ToString().PadLeft(length, '0'));
                }
                else if (rawValues != null && index < rawValues.Length)
                {
                    number.Append(rawValues[index]);
                }
                position = token.Index + token.Length;
                index++;
            }
            number.Append(expression.Substring(position).Replace(c_ClientNumberToken, clientNumber ?? string.Empty));
            return Version != null ? number.ToString() : RemoveBrackets(number.ToString());
        }

        private int? NextSequenceValue(Match token, string clientNumber, bool consume)
        {
            SequenceDef definition = FindSequenceDef(token.Groups["name"].Value);
            if (definition == null)
                return null;
            string discriminator = token.Groups["perClient"].Success ? clientNumber ?? string.Empty : string.Empty;
            return definition.NextValue(discriminator, consume);
        }

        private static string EscapeText(string text, string clientNumber)
        {
            string[] pieces = text.Split(new[] { c_ClientNumberToken }, StringSplitOptions.None);
            return string.Join(Regex.Escape(clientNumber ?? string.Empty), pieces.Select(Regex.Escape));
        }

        /// <summary>
        /// The sequence of that name of the rule's office, else of the current office, else of the
        /// master office, else one of no office.
        /// </summary>
        private SequenceDef FindSequenceDef(string name)
        {
            List<int> infoBureauIds = new List<int>();
            if (InfoBureauId != 0)
                infoBureauIds.Add(InfoBureauId);
            InfoBureau current = Context.GetCurrentInfoBureau();
            if (current != null)
                infoBureauIds.Add(current.Id);
            InfoBureau master = Context.GetMasterInfoBureau();
            if (master != null)
                infoBureauIds.Add(master.Id);

            foreach (int infoBureauId in infoBureauIds.Distinct())
            {
                SequenceDef definition = BTSequenceDef.Get(name, infoBureauId, Context);
                if (definition != null)
                    return definition;
            }

            // The schema migrations make their sequences before any office exists; they have none
            // until BTSequenceDef.SetInfoBureauOnAll gives them one.
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(BaseEntity.SequenceDef, SequenceDefAttributes.Name, name), Criteria.LogicalOperartors.And);
            SequenceDefCollection definitions = new SequenceDefCollection(Context);
            if (definitions.Load(criteria) != Status.Success)
                return null;
            return definitions.FirstOrDefault(x => x.InfoBureauId == 0);
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return Attributes[NumberExpressionAttributes.Name] as string; }
            set { SetAttribute(NumberExpressionAttributes.Name, value); }
        }

        /// <summary>
        /// The class of the objects numbered by the rule.
        /// </summary>
        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[NumberExpressionAttributes.ObjectClassId]); }
            set { SetAttribute(NumberExpressionAttributes.ObjectClassId, value); }
        }

        public string Expression
        {
            get { return Attributes[NumberExpressionAttributes.Expression] as string; }
            set { SetAttribute(NumberExpressionAttributes.Expression, value); }
        }

        /// <summary>
        /// With ClassItemSystemId, the classification item (e.g. the matter type) numbered by the
        /// rule.
        /// </summary>
        public int? ClassDefSystemId
        {
            get { return Attributes[NumberExpressionAttributes.ClassDefSystemId] == null ? (int?)null : Convert.ToInt32(Attributes[NumberExpressionAttributes.ClassDefSystemId]); }
            set { SetNullableAttribute(NumberExpressionAttributes.ClassDefSystemId, value); }
        }

        public int? ClassItemSystemId
        {
            get { return Attributes[NumberExpressionAttributes.ClassItemSystemId] == null ? (int?)null : Convert.ToInt32(Attributes[NumberExpressionAttributes.ClassItemSystemId]); }
            set { SetNullableAttribute(NumberExpressionAttributes.ClassItemSystemId, value); }
        }

        public int? ClassificationItemId
        {
            get { return Attributes[NumberExpressionAttributes.ClassificationItemId] == null ? (int?)null : Convert.ToInt32(Attributes[NumberExpressionAttributes.ClassificationItemId]); }
            set { SetNullableAttribute(NumberExpressionAttributes.ClassificationItemId, value); }
        }

        public string Comment
        {
            get { return Attributes[NumberExpressionAttributes.Comment] as string; }
            set { SetAttribute(NumberExpressionAttributes.Comment, value); }
        }

        /// <summary>
        /// A versioned rule keeps the brackets of the editable part in the numbers it gives.
        /// </summary>
        public string Version
        {
            get { return Attributes[NumberExpressionAttributes.Version]?.ToString(); }
            set { SetAttribute(NumberExpressionAttributes.Version, value); }
        }

        /// <summary>
        /// The rule whose expression applies while this one has none.
        /// </summary>
        public int ParentId
        {
            get { return Convert.ToInt32(Attributes[NumberExpressionAttributes.ParentId]); }
            set
            {
                if (SetAttribute(NumberExpressionAttributes.ParentId, value == 0 ? null : (object)value))
                {
                    m_Parent.Reset();
                    NotifyPropertyChanged(nameof(Parent));
                }
            }
        }

        public NumberExpression Parent
        {
            get { return m_Parent.Value; }
            set { SetObjectProperty(nameof(Parent), m_Parent, value); }
        }

        public int InfoBureauId
        {
            get { return Convert.ToInt32(Attributes[NumberExpressionAttributes.InfoBureauId]); }
            set
            {
                if (SetAttribute(NumberExpressionAttributes.InfoBureauId, value == 0 ? null : (object)value))
                {
                    m_InfoBureauRef.Reset();
                    NotifyPropertyChanged(nameof(InfoBureauRef));
                }
            }
        }

        public InfoBureau InfoBureauRef
        {
            get { return m_InfoBureauRef.Value; }
            set { SetObjectProperty(nameof(InfoBureauRef), m_InfoBureauRef, value); }
        }

        #endregion
    }
}
