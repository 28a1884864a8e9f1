/*
 * Connects a lighting controller's line-based text protocol to 50 numbered output slots. Text from
 * the device collects in the FROM_DEVICE buffer and is gathered one line at a time.
 * PROCESSDEVICEMSG parses "~OUTPUT,<id>,1,<level>" reports and, for ids 2 to 50, publishes the
 * level text, a 0–65535 bar value from CALCULATEBAR and an on flag at that index. In the other
 * direction, a change on a PRESETLEVELIN input is scaled by FGETROUNDED to a two-decimal
 * percentage and sent on TO_DEVICE as "#OUTPUT,<index>,1,<level>". Both paths use scratch fields
 * in _SplusNVRAM, and LogosSplusInitialize must build every signal and string before any handler
 * runs.
 */
using System;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;
using Crestron.SimplSharp;

namespace UserModule_LUTRON_CASETA_LIGHTS_AND_SHADES_MODULE_S__R01
{
public class UserModuleClass_LUTRON_CASETA_LIGHTS_AND_SHADES_MODULE_S__R01 : SplusObject
{
    static CCriticalSection g_criticalSection = new CCriticalSection();
    
/// <summary>
/// Each output array starts where the previous block ends: TO_DEVICE uses number 0, LEVELBAR 1–50
/// and LEVELTEXT 51–100. Inputs start at 0 for FROM_DEVICE and 1 for PRESETLEVELIN.
/// </summary>
const uint FROM_DEVICE__AnalogSerialInput__ = 0;
const uint PRESETLEVELIN__AnalogSerialInput__ = 1;
const uint TO_DEVICE__AnalogSerialOutput__ = 0;
const uint ISON__DigitalOutput__ = 0;
const uint LEVELBAR__AnalogSerialOutput__ = 1;
const uint LEVELTEXT__AnalogSerialOutput__ = 51;
Crestron.Logos.SplusObjects.BufferInput FROM_DEVICE;
InOutArray<AnalogInput> PRESETLEVELIN;
StringOutput TO_DEVICE;
InOutArray<DigitalOutput> ISON;
InOutArray<AnalogOutput> LEVELBAR;
InOutArray<StringOutput> LEVELTEXT;

/// <summary>
/// Scratch state for parsing and scaling. Each device message overwrites these fields, so they only
/// hold the values from the most recent line.
/// </summary>
[SplusStructAttribute(-1, true, false)]
public class SplusNVRAM : SplusStructureBase
{

