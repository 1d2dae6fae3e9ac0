/*
 * Logs objects as indented JSON, encoding with Json.encode and formatting with JsonFormatter
 * before writing to the Unity log.
 */
using UnityEngine;
using Prime31;
using System;



namespace Prime31
{
	public static class Utils
	{
		private static System.Random _random;
		
		
		public static void logObject( object obj )
		{
			var json = Json.encode( obj );
			prettyPrintJson( json );
		}
		
		
		public static void prettyPrintJson( string json )
		{
			var prettyJson = string.Empty;
			// A null input skips formatting, and an empty string is logged.
			if( json != null )
			{
				prettyJson = JsonFormatter.prettyPrint( json );
			}
		
			// If Debug.Log throws, the same text goes to the console.
			try
			{
				Debug.Log( prettyJson );
			}
			catch( Exception )
			{
				Console.WriteLine( prettyJson );
			}
		}
	}
}
