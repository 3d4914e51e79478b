	/*
	 * Converts notes between DCNote and Note, creating new notes attached to any parent object.
	 * Both directions copy the value every time. They copy the date only when the source has one,
	 * so a missing date leaves the target's date untouched.
	 */
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.DataContracts;
	using OBVATO.Classes;
namespace OBVATO.ImportExport
{
	public class NoteConverter : ObjectConverter<DCNote, Note>
	{
		public NoteConverter(ConverterContext context): base(context)
		{
		}
		protected override Note CreateObject(DCNote dcNote, BusinessObject parent)
		{
			// The parent is passed through without a cast, so any BusinessObject can own a note.
			return new Note(parent, Context);
		}
		protected override DCNote CreateObject(Note businessObject)
		{
			return new DCNote();
		}
		protected override Note LoadObject(int id)
		{
			return Singleton<NoteCreator>.Instance.Create(id, Context);
		}
		protected override  bool  DoConvert(DCNote dcNote, Note note, BusinessObject parent)
		{
			bool convertSucceeded = base.DoConvert(dcNote, note, parent);
			if (dcNote.Date.HasValue)
			{
				note.Date = dcNote.Date;
			}
			note.Value = dcNote.Value;
			return convertSucceeded;
		}
		protected override void DoConvert(Note note, DCNote dcNote)
		{
			base.DoConvert(note, dcNote);
			if (note.Date.HasValue)
			{
				dcNote.Date = note.Date;
			}
			dcNote.Value = note.Value;
		}
	}
}