    [SplusStructAttribute(0, false, true)]
    public ushort INTEGRATION_ID = 0;
    [SplusStructAttribute(1, false, true)]
    public ushort IWHOLE = 0;
    [SplusStructAttribute(2, false, true)]
    public ushort IDEC = 0;
    [SplusStructAttribute(3, false, true)]
    public ushort ITOTAL = 0;
    [SplusStructAttribute(4, false, true)]
    public ushort ILEVEL_BAR_TEMP = 0;
    [SplusStructAttribute(5, false, true)]
    public ushort ILEVEL_BAR = 0;
    [SplusStructAttribute(6, false, true)]
    public ushort BFLAG2 = 0;
    [SplusStructAttribute(7, false, true)]
    public ushort IBAR = 0;
    [SplusStructAttribute(8, false, true)]
    public CrestronString STEMPDEVICE;
    [SplusStructAttribute(9, false, true)]
    public CrestronString GARBAGE;
    [SplusStructAttribute(10, false, true)]
    public CrestronString SLEVEL;
    [SplusStructAttribute(11, false, true)]
    public CrestronString SWHOLE__DOLLAR__;
    
    
    public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
    
}

SplusNVRAM _SplusNVRAM = null;

/// <summary>
/// Wraps the event's boolean results as 1 or 0 so they can be used as integer values.
/// </summary>
public class __CEvent__ : CEvent
{
    public __CEvent__() {}
    public void Close() { base.Close(); }
    public int Reset() { return base.Reset() ? 1 : 0; }
    public int Set() { return base.Set() ? 1 : 0; }
    public int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
}
/// <summary>
/// Same 1/0 wrapping as above, applied to the mutex wait.
/// </summary>
public class __CMutex__ : CMutex
{
    public __CMutex__() {}
    public void Close() { base.Close(); }
    public void ReleaseMutex() { base.ReleaseMutex(); }
    public int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
}
 public int IsNull( object obj ){ return (obj == null) ? 1 : 0; }
/// <summary>
/// Computes V1*V2/V3 rounded half up. For example, V1=32768, V2=10000, V3=65535 gives a quotient of
/// 5000 with remainder 5000. That remainder is below 32767, so the result stays 5000.
/// </summary>
ushort FGETROUNDED (  SplusExecutionContext __context__, ushort V1 , ushort V2 , ushort V3 ) 
    { 
    uint TEST = 0;
    ushort RESULT = 0;
    
    
    __context__.SourceCodeLine = 160;
    RESULT = (ushort) ( Functions.MulDiv( (int)( V1 ) , (int)( V2 ) , (int)( V3 ) ) ) ; 
    __context__.SourceCodeLine = 161;
    // The product fits in uint. At most it is 65535*10000 = 655,350,000.
    TEST = (uint) ( (V1 * V2) ) ; 
    __context__.SourceCodeLine = 162;
    // If the remainder is at least half the divisor, the result is rounded up by one.
    if ( Functions.TestForTrue  ( Functions.BoolToInt ( Mod( TEST , (uint)V3 ) >= (V3 / 2) ) ) ) 
        {
        __context__.SourceCodeLine = 164;
        RESULT = (ushort) ( (RESULT + 1) ) ; 
        }
    
    __context__.SourceCodeLine = 166;
    return (ushort)( RESULT) ; 
    
    }
    
/// <summary>
/// Converts a level string such as "75.50" into hundredths of a percent, then scales it to 0–65535.
/// The result is also stored in ILEVEL_BAR.
/// </summary>
ushort CALCULATEBAR (  SplusExecutionContext __context__, CrestronString TEMP__DOLLAR__ ) 
    { 
    
    __context__.SourceCodeLine = 138;
    // Remove takes everything up to and including the dot, so SWHOLE$ gets "75." and TEMP$ is left
    // with "50".
    _SplusNVRAM.SWHOLE__DOLLAR__  .UpdateValue ( Functions.Remove ( ".", TEMP__DOLLAR__ )  ) ; 
    __context__.SourceCodeLine = 139;
    // Atoi reads the whole-number part (75), and multiplying by 100 gives 7500.
    _SplusNVRAM.IWHOLE = (ushort) ( (Functions.Atoi( _SplusNVRAM.SWHOLE__DOLLAR__ ) * 100) ) ; 
    __context__.SourceCodeLine = 140;
    _SplusNVRAM.IDEC = (ushort) ( Functions.Atoi( TEMP__DOLLAR__ ) ) ; 
    __context__.SourceCodeLine = 141;
    // For "75.50" the total is 7550, meaning 75.50%.
    _SplusNVRAM.ITOTAL = (ushort) ( (_SplusNVRAM.IWHOLE + _SplusNVRAM.IDEC) ) ; 
    __context__.SourceCodeLine = 142;
    // 7550*65535/10000 is about 49,478.9. A total of 10000 maps to exactly 65535.
    _SplusNVRAM.ILEVEL_BAR_TEMP = (ushort) ( Functions.MulDiv( (int)( _SplusNVRAM.ITOTAL ) , (int)( 65535 ) , (int)( 10000 ) ) ) ; 
    __context__.SourceCodeLine = 143;
    // Values strictly between the ends are raised by one. 0 and 65535 pass through unchanged, so
    // off and full stay exact.
    if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( Functions.TestForTrue ( Functions.BoolToInt (_SplusNVRAM.ILEVEL_BAR_TEMP > 0)) && Functions.TestForTrue ( Functions.BoolToInt (_SplusNVRAM.ILEVEL_BAR_TEMP < 65535)) )) ) ) 
        {
        __context__.SourceCodeLine = 145;
        _SplusNVRAM.ILEVEL_BAR = (ushort) ( (_SplusNVRAM.ILEVEL_BAR_TEMP + 1) ) ; 
        }
    
    else 
        {
        __context__.SourceCodeLine = 149;
        _SplusNVRAM.ILEVEL_BAR = (ushort) ( _SplusNVRAM.ILEVEL_BAR_TEMP ) ; 
        }
    
    __context__.SourceCodeLine = 152;
    return (ushort)( _SplusNVRAM.ILEVEL_BAR) ; 
    
    }
    
