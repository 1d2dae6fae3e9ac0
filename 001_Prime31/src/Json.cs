/*
 * Turns an object graph into compact JSON text by recursive descent. encode owns one
 * StringBuilder, and serializeValue picks a branch by runtime type, in a fixed order, and appends
 * to it. Dictionaries and other enumerables recurse once per entry. Any object that matches no
 * branch is turned by the reflection strategy into a string-keyed dictionary and sent back through
 * serializeValue. The strategy's member lists are built once per type and cached in a
 * CacheResolver, which every call shares through the static strategy field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Prime31.Reflection;

namespace Prime31
{
	/// <summary>
	/// Small JSON encoder. Dictionaries become objects, other enumerables arrays, and any other object
	/// an object of its public instance fields and readable properties.
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// One shared instance, so the per-type member cache in its CacheResolver is kept between
		/// encode calls.
		/// </summary>
		private static readonly IJsonSerializerStrategy _serializerStrategy = new ReflectionSerializerStrategy();


		public static string encode( object obj )
		{
			var builder = new StringBuilder();
			serializeValue( obj, builder );
			return builder.ToString();
		}


		/// <summary>
		/// The order of the tests matters. string implements IEnumerable, so it must come first or
		/// strings would be written as arrays of chars. IDictionary must come before IEnumerable,
		/// and Enum before isNumber, because isNumber would accept an enum.
		/// </summary>
		private static void serializeValue( object value, StringBuilder builder )
		{
			if( value == null )
			{
				builder.Append( "null" );
			}
			else if( value is string )
			{
				serializeString( (string)value, builder );
			}
			else if( value is bool )
			{
				builder.Append( (bool)value ? "true" : "false" );
			}
			else if( value is Enum )
			{
				// "D" writes the underlying integer without quotes, so a member whose value is 2
				// is written as 2.
				builder.Append( ( (Enum)value ).ToString( "D" ) );
			}
			else if( value is IDictionary )
			{
				serializeObject( (IDictionary)value, builder );
			}
			else if( value is IEnumerable )
			{
				serializeArray( (IEnumerable)value, builder );
			}
			else if( isNumber( value ) )
			{
				// The invariant culture keeps '.' as the decimal separator, so 1.5 is written as
				// 1.5 and never as 1,5.
				builder.Append( Convert.ToString( value, CultureInfo.InvariantCulture ) );
			}
			else if( value is IConvertible )
			{
				// char, DateTime and the like are written as their text
				serializeString( Convert.ToString( value, CultureInfo.InvariantCulture ), builder );
			}
			else
			{
				object output;
				// The output is a Dictionary<string, object>, so the recursive call writes it
				// through serializeObject as a JSON object.
				_serializerStrategy.serializeNonPrimitiveObject( value, out output );
				serializeValue( output, builder );
			}
		}


		private static bool isNumber( object value )
		{
			// An enum reports the TypeCode of its underlying integer type; serializeValue catches
			// enums before this test.
			switch( Type.GetTypeCode( value.GetType() ) )
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
				default:
					return false;
			}
		}


		private static void serializeObject( IDictionary dictionary, StringBuilder builder )
		{
			builder.Append( '{' );
			var first = true;
			foreach( DictionaryEntry entry in dictionary )
			{
				// A comma goes before every entry except the first, so an empty dictionary gives
				// {}.
				if( !first )
					builder.Append( ',' );
				first = false;

				// Keys are always quoted text, so an integer key 3 becomes "3".
				serializeString( entry.Key.ToString(), builder );
				builder.Append( ':' );
				serializeValue( entry.Value, builder );
			}
			builder.Append( '}' );
		}


		private static void serializeArray( IEnumerable array, StringBuilder builder )
		{
			builder.Append( '[' );
			var first = true;
			foreach( var item in array )
			{
				if( !first )
					builder.Append( ',' );
				first = false;

				serializeValue( item, builder );
			}
			builder.Append( ']' );
		}


		private static void serializeString( string str, StringBuilder builder )
		{
			builder.Append( '"' );
			foreach( var c in str )
			{
				switch( c )
				{
					case '"':
						builder.Append( "\\\"" );
						break;
					case '\\':
						builder.Append( "\\\\" );
						break;
					case '\b':
						builder.Append( "\\b" );
						break;
					case '\f':
						builder.Append( "\\f" );
						break;
					case '\n':
						builder.Append( "\\n" );
						break;
					case '\r':
						builder.Append( "\\r" );
						break;
					case '\t':
						builder.Append( "\\t" );
						break;
					default:
						if( c < ' ' )
							builder.Append( "\\u" ).Append( ( (int)c ).ToString( "x4" ) );
						else
							builder.Append( c );
						break;
				}
			}
			builder.Append( '"' );
		}


		/// <summary>
		/// Turns an object into a dictionary of its public instance fields and readable properties,
		/// with the member lists cached per type.
		/// </summary>
		private class ReflectionSerializerStrategy : IJsonSerializerStrategy
		{
			private readonly CacheResolver _cacheResolver = new CacheResolver( loadMemberMaps );


			/// <summary>
			/// Reads each mapped member's current value from input. A null value reaches
			/// serializeValue and is written as null. This method returns true in every case.
			/// </summary>
			public bool serializeNonPrimitiveObject( object input, out object output )
			{
				var obj = new Dictionary<string, object>();
				foreach( var pair in _cacheResolver.loadMaps( input.GetType() ) )
					obj[pair.Key] = pair.Value.Getter( input );

				output = obj;
				return true;
			}


			/// <summary>
			/// Fields are mapped first and properties second. The SafeDictionary setter replaces
			/// existing keys, so a later member with the same name overwrites the earlier entry.
			/// </summary>
			private static void loadMemberMaps( Type type, SafeDictionary<string, CacheResolver.MemberMap> memberMaps )
			{
				foreach( var field in type.GetFields( BindingFlags.Public | BindingFlags.Instance ) )
					memberMaps[field.Name] = new CacheResolver.MemberMap( field );

				foreach( var property in type.GetProperties( BindingFlags.Public | BindingFlags.Instance ) )
				{
					// indexers need arguments, so they are left out
					if( property.CanRead && property.GetIndexParameters().Length == 0 )
						memberMaps[property.Name] = new CacheResolver.MemberMap( property );
				}
			}
		}
	}
}
