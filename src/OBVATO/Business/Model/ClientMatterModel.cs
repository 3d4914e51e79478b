using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;




namespace OBVATO.Business.Model
{
	/// <summary>
	/// Model for a client's own file: exactly one client party, its client number kept equal to the
	/// file's Number, and the client saved before the file itself.
	/// </summary>
	public class ClientMatterModel : MatterModel
	{
		public ClientMatterModel(Matter matter)
			: base(matter)
		{
			if (ClientModel != null && ClientModel.Model != null && ClientModel.Model.ActorRef != null)
			{
				// Remembers the client loaded with the file; ValidateReferencePersons rejects a
				// different client while this is non-zero, so a new file (no client yet) may still
				// pick one.
				m_PreviousClientActorId = ClientModel.Model.ActorRef.Id;
			}
		}

		public ClientModelWrapper ClientModel
		{
			get
			{
				// Built once, on first read, from the first intervenor with the Client role; stays
				// null when the file has no client, and the members below then dereference it
				// without a check.
				if (m_ClientModel == null)
				{
					// On choisit le premier client trouve
					Intervenor _client = BTMatter.GetIntervenorFromMatterBySystemId(Matter,
						IntervenorRoleSystemIds.Client).FirstOrDefault();

					if (_client != null)
					{
						ClientModel model =
							 new ClientModel(
								BTActor.GetClientBO(_client.Actor, true),
								_client.Actor);
						// Any edit on the client model marks the file dirty, so saving the file
						// also gets to save the client.
						model.PropertyChanged += m_ClientModel_PropertyChanged;
						m_ClientModel = new ClientModelWrapper(model);
					}
				}

				return m_ClientModel;
			}
		}

		private void m_ClientModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			Data.Tracker.IsDirty = true;
		}

		/// <summary>
		/// Liste des identifiants des mandats pour lesquels le client est partie au mandat et dont
		/// le type ne cote pas aux statistiques designees.
		/// </summary>
		/// <remarks>La liste n'est pas rafaichie si le client est sauvegarde. Elle n'est meme pas
		/// rechargee si on charge le meme mandat a nouveau</remarks>
		public Int32[] IsClientMatterIds
		{
			get
			{
				// Charge les mandats ou le client est partie au mandat
				if (m_IsClientMatterIds == null)
				{
					// Fait une requete dans indexedmatter
					IndexedMatterCollection _matters = new IndexedMatterCollection(Context);
					// Files where this client is a party, with three file types excluded; the
					// result is cached for the life of this model and not reloaded after a save.
					Criteria _critAll = new Criteria();
					_critAll.Add(new Criterion(IndexedDataEntity.IntervenorView, IndexedMatterAttributes.Actor,
												ClientModel.Model.ActorRef.Id));
					_critAll.Add(BTMatter.BuildIndexedMatterExcludeTypeCriteria(null, Context,
																				14,
																				18,
																				23),
								 Criteria.LogicalOperartors.And);
					m_IsClientMatterIds = _matters.GetIds(null, _critAll, true).ToArray();

					if (m_IsClientMatterIds == null || m_IsClientMatterIds.Length == 0)
						m_IsClientMatterIds = new[] { -1 }; // endorme le filtre si la collection est vide
				}

				return m_IsClientMatterIds;
			}
		}

		/// <summary>
		/// Sauvegarde le model
		/// </summary>
		/// <returns></returns>
		public override Status Save()
		{
			Status _ret = Status._OK;

			// Court-circuite les validations de classification dans le modele de classification
			// pour eviter le bug au premier niveau
			Matter.Classifications.DisableObligatoryRule = true;

			// The client number follows the file's Number and is written before the client save,
			// so both carry the same value.
			if (Number != ClientModel.Model.Number)
			{
				ClientModel.Model.Number = Number;
			}
			if (ClientModel.Model.IsDirty)
			{
				// The client is saved first; on failure the file is not saved and the client's
				// status is returned.
				_ret = ClientModel.Model.Save();

				if (_ret != Status._OK) return _ret;
			}

			return base.Save();
		}

		/// <summary>
		/// Indique si le model est valide
		/// </summary>
		/// <returns></returns>
		public override Boolean IsValid()
		{
			// Court-circuite les validations de classification dans le modele de classification
			// pour eviter le bug au premier niveau
			Matter.Classifications.DisableObligatoryRule = true;

			return base.IsValid();
		}

