// Stand-in for the control processor's S+ runtime (Crestron.Logos.SplusLibrary): only the functions that the module calls.
using System;
using Crestron.Logos.SplusObjects;

namespace Crestron.Logos.SplusLibrary
{
public static class Functions
{
    public static bool TestForTrue( int value ) { return value != 0; }
    public static int BoolToInt( bool value ) { return value ? 1 : 0; }
    public static int MulDiv( int a, int b, int c ) { return (int)( (long)a * b / c ); }
    public static int Find( string match, string source ) { return source.IndexOf( match, StringComparison.Ordinal ) + 1; }
    public static string ItoA( int value ) { return value.ToString(); }
    public static int GetLastModifiedArrayIndex( SignalEventArgs args ) { return (int)args.ArrayIndex; }
    public static void ClearBuffer( BufferInput buffer ) { buffer.Clear(); }
    public static string Gather( string delimiter, BufferInput buffer ) { return buffer.Gather( delimiter ); }

    public static string Left( string source, int count )
    {
        return source.Substring( 0, Math.Clamp( count, 0, source.Length ) );
    }

    /// <summary>
    /// Takes the text up to and including the delimiter out of the source and returns it; "" when
    /// the delimiter is absent.
    /// </summary>
    public static string Remove( string delimiter, CrestronString source )
    {
        string text = source.Value;
        string removed = TakeThrough( delimiter, ref text );
        source.UpdateValue( text );
        return removed;
    }

    /// <summary>
    /// The rule of Remove and Gather: takes the text up to and including the delimiter out of text
    /// and returns it; "" when the delimiter is absent.
    /// </summary>
    internal static string TakeThrough( string delimiter, ref string text )
    {
        int end = Find( delimiter, text );
        if ( end == 0 )
            return "";
        string taken = text.Substring( 0, end - 1 + delimiter.Length );
        text = text.Substring( taken.Length );
        return taken;
    }

    /// <summary>
    /// Reads the first run of digits, skipping what comes before it; 0 when there is none.
    /// </summary>
    public static int Atoi( string source )
    {
        int at = 0, value = 0;
        while ( at < source.Length && !char.IsAsciiDigit( source[at] ) )
            at++;
        while ( at < source.Length && char.IsAsciiDigit( source[at] ) )
            value = value * 10 + source[at++] - '0';
        return value;
    }

    public static void SetArray( InOutArray<DigitalOutput> array, int value )
    {
        for ( uint i = 1; i <= array.Count; i++ )
            array[i].Value = (ushort)value;
    }
}
}