/// <summary>
/// Parses the line held in STEMPDEVICE and updates the three outputs for the reported id. Lines
/// that don't contain "~OUTPUT,", or whose id or action doesn't match, produce no output.
/// </summary>
void PROCESSDEVICEMSG (  SplusExecutionContext __context__ ) 
    { 
    
    __context__.SourceCodeLine = 174;
    if ( Functions.TestForTrue  ( ( Functions.Find( "~OUTPUT," , _SplusNVRAM.STEMPDEVICE ))  ) ) 
        {
        __context__.SourceCodeLine = 176;
        // After this removal STEMPDEVICE holds "<id>,1,<level>\r\n". Atoi then reads the leading
        // id.
        _SplusNVRAM.GARBAGE  .UpdateValue ( Functions.Remove ( "~OUTPUT," , _SplusNVRAM.STEMPDEVICE )  ) ; 
        __context__.SourceCodeLine = 177;
        _SplusNVRAM.INTEGRATION_ID = (ushort) ( Functions.Atoi( _SplusNVRAM.STEMPDEVICE ) ) ; 
        __context__.SourceCodeLine = 178;
        // Only ids 2 to 50 are handled. Index 1 of the output arrays is never written from device
        // reports.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( Functions.TestForTrue ( Functions.BoolToInt (_SplusNVRAM.INTEGRATION_ID > 1)) && Functions.TestForTrue ( Functions.BoolToInt (_SplusNVRAM.INTEGRATION_ID < 51)) ))  ) ) 
            {
            __context__.SourceCodeLine = 180;
            // Drops "<id>," so that the action number comes first.
            _SplusNVRAM.GARBAGE  .UpdateValue ( Functions.Remove ( ",", _SplusNVRAM.STEMPDEVICE )  ) ; 
            __context__.SourceCodeLine = 181;
            // Only action 1 reports are used; those carry the level.
            if ( Functions.TestForTrue  ( Functions.BoolToInt ( Functions.Atoi( _SplusNVRAM.STEMPDEVICE ) == 1)  ) ) 
                {
                __context__.SourceCodeLine = 183;
                // Drops "1," so that STEMPDEVICE now starts with the level text.
                _SplusNVRAM.GARBAGE  .UpdateValue ( Functions.Remove ( ",", _SplusNVRAM.STEMPDEVICE )  ) ; 
                __context__.SourceCodeLine = 184;
                // Find is 1-based. Taking one fewer character than the position of "\r" keeps the
                // level without its line ending, e.g. "75.50".
                _SplusNVRAM.SLEVEL  .UpdateValue ( Functions.Left ( _SplusNVRAM.STEMPDEVICE, (int)( (Functions.Find( "\r" , _SplusNVRAM.STEMPDEVICE ) - 1) ) )  ) ; 
                __context__.SourceCodeLine = 185;
                LEVELTEXT [ _SplusNVRAM.INTEGRATION_ID]  .UpdateValue ( _SplusNVRAM.SLEVEL  ) ; 
                __context__.SourceCodeLine = 186;
                _SplusNVRAM.IBAR = (ushort) ( CALCULATEBAR( __context__ , _SplusNVRAM.SLEVEL) ) ; 
                __context__.SourceCodeLine = 187;
                LEVELBAR[ _SplusNVRAM.INTEGRATION_ID ] .Value = (ushort) ( _SplusNVRAM.IBAR ) ; 
                __context__.SourceCodeLine = 188;
                // The on flag follows the bar value. Any level above 0 sets ISON high.
                if ( Functions.TestForTrue  ( ( Functions.BoolToInt (_SplusNVRAM.IBAR > 0))  ) ) 
                    {
                    __context__.SourceCodeLine = 190;
                    ISON[ _SplusNVRAM.INTEGRATION_ID ] .Value = (ushort) ( 1 ) ; 
                    }
                
                else 
                    {
                    __context__.SourceCodeLine = 194;
                    ISON[ _SplusNVRAM.INTEGRATION_ID ] .Value = (ushort) ( 0 ) ; 
                    }
                
                }
            
            }
        
        }
    
    
    }
    
