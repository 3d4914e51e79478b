/*
 * Holds the forms of one word (masculine and feminine, singular and plural) plus optional extra
 * lookup keys, all kept in the base object's attribute collection. Setters turn curly apostrophes
 * into straight ones and store an empty string when a form equals the masculine singular. Getters
 * then fall back to other forms: the feminine singular and masculine plural to the masculine
 * singular, and the feminine plural to the masculine plural. Validation requires a masculine
 * singular and checks it and every extra key for duplicates against all stored forms.
 */
using System;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System.Linq;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DocGenerator.DataObjects
{
	public class PluralForm : BusinessObject
	{
		private Logger m_logger;
		/* Constructors */
		public PluralForm(Context context = null)
			: this(0, context)
		{
		}

		public PluralForm(int internalId, Context context = null)
			: base(internalId, context)
		{
		}

		public PluralForm(JCAttributeCollection attributes, Context context = null)
			: base(attributes, context)
		{
		}

		private Logger Log
		{
			// Creates the logger on first access and reuses it after that.
			get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.PluralForm")); }
		}

		internal override DataAccessBase GetDAInstance()
		{
			return new DAPluralForm(Context.Storage);
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		protected string NormalizeEntry(string value)
		{
			if (string.IsNullOrEmpty(value))
				return value;
			// Turns right and left single curly quotes into the ASCII apostrophe, so "l’eau" and
			// "l'eau" become the same string for lookups. Null or empty input is returned
			// unchanged.
			return value.Replace('’', '\'').Replace('‘', '\'');
		}
		//Validation

		protected override void InitializeValidationManager()
		{
			base.InitializeValidationManager();
			ValidationManager.Register("MasculineSingular", x =>
				ValidationManager.ValidateStringNotEmpty(MasculineSingular, "L'expression est vide", x));
			ValidationManager.RegisterBR("MasculineSingular", "Duplicate", ValidateNameDuplicate);
		}

		void ValidateNameDuplicate(ValidationResult result)
		{
			// Trimming first keeps surrounding spaces from hiding a duplicate. The trimmed value
			// goes through the setter, so it stays on the object.
			MasculineSingular = MasculineSingular.Trim();

			var pollpollCollection = new PluralFormCollection(Context);

			if (pollpollCollection.Load() == Status.Success)
			{
				// A record that is already saved is removed from the loaded set so it is not
				// reported as a duplicate of itself.
				if (!IsNew)
				{
					var ds = pollpollCollection.FirstOrDefault(x => x.Id == Id);
					if (ds != null)
						pollpollCollection.Remove(ds);
				}
				PluralForm pf = null;
				var nameHashTable = pollpollCollection.AsDictionary();
				// The same masculine singular may appear twice only if at least one of the two
				// entries has an extra key. For example, a second "fils" fails only when both
				// entries have an empty ExtraKey.
				if (nameHashTable.TryGetValue(MasculineSingular, out pf))
				{
					if (string.IsNullOrEmpty(pf.ExtraKey) && string.IsNullOrEmpty(this.ExtraKey))
					{
						result.ErrorMessage = "L'expression est déjà défini (utilisez la clé supplémentaire)";
						return;
					}
				}
				if (!string.IsNullOrEmpty(this.ExtraKey))
				{
					// ExtraKey holds one key per line. Splitting on both '\n' and '\r' and
					// dropping empty entries handles CRLF, so "a\r\nb" yields "a" and "b".
					var keys = ExtraKey.Split("\n\r".ToCharArray(),
																	StringSplitOptions.RemoveEmptyEntries);
					foreach (var key in keys)
					{
						// Each extra key is looked up in the same dictionary. The first match puts
						// an error on the ExtraKey field and ends the check.
						if (nameHashTable.TryGetValue(key, out pf))
						{
							ValidationManager.SetErrorMessage("ExtraKey", string.Format(
							"La clé ({0}) est déjà défini.", key));
							result.IsValid = false;
							break;
						}
					}
				}
			}
		}


		public override Status DoSave()
		{
			//ON s'assure de bien avoir chaque element pour faire la recherche dans le dictionnaire 
			Attributes.SetIfEmpty(PluralFormAttributes.FeminineSingular, "");
			Attributes.SetIfEmpty(PluralFormAttributes.MasculinePlural, "");
			Attributes.SetIfEmpty(PluralFormAttributes.FemininePlural, "");
			Attributes.SetIfEmpty(PluralFormAttributes.ExtraKey, "");
			return base.DoSave();
		}

		#region Properties
		/// <summary>
		/// The Real* properties return the raw stored attribute with no fallback. A form equal to
		/// the masculine singular was stored as empty, so they give an empty string for it.
		/// </summary>
		public string RealMS
		{
			get { return Attributes[PluralFormAttributes.MasculineSingular].CastTo<string>(); }
		}
		public string RealFS
		{
			get { return Attributes[PluralFormAttributes.FeminineSingular].CastTo<string>(); }
		}
		public string RealMP
		{
			get { return Attributes[PluralFormAttributes.MasculinePlural].CastTo<string>(); }
		}
		public string RealFP
		{
			get { return Attributes[PluralFormAttributes.FemininePlural].CastTo<string>(); }
		}


		public string MasculineSingular
		{
			get { return Attributes[PluralFormAttributes.MasculineSingular].CastTo<string>(); }
			set
			{
				// Dependent properties are notified because their getters fall back to this value.
				if (SetAttribute(PluralFormAttributes.MasculineSingular, NormalizeEntry(value), "MasculineSingular"))
				{
					NotifyPropertyChanged("FeminineSingular");
					NotifyPropertyChanged("MasculinePlural");
					NotifyPropertyChanged("FemininePlural");
					NotifyPropertyChanged("DisplayName");
				}
			}
		}

		public string DisplayName { get { return MasculineSingular; } }

		public string FeminineSingular
		{
			get { return IsSetFeminineSingular ? Attributes[PluralFormAttributes.FeminineSingular].CastTo<string>() : MasculineSingular; }
			set
			{
				value = NormalizeEntry(value);
				// Storing "" keeps IsSetFeminineSingular false, so the getter falls back. Setting
				// "grand" when the masculine singular is "grand" stores "".
				if (string.IsNullOrEmpty(value) || value == MasculineSingular)
					value = "";
				if (SetAttribute(PluralFormAttributes.FeminineSingular, value, "FeminineSingular"))
				{
					NotifyPropertyChanged("IsSetFeminineSingular");
					NotifyPropertyChanged("FemininePlural");
				}
			}
		}

		public bool IsSetFeminineSingular
		{
			get { return !string.IsNullOrEmpty(Attributes[PluralFormAttributes.FeminineSingular].CastTo<string>()); }
		}

		public string MasculinePlural
		{
			get { return IsSetMasculinePlural ? Attributes[PluralFormAttributes.MasculinePlural].CastTo<string>() : MasculineSingular; }
			set
			{
				value = NormalizeEntry(value);
				if (string.IsNullOrEmpty(value) || value == MasculineSingular)
					value = "";
				if (SetAttribute(PluralFormAttributes.MasculinePlural, value, "MasculinePlural"))
				{
					NotifyPropertyChanged("FemininePlural");
					NotifyPropertyChanged("IsSetMasculinePlural");
				}
			}
		}

		public bool IsSetMasculinePlural
		{
			get { return !string.IsNullOrEmpty(Attributes[PluralFormAttributes.MasculinePlural].CastTo<string>()); }
		}

		public string FemininePlural
		{
			// The fallback chains. With masculine singular "beau", masculine plural "beaux" and no
			// feminine plural, this returns "beaux".
			get { return IsSetFemininePlural ? Attributes[PluralFormAttributes.FemininePlural].CastTo<string>() : MasculinePlural; }
			set
			{
				value = NormalizeEntry(value);
				// A value equal to the masculine singular is stored as empty, as with the other
				// forms. The getter then falls back to MasculinePlural.
				if (string.IsNullOrEmpty(value) || value == MasculineSingular)
					value = "";
				if (SetAttribute(PluralFormAttributes.FemininePlural, value, "FemininePlural"))
				{
					NotifyPropertyChanged("IsSetFemininePlural");
				}
			}
		}

		public bool IsSetFemininePlural
		{
			get { return !string.IsNullOrEmpty(Attributes[PluralFormAttributes.FemininePlural].CastTo<string>()); }
		}

		public string ExtraKey
		{
			get { return Attributes[PluralFormAttributes.ExtraKey].CastTo<string>(); }
			set
			{
				value = NormalizeEntry(value);
				// Only the apostrophes are changed here. Splitting into lines happens during
				// validation.
				SetAttribute(PluralFormAttributes.ExtraKey, value, "ExtraKey");
			}
		}


		public override string ToString()
		{
			return MasculineSingular;
		}

		#endregion
	}
}
