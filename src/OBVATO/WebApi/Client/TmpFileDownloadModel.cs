/*
 * Immutable record of a temporary file's path, MIME type and file name, all set once through the
 * constructor.
 */
namespace OBVATO.WebApi.Client
{
	public class TmpFileDownloadModel
	{
		public string Filepath { get; private set; }
		public string Mimetype { get; private set; }
		public string FileName { get; private set; }

		public TmpFileDownloadModel(string filepath, string mimetype, string fileName)
		{
			Filepath = filepath;
			Mimetype = mimetype;
			FileName = fileName;
		}
	}
}
