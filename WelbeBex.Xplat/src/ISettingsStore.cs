/*
 * Key-value settings store with a getter and setter pair for each supported type. Each getter
 * takes a default value, and each setter for plain values takes an optional synchronously flag
 * that is false by default. Secure strings have their own get, set, remove and clear methods, and
 * none of these take that flag. Value-type getters and setters use nullable types, so a stored
 * value can be set to null.
 */
namespace WelbeBex.Xplat
{
	public interface ISettingsStore
	{
		string GetString(string key, string defaultValue = default);
		void SetString(string key, string value, bool synchronously = false);
		string GetSecureString(string key, string defaultValue = default);
		void SetSecureString(string key, string value);
		bool? GetBool(string key, bool? defaultValue = default);
		void SetBool(string key, bool? value, bool synchronously = false);
		int? GetInt(string key, int? defaultValue = default);
		void SetInt(string key, int? value, bool synchronously = false);
		long? GetLong(string key, long? defaultValue = default);
		void SetLong(string key, long? value, bool synchronously = false);
		float? GetFloat(string key, float? defaultValue = default);
		void SetFloat(string key, float? value, bool synchronously = false);
		double? GetDouble(string key, double? defaultValue = default);
		void SetDouble(string key, double? value, bool synchronously = false);
		string[] GetStringArray(string key, string[] defaultValue = null);
		void SetStringArray(string key, string[] value, bool synchronously = false);
		bool Contains(string key);
		/// <summary>
		/// Remove and Clear take the synchronously flag; RemoveSecureString and ClearSecureStrings
		/// are their separate secure counterparts.
		/// </summary>
		void Remove(string key, bool synchronously = false);
		void RemoveSecureString(string key);
		void Clear(bool synchronously = false);
		void ClearSecureStrings();
	}
}
