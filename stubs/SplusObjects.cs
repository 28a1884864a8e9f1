// Stand-in for the control processor's S+ runtime (Crestron.Logos.SplusObjects): only the members that the module calls,
// and the few that a host (example/ and the tests) calls to drive its inputs and be told of its outputs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Crestron.Logos.SplusLibrary;

namespace Crestron.Logos.SplusObjects
{
/// <summary>
/// Models the runtime's signal objects so a host can drive the module and watch it. The host sets
/// an analog input with AnalogInput.Set or pushes serial text with BufferInput.Receive, and either
/// call raises the handler wrappers registered on that input. A wrapper made to run on its own
/// thread starts a background thread only when no earlier run of it is still going. An analog input
/// reports its position counted from 1 at firstJoin, and the buffer reports 0. Digital, analog and
/// string outputs each pass their value as text through OutputSignal.Report to
/// SplusObject.OutputChanged, with their kind and join. CrestronString and BufferInput drop any
/// text past their capacity.
/// </summary>
public enum CrestronStringEncoding
{
    eEncodingASCII
}

public class SplusExecutionContext
{
    public int SourceCodeLine;
}

public class SplusStructAttribute : Attribute
{
    public readonly int Order;

    public SplusStructAttribute( int order, bool isStructure, bool isVariable ) { Order = order; }
}

public class SplusStructureBase
{
    public readonly List<FieldInfo> Fields = new List<FieldInfo>();

    public SplusStructureBase( SplusObject owner ) {}

    /// <summary>
    /// Lists the fields marked with SplusStructAttribute, in their order.
    /// </summary>
    public void PopulateCustomAttributeList( bool includeFields )
    {
        Fields.AddRange( GetType().GetFields().Where( field => field.IsDefined( typeof( SplusStructAttribute ) ) )
            .OrderBy( field => field.GetCustomAttribute<SplusStructAttribute>().Order ) );
    }
}

public class CrestronString
{
    readonly int capacity;

    public CrestronString( CrestronStringEncoding encoding, int capacity, SplusObject owner ) { this.capacity = capacity; }

    public string Value { get; private set; } = "";

    public void UpdateValue( string value ) { Value = value.Substring( 0, Math.Min( value.Length, capacity ) ); }

    public static implicit operator string( CrestronString text ) { return text.Value; }
}

public class InOutArray<T>
{
    readonly T[] items;

    public InOutArray( int count, SplusObject owner ) { items = new T[count]; }

    public uint Count { get { return (uint)items.Length; } }

    public T this[uint index] { get { return items[index - 1]; } set { items[index - 1] = value; } }
}

public class SignalEventArgs : EventArgs
{
    public readonly uint ArrayIndex;

    public SignalEventArgs( uint arrayIndex ) { ArrayIndex = arrayIndex; }
}

public class InputChangeHandlerWrapper
{
    readonly Func<object, object> handler;
    readonly bool onOwnThread;
    int running;

    public InputChangeHandlerWrapper( Func<object, object> handler, bool onOwnThread )
    {
        this.handler = handler;
        this.onOwnThread = onOwnThread;
    }

    /// <summary>
    /// Runs the handler at once, or on a background thread of its own where no run of it is still going.
    /// </summary>
    internal void Raise( SignalEventArgs args )
    {
        if ( !onOwnThread )
            handler( args );
        else if ( Interlocked.Exchange( ref running, 1 ) == 0 )
            new Thread( () => { handler( args ); Volatile.Write( ref running, 0 ); } ) { IsBackground = true }.Start();
    }
}

public class AnalogInput
{
    readonly uint join;
    readonly uint firstJoin;

    public readonly List<InputChangeHandlerWrapper> OnAnalogChange = new List<InputChangeHandlerWrapper>();

    public AnalogInput( uint join, uint firstJoin, SplusObject owner )
    {
        this.join = join;
        this.firstJoin = firstJoin;
    }

    public ushort UshortValue { get; private set; }

    /// <summary>
    /// For the host: sets the value and raises the change.
    /// </summary>
    public void Set( ushort value )
    {
        UshortValue = value;
        foreach ( InputChangeHandlerWrapper wrapper in OnAnalogChange )
            wrapper.Raise( new SignalEventArgs( join - firstJoin + 1 ) );
    }
}

public class BufferInput
{
    readonly int capacity;
    string text = "";
    bool readerWaiting;

    public readonly List<InputChangeHandlerWrapper> OnSerialChange = new List<InputChangeHandlerWrapper>();