/// <summary>
/// Runs when serial data arrives. It stays in an endless loop, handling one complete line per
/// iteration.
/// </summary>
object FROM_DEVICE_OnChange_0 ( Object __EventInfo__ )
{
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        
            __context__.SourceCodeLine = 204;
            while ( Functions.TestForTrue  ( (1)  ) ) 
                { 
                __context__.SourceCodeLine = 206;
                try 
                    { 
                    __context__.SourceCodeLine = 208;
                    // Gather waits until a "\n" is present in the buffer. It returns the text
                    // through that delimiter and removes it from FROM_DEVICE.
                    _SplusNVRAM.STEMPDEVICE  .UpdateValue ( Functions.Gather ( "\n", FROM_DEVICE )  ) ; 
                    __context__.SourceCodeLine = 209;
                    PROCESSDEVICEMSG (  __context__  ) ; 
                    } 
                
                catch ( Exception __ex__ ) 
                    {
                    // The error is reported and a message printed. The loop then goes on, so one
                    // bad line does not stop later lines from being processed.
                    new SimplPlusException( __ex__, this );
                    __context__.SourceCodeLine = 213;
                    Print( "Issue with Device message handling\r\n") ; 
                    } 
                
                __context__.SourceCodeLine = 204;
                } 
            
        
        
    }
    catch(Exception __ex__)
    {
        ObjectCatchHandler(__ex__);
    }
    finally
    {
        ObjectFinallyHandler( __SignalEventArg__ );
    }
    return this;
    
}

/// <summary>
/// Runs when any of the 50 preset inputs changes. It sends the new level for that index to the
/// device.
/// </summary>
object PRESETLEVELIN_OnChange_1 ( Object __EventInfo__ )
{
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        
            ushort IWHOLE_TEMP = 0;
            ushort IDEC_TEMP = 0;
            ushort ICHANGEDINDEX_TEMP = 0;
            
            
            __context__.SourceCodeLine = 238;
            // Gives the 1-based index of the input that changed. This index is used as the device
            // output id.
            ICHANGEDINDEX_TEMP = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__  ) ) ; 
            __context__.SourceCodeLine = 239;
            // Scales 0–65535 to 0–10000 hundredths of a percent and keeps the whole part. For
            // example, 65535 gives 10000, and 10000/100 = 100.
            IWHOLE_TEMP = (ushort) ( FGETROUNDED( __context__ , (ushort)( PRESETLEVELIN[ ICHANGEDINDEX_TEMP ] .UshortValue ), (ushort)( 10000 ), (ushort)( 65535 )) / 100 ) ; 
            __context__.SourceCodeLine = 240;
            // Takes the hundredths left over after the whole part. For 65535 this is 10000 -
            // 100*100 = 0.
            IDEC_TEMP = (ushort) ( (FGETROUNDED( __context__ , (ushort)( PRESETLEVELIN[ ICHANGEDINDEX_TEMP ] .UshortValue ), (ushort)( 10000 ), (ushort)( 65535 )) - (IWHOLE_TEMP * 100)) ) ; 
            __context__.SourceCodeLine = 241;
            // Values below 10 get a leading zero, so there are always two decimals. For example,
            // 32768 becomes "#OUTPUT,<index>,1,50.00\r\n".
            TO_DEVICE  .UpdateValue ( "#OUTPUT," + Functions.ItoA (  (int) ( ICHANGEDINDEX_TEMP ) ) + ",1," + Functions.ItoA (  (int) ( IWHOLE_TEMP ) ) + "." + ( ( IDEC_TEMP < 10 ) ? "0" : "" ) + Functions.ItoA (  (int) ( IDEC_TEMP ) ) + "\r\n"  ) ; 
            
        
        
    }
    catch(Exception __ex__)
    {
        ObjectCatchHandler(__ex__);
    }
    finally
    {
        ObjectFinallyHandler( __SignalEventArg__ );
    }
    return this;
    
}

/// <summary>
/// Startup: clears any buffered device text and sets all on flags low before any report is parsed.
/// </summary>
public override object FunctionMain (  object __obj__ ) 
    { 
    try
    {
        SplusExecutionContext __context__ = SplusFunctionMainStartCode();
        
        __context__.SourceCodeLine = 251;
        Functions.ClearBuffer ( FROM_DEVICE ) ; 
        __context__.SourceCodeLine = 252;
        Functions.SetArray( ISON , 0 ) ; 
        __context__.SourceCodeLine = 253;
        _SplusNVRAM.BFLAG2 = (ushort) ( 0 ) ; 
        
        
    }
    catch(Exception __ex__)
    {
        ObjectCatchHandler(__ex__);
        
    }
    finally
    {
        ObjectFinallyHandler();
        }
    return __obj__;
    }
    
