/*
 * Tests the module through its signals: bridge replies that set level text, bar and on state,
 * preset levels that become percent commands, replies split across chunks or not accepted, and the
 * reset at start. xUnit builds a new ModuleTests for each test, so each test gets a fresh module
 * and an empty outputs map.
 */
using System.Collections.Generic;
using Crestron.Logos.SplusObjects;
using UserModule_LUTRON_CASETA_LIGHTS_AND_SHADES_MODULE_S__R01;
using Xunit;

namespace Tests
{
/// <summary>
/// Creates the module as the host does and drives it through its signals. Outputs are kept by kind
/// and join: ISON[n] is "digital" n-1, LEVELBAR[n] "analog" n, LEVELTEXT[n] "string" n+50 and TO_DEVICE "string" 0.
/// </summary>
public class ModuleTests
{
    readonly UserModuleClass_LUTRON_CASETA_LIGHTS_AND_SHADES_MODULE_S__R01 module =
        new UserModuleClass_LUTRON_CASETA_LIGHTS_AND_SHADES_MODULE_S__R01( "Lights", "1", CrestronStringEncoding.eEncodingASCII );
    readonly Dictionary<string, string> outputs = new Dictionary<string, string>();

    public ModuleTests()
    {
        // Each key is kind and join joined, such as "string55"; a later value for the same key
        // replaces the earlier one, so a test sees only the last value set.
        module.OutputChanged += ( kind, join, value ) => outputs[kind + join] = value;
        module.LogosSplusInitialize();
        module.LogosSimplSharpInitialize();
    }

    /// <summary>
    /// Receive returns only once the module's reader is waiting in Gather for more, so the
    /// assertions that follow already see every output that the complete lines produced.
    /// </summary>
    void FromDevice( string text ) { module.m_StringInputList[0].Receive( text ); }

    /// <summary>
    /// Gives null for an output never set, which the last assertion of the start test relies on.
    /// </summary>
    string Output( string kind, uint join ) { return outputs.GetValueOrDefault( kind + join ); }

    [Fact]
    public void ReplySetsTextBarAndOnState()
    {
        module.FunctionMain( null );
        FromDevice( "~OUTPUT,5,1,50.25\r\n" );
        Assert.Equal( "50.25", Output( "string", 55 ) );
        Assert.Equal( "32932", Output( "analog", 5 ) );
        Assert.Equal( "1", Output( "digital", 4 ) );

        FromDevice( "~OUTPUT,5,1,0.00\r\n" );
        Assert.Equal( "0", Output( "analog", 5 ) );
        Assert.Equal( "0", Output( "digital", 4 ) );

        FromDevice( "~OUTPUT,5,1,100.00\r\n" );
        Assert.Equal( "65535", Output( "analog", 5 ) );
    }

    /// <summary>
    /// Each case maps a level from 0 to 65535 to the percent with two decimals in the command sent
    /// on TO_DEVICE, so 65535 gives 100.00.
    /// </summary>
    [Theory]
    [InlineData( 32768, "#OUTPUT,3,1,50.00\r\n" )]
    [InlineData( 65535, "#OUTPUT,3,1,100.00\r\n" )]
    [InlineData( 33, "#OUTPUT,3,1,0.05\r\n" )]
    [InlineData( 4, "#OUTPUT,3,1,0.01\r\n" )]
    public void PresetLevelSendsPercentCommand( ushort level, string command )
    {
        module.FunctionMain( null );
        module.m_AnalogInputList[3].Set( level );
        Assert.Equal( command, Output( "string", 0 ) );
    }

    [Fact]
    public void BufferHandlesOnlyWholeAcceptedReplies()
    {
        module.FunctionMain( null );
        outputs.Clear();
        // This chunk has no "\r\n", so Gather keeps waiting and nothing is reported until the rest
        // arrives in the next chunk.
        FromDevice( "~OUTPUT,7,1,2" );
        Assert.Empty( outputs );
        FromDevice( "5.00\r\n~OUTPUT,8,1,75.00\r\n" );
        Assert.Equal( "25.00", Output( "string", 57 ) );
        Assert.Equal( "75.00", Output( "string", 58 ) );

        outputs.Clear();
        // None of these four lines may produce any output.
        FromDevice( "GNET> \r\n~OUTPUT,5,2,50.00\r\n~OUTPUT,1,1,50.00\r\n~OUTPUT,51,1,50.00\r\n" );
        Assert.Empty( outputs );
    }

    [Fact]
    public void StartTurnsEveryIsonOffAndDropsStaleBytes()
    {
        // These bytes arrive before FunctionMain; the test expects them to be dropped, so output
        // 5's bar is never set.
        FromDevice( "~OUTPUT,5,1," );
        module.FunctionMain( null );
        for ( uint join = 0; join < 50; join++ )
            Assert.Equal( "0", Output( "digital", join ) );

        FromDevice( "~OUTPUT,6,1,20.00\r\n" );
        Assert.Equal( "13108", Output( "analog", 6 ) );
        Assert.Null( Output( "analog", 5 ) );
    }
}
}
