using System.Collections.Generic;

namespace Prime31.Reflection
{
	/// <summary>
	/// Dictionary guarded by a lock, so caches built from reflection can be shared between threads.
	/// Enumeration walks a snapshot.
	/// </summary>
	public class SafeDictionary<TKey, TValue>
	{
		private readonly object _padlock = new object();
		private readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();


		public bool TryGetValue( TKey key, out TValue value )
		{
			lock( _padlock )
			{
				return _dictionary.TryGetValue( key, out value );
			}
		}


		/// <summary>
		/// Setting a key that is already present replaces its value.
		/// </summary>
		public TValue this[TKey key]
		{
			set
			{
				lock( _padlock )
				{
					_dictionary[key] = value;
				}
			}
		}


		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			lock( _padlock )
			{
				return new List<KeyValuePair<TKey, TValue>>( _dictionary ).GetEnumerator();
			}
		}
	}
}
