using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;




namespace OBVATO.Business.Model
{
	/// <summary>
	/// Collection de permissions de fichier
	/// </summary>
	public class FilePermissionCollectionModel : BusinessObjectCollectionModel<FilePermissionModel, FilePermission>
	{
		/// <summary>
		/// Initialise une nouvelle instance de la collection de permissions de fichier
		/// </summary>
		/// <param name="filePermissions">Liste des permissions de fichier</param>
		public FilePermissionCollectionModel(FilePermissionCollection filePermissions)
			: base(filePermissions)
		{
			InitializeCollection();
		}

		protected override FilePermissionModel CreateItem(FilePermission sourceItem)
		{
			return new FilePermissionModel(sourceItem);
		}

		protected override FilePermission GetSourceItem(FilePermissionModel item)
		{
			return item.FilePermission;
		}

		/// <summary>
		/// Retourne le nom cle de cette classe
		/// </summary>
		public override String Name
		{
			get { return ModelStrings.FilePermissionCollectionModelName; }
		}

		/// <summary>
		/// Retourne le message d'erreur de toutes les 'item'.
		/// </summary>
		/// <param name="separator">Texte permettant de séparer les erreurs.</param>
		/// <returns>
		/// Chaine de texte contenant la concaténation du message d'erreur de chacune des 'item'.
		/// Si aucun message ni erreur, retourne <see cref="String.Empty"/>.
		/// </returns>
		public override String GetCollectionErrorMsg(String separator, Int32 errorLevel = 0)
		{
			String _str = String.Empty;
			List<Tuple<String, Int32>> _msgs = new List<Tuple<String, Int32>>();
			Tuple<String, Int32> _msg;
			List<String> _errors;
			// Same message from several permissions is shown once with a count, e.g. two identical
			// errors give "msg (2)". Remove and re-add moves a repeated message to the end of the
			// list.
			this.ForEach(r =>
			{
				_errors = r.GetErrorList(errorLevel);
				_errors.ForEach(message =>
				{
					_msg = _msgs.FirstOrDefault(x => x.Item1 == message);
					if (_msg != null)
					{
						_msgs.Remove(_msg);
						_msgs.Add(new Tuple<String, Int32>(message, _msg.Item2 + 1));
					}
					else _msgs.Add(new Tuple<String, Int32>(message, 1));
				});
			});

			if (_msgs.Count > 0)
			{
				// Every line, including the first, starts with the separator; empty string when
				// there are no errors.
				_str = separator + String.Join(
						 Environment.NewLine + separator,
						 _msgs.Select(x => (x.Item2 > 1)
											   ? String.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));
			}

			return _str;
		}
	}
}
