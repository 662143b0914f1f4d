// module.cs

using System.Threading;
internal partial class Module1
{
    /// <summary>
    /// EncodePointer and DecodePointer are the Windows pointer-encoding pair: a value passed
    /// through EncodePointer has to go back through DecodePointer before it can be used as an
    /// address. _initatexit_m and _initatexit_app_domain store their freshly allocated exit-list
    /// blocks in this encoded form.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll")]
    [System.Runtime.ConstrainedExecution.ReliabilityContract( System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Security.SecurityCritical]
    public static extern unsafe void * DecodePointer ( void * _Ptr ) ;

    [System.Runtime.InteropServices.DllImport("KERNEL32.dll")]
    [System.Runtime.ConstrainedExecution.ReliabilityContract( System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void * EncodePointer ( void * _Ptr ) ;

    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo_noreturn ( ) ;

    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WideCharToMultiByte ( uint p0 , uint p1 , char * p2 , int p3 , sbyte * p4 , int p5 , sbyte * p6 , int * p7 ) ;

    [System.Runtime.InteropServices.DllImport("VCRUNTIME140.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException ( void * p0 , _s__ThrowInfo * p1 ) ;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void * AllocateArray ( ulong p0 ) ;

    [System.Runtime.InteropServices.DllImport("MSVCP140.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrDestroy ( void * p0 ) ;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete ( void * p0 , ulong p1 ) ;

    [System.Runtime.InteropServices.DllImport("VCRUNTIME140.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy ( __std_exception_data * p0 , __std_exception_data * p1 ) ;

    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReportNativeError ( sbyte * p0 ) ;

    [System.Runtime.InteropServices.DllImport("MSVCP140.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrCopy ( void * p0 , void * p1 ) ;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void * @new ( ulong p0 ) ;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteArray ( void * p0 , ulong p1 ) ;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteArray ( void * p0 ) ;

    [System.Runtime.InteropServices.DllImport("VCRUNTIME140.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy ( __std_exception_data * p0 ) ;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void * _getFiberPtrId ( ) ;

    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit ( ) ;

    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep ( uint p0 ) ;

    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void abort ( ) ;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie ( ) ;

    [System.Runtime.InteropServices.DllImport("VCRUNTIME140.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter ( _EXCEPTION_POINTERS * p0 ) ;

    [System.Runtime.InteropServices.DllImport("VCRUNTIME140.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void * * __current_exception_context ( ) ;

    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void terminate ( ) ;

    [System.Runtime.InteropServices.DllImport("VCRUNTIME140.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void * * __current_exception ( ) ;

    /// <summary>
    /// DomainUnload sets this to 1 with Interlocked.Exchange and acts only if the previous value
    /// was 0. Its teardown body therefore runs once, even when several unload notifications arrive.
    /// ResetUninitializedFlag puts it back to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int uninitializedFlag ;
    /// <summary>
    /// Each of the four progress fields is returned to b.Progress.NotStarted by its own Reset
    /// method (ResetProgressA through ResetProgressD).
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static b.Progress progressA ;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static b.Progress progressB ;
    /// <summary>
    /// DomainUnload does nothing while this is 0, so teardown is skipped unless something has set
    /// it nonzero. ResetInitializedFlag clears it.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int initializedFlag ;
    /// <summary>
    /// ResetDefaultDomainFlag sets this to false.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool isDefaultDomain ;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static b.Progress progressC ;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static b.Progress progressD ;
    /// <summary>
    /// After _initatexit_app_domain, this holds the same encoded pointer as
    /// __onexitbegin_app_domain. Begin and end being equal means the list holds no entries yet.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void> * __onexitend_app_domain ;
    /// <summary>
    /// Holds the raw value of a GCHandle, with null meaning no handle. GetLockHandle turns a
    /// non-null value back into a GCHandle through GCHandle.FromIntPtr. SetLockObject clears it
    /// before calling aew.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe void * lockObjectHandle ;
    /// <summary>
    /// Counts AddLockReference calls since the last lock object was created. AddLockReference
    /// resets it to 0 whenever it creates a new lock object. ReleaseLockReference calls aey when
    /// the count drops to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int lockRefCount ;
    /// <summary>
    /// Capacity of the app-domain exit list in entries. _initatexit_app_domain sets it to 32, which
    /// matches its 256-byte block at 8 bytes per function pointer: 32 × 8 = 256.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain ;
    /// <summary>
    /// Start of the 256-byte unmanaged block that _initatexit_app_domain obtains from
    /// Marshal.AllocHGlobal. It is stored already passed through EncodePointer, so it must be
    /// decoded before it is dereferenced.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void> * __onexitbegin_app_domain ;
    /// <summary>
    /// Placement form: no memory is allocated, and the caller's _Where address is returned
    /// unchanged. The size and tag arguments are not read; the tag only selects this overload.
    /// </summary>
    internal static unsafe void * @new ( ulong size , void * _Where , j.__clr_placement_new_t tag )
    {
        return _Where ;
    }
    
    internal static unsafe void * @new ( ulong _Size , void * _Where )
    {
        return _Where ;
    }
    
    /// <summary>
    /// Returns long.MaxValue (9223372036854775807), the same number MaxStringSize returns as an
    /// unsigned value.
    /// </summary>
    internal static long GetMaxValue ( )
    {
        return long.MaxValue ;
    }
    
    /// <summary>
    /// Passes the exception_ptr's own address to the runtime's __ExceptionPtrDestroy. The storage
    /// itself is not freed here; only what the runtime holds for it is released.
    /// </summary>
    internal static unsafe void DestroyExceptionPtr ( std.exception_ptr * self )
    {
        __ExceptionPtrDestroy(( void * )self);
    }
    
    internal static unsafe void * NewBytes ( ulong _Bytes )
    {
        return @new(_Bytes);
    }
    
    /// <summary>
    /// OrphanAll, SwapProxyAndIterators, AllocProxy and ReleaseFakeProxy have empty bodies, so
    /// calling them changes no state.
    /// </summary>
    internal static unsafe void OrphanAll ( std._Container_base0 * self )
    {
    }
    
    internal static unsafe void SwapProxyAndIterators ( std._Container_base0 * self , std._Container_base0 * other )
    {
    }
    
    internal static unsafe void AllocProxy ( std._Container_base0 * self , std._Fake_allocator * allocator )
    {
    }
    
    /// <summary>
    /// Copies only the first 8 bytes of _Right into self and returns self so calls can be chained.
    /// Anything in the structure beyond that first word is left as it was.
    /// </summary>
    internal static unsafe std._Iterator_base12 * AssignIteratorBase ( std._Iterator_base12 * self , std._Iterator_base12 * _Right )
    {
        *(long*)self=*(long*)_Right;
        return self;
    }
    
    /// <summary>
    /// Returns self without writing to it; the allocator and container arguments are ignored.
    /// </summary>
    internal static unsafe std._Fake_proxy_ptr_impl * ConstructFakeProxy ( std._Fake_proxy_ptr_impl * self , std._Fake_allocator * allocator , std._Container_base0 * container )
    {
        return self;
    }
    
    internal static unsafe void ReleaseFakeProxy ( std._Fake_proxy_ptr_impl * self )
    {
    }
    
    /// <summary>
    /// Reads the manager's first word as a GCHandle to a Dictionary&lt;long,
    /// CancellationTokenSource&gt; and looks the id up. It returns the stored source when the id is
    /// present and null when it is absent, so callers must check for null. Example: with only id 7
    /// stored, id 7 returns that source and id 8 returns null.
    /// </summary>
    internal static unsafe System.Threading.CancellationTokenSource GetCancellationTokenSource ( CancellationTokenSourceManager * self , long cancellationTokenId )
    {
        System.Threading.CancellationTokenSource t = null;
        if(GetDictionaryFromRoot(( dz * )self).ContainsKey(cancellationTokenId) )
        {
            t=new System.Threading.CancellationTokenSource();
            if(GetDictionaryFromRoot(( dz * )self).TryGetValue(cancellationTokenId,out t) )
            {
                return t;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Cancels the source for the id only when the dictionary contains it; an unknown id does
    /// nothing. Because the lookup happens again inside GetCancellationTokenSource, the entry must
    /// not be removed concurrently between the two lookups.
    /// </summary>
    internal static unsafe void CancelToken ( CancellationTokenSourceManager * self , long cancellationTokenId )
    {
        if(GetDictionaryFromRoot(( dz * )self).ContainsKey(cancellationTokenId) )
        {
            // CancellationTokenSource.Cancel runs registered callbacks synchronously on this
            // thread and throws ObjectDisposedException if the source was already disposed.
            // Calling it again on an already-cancelled source has no further effect.
            GetCancellationTokenSource(self,cancellationTokenId).Cancel();
        }
    }
    
    /// <summary>
    /// Drops the entry only if the id is present; an unknown id does nothing. The
    /// CancellationTokenSource is neither cancelled nor disposed here, so tokens handed out earlier
    /// stay live.
    /// </summary>
    internal static unsafe void RemoveCancellationTokenSource ( CancellationTokenSourceManager * self , long cancellationTokenId )
    {
        if(GetDictionaryFromRoot(( dz * )self).ContainsKey(cancellationTokenId) )
        {
            GetDictionaryFromRoot(( dz * )self).Remove(cancellationTokenId);
        }
    }
    
    /// <summary>
    /// Only tests for the key; a key mapped to a null source still counts as present.
    /// </summary>
    internal static unsafe bool ContainsCancellationToken ( CancellationTokenSourceManager * self , long cancellationTokenId )
    {
        return GetDictionaryFromRoot(( dz * )self).ContainsKey(cancellationTokenId);
    }
    
    /// <summary>
    /// Allocates a normal GCHandle with a null target and stores its raw value in the wrapper's
    /// first 8 bytes. The wrapper then holds only that handle; a recognizer is attached later by
    /// changing the handle's target, not by allocating another handle.
    /// </summary>
    internal static unsafe InternalSpeechRecognizerWrapper * ConstructInternalWrapper ( InternalSpeechRecognizerWrapper * self )
    {
        System.IntPtr h=(System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)self=(long)h.ToPointer();
        return self;
    }
    
    /// <summary>
    /// Two indirections are involved: the wrapper's first word is the address of a structure whose
    /// own first word is the recognizer's GCHandle. Wait blocks the calling thread until the task
    /// completes and rethrows a fault wrapped in an AggregateException.
    /// </summary>
    internal static unsafe void StopContinuousRecognition ( SpeechRecognizerWrapper * self )
    {
        GetRecognizerFromRoot(( ea * )*(long*)self).StopContinuousRecognition().Wait () ;
    }
    
    /// <summary>
    /// Copies exactly bufferSize bytes from native memory into a new managed array before handing
    /// it to the recognizer. The native buffer can be reused once this returns, because Wait blocks
    /// until SendAudio's task finishes. A negative bufferSize makes the array allocation throw.
    /// </summary>
    internal static unsafe void SendAudio ( SpeechRecognizerWrapper * self , sbyte * buffer , int bufferSize )
    {
        byte[] buf=new byte[bufferSize];
        System.Runtime.InteropServices.Marshal.Copy((System.IntPtr)buffer,buf,0,bufferSize);
        GetRecognizerFromRoot(( ea * )*(long*)self).SendAudio(buf).Wait();
    }
    
    /// <summary>
    /// Runs aal on the wrapper, then frees its 8-byte storage only when bit 0 of flags is set.
    /// Example: flags 1 destroys and frees; flags 0 destroys only. The pointer is returned in both
    /// cases, but after a free it must not be dereferenced.
    /// </summary>
    internal static unsafe void * DeleteInternalWrapper ( InternalSpeechRecognizerWrapper * self , uint flags )
    {
        aal(( msclr.co * )self);
        if((flags & 1) != 0)
        {
            delete(( void * )self,8);
        }
        return ( void * )self;
    }
    
    /// <summary>
    /// Same scheme as DeleteInternalWrapper, but it uses aah and frees 16 bytes when bit 0 of flags
    /// is set.
    /// </summary>
    internal static unsafe void * DeleteTokenSourceManager ( CancellationTokenSourceManager * self , uint flags )
    {
        aah(( msclr.cn * )self);
        if((flags & 1) != 0)
        {
            delete(( void * )self,16);
        }
        return ( void * )self;
    }
    
    /// <summary>
    /// Runs the same aal step as DeleteInternalWrapper but never frees the wrapper's memory, for
    /// wrappers whose storage is owned elsewhere. DestroyTokenSourceManager does the same with aah.
    /// </summary>
    internal static unsafe void DestroyInternalWrapper ( InternalSpeechRecognizerWrapper * self )
    {
        aal(( msclr.co * )self);
    }
    
    internal static unsafe void DestroyTokenSourceManager ( CancellationTokenSourceManager * self )
    {
        aah(( msclr.cn * )self);
    }
    
    /// <summary>
    /// Reaches the recognizer through the same double indirection as StopContinuousRecognition and
    /// returns its state synchronously.
    /// </summary>
    internal static unsafe Belrinor.Hub.Speech.STT.Client.Model.ConnectionState GetConnectionState ( SpeechRecognizerWrapper * self )
    {
        return GetRecognizerFromRoot(( ea * )*(long*)self).GetConnectionState();
    }
    
    /// <summary>
    /// The dictionary is read through the holder's first word, which must already hold a valid
    /// GCHandle; a zero word makes the GCHandle conversion throw.
    /// </summary>
    internal static unsafe System.Collections.Generic.Dictionary<long , System.Threading.CancellationTokenSource> GetDictionary ( msclr.cn * self )
    {
        return GetDictionaryFromRoot(( dz * )self);
    }
    
    /// <summary>
    /// Assignment goes through ReplaceDictionary, so assigning the object already held is a no-op.
    /// Any other value replaces the handle's target without allocating a new handle.
    /// </summary>
    internal static unsafe msclr.cn * AssignDictionary ( msclr.cn * self , System.Collections.Generic.Dictionary<long , System.Threading.CancellationTokenSource> _right )
    {
        ReplaceDictionary(self,_right);
        return self;
    }
    
    /// <summary>
    /// Allocates a new GCHandle for _ptr, which may be null, and overwrites the first word. Any
    /// handle stored there before is not freed, so this belongs only on uninitialised storage.
    /// </summary>
    internal static unsafe msclr.cn * ConstructDictionaryRoot ( msclr.cn * self , System.Collections.Generic.Dictionary<long , System.Threading.CancellationTokenSource> _ptr )
    {
        System.IntPtr h=(System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(_ptr);
        *(long*)self=(long)h.ToPointer();
        return self;
    }
    
    /// <summary>
    /// Same first-word GCHandle lookup as GetDictionary, here returning the held SpeechRecognizer.
    /// </summary>
    internal static unsafe Belrinor.Hub.Speech.STT.SpeechRecognizer GetRecognizer ( msclr.co * self )
    {
        return GetRecognizerFromRoot(( ea * )self);
    }
    
    /// <summary>
    /// Goes through ReplaceRecognizer, so a different previous recognizer is disposed before the
    /// new one is stored.
    /// </summary>
    internal static unsafe msclr.co * AssignRecognizer ( msclr.co * self , Belrinor.Hub.Speech.STT.SpeechRecognizer _right )
    {
        ReplaceRecognizer(self,_right);
        return self;
    }
    
    /// <summary>
    /// Like ConstructDictionaryRoot: one new handle per call, and the old first-word value is
    /// overwritten without being freed.
    /// </summary>
    internal static unsafe msclr.co * ConstructRecognizerRoot ( msclr.co * self , Belrinor.Hub.Speech.STT.SpeechRecognizer _ptr )
    {
        System.IntPtr h=(System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(_ptr);
        *(long*)self=(long)h.ToPointer();
        return self;
    }
    
    /// <summary>
    /// Hands the buffer pointer to the caller and zeroes the holder's field, so the holder no
    /// longer refers to it. Example: a field holding buffer P returns P and leaves 0 behind.
    /// </summary>
    internal static unsafe sbyte * ReleaseBuffer ( msclr.interop.details.cp * self )
    {
        sbyte * tmp=(sbyte*)*(long*)self;
        *(long*)self=0;
        return tmp;
    }
    
    /// <summary>
    /// Returns the stored pointer without changing ownership; the holder still refers to the
    /// buffer.
    /// </summary>
    internal static unsafe sbyte * GetBuffer ( msclr.interop.details.cp * self )
    {
        return (sbyte*)*(long*)self;
    }
    
    /// <summary>
    /// Passes the stored pointer to the array delete, but the field is not zeroed afterwards. The
    /// holder must not be used to reach the buffer again after this call.
    /// </summary>
    internal static unsafe void FreeBuffer ( msclr.interop.details.cp * self )
    {
        DeleteArray((void*)*(long*)self);
    }
    
    /// <summary>
    /// Stores the result of AllocateArray(_size) in the first word. Whatever pointer was there is
    /// overwritten, so the holder must not already own a buffer.
    /// </summary>
    internal static unsafe msclr.interop.details.cp * AllocateBuffer ( msclr.interop.details.cp * self , ulong _size )
    {
        *(long*)self=(long)AllocateArray(_size);
        return self;
    }
    
    internal static unsafe void DestroyStringHolder ( std.dt * self )
    {
    }
    
    internal static unsafe void DestroyStringValue ( std.dx * self )
    {
    }
    
    [System.Security.SecuritySafeCritical]
    internal static unsafe System.Collections.Generic.Dictionary<long , System.Threading.CancellationTokenSource> GetDictionaryFromRoot ( dz * self )
    {
        // The first 8 bytes are a raw GCHandle value. Converting a zero value throws
        // InvalidOperationException, and the cast below throws InvalidCastException if the handle
        // targets anything other than this dictionary type.
        System.IntPtr h=new System.IntPtr(*(long*)self);
        System.Runtime.InteropServices.GCHandle gc=(System.Runtime.InteropServices.GCHandle)h;
        return ( System.Collections.Generic.Dictionary<long , System.Threading.CancellationTokenSource> )gc.Target;
    }
    
    /// <summary>
    /// Frees the handle and then writes 0 into the first word. A later Get on the same storage
    /// throws instead of reaching a freed handle. A second Free would also meet the zero word and
    /// throw.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeDictionaryRoot ( dz * self )
    {
        System.IntPtr h=new System.IntPtr(*(long*)self);
        System.Runtime.InteropServices.GCHandle gc=(System.Runtime.InteropServices.GCHandle)h;
        gc.Free();
        *(long*)self=0;
    }
    
    /// <summary>
    /// Same as ConstructDictionaryRoot: one new handle per call, stored over the first word.
    /// </summary>
    internal static unsafe dz * AllocDictionaryRoot ( dz * self , System.Collections.Generic.Dictionary<long , System.Threading.CancellationTokenSource> t )
    {
        System.IntPtr h=(System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(t);
        *(long*)self=(long)h.ToPointer();
        return self;
    }
    
    /// <summary>
    /// True exactly when the handle's target is non-null. The handle itself must exist, since a
    /// zero word throws before the null test is reached.
    /// </summary>
    internal static unsafe bool HasDictionary ( msclr.cn * self )
    {
        int tmp0;
        if((GetDictionaryFromRoot(( dz * )self) == null))
        {
            tmp0=0;
        }
        else
        {
            tmp0=1;
        }
        return (tmp0 != 0);
    }
    
    /// <summary>
    /// Identical to AssignDictionary: both delegate to ReplaceDictionary and return self.
    /// </summary>
    internal static unsafe msclr.cn * ResetDictionary ( msclr.cn * self , System.Collections.Generic.Dictionary<long , System.Threading.CancellationTokenSource> _right )
    {
        ReplaceDictionary(self,_right);
        return self;
    }
    
    /// <summary>
    /// The recognizer counterpart of GetDictionaryFromRoot, with the same zero-handle and
    /// wrong-type failures.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe Belrinor.Hub.Speech.STT.SpeechRecognizer GetRecognizerFromRoot ( ea * self )
    {
        System.IntPtr h=new System.IntPtr(*(long*)self);
        System.Runtime.InteropServices.GCHandle gc=(System.Runtime.InteropServices.GCHandle)h;
        return ( Belrinor.Hub.Speech.STT.SpeechRecognizer )gc.Target;
    }
    
    /// <summary>
    /// Frees the recognizer handle and zeroes the first word, as FreeDictionaryRoot does. The
    /// recognizer object is not disposed here.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeRecognizerRoot ( ea * self )
    {
        System.IntPtr h=new System.IntPtr(*(long*)self);
        System.Runtime.InteropServices.GCHandle gc=(System.Runtime.InteropServices.GCHandle)h;
        gc.Free();
        *(long*)self=0;
    }
    
    /// <summary>
    /// Allocates one new handle targeting t and overwrites the first word without freeing any
    /// previous handle.
    /// </summary>
    internal static unsafe ea * AllocRecognizerRoot ( ea * self , Belrinor.Hub.Speech.STT.SpeechRecognizer t )
    {
        System.IntPtr h=(System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(t);
        *(long*)self=(long)h.ToPointer();
        return self;
    }
    
    /// <summary>
    /// True when the recognizer handle's target is non-null; a missing handle throws before the
    /// test.
    /// </summary>
    internal static unsafe bool HasRecognizer ( msclr.co * self )
    {
        int tmp1;
        if((GetRecognizerFromRoot(( ea * )self) == null))
        {
            tmp1=0;
        }
        else
        {
            tmp1=1;
        }
        return (tmp1 != 0);
    }
    
    /// <summary>
    /// Same as AssignRecognizer.
    /// </summary>
    internal static unsafe msclr.co * ResetRecognizer ( msclr.co * self , Belrinor.Hub.Speech.STT.SpeechRecognizer _right )
    {
        ReplaceRecognizer(self,_right);
        return self;
    }
    
    /// <summary>
    /// Returns the container address itself reinterpreted as the allocator, so the allocator
    /// occupies the container's starting address. GetAllocatorConst does the same.
    /// </summary>
    internal static unsafe std.ed * GetAllocator ( std.cc * self )
    {
        return ( std.ed * )self;
    }
    
    internal static unsafe std.ed * GetAllocatorConst ( std.cc * self )
    {
        return ( std.ed * )self;
    }
    
    internal static unsafe void DestroyStringBuffer ( std.dx._Bxty * self )
    {
    }
    
    /// <summary>
    /// Neither copy nor assignment touches memory; the allocator has no state to transfer.
    /// </summary>
    internal static unsafe std.ed * CopyAllocator ( std.ed * self , std.ed * _Al )
    {
        return self;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.ed * AssignAllocator ( std.ed * self , std.ed * other )
    {
        return self;
    }
    
    /// <summary>
    /// Does nothing when the new dictionary is the one already held. Otherwise it disposes the old
    /// target if it implements IDisposable, then retargets the existing handle. No handle is
    /// allocated or freed, so the handle value stored in the holder stays the same.
    /// </summary>
    internal static unsafe void ReplaceDictionary ( msclr.cn * self , System.Collections.Generic.Dictionary<long , System.Threading.CancellationTokenSource> _new_ptr )
    {
        if((GetDictionaryFromRoot(( dz * )self) != _new_ptr))
        {
            int tmp2;
            if((GetDictionaryFromRoot(( dz * )self) == null))
            {
                tmp2=0;
            }
            else
            {
                tmp2=1;
            }
            if((tmp2 != 0))
            {
                // Dictionary<long, CancellationTokenSource> does not implement IDisposable, so
                // this cast yields null and the old dictionary is only released from the handle.
                // The sources it contained are not disposed.
                System.IDisposable disp=GetDictionaryFromRoot(( dz * )self) as System.IDisposable;
                if((disp != null))
                {
                    disp.Dispose();
                }
            }
            // The retarget happens after any dispose, so the handle never points at an object that
            // is about to be disposed.
            SetDictionaryInRoot(( dz * )self,_new_ptr);
        }
    }
    
    /// <summary>
    /// Same steps as ReplaceDictionary. A different, non-null previous recognizer is disposed
    /// before the handle is retargeted, so nothing may keep using the old recognizer afterwards.
    /// Passing the same instance leaves it undisposed and in place.
    /// </summary>
    internal static unsafe void ReplaceRecognizer ( msclr.co * self , Belrinor.Hub.Speech.STT.SpeechRecognizer _new_ptr )
    {
        if((GetRecognizerFromRoot(( ea * )self) != _new_ptr))
        {
            int tmp3;
            if((GetRecognizerFromRoot(( ea * )self) == null))
            {
                tmp3=0;
            }
            else
            {
                tmp3=1;
            }
            if((tmp3 != 0))
            {
                Belrinor.Hub.Speech.STT.SpeechRecognizer disp=GetRecognizerFromRoot(( ea * )self);
                if((disp != null))
                {
                    ((System.IDisposable)disp).Dispose();
                }
            }
            // Reuses the existing handle; the value in the holder's first word does not change.
            SetRecognizerInRoot(( ea * )self,_new_ptr);
        }
    }
    
    /// <summary>
    /// Returns the pair's own address as the allocator, as GetAllocator does.
    /// </summary>
    internal static unsafe std.ed * GetPairAllocator ( std.dt * self )
    {
        return ( std.ed * )self;
    }
    
    internal static unsafe std.ed * GetPairAllocatorConst ( std.dt * self )
    {
        return ( std.ed * )self;
    }
    
    internal static unsafe void SwapProxy ( std.cc * self , std.cc * _Right )
    {
    }
    
    internal static unsafe void ResetStringValue ( std.dx * self )
    {
    }
    
    /// <summary>
    /// Copies a single byte from _Right to _Left; both pointers must be valid.
    /// </summary>
    internal static unsafe void AssignChar ( sbyte * _Left , sbyte * _Right )
    {
        *_Left=*_Right;
    }
    
    /// <summary>
    /// Changes the target of the handle already stored in the first word; no handle is allocated.
    /// The stored handle must exist, since a zero word throws.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe dz * SetDictionaryInRoot ( dz * self , System.Collections.Generic.Dictionary<long , System.Threading.CancellationTokenSource> t )
    {
        System.IntPtr h=new System.IntPtr(*(long*)self);
        System.Runtime.InteropServices.GCHandle gc=(System.Runtime.InteropServices.GCHandle)h;
        gc.Target=t;
        return self;
    }
    
    /// <summary>
    /// The recognizer counterpart of SetDictionaryInRoot, with the same precondition that a handle
    /// already exists.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ea * SetRecognizerInRoot ( ea * self , Belrinor.Hub.Speech.STT.SpeechRecognizer t )
    {
        System.IntPtr h=new System.IntPtr(*(long*)self);
        System.Runtime.InteropServices.GCHandle gc=(System.Runtime.InteropServices.GCHandle)h;
        gc.Target=t;
        return self;
    }
    
    /// <summary>
    /// Returns the pointer to the larger value, and _Left on a tie. Example: *_Left = 5 and *_Right
    /// = 5 returns _Left; 3 and 9 returns _Right.
    /// </summary>
    internal static unsafe ulong * MaxOf ( ulong * _Left , ulong * _Right )
    {
        ulong * tmp4;
        if((*_Left)>=(*_Right))
        {
            tmp4=_Left;
        }
        else
        {
            tmp4=_Right;
        }
        return tmp4;
    }
    
    /// <summary>
    /// Reads the char pointer stored at _from_object. A null pointer gives a null string; otherwise
    /// characters are copied up to the first NUL. Example: a pointer to "ab\0" gives "ab".
    /// </summary>
    internal static unsafe string ConvertToString ( char * * _from_object )
    {
        char * s1=*_from_object;
        string tmp5;
        if((s1 == null))
        {
            tmp5=null;
        }
        else
        {
            tmp5=new string(s1);
        }
        return tmp5;
    }
    
    /// <summary>
    /// Returns the pointer to the smaller value, and _Left on a tie because the test is *_Right
    /// &gt;= *_Left. Example: 4 and 4 returns _Left; 9 and 3 returns _Right.
    /// </summary>
    internal static unsafe ulong * MinOf ( ulong * _Left , ulong * _Right )
    {
        ulong * tmp6;
        if((*_Right)>=(*_Left))
        {
            tmp6=_Left;
        }
        else
        {
            tmp6=_Right;
        }
        return tmp6;
    }
    
    /// <summary>
    /// ForwardAllocator, ForwardAllocatorRef, MoveCharPointer, UnfancyPointer and the AddressOf
    /// methods all return their argument unchanged.
    /// </summary>
    internal static unsafe std.ed * ForwardAllocator ( std.ed * _Arg )
    {
        return _Arg;
    }
    
    internal static unsafe void DestroyCharPointer ( sbyte * * _Obj )
    {
    }
    
    /// <summary>
    /// Copies the 8-byte pointer value from s2 into _Obj. The characters it points to are not
    /// copied, so both then refer to the same buffer.
    /// </summary>
    internal static unsafe void ConstructCharPointer ( sbyte * * _Obj , sbyte * * s2 )
    {
        *(long*)_Obj=*(long*)s2;
    }
    
    internal static unsafe sbyte * UnfancyPointer ( sbyte * _Ptr )
    {
        return _Ptr;
    }
    
    internal static unsafe std.dx * AddressOfStringValue ( std.dx * _Val )
    {
        return _Val;
    }
    
    internal static unsafe std.dx * AddressOfStringValueConst ( std.dx * _Val )
    {
        return _Val;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.ec * AssignStringAllocator ( std.ec * self , std.ec * other )
    {
        return self;
    }
    
    /// <summary>
    /// Reports long.MaxValue as the largest size, half of MaxAllocatorSize's ulong.MaxValue.
    /// </summary>
    internal static unsafe ulong MaxStringSize ( std.cc * self )
    {
        return 9223372036854775807ul;
    }
    
    /// <summary>
    /// Returns ulong.MaxValue (18446744073709551615) regardless of the allocator.
    /// </summary>
    internal static unsafe ulong MaxAllocatorSize ( std.ed * allocator )
    {
        return 18446744073709551615ul;
    }
    
    /// <summary>
    /// Same conversion as ConvertToString but takes the char pointer directly. Null gives null;
    /// otherwise the copy runs up to the first NUL.
    /// </summary>
    internal static unsafe string MarshalToString ( std.bi tag , char * _from_object )
    {
        if((_from_object == null))
        {
            return null;
        }
        return new string(_from_object);
    }
    
    internal static unsafe std.ed * ForwardAllocatorRef ( std.ed * _Arg )
    {
        return _Arg;
    }
    
    internal static unsafe sbyte * AllocateForCapacity ( std.ed * _Al , ulong * _Capacity )
    {
        *(long*)_Capacity=(*(long*)_Capacity) + 1;
        ulong num=(ulong)(*(long*)_Capacity);
        void * tmp7;
        // Sizes of 4096 and above go to adg, other nonzero sizes go to @new, and 0 yields null
        // without any call.
        if((num >= 4096))
        {
            tmp7=adg(num);
        }
        else
        {
            if((num != 0))
            {
                tmp7=@new(num);
            }
            else
            {
                tmp7=null;
            }
        }
        *(long*)_Capacity=(*(long*)_Capacity) - 1;
        return ( sbyte * )tmp7;
    }
    
    internal static unsafe void ConstructCharPointerFrom ( sbyte * * _Obj , sbyte * * s2 )
    {
        *(long*)_Obj=*(long*)s2;
    }
    
    internal static unsafe sbyte * * AddressOfCharPointer ( sbyte * * _Val )
    {
        return _Val;
    }
    
    internal static unsafe sbyte * * ForwardCharPointer ( sbyte * * _Arg )
    {
        return _Arg;
    }
    
    internal static unsafe sbyte * AllocateCount ( std.ed * _Al , ulong * _Count )
    {
        ulong num=(ulong)(*(long*)_Count);
        void * tmp8;
        if((num >= 4096))
        {
            tmp8=adg(num);
        }
        else
        {
            if((num != 0))
            {
                tmp8=@new(num);
            }
            else
            {
                tmp8=null;
            }
        }
        return ( sbyte * )tmp8;
    }
    
    internal static unsafe sbyte * * MoveCharPointer ( sbyte * * _Arg )
    {
        return _Arg;
    }
    
    internal static unsafe sbyte * AllocateChars ( std.ed * self , ulong _Count )
    {
        void * tmp9;
        if((_Count >= 4096))
        {
            tmp9=adg(_Count);
        }
        else
        {
            if((_Count != 0))
            {
                tmp9=@new(_Count);
            }
            else
            {
                tmp9=null;
            }
        }
        return ( sbyte * )tmp9;
    }
    
    internal static unsafe void * AllocateBytes ( ulong _Bytes )
    {
        if((_Bytes >= 4096))
        {
            return adg(_Bytes);
        }
        if((_Bytes != 0))
        {
            return @new(_Bytes);
        }
        return null;
    }
    
    /// <summary>
    /// One element is one byte here, so the byte count equals the element count and no overflow
    /// check is needed.
    /// </summary>
    internal static ulong GetByteCount ( ulong _Count )
    {
        return _Count;
    }
    
    /// <summary>
    /// Raised when cleanup itself fails after a load failure. It carries both the first failure and
    /// the one raised during cleanup; the latter is null when the thrown object was not a
    /// System.Exception.
    /// </summary>
    internal static void ThrowNestedModuleLoadException ( System.Exception innerException , System.Exception nestedException )
    {
        throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n",innerException,nestedException) ;
    }
    
    /// <summary>
    /// Always throws; both overloads never return normally.
    /// </summary>
    internal static void ThrowModuleLoadException ( string errorMessage )
    {
        throw new b.ModuleLoadException(errorMessage) ;
    }
    
    internal static void ThrowModuleLoadException ( string errorMessage , System.Exception innerException )
    {
        throw new b.ModuleLoadException(errorMessage,innerException) ;
    }
    
    /// <summary>
    /// Adds the handler to b.ModuleUninitializer._ModuleUninitializer. InitializeUninitializer uses
    /// it to attach DomainUnload.
    /// </summary>
    internal static void RegisterModuleUninitializer ( System.EventHandler handler )
    {
        b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }
    
    /// <summary>
    /// Checks __scrt_native_dllmain_reason: a value of 0 or 1 returns false, and any other value,
    /// including values not listed, returns true.
    /// </summary>
    internal static bool __scrt_is_safe_for_managed_code ( )
    {
        uint tmp10=__scrt_native_dllmain_reason;
        switch((tmp10))
        {
            case 0:
            case 1:
            {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Returns 0 without reading cookie; the KeepAlive call is its only other statement.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe int DefaultDomainCallback ( void * cookie )
    {
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }
    
    /// <summary>
    /// True when ado() holds and th is false, or when adp() holds, to is false, and the native
    /// startup state is uninitialized. RunDefaultDomainExit clears th and to and can reset that
    /// state, so after it runs this may report true again.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static bool NeedsInitialization ( )
    {
        int tmp11;
        if(((ado() && !th)||((adp() && !to) && (__scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized))))
        {
            tmp11=1;
        }
        else
        {
            tmp11=0;
        }
        return (tmp11 != 0);
    }
    
    /// <summary>
    /// Returns tf unchanged.
    /// </summary>
    internal static bool GetStartupFlag ( )
    {
        return tf;
    }
    
    /// <summary>
    /// ResetInitializedFlag, ResetUninitializedFlag, ResetDefaultDomainFlag and the four
    /// ResetProgress methods each restore one field to its zero or NotStarted state. They take no
    /// lock.
    /// </summary>
    internal static void ResetInitializedFlag ( )
    {
        initializedFlag=0;
    }
    
    internal static void ResetUninitializedFlag ( )
    {
        uninitializedFlag=0;
    }
    
    internal static void ResetDefaultDomainFlag ( )
    {
        isDefaultDomain=false;
    }
    
    internal static void ResetProgressC ( )
    {
        progressC=b.Progress.NotStarted;
    }
    
    internal static void ResetProgressA ( )
    {
        progressA=b.Progress.NotStarted;
    }
    
    internal static void ResetProgressD ( )
    {
        progressD=b.Progress.NotStarted;
    }
    
    internal static void ResetProgressB ( )
    {
        progressB=b.Progress.NotStarted;
    }
    
    /// <summary>
    /// Records the default-appdomain failure text before calling ads. If ads throws, the error
    /// message read in Initialize's catch is this one.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe void InitializeDefaultDomain ( b.LanguageSupport * self )
    {
        SetErrorMessage(( hq * )self,"The C++ module failed to load while attempting to initialize the default appdomain.\n");
        ads();
    }
    
    /// <summary>
    /// Sets the unload-registration message first, so a failure while registering DomainUnload is
    /// reported with this text.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void InitializeUninitializer ( b.LanguageSupport * self )
    {
        SetErrorMessage(( hq * )self,"The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(DomainUnload);
    }
    
    /// <summary>
    /// A single call to _app_exit_callback, shared by DomainUnload and Cleanup.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static void RunAppDomainExitCallbacks ( )
    {
        _app_exit_callback();
    }
    
    /// <summary>
    /// Runs _exit_callback first, then clears th. Only when tk is set does it call the C runtime's
    /// _cexit, mark native startup as uninitialized and clear tk. It always clears to and returns
    /// 0, ignoring cookie.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe int RunDefaultDomainExit ( void * cookie )
    {
        _exit_callback();
        th=false;
        if((tk))
        {
            _cexit();
            __scrt_current_native_startup_state=__scrt_native_startup_state.uninitialized;
            tk=false;
        }
        to=false;
        return 0;
    }
    
    /// <summary>
    /// The unload handler registered by InitializeUninitializer. It runs its body at most once, and
    /// only after initializedFlag has been set.
    /// </summary>
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    [System.Runtime.ConstrainedExecution.ReliabilityContract( System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    internal static void DomainUnload ( object sender , System.EventArgs e )
    {
        // The && short-circuits, so the Exchange that sets uninitializedFlag happens only when
        // initializedFlag is nonzero. An unload before initialization leaves uninitializedFlag at
        // 0.
        if((((initializedFlag != 0)&&(System.Threading.Interlocked.Exchange( ref uninitializedFlag,1) == 0))))
        {
            // The decrement comes before the callbacks so that only the caller that brings ti to
            // exactly 0 runs aej. Example: ti at 2 becomes 1, and aej is skipped.
            bool domain_finalize=System.Threading.Interlocked.Decrement( ref ti) == 0;
            RunAppDomainExitCallbacks();
            if((domain_finalize))
            {
                aej();
            }
        }
    }
    
    /// <summary>
    /// Undoes Initialize's increment of ti and runs the exit callbacks, as DomainUnload does. Any
    /// failure is rethrown as a nested module-load exception that also carries innerException.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract( System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe void Cleanup ( b.LanguageSupport * self , System.Exception innerException )
    {
        try
        {
            bool domain_finalize=System.Threading.Interlocked.Decrement( ref ti) == 0;
            RunAppDomainExitCallbacks();
            if((domain_finalize))
            {
                aej();
            }
        }
        catch (System.Exception e)
         {
            // Reached when the exit callbacks or aej throw; the original load failure stays
            // attached as the inner exception.
            ThrowNestedModuleLoadException(innerException,e);
        }
        catch
         {
            // The general catch also takes thrown objects that are not System.Exception, for which
            // no exception value is available.
            ThrowNestedModuleLoadException(innerException,null);
        }
    }
    
    /// <summary>
    /// Allocates the error-message handle with a null target. This must happen before
    /// SetErrorMessage or GetErrorMessage, which both read that handle.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe b.LanguageSupport * ConstructLanguageSupport ( b.LanguageSupport * self )
    {
        AllocErrorMessage(( hq * )self);
        return self;
    }
    
    /// <summary>
    /// Frees the error-message handle and zeroes it; the message can no longer be read afterwards.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe void DestroyLanguageSupport ( b.LanguageSupport * self )
    {
        FreeErrorMessage(( hq * )self);
    }
    
    /// <summary>
    /// Sets a generic failure message, counts this load in ti, then calls aeg. On any failure it
    /// rolls back with Cleanup, but only if the count was taken, then throws ModuleLoadException.
    /// That exception carries the most recent message set by whichever stage failed.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract( System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe void Initialize ( b.LanguageSupport * self )
    {
        bool increaseRefCount=false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetErrorMessage(( hq * )self,"The C++ module failed to load.\n");
            // The increment and the increaseRefCount flag sit in a finally of a constrained
            // region, so the two happen together. The catch blocks therefore never undo a count
            // that was not taken, nor skip one that was.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                System.Threading.Interlocked.Increment( ref ti);
                increaseRefCount=true;
            }
            // Later stages such as InitializeDefaultDomain and InitializeUninitializer replace the
            // message; the catch reads whichever message was stored last.
            aeg(self);
        }
        catch (System.Exception e)
         {
            if((increaseRefCount))
            {
                Cleanup(self,e);
            }
            // Cleanup can itself throw a nested exception, in which case this line is not reached.
            ThrowModuleLoadException(GetErrorMessage(( hq * )self),e);
        }
        catch
         {
            if((increaseRefCount))
            {
                Cleanup(self,null);
            }
            ThrowModuleLoadException(GetErrorMessage(( hq * )self),null);
        }
    }
    
    /// <summary>
    /// Returns the string target of the handle in the first word; it is null until SetErrorMessage
    /// runs.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe string GetErrorMessage ( hq * self )
    {
        System.IntPtr h=new System.IntPtr(*(long*)self);
        System.Runtime.InteropServices.GCHandle gc=(System.Runtime.InteropServices.GCHandle)h;
        return ( string )gc.Target;
    }
    
    /// <summary>
    /// Retargets the existing handle, so setting a message many times allocates nothing.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe hq * SetErrorMessage ( hq * self , string t )
    {
        System.IntPtr h=new System.IntPtr(*(long*)self);
        System.Runtime.InteropServices.GCHandle gc=(System.Runtime.InteropServices.GCHandle)h;
        gc.Target=t;
        return self;
    }
    
    /// <summary>
    /// Same free-then-zero pattern as the other root holders.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeErrorMessage ( hq * self )
    {
        System.IntPtr h=new System.IntPtr(*(long*)self);
        System.Runtime.InteropServices.GCHandle gc=(System.Runtime.InteropServices.GCHandle)h;
        gc.Free();
        *(long*)self=0;
    }
    
    /// <summary>
    /// Creates the handle with a null target; messages are attached later by retargeting.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe hq * AllocErrorMessage ( hq * self )
    {
        System.IntPtr h=(System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)self=(long)h.ToPointer();
        return self;
    }
    
    /// <summary>
    /// Widens count to ulong and forwards to the four-argument overload. A negative count becomes a
    /// very large unsigned value, so callers must pass count ≥ 0.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract( System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    internal static unsafe void __ehvec_dtor ( void * ptr , ulong size , int count , delegate*<void*,void> destructor )
    {
        __ehvec_dtor(ptr,size,( ulong )count,destructor);
    }
    
    /// <summary>
    /// Returns null when no handle value is stored; otherwise it returns the GCHandle rebuilt from
    /// lockObjectHandle, boxed as a ValueType.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe System.ValueType GetLockHandle ( )
    {
        if((lockObjectHandle != null))
        {
            System.IntPtr h=new System.IntPtr(lockObjectHandle);
            return ( System.ValueType )System.Runtime.InteropServices.GCHandle.FromIntPtr(h);
        }
        return null;
    }
    
    /// <summary>
    /// Clears lockObjectHandle before handing the object to aew, so no stale handle value remains
    /// while the new object is stored.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void SetLockObject ( object value )
    {
        lockObjectHandle=null;
        aew(value);
    }
    
    /// <summary>
    /// True when aex() returns non-null.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static bool HasLock ( )
    {
        int tmp12;
        if((aex() == null))
        {
            tmp12=0;
        }
        else
        {
            tmp12=1;
        }
        return (tmp12 != 0);
    }
    
    /// <summary>
    /// Creates the lock object on first use and restarts the count at 0, then counts this
    /// reference. Example: with no lock, the count becomes 1; a second call makes it 2.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void AddLockReference ( )
    {
        if(!HasLock())
        {
            SetLockObject(new object());
            lockRefCount=0;
        }
        lockRefCount=lockRefCount + 1;
    }
    
    /// <summary>
    /// Decrements the count and calls aey at exactly 0. Calls must pair with AddLockReference,
    /// because an extra release drives the count below 0 and never triggers aey.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void ReleaseLockReference ( )
    {
        lockRefCount=lockRefCount - 1;
        if((lockRefCount == 0))
        {
            aey();
        }
    }
    
    /// <summary>
    /// Monitor.Enter on the object from aex(). With no lock object it throws, so TryEnterLock is
    /// the guarded form.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void EnterLock ( )
    {
        System.Threading.Monitor.Enter(aex());
    }
    
    /// <summary>
    /// Must be called on the thread that entered the lock, or Monitor.Exit throws
    /// SynchronizationLockException.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void ExitLock ( )
    {
        System.Threading.Monitor.Exit(aex());
    }
    
    /// <summary>
    /// Enters only when a lock exists and reports whether it did; a false result means nothing was
    /// entered.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static bool TryEnterLock ( )
    {
        bool success=false;
        if((HasLock()))
        {
            EnterLock();
            success=true;
        }
        return success;
    }
    
    /// <summary>
    /// Exits only when a lock exists, mirroring TryEnterLock; the return value tells whether Exit
    /// ran.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static bool TryExitLock ( )
    {
        bool success=false;
        if((HasLock()))
        {
            ExitLock();
            success=true;
        }
        return success;
    }
    
    /// <summary>
    /// Takes a reference and reports whether a lock object is now present. Both _initatexit methods
    /// proceed only when this returns true.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static bool InitializeLock ( )
    {
        AddLockReference();
        return HasLock();
    }
    
    /// <summary>
    /// Gives back one reference taken by InitializeLock.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void ReleaseLock ( )
    {
        ReleaseLockReference();
    }
    
    /// <summary>
    /// Returns 1 only when the lock is available. In that case it allocates a 256-byte block,
    /// stores its encoded address in both vq and vu, and sets vr to 32. It returns 0 when the lock
    /// is unavailable.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe int _initatexit_m ( )
    {
        bool t=true;
        int retval=0;
        if((InitializeLock() == t))
        {
            // 256 bytes hold 32 eight-byte function pointers (32 × 8 = 256), matching the 32
            // written to the size field.
            System.IntPtr h=System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            vq=( delegate*<void> * )EncodePointer(h.ToPointer());
            vu=vq;
            vr=32;
            retval=1;
        }
        return retval;
    }
    
    /// <summary>
    /// Same allocation as _initatexit_m, into the app-domain exit-list fields. It returns 1 whether
    /// or not the lock was available, so a caller cannot detect that setup was skipped.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe int _initatexit_app_domain ( )
    {
        bool t=true;
        if((InitializeLock() == t))
        {
            System.IntPtr h=System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain=( delegate*<void> * )EncodePointer(h.ToPointer());
            __onexitend_app_domain=__onexitbegin_app_domain;
            __exit_list_size_app_domain=32;
        }
        return 1;
    }
    
    /// <summary>
    /// Returns the handle of the module that defines b.ThisModule, which ResolveFunctionPointer
    /// uses to resolve tokens.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static System.ModuleHandle GetModuleHandle ( )
    {
        return typeof(b.ThisModule).Module.ModuleHandle;
    }
    
    /// <summary>
    /// Treats the pointer's numeric value as a metadata token in this module, resolves it to a
    /// method, and returns that method's native entry point. Only the low 32 bits of the value are
    /// used by the int cast.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe delegate*<void*> ResolveFunctionPointer ( delegate*<void*> methodToken )
    {
        System.IntPtr h;
        System.RuntimeMethodHandle hMethod;
        System.ModuleHandle moduleHandle=GetModuleHandle();
        hMethod=moduleHandle.ResolveMethodHandle(( int )(nint)methodToken);
        h=hMethod.GetFunctionPointer();
        return ( delegate*<void*> )h.ToPointer();
    }
}
