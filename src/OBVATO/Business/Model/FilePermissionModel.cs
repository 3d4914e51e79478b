using System;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;



namespace OBVATO.Business.Model
{
	/// <summary>
	/// Modele d'une permission de fichier
	/// </summary>
	public class FilePermissionModel : BusinessObjectModel
	{
		/// <summary>
		/// Constructeur du modele.
		/// </summary>
		/// <param name="filePermission"></param>
		public FilePermissionModel(FilePermission filePermission)
			: base(filePermission)
		{
			//On place le courriel associé au actor principal du dossier actif par défaut lors de l'ajout d'un fichier publié.
			//Il est fait ici. Si on le met dans le workflow d'ajout de fichier publié, il ne sera pas appelé dans la validation.
			if (PublishedLogin != null)
			{
				// Sets the field and raises EmailAddress while the model is being built, so
				// validation sees it from the start.
				EmailAddress = PublishedLogin.LoginName;
			}
		}

		#region Identification du model

		/// <summary>
		/// Retourne l'identifiant de l'Actor.
		/// </summary>
		public Int32 ActorId
		{
			// 0 when no published login is linked; ValidateActor then reports the missing actor.
			get { return PublishedLogin != null ? PublishedLogin.ObjectId : 0; }
		}

		/// <summary>
		/// Retourne le nom de l'Actor.
		/// </summary>
		public String ActorName
		{
			get { return Actor != null ? Actor.DisplayName : String.Empty; }
		}

		/// <summary>
		/// Courriel de l'Actor.
		/// <remarks>Utilise pour la destination du fichier publie.</remarks>
		/// </summary>
		public String EmailAddress
		{
			get { return m_EmailAddress; }
			set
			{
				// Notifies only on real change, so setting the same address does not mark the
				// model dirty.
				if (m_EmailAddress != value)
				{
					m_EmailAddress = value;
					NotifyPropertyChanged("EmailAddress");
				}
			}
		}

		public EmailCollection Emails
		{
			get { return Actor != null ? Actor.Emails : null; }
		}


		#endregion

		#region Proprietes



		/// <summary>
		/// Indique si on affiche le mouchard ou non pour un utilisateur.
		/// </summary>
		public Boolean Notification
		{
			get { return FilePermission.Notification; }
			set
			{
				if (FilePermission.Notification != value)
				{
					FilePermission.Notification = value;
					NotifyPropertyChanged("Notification");
				}
			}
		}

		/// <summary>
		/// Indique si on affiche la porte lors du partage du fichier ou non pour un utilisateur.
		/// </summary>
		public Boolean CanEditVdr
		{
			get { return FilePermission.CanEditVdr; }
			set
			{
				if (FilePermission.CanEditVdr != value)
				{
					FilePermission.CanEditVdr = value;
					NotifyPropertyChanged("CanEditVdr");
				}
			}
		}
		#endregion

		/// <summary>
		/// Links the permission to a published login for this actor and email: reuses it when
		/// exactly one matches, otherwise creates and saves a new one. The link is set even if that
		/// save fails, so callers must check the returned status.
		/// </summary>
		public Status SaveNewPublishedLogin()
		{
			//Il faut créer un nouveau PublishedLogin pour associer l'utilisateur
			Status _ret = Status._OK;
			PublishedLoginCollection _collPublishedLogin = new PublishedLoginCollection(Context);
			Criteria _plCrit = new Criteria();
			_plCrit.Add(
					new Criterion(PublishingEntity.PublishedLogin,
								  PublishedLoginAttributes.ClassId,
								  PublishedLogin.ObjectClassId));
			_plCrit.Add(
					new Criterion(PublishingEntity.PublishedLogin,
								  PublishedLoginAttributes.ObjectId,
								  PublishedLogin.ObjectId));
			_plCrit.Add(
					new Criterion(PublishingEntity.PublishedLogin,
								  PublishedLoginAttributes.LoginName,
								  EmailAddress));
			_collPublishedLogin.Load(_plCrit);
			if (_collPublishedLogin.Count == 1)
			{
				FilePermission.PublishedLoginRef = _collPublishedLogin.First();
				FilePermission.PublishedLoginId = _collPublishedLogin.First().Id;
				return _ret;
			}
			else
			{
				PublishedLogin _pl = new PublishedLogin(Context);
				_pl.ObjectClassId = PublishedLogin.ObjectClassId;
				_pl.ObjectId = PublishedLogin.ObjectId;
				// Stored trimmed, while the lookup above used the untrimmed address, so an address
				// with spaces finds no match and gets a new login each time.
				_pl.LoginName = (!String.IsNullOrEmpty(EmailAddress)) ? EmailAddress.Trim() : null;
				_ret = _pl.Save();
				FilePermission.PublishedLoginRef = _pl;
				FilePermission.PublishedLoginId = _pl.Id;
				return _ret;
			}
		}