    public BufferInput( uint join, int capacity, SplusObject owner ) { this.capacity = capacity; }

    /// <summary>
    /// For the host: adds the text, as far as the buffer holds it, raises the change and returns once
    /// the reader waits in Gather for more, so every complete line in the buffer has been handled.
    /// </summary>
    public void Receive( string value )
    {
        lock ( this )
        {
            text += value.Substring( 0, Math.Min( value.Length, capacity - text.Length ) );
            readerWaiting = false;
            Monitor.PulseAll( this );
        }
        foreach ( InputChangeHandlerWrapper wrapper in OnSerialChange )
            wrapper.Raise( new SignalEventArgs( 0 ) );
        lock ( this )
            while ( !readerWaiting )
                Monitor.Wait( this );
    }

    internal string Gather( string delimiter )
    {
        lock ( this )
        {
            string taken;
            while ( ( taken = Functions.TakeThrough( delimiter, ref text ) ) == "" )
            {
                readerWaiting = true;
                Monitor.PulseAll( this );
                Monitor.Wait( this );
            }
            return taken;
        }
    }

    internal void Clear()
    {
        lock ( this )
            text = "";
    }
}

public abstract class OutputSignal
{
    readonly string kind;
    readonly uint join;
    readonly SplusObject owner;

    protected OutputSignal( string kind, uint join, SplusObject owner )
    {
        this.kind = kind;
        this.join = join;
        this.owner = owner;
    }

    protected void Report( string value ) { owner.ReportOutput( kind, join, value ); }
}

public class DigitalOutput : OutputSignal
{
    public DigitalOutput( uint join, SplusObject owner ) : base( "digital", join, owner ) {}

    public ushort Value { set { Report( value.ToString() ); } }
}

public class AnalogOutput : OutputSignal
{
    public AnalogOutput( uint join, SplusObject owner ) : base( "analog", join, owner ) {}

    public ushort Value { set { Report( value.ToString() ); } }
}

public class StringOutput : OutputSignal
{
    public StringOutput( uint join, SplusObject owner ) : base( "string", join, owner ) {}

    public void UpdateValue( string value ) { Report( value ); }
}

public class SocketInfo
{
    public SocketInfo( int count, SplusObject owner ) {}

    public string ResolveHostName( string hostName ) { return Dns.GetHostAddresses( hostName )[0].ToString(); }
}

public static class InitialParametersClass
{
    public static Func<string, string> ResolveHostName;
}

public class SimplPlusException : Exception
{
    public SimplPlusException( Exception inner, SplusObject owner ) : base( inner.Message, inner ) {}
}

public abstract class SplusObject
{
    public readonly Dictionary<uint, DigitalOutput> m_DigitalOutputList = new Dictionary<uint, DigitalOutput>();
    public readonly Dictionary<uint, AnalogOutput> m_AnalogOutputList = new Dictionary<uint, AnalogOutput>();
    public readonly Dictionary<uint, StringOutput> m_StringOutputList = new Dictionary<uint, StringOutput>();
    public readonly Dictionary<uint, AnalogInput> m_AnalogInputList = new Dictionary<uint, AnalogInput>();
    public readonly Dictionary<uint, BufferInput> m_StringInputList = new Dictionary<uint, BufferInput>();

    protected SplusStructureBase NVRAM;

    /// <summary>
    /// For the host: told of each output that the module sets, by its kind ("digital", "analog" or
    /// "string"), its join and its value.
    /// </summary>
    public event Action<string, uint, string> OutputChanged;

    protected SplusObject( string instanceName, string referenceId, CrestronStringEncoding encoding ) {}

    public abstract void LogosSplusInitialize();
    public abstract void LogosSimplSharpInitialize();
    public abstract object FunctionMain( object obj );

    internal void ReportOutput( string kind, uint join, string value ) { OutputChanged?.Invoke( kind, join, value ); }

    protected SplusExecutionContext SplusThreadStartCode( SignalEventArgs args ) { return new SplusExecutionContext(); }
    protected SplusExecutionContext SplusFunctionMainStartCode() { return new SplusExecutionContext(); }
    protected void ObjectCatchHandler( Exception ex ) { Print( ex.Message + "\r\n" ); }
    protected void ObjectFinallyHandler() {}
    protected void ObjectFinallyHandler( SignalEventArgs args ) {}
    protected void Print( string text ) { Console.Error.Write( text ); }
    protected uint Mod( uint a, uint b ) { return a % b; }
}
}
