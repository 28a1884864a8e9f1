// Does the host's part: starts the module as the S+ runtime does, prints each output it sets and
// feeds it standard input, "level N V" for PRESETLEVELIN[N] and any other line as a bridge reply.
using System;
using Crestron.Logos.SplusObjects;
using UserModule_LUTRON_CASETA_LIGHTS_AND_SHADES_MODULE_S__R01;

var module = new UserModuleClass_LUTRON_CASETA_LIGHTS_AND_SHADES_MODULE_S__R01( "Lights", "1", CrestronStringEncoding.eEncodingASCII );
module.LogosSplusInitialize();
module.LogosSimplSharpInitialize();
module.FunctionMain( null );
module.OutputChanged += ( kind, join, value ) =>
    Console.WriteLine( SignalName( kind, join ) + " = " + value.Replace( "\r", "\\r" ).Replace( "\n", "\\n" ) );

string line;
while ( ( line = Console.ReadLine() ) != null )
{
    string[] words = line.Split( ' ' );
    if ( words.Length == 3 && words[0] == "level" )
        module.m_AnalogInputList[uint.Parse( words[1] )].Set( ushort.Parse( words[2] ) );
    else
        module.m_StringInputList[0].Receive( line + "\r\n" );
}

static string SignalName( string kind, uint join )
{
    if ( kind == "digital" )
        return "ISON[" + ( join + 1 ) + "]";
    if ( kind == "analog" )
        return "LEVELBAR[" + join + "]";
    return join == 0 ? "TO_DEVICE" : "LEVELTEXT[" + ( join - 50 ) + "]";
}
