using System;
using System.Reflection;

namespace Prime31.Reflection
{
	/// <summary>
	/// Builds the member maps of a type once, through the given loader, and keeps them per type.
	/// </summary>
	public class CacheResolver
	{
		private readonly MemberMapLoader _memberMapLoader;
		private readonly SafeDictionary<Type, SafeDictionary<string, MemberMap>> _memberMapsCache = new SafeDictionary<Type, SafeDictionary<string, MemberMap>>();


		public CacheResolver( MemberMapLoader memberMapLoader )
		{
			_memberMapLoader = memberMapLoader;
		}


		public SafeDictionary<string, MemberMap> loadMaps( Type type )
		{
			SafeDictionary<string, MemberMap> maps;
			if( _memberMapsCache.TryGetValue( type, out maps ) )
				return maps;

			maps = new SafeDictionary<string, MemberMap>();
			_memberMapLoader( type, maps );
			_memberMapsCache[type] = maps;
			return maps;
		}


		/// <summary>
		/// Reads one public field or property of an object.
		/// </summary>
		public class MemberMap
		{
			public readonly GetHandler Getter;


			public MemberMap( PropertyInfo propertyInfo )
			{
				Getter = source => propertyInfo.GetValue( source, null );
			}


			public MemberMap( FieldInfo fieldInfo )
			{
				Getter = source => fieldInfo.GetValue( source );
			}
		}
	}
}
