/*
 * Declares the native entry points and small helpers that a mixed managed and native module uses.
 * It holds fixed-address static state, and extern declarations for Win32, COM, the C runtime,
 * libvpx VP8 encode and decode calls, and RGB/YUV conversion routines. It also gives managed
 * versions of small Windows and ATL helpers. GuidEquals wraps IsEqualGUID; StringCchCopyW checks
 * the buffer size and then hands off to StringCopyWorker; the critical-section helpers turn a
 * failed Win32 call into an HRESULT through HRESULT_FROM_WIN32(GetLastError()). The ATL helpers
 * read the fields of the structs they receive at fixed byte offsets: the BSTR pointer at offset 0
 * of a CComBSTR, and the instance handle at offset 4 of a CAtlBaseModule.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;

namespace ns
{
    internal partial class Module1
    {
        /// <summary>
        /// Every static field here is marked FixedAddressValueType, so the runtime keeps each one
        /// at a single address for its whole lifetime, and native code that holds a pointer to it
        /// stays valid.
        /// </summary>
        [FixedAddressValueType]
        internal static c.Progress vtableInitProgress;

        [FixedAddressValueType]
        internal static int initialized;

        [FixedAddressValueType]
        internal static c.Progress nativeInitProgress;

        [FixedAddressValueType]
        internal static int uninitialized;

        [FixedAddressValueType]
        internal static c.Progress perProcessInitProgress;

        [FixedAddressValueType]
        internal static bool isDefaultDomain;

        [FixedAddressValueType]
        internal static c.Progress perAppDomainInitProgress;

        /// <summary>
        /// Pointer into an array of parameterless function pointers; with __onexitbegin_app_domain
        /// it marks the ends of a span of such entries.
        /// </summary>
        [FixedAddressValueType]
        internal static unsafe delegate*<void>* __onexitend_app_domain;

        /// <summary>
        /// Stored as an untyped native pointer, so no managed type checks apply to what it refers
        /// to.
        /// </summary>
        [FixedAddressValueType]
        internal static unsafe void* exitLockHandle;

        [FixedAddressValueType]
        internal static int exitLockCount;

        /// <summary>
        /// Unsigned size that goes with the __onexitbegin_app_domain / __onexitend_app_domain span.
        /// </summary>
        [FixedAddressValueType]
        internal static uint __exit_list_size_app_domain;

        [FixedAddressValueType]
        internal static unsafe delegate*<void>* __onexitbegin_app_domain;

        /// <summary>
        /// KERNEL32 DecodePointer turns a value made by EncodePointer back into the raw pointer, so
        /// the two calls are used as a pair within one process.
        /// </summary>
        [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SuppressUnmanagedCodeSecurity]
        [SecurityCritical]
        public static extern unsafe void* DecodePointer(void* _Ptr);

        /// <summary>
        /// KERNEL32 EncodePointer returns an encoded form of the pointer, and only DecodePointer
        /// gives the usable pointer back; the encoded value must not be called or dereferenced as
        /// it is.
        /// </summary>
        [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        public static extern unsafe void* EncodePointer(void* _Ptr);

        /// <summary>
        /// Declarations marked MethodImplOptions.Unmanaged with PreserveSig and no DllImport have
        /// native bodies, and their return value is passed back as is rather than turned into an
        /// exception. Here a zero return means failure, which InitCriticalSection checks.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe ATL.CAtlComModule* ConstructAtlComModule(ATL.CAtlComModule* p0);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void TermAtlComModule(ATL.CAtlComModule* p0);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void DestroyAtlComModule(ATL.CAtlComModule* p0);

        /// <summary>
        /// The DllImport declarations from here on ask for StdCall or Cdecl to match each native
        /// routine, and they set SetLastError so that the error code the call leaves is kept for
        /// GetLastError.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

        /// <summary>
        /// Cdecl, unlike the StdCall imports around it, because the caller cleans up the stack for
        /// C runtime routines.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void free(void* p0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe int UnregisterClassW(char* p0, HINSTANCE__* p1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void* NewArray(uint p0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void RaiseException(uint p0, uint p1, uint p2, uint* p3);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe int CloseHandle(void* p0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe uint SysStringByteLen(char* p0);

        /// <summary>
        /// Allocates a BSTR from a byte count rather than a character count; CopyBstr pairs it with
        /// SysStringByteLen so that the exact byte length is kept.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe char* SysAllocStringByteLen(sbyte* p0, uint p1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern uint GetLastError();

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int MoFreeMediaType(_DMOMediaType* p0);

        /// <summary>
        /// Wrapped by FormatMessage below, which passes every argument straight through.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe uint FormatMessageW(uint p0, void* p1, uint p2, uint p3, char* p4, uint p5, sbyte** p6);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe void delete(void* p0, uint p1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe uint WaitForSingleObject(void* p0, uint p1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int MoInitMediaType(_DMOMediaType* p0, uint p1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void CoTaskMemFree(void* p0);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void* @new(uint p0);

        [SuppressUnmanagedCodeSecurity]
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern void CoUninitialize();

        [SuppressUnmanagedCodeSecurity]
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void* CreateWaitableTimerW(_SECURITY_ATTRIBUTES* p0, int p1, char* p2);

        [SuppressUnmanagedCodeSecurity]
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int PropVariantClear(tagPROPVARIANT* p0);

        [MethodImpl(MethodImplOptions.Unmanaged)]
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe int CoInitialize(void* p0);

        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe void DeleteArray(void* p0);

        [SuppressUnmanagedCodeSecurity]
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void* malloc(uint p0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe sbyte* getenv(sbyte* p0);

        [SuppressUnmanagedCodeSecurity]
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe sbyte* FindString(sbyte* p0, sbyte* p1);

        [SuppressUnmanagedCodeSecurity]
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe sbyte* fgets(sbyte* p0, int p1, _iobuf* p2);

        [SuppressUnmanagedCodeSecurity]
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int fclose(_iobuf* p0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe _iobuf* fopen(sbyte* p0, sbyte* p1);

        [SuppressUnmanagedCodeSecurity]
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void* memchr(void* p0, int p1, uint p2);

        /// <summary>
        /// The vpx_codec_* externs are the libvpx encoder and decoder API: a context is set up with
        /// vpx_codec_enc_init_multi_ver or vpx_codec_dec_init_ver before encode, decode, get_frame
        /// or get_cx_data, and it is released with vpx_codec_destroy.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe vpx_codec_err_t vpx_codec_enc_config_default(vpx_codec_iface* p0, vpx_codec_enc_cfg* p1, uint p2);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe vpx_codec_iface* vpx_codec_vp8_dx();

        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe vpx_codec_err_t vpx_codec_destroy(vpx_codec_ctx* p0);

        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe vpx_codec_err_t vpx_codec_encode(vpx_codec_ctx* p0, vpx_image* p1, long p2, uint p3, int p4, uint p5);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void vpx_img_free(vpx_image* p0);

        /// <summary>
        /// Native conversion from packed RGB24 to separate Y, U and V planes; yuv420_rgb24_sseu
        /// below does the reverse, and both take a YCbCrType value.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe void rgb24_yuv420_sseu(uint p0, uint p1, byte* p2, uint p3, byte* p4, byte* p5, byte* p6, uint p7, uint p8, YCbCrType p9);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe sbyte* vpx_codec_error_detail(vpx_codec_ctx* p0);

        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe vpx_codec_iface* vpx_codec_vp8_cx();

        /// <summary>
        /// The void** argument is an iterator that libvpx moves forward on each call, so repeated
        /// calls with the same iterator return frames one at a time until null.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe vpx_image* vpx_codec_get_frame(vpx_codec_ctx* p0, void** p1);

        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe void delete(void* p0);

        /// <summary>
        /// Allocates or describes a vpx_image in the given pixel format and size; pair each
        /// allocation with vpx_img_free.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe vpx_image* vpx_img_alloc(vpx_image* p0, vpx_img_fmt p1, uint p2, uint p3, uint p4);

        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe vpx_codec_err_t vpx_codec_decode(vpx_codec_ctx* p0, byte* p1, uint p2, void* p3, int p4);

        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe vpx_codec_err_t vpx_codec_enc_init_multi_ver(vpx_codec_ctx* p0, vpx_codec_iface* p1, vpx_codec_enc_cfg* p2, int p3, int p4, vpx_rational* p5, int p6);

        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe sbyte* vpx_codec_err_to_string(vpx_codec_err_t p0);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void yuv420_rgb24_sseu(uint p0, uint p1, byte* p2, byte* p3, byte* p4, uint p5, uint p6, byte* p7, uint p8, YCbCrType p9);

        /// <summary>
        /// Uses the same iterator pattern as vpx_codec_get_frame, but it yields the compressed
        /// packets the encoder produced.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe vpx_codec_cx_pkt* vpx_codec_get_cx_data(vpx_codec_ctx* p0, void** p1);

        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        internal static extern unsafe vpx_codec_err_t vpx_codec_dec_init_ver(vpx_codec_ctx* p0, vpx_codec_iface* p1, vpx_codec_dec_cfg* p2, int p3, int p4);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void* _getFiberPtrId();

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void _cexit();

        [SuppressUnmanagedCodeSecurity]
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern void Sleep(uint p0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void abort();

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void __security_init_cookie();

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

        /// <summary>
        /// Compares two 16-byte GUIDs byte by byte and returns 1 when all 16 bytes match and 0 at
        /// the first difference. For example, GUIDs that differ only in byte 15 are read in full
        /// before the function returns 0. Both pointers must point to at least 16 readable bytes.
        /// </summary>
        internal static unsafe int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)
        {
            byte* first = (byte*)rguid1;
            byte* second = (byte*)rguid2;
            for (int index = 0; index < 16; index++)
            {
                if (first[index] != second[index])
                {
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// Gives a managed bool from IsEqualGUID's 0/1 result; the U1 return marshaling makes it a
        /// single byte at the native boundary.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool GuidEquals(_GUID* guidOne, _GUID* guidOther)
        {
            int result;
            if (IsEqualGUID(guidOne, guidOther) == 0)
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            // Because result is only ever 0 or 1, truncating it to a byte does not change which
            // case is returned.
            return (byte)result != 0;
        }

        internal static unsafe uint FormatMessage(uint dwFlags, void* lpSource, uint dwMessageId, uint dwLanguageId, char* lpBuffer, uint nSize, sbyte** Arguments)
        {
            return FormatMessageW(dwFlags, lpSource, dwMessageId, dwLanguageId, lpBuffer, nSize, Arguments);
        }

        /// <summary>
        /// Maps a Win32 error code to an HRESULT. Any value that is zero or negative as a signed
        /// int (0, or one with the top bit set) is returned unchanged, so success stays 0 and an
        /// existing HRESULT is not wrapped twice. Any other value keeps its low 16 bits, which are
        /// ORed into 0x80070000: 5 becomes 0x80070005, and 0x12345 becomes 0x80072345.
        /// </summary>
        internal static int HRESULT_FROM_WIN32(uint x)
        {
            uint result;
            if ((int)x <= 0)
            {
                result = x;
            }
            else
            {
                result = (x & 0xFFFF) | 0x80070000u;
            }
            return (int)result;
        }

        /// <summary>
        /// Copies a null-terminated wide string into a buffer of cchDest characters. A size of 0 or
        /// above 0x7FFFFFFF is rejected with the negative status -2147024809 before anything is
        /// copied. Otherwise StringCopyWorker copies with a limit of 2147483646 characters, and its
        /// status is returned.
        /// </summary>
        internal static unsafe int StringCchCopyW(char* pszDest, uint cchDest, char* pszSrc)
        {
            int status = 0;
            if (cchDest == 0 || cchDest > 0x7FFFFFFF)
            {
                status = -2147024809;
            }
            int result = status;
            // The else-if branch runs only for a size above 0x7FFFFFFF, because a size of 0 fails
            // the cchDest > 0 check. It writes a terminator at the first character so that the
            // caller sees an empty string, and a zero-size buffer is never written.
            if (status >= 0)
            {
                result = StringCopyWorker(pszDest, cchDest, null, pszSrc, 2147483646u);
            }
            else if (cchDest > 0)
            {
                *(short*)pszDest = 0;
            }
            return result;
        }

        /// <summary>
        /// Returns 0 when cchDest is between 1 and cchMax inclusive, and -2147024809 otherwise; the
        /// destination pointer itself is not read.
        /// </summary>
        internal static unsafe int StringValidateDest(char* pszDest, uint cchDest, uint cchMax)
        {
            int result = 0;
            if (cchDest == 0 || cchDest > cchMax)
            {
                result = -2147024809;
            }
            return result;
        }

        /// <summary>
        /// Copies characters until the destination space runs out, cchToCopy reaches zero, or the
        /// source terminator is met, and then always writes a terminator. cchDest must be at least
        /// 1 on entry, which StringCchCopyW makes sure of.
        /// </summary>
        internal static unsafe int StringCopyWorker(char* pszDest, uint cchDest, uint* pcchNewDestLength, char* pszSrc, uint cchToCopy)
        {
            uint copied = 0;
            int result = 0;
            char* source = pszSrc;
            while (cchDest != 0 && cchToCopy != 0 && *source != '\0')
            {
                *pszDest = *source;
                pszDest++;
                source++;
                cchDest--;
                cchToCopy--;
                copied++;
            }
            // The buffer filled before the source ended, so the last copied character is stepped
            // back over and replaced by the terminator, and the status -2147024774 reports
            // truncation. Example: with cchDest = 4 and source "hello", the characters h, e, l, l
            // are copied and cchDest reaches 0. The pointer then steps back to index 3 and writes
            // '\0', giving "hel" with copied = 3.
            if (cchDest == 0)
            {
                pszDest--;
                copied--;
                result = -2147024774;
            }
            *pszDest = '\0';
            // The copied length is reported only when the caller asked for it; it counts the
            // characters written, not counting the terminator.
            if (pcchNewDestLength != null)
            {
                *pcchNewDestLength = copied;
            }
            return result;
        }

        /// <summary>
        /// Raises a native exception with the given code and flags, and with no arguments (count 0,
        /// null argument array).
        /// </summary>
        internal static unsafe void RaiseAtlException(uint dwExceptionCode, uint dwExceptionFlags)
        {
            RaiseException(dwExceptionCode, dwExceptionFlags, 0, null);
        }

        /// <summary>
        /// Stores the HRESULT in the first 4 bytes of the exception object and returns the same
        /// pointer, so the call can be used inside an expression.
        /// </summary>
        internal static unsafe ATL.CAtlException* InitAtlException(ATL.CAtlException* exception, int hr)
        {
            *(int*)exception = hr;
            return exception;
        }

        /// <summary>
        /// Has an empty body, so the section's memory is untouched until InitCriticalSection runs
        /// on it.
        /// </summary>
        internal static unsafe void ConstructCriticalSection(ATL.CComCriticalSection* section)
        {
        }

        /// <summary>
        /// Casts the CComCriticalSection to the Win32 structure directly, which relies on that
        /// structure lying at offset 0. It passes a spin count of 0 and flags of 0. It returns 0 on
        /// success; if InitializeCriticalSectionEx returns 0, it returns the thread's last error
        /// turned into an HRESULT.
        /// </summary>
        internal static unsafe int InitCriticalSection(ATL.CComCriticalSection* section)
        {
            int result = 0;
            if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)section, 0, 0) == 0)
            {
                result = HRESULT_FROM_WIN32(GetLastError());
            }
            return result;
        }

        /// <summary>
        /// Deletes the Win32 critical section at offset 0 of the wrapper and always reports 0.
        /// </summary>
        internal static unsafe int TermCriticalSection(ATL.CComCriticalSection* section)
        {
            DeleteCriticalSection((_RTL_CRITICAL_SECTION*)section);
            return 0;
        }

        /// <summary>
        /// Reads the instance handle stored at byte offset 4 of the module object.
        /// </summary>
        internal static unsafe HINSTANCE__* GetModuleInstance(ATL.CAtlBaseModule* module)
        {
            return *(HINSTANCE__**)((byte*)module + 4);
        }

        /// <summary>
        /// Copies src into target's BSTR slot. target's previous pointer is overwritten without
        /// being freed here. A null source gives a null target without error. The result is target
        /// itself, so calls can be chained.
        /// </summary>
        [SpecialName]
        internal static unsafe ATL.CComBSTR* CopyBstrFrom(ATL.CComBSTR* target, ATL.CComBSTR* src)
        {
            char* copy = CopyBstr(src);
            *(char**)target = copy;
            // A failed copy is detected only when the source held a string, since a null copy of a
            // null source is the expected result; in that case acq is called with the negative
            // status -2147024882.
            if (*(char**)src != null && copy == null)
            {
                acq(-2147024882);
            }
            return target;
        }

        /// <summary>
        /// Duplicates the BSTR held at offset 0 of the wrapper. Null gives null. Otherwise a new
        /// BSTR of the same byte length is allocated from it, so embedded null characters and odd
        /// byte counts are copied too.
        /// </summary>
        internal static unsafe char* CopyBstr(ATL.CComBSTR* bstr)
        {
            char* source = *(char**)bstr;
            if (source == null)
            {
                return null;
            }
            return SysAllocStringByteLen((sbyte*)source, SysStringByteLen(source));
        }

        /// <summary>
        /// True when the wrapper's BSTR pointer at offset 0 is null; an allocated empty string
        /// counts as not null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IsBstrNull(ATL.CComBSTR* bstr)
        {
            return *(char**)bstr == null;
        }
    }
}
