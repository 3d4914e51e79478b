/*
 * Edit view for a corporate book matter that lets the user pick an actor for the book. The command
 * asks ActorHelper.SelectActor for an actor of type MoralActor and, when one comes back, writes
 * its Id into the model's ForActorId. The typed model is cached on first read and the cache is
 * cleared when the model is detached.
 */
using OBVATO.Business.Model;
using OBVATO.Business.Model.Lookups;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
	public class CorporateBookMatterEditView : MatterEditView
	{
		private ICommand m_SetActorRelatedToCommand;

		public CorporateBookMatterEditView(CorporateBookMatterModel matterModel, OBVATO.Core.DataObjects.Context context = null, OBVATO.Core.UI.JCContainerManager containerManager = null)
			: base(matterModel, context, containerManager)
		{
		}

		public ICommand SetActorRelatedToCommand
		{
			get
			{
				if (m_SetActorRelatedToCommand == null)
				{
					// Built on the first read and reused afterwards, so every binding gets the
					// same command instance.
					m_SetActorRelatedToCommand = new RelayCommand(x =>
					{
						ExecuteSetRelatedToCommand(x);
					});
				}
				return m_SetActorRelatedToCommand;
			}
		}

		private void ExecuteSetRelatedToCommand(object x)
		{
			// Null when Model is not a CorporateBookMatterModel; then nothing is selected or
			// changed.
			if (CorporateBookMatterModel != null)
			{
				OBVATO.Core.DataObjects.Actor actor = ActorHelper.SelectActor(Context, ActorMenuType.MoralActor);
				// A null actor leaves ForActorId as it was.
				if (actor != null)
				{
					CorporateBookMatterModel.ForActorId = actor.Id;
				}
			}
		}

		private CorporateBookMatterModel m_CorporateBookMatterModel;

		protected CorporateBookMatterModel CorporateBookMatterModel
		{
			get
			{
				if (m_CorporateBookMatterModel == null)
				{
					// If Model is not this type the cast gives null, nothing is cached, and the
					// cast is tried again on the next read.
					m_CorporateBookMatterModel = Model as CorporateBookMatterModel;
				}
				return m_CorporateBookMatterModel;
			}
		}

		protected override void DetachModel()
		{
			base.DetachModel();
			// Without this reset the getter would keep returning the previously attached model
			// after a new one is attached.
			m_CorporateBookMatterModel = null;
		}
	}
}