/// <summary>
/// Creates the scratch strings, all signal arrays and the change handlers. NVRAM is assigned at the
/// end.
/// </summary>
public override void LogosSplusInitialize()
{
    SocketInfo __socketinfo__ = new SocketInfo( 1, this );
    InitialParametersClass.ResolveHostName = __socketinfo__.ResolveHostName;
    _SplusNVRAM = new SplusNVRAM( this );
    // STEMPDEVICE and GARBAGE hold up to 100 characters. SLEVEL and SWHOLE$ hold 10, which is
    // enough for a level such as "100.00".
    _SplusNVRAM.STEMPDEVICE  = new CrestronString( CrestronStringEncoding.eEncodingASCII, 100, this ); 
    _SplusNVRAM.GARBAGE  = new CrestronString( CrestronStringEncoding.eEncodingASCII, 100, this ); 
    _SplusNVRAM.SLEVEL  = new CrestronString( CrestronStringEncoding.eEncodingASCII, 10, this ); 
    _SplusNVRAM.SWHOLE__DOLLAR__  = new CrestronString( CrestronStringEncoding.eEncodingASCII, 10, this ); 
    // The arrays are used from index 1, so slot i+1 is bound to signal number base + i.
    ISON = new InOutArray<DigitalOutput>( 50, this );
    for( uint i = 0; i < 50; i++ )
    {
        ISON[i+1] = new DigitalOutput( ISON__DigitalOutput__ + i, this );
        m_DigitalOutputList.Add( ISON__DigitalOutput__ + i, ISON[i+1] );
    }
    
    PRESETLEVELIN = new InOutArray<AnalogInput>( 50, this );
    for( uint i = 0; i < 50; i++ )
    {
        PRESETLEVELIN[i+1] = new AnalogInput( PRESETLEVELIN__AnalogSerialInput__ + i, PRESETLEVELIN__AnalogSerialInput__, this );
        m_AnalogInputList.Add( PRESETLEVELIN__AnalogSerialInput__ + i, PRESETLEVELIN[i+1] );
    }
    
    LEVELBAR = new InOutArray<AnalogOutput>( 50, this );
    for( uint i = 0; i < 50; i++ )
    {
        LEVELBAR[i+1] = new AnalogOutput( LEVELBAR__AnalogSerialOutput__ + i, this );
        m_AnalogOutputList.Add( LEVELBAR__AnalogSerialOutput__ + i, LEVELBAR[i+1] );
    }
    
    TO_DEVICE = new StringOutput( TO_DEVICE__AnalogSerialOutput__, this );
    m_StringOutputList.Add( TO_DEVICE__AnalogSerialOutput__, TO_DEVICE );
    
    LEVELTEXT = new InOutArray<StringOutput>( 50, this );
    for( uint i = 0; i < 50; i++ )
    {
        LEVELTEXT[i+1] = new StringOutput( LEVELTEXT__AnalogSerialOutput__ + i, this );
        m_StringOutputList.Add( LEVELTEXT__AnalogSerialOutput__ + i, LEVELTEXT[i+1] );
    }
    
    // The device buffer holds up to 2000 characters of unparsed input.
    FROM_DEVICE = new Crestron.Logos.SplusObjects.BufferInput( FROM_DEVICE__AnalogSerialInput__, 2000, this );
    m_StringInputList.Add( FROM_DEVICE__AnalogSerialInput__, FROM_DEVICE );
    
    
    // One handler serves the whole device buffer. The preset handler is attached to each of the 50
    // inputs and tells them apart with GetLastModifiedArrayIndex.
    FROM_DEVICE.OnSerialChange.Add( new InputChangeHandlerWrapper( FROM_DEVICE_OnChange_0, true ) );
    for( uint i = 0; i < 50; i++ )
        PRESETLEVELIN[i+1].OnAnalogChange.Add( new InputChangeHandlerWrapper( PRESETLEVELIN_OnChange_1, false ) );
        
    _SplusNVRAM.PopulateCustomAttributeList( true );
    
    NVRAM = _SplusNVRAM;
    
}

public override void LogosSimplSharpInitialize()
{
    
    
}

public UserModuleClass_LUTRON_CASETA_LIGHTS_AND_SHADES_MODULE_S__R01 ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}




}
}
