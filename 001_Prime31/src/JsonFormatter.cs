/*
 * Re-indents JSON text in a single pass over its characters, tracking the nesting depth and
 * whether the current position is inside a string. Outside strings it drops whitespace and adds a
 * newline and depth tabs after an opening bracket or comma, and before a closing bracket. It does
 * not check that the input is valid JSON.
 */
using System.Text;

namespace Prime31
{
	/// <summary>
	/// Re-indents JSON text: one member or element per line, a tab per level. Text inside strings is
	/// kept as it is.
	/// </summary>
	public static class JsonFormatter
	{
		public static string prettyPrint( string input )
		{
			var builder = new StringBuilder();
			var depth = 0;
			var inString = false;

			for( var i = 0; i < input.Length; i++ )
			{
				var c = input[i];

				if( inString )
				{
					builder.Append( c );
					// A backslash and the character after it are copied together, so an escaped
					// quote \" does not end the string.
					if( c == '\\' && i + 1 < input.Length )
						builder.Append( input[++i] );
					else if( c == '"' )
						inString = false;
					continue;
				}

				switch( c )
				{
					case '"':
						inString = true;
						builder.Append( c );
						break;
					case '{':
					case '[':
						builder.Append( c );
						// an empty object or array stays on one line
						var next = nextNonWhiteSpace( input, i + 1 );
						if( next < input.Length && ( input[next] == '}' || input[next] == ']' ) )
						{
							builder.Append( input[next] );
							// Jumps past any whitespace and the closing bracket, so "{ }" becomes
							// "{}" and depth is unchanged.
							i = next;
						}
						else
						{
							depth++;
							appendNewLine( builder, depth );
						}
						break;
					case '}':
					case ']':
						// The closing bracket goes on its own line, indented at the outer level.
						depth--;
						appendNewLine( builder, depth );
						builder.Append( c );
						break;
					case ',':
						builder.Append( c );
						appendNewLine( builder, depth );
						break;
					case ':':
						builder.Append( ": " );
						break;
					default:
						// Whitespace outside strings is dropped, so the layout comes only from
						// appendNewLine.
						if( !char.IsWhiteSpace( c ) )
							builder.Append( c );
						break;
				}
			}

			return builder.ToString();
		}


		private static int nextNonWhiteSpace( string input, int index )
		{
			while( index < input.Length && char.IsWhiteSpace( input[index] ) )
				index++;
			return index;
		}


		private static void appendNewLine( StringBuilder builder, int depth )
		{
			builder.Append( '\n' );
			builder.Append( '\t', depth );
		}
	}
}
