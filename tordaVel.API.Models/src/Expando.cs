/*
 * Keeps extra JSON fields in one private dictionary that both dynamic member access and the
 * IDictionary members read and write, so a field set one way is seen the other way. The two ways
 * differ on absent keys, as the members below show.
 */
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;

namespace tordaVel.API.Models
{
	/// <summary>
	/// A bag of extra JSON fields: a string-keyed dictionary that can also be used dynamically.
	/// A member that is not present reads as null.
	/// </summary>
	public class Expando : DynamicObject, IDictionary<string, object>
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>
		/// Dynamic member names are exactly the dictionary's keys, in its enumeration order.
		/// </summary>
		public override IEnumerable<string> GetDynamicMemberNames() => values.Keys;

		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			// On a missing key, TryGetValue leaves result null, and returning true anyway makes a
			// dynamic read of an absent member give null instead of a binder error.
			values.TryGetValue(binder.Name, out result);
			return true;
		}

		public override bool TrySetMember(SetMemberBinder binder, object value)
		{
			// Setting overwrites any earlier value, so a dynamic set never fails on a duplicate
			// name.
			values[binder.Name] = value;
			return true;
		}

		#region IDictionary

		public object this[string key]
		{
			// Unlike a dynamic read, the indexer throws KeyNotFoundException for an absent key.
			get => values[key];
			set => values[key] = value;
		}

		public ICollection<string> Keys => values.Keys;
		public ICollection<object> Values => values.Values;
		public int Count => values.Count;
		public bool IsReadOnly => false;

		/// <summary>
		/// Add throws on a duplicate key, whereas the indexer and dynamic sets replace the value.
		/// </summary>
		public void Add(string key, object value) => values.Add(key, value);
		public bool ContainsKey(string key) => values.ContainsKey(key);
		public bool Remove(string key) => values.Remove(key);
		public bool TryGetValue(string key, out object value) => values.TryGetValue(key, out value);
		public void Clear() => values.Clear();

		/// <summary>
		/// These pair members go through the dictionary's own collection view, so Contains and
		/// Remove match only when both key and value are equal.
		/// </summary>
		void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)values).Add(item);
		bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)values).Contains(item);
		void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)values).CopyTo(array, arrayIndex);
		bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)values).Remove(item);

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => values.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => values.GetEnumerator();

		#endregion
	}
}
