/*
 * Wraps an API model and saves it to a JSON file per model type in the application's data
 * directory, so it can be kept across runs. ToLocalStorage writes the serialised APIModel. The
 * static FromLocalStorage reads the file back and builds a TModel through a constructor that takes
 * the API model, so each subclass needs one. ClearLocalStorage removes the file.
 */
using System;
using System.IO;
using System.Text;
using tordaVel.API;
using tordaVel.API.Models;

namespace tordaVel.Player.Models
{
	public class APIBackedModel<TModel, TAPIModel> where TAPIModel : Model
	{
		public APIBackedModel(TAPIModel apiModel)
        {
			this.APIModel = apiModel;
		}

		IApplication Application { get; }
		public TAPIModel APIModel { get; }
		
		/// <summary>
		/// The file name is the TModel type name plus .json, for example Store.json for Store, so
		/// each subclass gets its own file; the path is resolved again on every access.
		/// </summary>
		static string LocalStoragePath => Path.Combine(((IApplication)App.ServiceProvider.GetService(typeof(IApplication))).DataDirectory(), typeof(TModel).Name + ".json");

		public void ToLocalStorage()
		{
			string modelString = APIModel.Serialise(AppType.Player);

			string filename = LocalStoragePath;
			File.Delete(filename);
			File.WriteAllText(filename, modelString);
		}

		public static TModel FromLocalStorage()
		{
			string filename = LocalStoragePath;
			if (File.Exists(filename))
            {
				TAPIModel apiModel = Model.Deserialise<TAPIModel>(File.ReadAllText(filename, Encoding.UTF8), AppType.Player);
				// Activator looks for a TModel constructor taking a single TAPIModel argument;
				// without one this call throws at runtime.
				return (TModel)Activator.CreateInstance(typeof(TModel), apiModel);
			}

			// With no saved file, a reference-type TModel comes back as null.
			return default(TModel);
		}

		public void ClearLocalStorage()
        {
			string filename = LocalStoragePath;
			File.Delete(filename);
		}
	}
}
