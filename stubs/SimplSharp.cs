// Stand-in for the control processor's S+ runtime (Crestron.SimplSharp): only the members that the module calls.
using System.Threading;

namespace Crestron.SimplSharp
{
public class CCriticalSection
{
}

public class CEvent
{
    readonly ManualResetEvent handle = new ManualResetEvent( false );

    public void Close() { handle.Close(); }
    public bool Reset() { return handle.Reset(); }
    public bool Set() { return handle.Set(); }
    public bool Wait( int timeOutInMs ) { return handle.WaitOne( timeOutInMs ); }
}

public class CMutex
{
    readonly Mutex handle = new Mutex();

    public void Close() { handle.Close(); }
    public void ReleaseMutex() { handle.ReleaseMutex(); }
    public bool WaitForMutex() { return handle.WaitOne(); }
}
}
