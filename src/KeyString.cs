/*
 * Represents one piece of display text that is either a localization key or literal text,
 * optionally with string.Format arguments. ToString joins a list of pieces and resolves keys at
 * call time, so rebuilding from the same pieces after a language change gives output in the new
 * language.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Text;
using Smooth.Pools;
[ProtoContract]
public struct KeyString
{
	#region Properties
	[ProtoMember( 1 )]
	public bool isKey;
	[ProtoMember( 2 )]
	public string text;
	[ProtoMember( 3 )]
	public string[] arguments;
	/// <summary>
	/// Key and Text pass no params, which gives an empty array, so only KeyFormat and TextFormat
	/// pieces are formatted. Unformatted text is appended as it is, braces included.
	/// </summary>
	public bool IsFormatted { get { return arguments != null && arguments.Length > 0; } }
	#endregion

	private KeyString( bool isKey, string text, params string[] args )
	{
		this.isKey = isKey;
		this.text = text;
		arguments = args;
	}

	#region init
	public static KeyString Key( string name )
	{ return new KeyString( true, name ); }

	public static KeyString KeyFormat( string name, params string[] args )
	{ return new KeyString( true, name, args ); }

	public static KeyString Text( string text )
	{ return new KeyString( false, text ); }

	public static KeyString TextFormat( string name, params string[] args )
	{ return new KeyString( false, name, args ); }

	/// <summary>
	/// Returns the params array itself, letting callers write a piece list inline.
	/// </summary>
	public static KeyString[] FromParams( params KeyString[] args )
	{
		return args;
	}
	#endregion

	#region building string
	/// <summary>
	/// A null list gives an empty string. The builder comes from a pool, and the result is copied
	/// out before the builder is released back to the pool.
	/// </summary>
	public static string ToString( IEnumerable<KeyString> list )
	{
		if( list == null )
		{ return string.Empty; }
		Smooth.Pools.StringBuilderPool pool = Smooth.Pools.StringBuilderPool.Instance;
		StringBuilder content = pool.Borrow();
		foreach( KeyString pair in list )
		{
			string text = pair.isKey ? LocalizationUtility.GetTextValue( pair.text ) : pair.text;
			content.Append( pair.IsFormatted ? string.Format( text, pair.arguments ) : text );
		}
		string s = content.ToString();
		pool.Release( content );
		return s;
	}
	#endregion
}