		protected ClientBO ClientMatterMetaData
		{
			get
			{
				if (m_ClientMatterMetaData == null)
				{
					m_ClientMatterMetaData = GetClientMetaData();
				}

				return m_ClientMatterMetaData;
			}
		}

		/// <summary>
		/// Remplis les messages cumules dans le modele a partir du niveau selectionne.
		/// (recursive)
		/// </summary>
		/// <param name="errors"></param>
		/// <param name="errorLevel"></param>
		protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
		{
			base.FillErrorMsg(errors, errorLevel);

			// Client errors are indented under a "Preferences" heading line, each prefixed by a
			// newline and a bullet.
			String _str = ClientModel.Model.GetErrorMsg(errorLevel, Environment.NewLine + "    • ");
			if (!String.IsNullOrEmpty(_str))
			{
				errors.Add(ModelStrings.Preferences + _str);
			}
		}

		protected override void InitializeValidationManager()
		{
			// Registration replaces the base list rather than extending it: only these four rules
			// run for a client file.
			ValidationManager.Register("ReferencePersonCollectionModel", ValidateReferencePersons);
			ValidationManager.Register("Number",                        ValidateNumber);
			ValidationManager.Register("MatterType",                    ValidateMatterType);
			ValidationManager.Register("InfoBureauRef",					ValidateInfoBureau);
		}

		protected override void ValidateNumber(ValidationResult result)
		{
			// The uniqueness lookup runs only when the number differs from the client's current
			// one, so an unchanged number never collides with itself.
			if (Number != ClientModel.Model.Number)
			{
				if (BTActor.IsUsedClientNumber(
										Number,
										Context,
										0))
				{
					result.ErrorMessage = CoreStrings.ErrorExistClientNumber;
				}
			}
		}

		protected override void ValidateReferencePersons(ValidationResult result)
		{
			// Vérification de la partie
			var _client = ReferencePersonCollectionModel
							.Where (x => x.Role != null
								   && x.Role.SystemId == IntervenorRoleSystemIds.Client
								   && x.ActorId != 0)
							.ToList();


			int _nClient = _client.Count();
			if(_nClient == 0)
			{
				result.ErrorMessage = ModelStrings.ErrorNoClient;
			}
			else if (_nClient > 1)
			{
				result.ErrorMessage = ModelStrings.ErrorOnlyOneClient;
			}
			else if (m_PreviousClientActorId != 0
				&& _client.First().ActorId != m_PreviousClientActorId)
			{
				result.ErrorMessage = ModelStrings.ErrorCannotChangeClient;
			}

			// Base checks run only when the client rules passed, so at most one message is
			// reported.
			if (!result.HasError)
				base.ValidateReferencePersons(result);
		}

		protected override void AttachData()
		{
			base.AttachData();
			m_PreviousClientActorId =
				(ClientModel != null && ClientModel.Model != null && ClientModel.Model.ActorRef != null)
					? ClientModel.Model.ActorRef.Id
					: 0;
			// Tells bindings to re-read ClientModel, which is rebuilt lazily from the newly
			// attached file.
			NotifyPropertyChanged("ClientModel");
		}

		protected override void DetachData()
		{
			base.DetachData();
			// Unhooks the handler so the detached client model no longer marks this file dirty.
			if (m_ClientModel != null)
				m_ClientModel.Model.PropertyChanged -= m_ClientModel_PropertyChanged;
			m_ClientModel = null;
			m_PreviousClientActorId = 0;
		}

		private ClientModelWrapper m_ClientModel;
		private Int32[] m_IsClientMatterIds;
		private ClientBO m_ClientMatterMetaData;
		private Int32 m_PreviousClientActorId;
	}

	//Le premier niveau d'encapsulation du modele client ne se bind pas, on fait donc cette classe pour le forcer a binder
	//a l'interieur on a le vrai client modele
	public class ClientModelWrapper
	{
		public ClientModelWrapper(ClientModel clientCardModel)
		{
			m_ClientCardModel = clientCardModel;
		}

		public ClientModel Model
		{
			get { return m_ClientCardModel; }
		}

		private ClientModel m_ClientCardModel;
	}
}
