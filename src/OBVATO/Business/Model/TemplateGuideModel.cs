/*
 * Wraps a template business object for display and guide editing, picking the kind of template
 * from its object class id in Create. DisplayName reads the name field that fits the concrete type
 * of Data and caches it. Guides exposes the object's guide collection when Data implements
 * IGuidesObject. Validation adds a rule that allows at most one active guide.
 */
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.CAIJ.StructureCaij;
using OBVATO.Core.Caij.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
	public class TemplateGuideModel : BusinessObjectModel
	{
		#region declaration

		private string m_DisplayName = null;
		private GuideCollectionModel m_Guides = null;
		#endregion

		#region constructor

		public TemplateGuideModel(BusinessObject template) : base(template)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns null for an unrecognized class id or when the matching creator returns null;
		/// ContentTemplate and ContentChain ids both go through ContentBaseCreator.
		/// </summary>
		public static TemplateGuideModel Create(Context context, int objectClassId, int objectId)
		{
			BusinessObject template = null;
			if(objectClassId == Classes.ClassIds.Get(typeof(FinancialTemplate)))
			{
				template = Singleton<FinancialTemplateCreator>.Instance.Create(objectId, context);
			}
			else if(objectClassId == Classes.ClassIds.Get(typeof(TimetableTemplate)))
			{
				template = Singleton<TimetableTemplateCreator>.Instance.Create(objectId, context);
			}
			else if(objectClassId == Classes.ClassIds.Get(typeof(FileDefinition)))
			{
				template = Singleton<FileDefinitionCreator>.Instance.Create(objectId, context);
			}
			else if(objectClassId == Classes.ClassIds.Get(typeof(ContentTemplate)) || objectClassId == Classes.ClassIds.Get(typeof(ContentChain)))
			{
				template = Singleton<ContentBaseCreator>.Instance.Create(objectId, context);
			}
			else if(objectClassId == Classes.ClassIds.Get(typeof(ExcelTemplate)))
			{
				template = Singleton<ExcelTemplateCreator>.Instance.Create(objectId, context);
			}
			else if(objectClassId == Classes.ClassIds.Get(typeof(FormItem)))
			{
				template = Singleton<FormItemCreator>.Instance.Create(objectId, context);
			}

			return template != null ? new TemplateGuideModel(template) : null;
		}

		public string DisplayName
		{
			get
			{
				// The name is resolved once; an empty result falls back to EmptyFilterItemName, so
				// the cached value is never empty afterwards.
				if(string.IsNullOrEmpty(m_DisplayName))
				{
					if(Data is FinancialTemplate)
					{
						m_DisplayName = ((FinancialTemplate)Data).Name.Value;
					}
					else if(Data is TimetableTemplate)
					{
						m_DisplayName = ((TimetableTemplate)Data).Name.Value;
					}
					else if(Data is FileDefinition)
					{
						m_DisplayName = ((FileDefinition)Data).LocalizableName != null ? ((FileDefinition)Data).LocalizableName.Value : "";
					}
					else if(Data is ContentBase)
					{
						m_DisplayName = ((ContentBase)Data).Name;
					}
					else if(Data is ExcelTemplate)
					{
						m_DisplayName = ((ExcelTemplate)Data).Name;
					}
					else if(Data is FormItem)
					{
						m_DisplayName = ((FormItem)Data).Label.Value;
					}

					if(string.IsNullOrEmpty(m_DisplayName))
					{
						m_DisplayName = CoreStrings.EmptyFilterItemName;
					}
				}
				return m_DisplayName;
			}
		}
		public GuideCollectionModel Guides
		{
			get 
			{
				// Built once and reused; stays null when Data does not implement IGuidesObject.
				if(Data != null && m_Guides == null && Data is IGuidesObject)
				{
					m_Guides = new GuideCollectionModel(((IGuidesObject)Data).Guides);
				}
				return m_Guides;
			}
		}

		protected override void InitializeValidationManager()
		{
			base.InitializeValidationManager();
			ValidationManager.Register("Guides", new ValidationRuleMethod(ValidateGuides));
		}

		private void ValidateGuides(ValidationResult result)
		{
			// For example, two guides with IsActive set produce the more-than-one error, while one
			// or none passes.
			if(this.Guides.Count(x => x.IsActive) > 1)
			{
				result.ErrorMessage = CoreStrings.ErrorGuideMoreThanOne;
			}
		}

		#endregion
	}
}
