/*
 * Base class for the API's JSON models: it adds a dynamic "extra" bag and sends serialisation
 * through Serialiser with the caller's app type and optional user agent.
 */
using System;
using System.Dynamic;
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
	[Serializable]
	public abstract class Model : IAPIModel
	{
		/// <summary>
		/// Left out of [Serializable] binary serialisation; Newtonsoft still sees it through the
		/// Extra property.
		/// </summary>
		[NonSerialized]
		readonly Expando extra = new Expando();

		[JsonProperty("extra")]
		public dynamic Extra => this.extra;

		public string Serialise(AppType appType, UserAgent userAgent = null) => Serialiser.Serialise(this, appType, userAgent);
		public static object Deserialise(string json, Type modelType, AppType appType, UserAgent userAgent) => Serialiser.Deserialise(json, modelType, appType, userAgent);
		public static TModel Deserialise<TModel>(string json, AppType appType, UserAgent userAgent = null) where TModel : Model => Serialiser.Deserialise<TModel>(json, appType, userAgent);
	}
}
