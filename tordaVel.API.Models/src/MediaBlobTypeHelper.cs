/*
 * Extension methods map each MediaBlobType to its URL path under "/media-blobs", map a URL
 * sub-path back to a type, and list the content types each type accepts. FromURLSubPath and
 * IsImage both rely on the per-type switches, so an enum value with no case there can make them
 * throw ArgumentOutOfRangeException.
 */
using System;
using System.Linq;

namespace tordaVel.API.Models
{
	public static class MediaBlobTypeHelper
	{
		public const string URLPathPrefix = "/media-blobs";
		const string PNGContentType = "image/png";
		const string JPEGContentType = "image/jpeg";

		public static string URLPath(this MediaBlobType type)
		{
			switch (type)
			{
				case MediaBlobType.OfferImage: return URLPathPrefix + "/offer-images";
				case MediaBlobType.ARExperiencePosterImage: return URLPathPrefix + "/ar-experience-poster-images";
				default:
					throw new ArgumentOutOfRangeException($"MediaBlobType.URLPath() doesn't support type {type}.");
			}
		}

		/// <summary>
		/// Compares the prefix plus the sub-path with each value's full path, so "offer-images"
		/// matches OfferImage. The sub-path must have no leading slash and must match case exactly.
		/// </summary>
		public static MediaBlobType FromURLSubPath(string urlSubPath)
		{
			foreach (MediaBlobType value in Enum.GetValues(typeof(MediaBlobType)))
			{
				if (value.URLPath() == URLPathPrefix + "/" + urlSubPath)
				{
					return value;
				}
			}

			throw new ArgumentException("No MediaBlobType value matching " + urlSubPath + " was found.");
		}

		public static string[] SupportedContentTypes(this MediaBlobType type)
		{
			switch (type)
			{
				case MediaBlobType.OfferImage: return new[] { PNGContentType, JPEGContentType };
				case MediaBlobType.ARExperiencePosterImage: return new[] { PNGContentType, JPEGContentType };
				default:
					throw new ArgumentOutOfRangeException($"MediaBlobType.SupportedContentTypes() doesn't support type {type}.");
			}
		}

		/// <summary>
		/// A null content type becomes empty, and the input is lower-cased first, so "IMAGE/PNG" is
		/// accepted but "image/png; charset=x" is not.
		/// </summary>
		public static bool IsSupportedContentType(this MediaBlobType type, string contentType) =>
			type.SupportedContentTypes().Contains((contentType ?? "").ToLower());

		/// <summary>
		/// The loop returns on its first pass, so only the first supported type decides the result.
		/// An empty list gives false.
		/// </summary>
		public static bool IsImage(this MediaBlobType type)
		{
			foreach (string contentType in type.SupportedContentTypes())
			{
				return contentType.Equals(PNGContentType) || contentType.Equals(JPEGContentType);
			}

			return false;
		}
	}
}
