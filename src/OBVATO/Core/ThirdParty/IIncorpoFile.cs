/*
 * A named file held in memory, which can be saved under a file name.
 */
using System.IO;

namespace OBVATO.Core.ThirdParty
{
	public interface IIncorpoFile
	{
		string Name { get; }
		MemoryStream Data { get; }

		void SaveFile( string FileName );
	}
}
