using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;




namespace OBVATO.Business.Model
{
	/// <summary>
	/// Collection de Versions de fichier en ligne
	/// </summary>
	public class PublishedFileEditCollectionModel : BusinessObjectCollectionModel<PublishedFileEditModel, PublishedFile>
	{
		/// <summary>
		/// Initialise une nouvelle instance de la collection de fichiers en ligne
		/// </summary>
		/// <param name="publishedFiles">Liste des fichiers en ligne</param>
		public PublishedFileEditCollectionModel(PublishedFileCollection publishedFiles)
			: base(publishedFiles)
		{
			InitializeCollection();
		}

		protected override PublishedFileEditModel CreateItem(PublishedFile sourceItem)
		{
			return new PublishedFileEditModel(sourceItem, false);
		}

		protected override PublishedFile GetSourceItem(PublishedFileEditModel item)
		{
			return item.PublishedFile;
		}

		/// <summary>
		/// Retourne le nom cle de cette classe
		/// </summary>
		public override String Name
		{
			get { return ModelStrings.PublishedFileEditCollectionModelName; }
		}

		/// <summary>
		/// Retourne le message d'erreur de toutes les 'item'.
		/// </summary>
		/// <param name="separator">Texte permettant de séparer les erreurs.</param>
		/// <param name="errorLevel">Niveau d'erreur.</param>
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
			// Merges duplicate item errors into one entry with a count, e.g. three identical
			// messages become "msg (3)"; a repeated message moves to the end of the list.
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
				// The separator starts every line, including the first; String.Empty when no item
				// reports an error.
				_str = separator + String.Join(
						 Environment.NewLine + separator,
						 _msgs.Select(x => (x.Item2 > 1)
											   ? String.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));
			}

			return _str;
		}
	}
}
