/*
 * Delegate signatures for filling a type's member-map cache and for reading or writing one member
 * of an object.
 */
using System;

namespace Prime31.Reflection
{
	public delegate void MemberMapLoader( Type type, SafeDictionary<string, CacheResolver.MemberMap> memberMaps );
	
	public delegate object GetHandler(object source);
	public delegate void SetHandler( object source, object value );
}
