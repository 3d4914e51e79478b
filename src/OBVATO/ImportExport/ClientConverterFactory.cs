using OBVATO.Utilities;
using OBVATO.DataContracts;

using System;

namespace OBVATO.ImportExport
{
	/// <summary>
	/// Converter factory class implementation.
	/// </summary>
	public class ClientConverterFactory: IConverterFactory
	{
		/// <summary>
		/// Constructor. 
		/// </summary>
		public ClientConverterFactory()
		{
		}

		/// <summary>
		/// Creates the converter.
		/// </summary>
		/// <param name="context">
		/// The context.
		/// </param>
		public IObjectConverter Create(ConverterContext context)
		{
			return new ClientConverter(context);
		}

		/// <summary>
		/// Registers this instance.
		/// </summary>
		public void Register()
		{
			Singleton<ConverterFactories>.Instance.Add(this, typeof(DCClient));
		}
	}
}
