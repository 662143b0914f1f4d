// Module1's members that the decompiled image lost, written from their callers. The start-up
// and teardown parts call KERNEL32 and the C runtime, so they only run on Windows.

internal partial class Module1
{
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool th ;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool to ;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool tf ;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool tk ;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int ti ;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void> * vq ;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void> * vu ;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static ulong vr ;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static uint __scrt_native_dllmain_reason ;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static __scrt_native_startup_state __scrt_current_native_startup_state ;

    internal static unsafe void aal ( msclr.co * self )
    {
        // The held recognizer is disposed before its handle is freed.
        ReplaceRecognizer(self,null);
        FreeRecognizerRoot(( ea * )self);
    }

    internal static unsafe void aah ( msclr.cn * self )
    {
        ReplaceDictionary(self,null);
        FreeDictionaryRoot(( dz * )self);
    }

    internal static unsafe void * adg ( ulong _Bytes )
    {
        // Large blocks are aligned to 32 bytes; the address that @new gave is kept in the slot
        // just before the aligned block.
        ulong block=_Bytes + 39;
        if((block <= _Bytes))
        {
            _invalid_parameter_noinfo_noreturn();
        }
        ulong raw=(ulong)@new(block);
        ulong * aligned=( ulong * )((raw + 39) & ~31ul);
        aligned[-1]=raw;
        return aligned;
    }

    /// <summary>
    /// Whether the module carries per-process initializers; this image has none.
    /// </summary>
    internal static bool ado ( )
    {
        return false;
    }

    /// <summary>
    /// Whether the module carries native initializers; this image has none.
    /// </summary>
    internal static bool adp ( )
    {
        return false;
    }

    internal static unsafe void aeg ( b.LanguageSupport * self )
    {
        isDefaultDomain=System.AppDomain.CurrentDomain.IsDefaultAppDomain();
        if((isDefaultDomain))
        {
            InitializeDefaultDomain(self);
            _initatexit_m();
        }
        SetErrorMessage(( hq * )self,"The C++ module failed to load during appdomain initialization.\n");
        _initatexit_app_domain();
        InitializeUninitializer(self);
        initializedFlag=1;
    }

    internal static unsafe void ads ( )
    {
        // There is one domain here, so the callback runs in place.
        if((NeedsInitialization()))
        {
            DefaultDomainCallback(null);
        }
    }

    internal static unsafe void aej ( )
    {
        RunDefaultDomainExit(null);
    }

    internal static unsafe void aew ( object value )
    {
        lockObjectHandle=System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(value)).ToPointer();
    }

    internal static unsafe object aex ( )
    {
        if((lockObjectHandle == null))
        {
            return null;
        }
        return System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(lockObjectHandle)).Target;
    }

    internal static unsafe void aey ( )
    {
        if((lockObjectHandle != null))
        {
            System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(lockObjectHandle)).Free();
            lockObjectHandle=null;
        }
    }

    internal static unsafe void _app_exit_callback ( )
    {
        RunExitList(ref __onexitbegin_app_domain,ref __onexitend_app_domain);
    }

    internal static unsafe void _exit_callback ( )
    {
        RunExitList(ref vq,ref vu);
    }

    /// <summary>
    /// Calls the entries of an atexit list, the last registered first, then frees the list and
    /// drops the lock reference that its set-up took.
    /// </summary>
    private static unsafe void RunExitList ( ref delegate*<void> * begin , ref delegate*<void> * end )
    {
        if((begin == null))
        {
            return;
        }
        delegate*<void> * first=( delegate*<void> * )DecodePointer(begin);
        delegate*<void> * last=( delegate*<void> * )DecodePointer(end);
        while((--last >= first))
        {
            if((*last != null))
            {
                (*last)();
            }
        }
        System.Runtime.InteropServices.Marshal.FreeHGlobal((System.IntPtr)first);
        begin=null;
        end=null;
        ReleaseLock();
    }

    [System.Runtime.ConstrainedExecution.ReliabilityContract( System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    internal static unsafe void __ehvec_dtor ( void * ptr , ulong size , ulong count , delegate*<void*,void> destructor )
    {
        byte * element=( byte * )ptr + size * count;
        while((count-- > 0))
        {
            element-=size;
            destructor(element);
        }
    }
}