		#region Actions de base

		/// <summary>
		/// Attache les données au modèle
		/// </summary>
		protected override void AttachData()
		{
			base.AttachData();
			// A null property name tells bindings that every property changed.
			NotifyPropertyChanged(null);
		}

		/// <summary>
		/// Détache les données au modèle
		/// </summary>
		protected override void DetachData()
		{
			base.DetachData();
			// Clears the caches so the permission, login and actor are reread from the next
			// attached data.
			m_FilePermission = null;
			m_PublishedLogin = null;
			m_Actor = null;
		}

		/// <summary>
		/// Creation des regles de validation
		/// </summary>
		protected override void InitializeValidationManager()
		{
			base.InitializeValidationManager();
			ValidationManager.Register("ActorId", ValidateActor);
			ValidationManager.Register("EmailAddress", ValidateEmailAddress);
		}

		private void ValidateActor(ValidationResult result)
		{
			if (Actor == null)
			{
				result.ErrorMessage = CoreStrings.ErrorFilePermissionNoActor;
			}
		}

		private void ValidateEmailAddress(ValidationResult result)
		{
			if (String.IsNullOrEmpty(EmailAddress))
			{
				result.ErrorMessage = CoreStrings.ErrorFilePermissionNoEmail;
			}
			else
			{
				PublishedLoginCollection _plCollPublishedLogin = new PublishedLoginCollection(Context);
				_plCollPublishedLogin.Load(new Criterion(PublishingEntity.PublishedLogin,
														 PublishedLoginAttributes.LoginName, EmailAddress));
				// An address is taken only when logins exist for it and none belongs to this actor
				// (same class and id). Error level 1 lets the lower-level error list leave it out.
				if (_plCollPublishedLogin.Count > 0 && (Actor == null || !_plCollPublishedLogin.Any(x => x.ObjectClassId == Actor.ClassId && x.ObjectId == Actor.Id)))
				{
					result.ErrorMessage = String.Format(CoreStrings.ErrorFilePermissionEmailInUse, EmailAddress);
					result.ErrorLevel = 1;
				}
			}
		}
		#endregion

		#region Private accessors

		internal FilePermission FilePermission
		{
			get
			{
				if (m_FilePermission == null)
				{
					m_FilePermission = Data as FilePermission;
				}

				return m_FilePermission;
			}
		}

		internal PublishedLogin PublishedLogin
		{
			get
			{
				if (m_PublishedLogin == null && FilePermission != null)
				{
					m_PublishedLogin = FilePermission.PublishedLoginRef;
				}

				return m_PublishedLogin;
			}
		}

		internal Actor Actor
		{
			get
			{
				if (m_Actor == null && PublishedLogin != null)
				{
					// Loaded once from the login's ObjectId and cached until DetachData.
					m_Actor =
						Singleton<ActorCreator>.Instance.Create(PublishedLogin.ObjectId, Context);
				}

				return m_Actor;
			}
		}

		#endregion

		#region Data

		/// <summary>
		/// Courriel saisi par l'utilisateur
		/// </summary>
		private String m_EmailAddress;
		private FilePermission m_FilePermission;
		private PublishedLogin m_PublishedLogin;
		private Actor m_Actor;
		#endregion
	}
}
