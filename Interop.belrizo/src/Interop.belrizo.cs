/*
 * Declares P/Invoke entry points into one system library and several native libraries, for BIOS
 * flashing and reading, process and thread affinity, virtual memory, INI profile files, and GPU
 * clock, voltage and power control. None of the classes hold state or logic. Each extern method
 * hands its arguments straight to a native export, and the attributes decide the calling
 * convention, the character set and how a bool return is sized. Where native code fills text, the
 * caller passes a StringBuilder whose capacity must already be large enough. Handles such as the
 * GPU handle come back as IntPtr and are passed unchanged into later calls.
 */
namespace Interop.belrizo {

    /// <summary>
    /// SuppressUnmanagedCodeSecurity skips the per-call Code Access Security stack walk on runtimes
    /// that enforce it. Every import here is Cdecl with ExactSpelling, so the runtime binds exactly
    /// the named export and looks for no A or W variant. Ansi marshals each StringBuilder as a
    /// one-byte char buffer. The [Out] buffers in the two info calls are copied back after the call
    /// but are not sent in, so only their capacity matters going in. The two ref ints in
    /// Get_Progress_Status must be initialised in C# before the call, even though native code
    /// overwrites them. The bool results use I1 to read a one-byte return.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity()]
    public class NativeFlashBios {

        /// Return Type: void
        ///szBiosModalname: CHAR*
        ///szBiosPartnumber: CHAR*
        ///lBiosVenderType: long*
        [System.Runtime.InteropServices.DllImportAttribute("FBIOS.dll", EntryPoint="Get_Bios_InfoEx", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern void Get_Bios_InfoEx([System.Runtime.InteropServices.OutAttribute()] System.Text.StringBuilder szBiosModalname, [System.Runtime.InteropServices.OutAttribute()] System.Text.StringBuilder szBiosPartnumber, ref int lBiosVenderType) ;
        
        /// Return Type: void
        ///szFlashType: CHAR*
        ///FlashSize: unsigned int*
        [System.Runtime.InteropServices.DllImportAttribute("FBIOS.dll", EntryPoint="Get_Flash_InfoEx", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern void Get_Flash_InfoEx([System.Runtime.InteropServices.OutAttribute()] System.Text.StringBuilder szFlashType, ref uint FlashSize) ;
        
        /// Return Type: BYTE
        ///mode: int
        ///FilePathName: CHAR*
        [System.Runtime.InteropServices.DllImportAttribute("FBIOS.dll", EntryPoint="SaveBiosEx", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern byte SaveBiosEx(int mode, System.Text.StringBuilder FilePathName) ;
        
        /// Return Type: BYTE
        ///mode: int
        ///FilePathName: CHAR*
        ///ClearDMI: bool
        ///LoadCOMSDefault: bool
        ///para: unsigned int
        [System.Runtime.InteropServices.DllImportAttribute("FBIOS.dll", EntryPoint="FlashBiosEx", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern byte FlashBiosEx(int mode, System.Text.StringBuilder FilePathName, bool ClearDMI, bool LoadCOMSDefault, uint para) ;
        
        /// Return Type: void
        ///iAction: int*
        ///iProgress: int*
        ///iFlag: int*
        [System.Runtime.InteropServices.DllImportAttribute("FBIOS.dll", EntryPoint="Get_Progress_Status", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern void Get_Progress_Status(ref int iAction, ref int iProgress, ref int iFlag) ;
        
        /// Return Type: BYTE
        [System.Runtime.InteropServices.DllImportAttribute("FBIOS.dll", EntryPoint="GetBiosExceptionStatus", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern byte GetBiosExceptionStatus() ;
        
        /// Return Type: BYTE
        ///pchFilename: CHAR*
        [System.Runtime.InteropServices.DllImportAttribute("FBIOS.dll", EntryPoint="CalculateChecksumInFile", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern byte CalculateChecksumInFile(System.Text.StringBuilder pchFilename) ;
        
        /// Return Type: void
        ///bOption: BYTE->unsigned char
        ///pchBiosVersion: CHAR*
        [System.Runtime.InteropServices.DllImportAttribute("FBIOS.dll", EntryPoint="CheckSpecialCase", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern void CheckSpecialCase(byte bOption, System.Text.StringBuilder pchBiosVersion) ;
        
        /// Return Type: void
        ///dwFlag: unsigned int
        [System.Runtime.InteropServices.DllImportAttribute("FBIOS.dll", EntryPoint="SetConditionFlag", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern void SetConditionFlag(uint dwFlag) ;
        
        /// Return Type: bool
        [System.Runtime.InteropServices.DllImportAttribute("FBIOS.dll", EntryPoint="IsDualBiosSupported", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)] public static extern bool IsDualBiosSupported() ;
        
        /// Return Type: bool
        [System.Runtime.InteropServices.DllImportAttribute("FBIOS.dll", EntryPoint="IsUtilityActiveInMB", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)] public static extern bool IsUtilityActiveInMB() ;
        
        /// Return Type: void
        ///bpBuf: void*
        ///dwSize: unsigned int
        [System.Runtime.InteropServices.DllImportAttribute("FBIOS.dll", EntryPoint="GetOtherInfo", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern void GetOtherInfo(System.IntPtr bpBuf, uint dwSize) ;
    }

    /// <summary>
    /// Each import here omits CharSet, so strings marshal as Ansi, and it uses the default Winapi
    /// convention. Its bool results marshal as a four-byte BOOL, which is nonzero for success. Only
    /// the two process affinity calls set SetLastError, so Marshal.GetLastWin32Error is meaningful
    /// after them. In GetPrivateProfileString, the Size argument should equal the Result builder's
    /// capacity. Its return value counts the characters copied, without the terminator.
    /// GetCurrentThread returns a pseudo-handle that stands for the calling thread and needs no
    /// closing. SetThreadAffinityMask returns the previous mask, or zero on failure.
    /// </summary>
    [System.SerializableAttribute()]
    public class NativeKernel32Api {

        /// <summary>
        /// Flags for VirtualAlloc's allocation type, with values equal to the Win32 MEM_ constants.
        /// Because of the Flags attribute, members can be OR-ed together. COMMIT | RESERVE is
        /// 0x1000 | 0x2000 = 0x3000, which reserves and commits in a single call.
        /// </summary>
        [System.FlagsAttribute()]
        public enum AllocationType : uint {

            /// MEM_COMMIT -> 0x1000
            COMMIT = 4096,

            /// MEM_RESERVE -> 0x2000
            RESERVE = 8192,

            /// MEM_RESET -> 0x00080000
            RESET = 524288,

            /// MEM_LARGE_PAGES -> 0x20000000
            LARGE_PAGES = 536870912,

            /// MEM_PHYSICAL -> 0x00400000
            PHYSICAL = 4194304,

            /// MEM_TOP_DOWN -> 0x00100000
            TOP_DOWN = 1048576,

            /// MEM_WRITE_WATCH -> 0x00200000
            WRITE_WATCH = 2097152,
        }
        
        /// <summary>
        /// Free operations for VirtualFree. These two are not meant to be combined. Win32 requires
        /// the size to be zero with RELEASE, which frees the whole region that VirtualAlloc
        /// reserved. DECOMMIT takes a byte range and keeps the reservation.
        /// </summary>
        [System.FlagsAttribute()]
        public enum FreeType : int {

            /// MEM_DECOMMIT -> 0x00004000
            DECOMMIT = 16384,

            /// MEM_RELEASE -> 0x00008000
            RELEASE = 32768,
        }
        
        /// <summary>
        /// Page protections with the same values as the Win32 PAGE_ constants. Exactly one of the
        /// values from NOACCESS up to EXECUTE_WRITECOPY is chosen as the base. GUARD, NOCACHE and
        /// WRITECOMBINE are modifiers that are OR-ed onto it. For example, READWRITE | GUARD gives
        /// 0x04 | 0x100 = 0x104.
        /// </summary>
        [System.FlagsAttribute()]
        public enum MemoryProtection : uint {

            /// PAGE_EXECUTE -> 0x10
            EXECUTE = 16,

            /// PAGE_EXECUTE_READ -> 0x20
            EXECUTE_READ = 32,

            /// PAGE_EXECUTE_READWRITE -> 0x40
            EXECUTE_READWRITE = 64,

            /// PAGE_EXECUTE_WRITECOPY -> 0x80
            EXECUTE_WRITECOPY = 128,

            /// PAGE_NOACCESS -> 0x01
            NOACCESS = 1,

            /// PAGE_READONLY -> 0x02
            READONLY = 2,

            /// PAGE_READWRITE -> 0x04
            READWRITE = 4,

            /// PAGE_WRITECOPY -> 0x08
            WRITECOPY = 8,

            /// PAGE_GUARD -> 0x100
            GUARD = 256,

            /// PAGE_NOCACHE -> 0x200
            NOCACHE = 512,

            /// PAGE_WRITECOMBINE -> 0x400
            WRITECOMBINE = 1024,
        }

        /// Name of the Windows system library that the wrappers below call into.
        [System.NonSerializedAttribute()]
        public const string ModuleName = "kernel32.dll";

        /// Return Type: BOOL->int
        ///hProcess: HANDLE->void*
        ///lpProcessAffinityMask: DWORD_PTR*
        ///lpSystemAffinityMask: DWORD_PTR*
        [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll", SetLastError=true)]
        public static extern bool GetProcessAffinityMask(System.IntPtr hProcess, out System.UIntPtr lpProcessAffinityMask, out System.UIntPtr lpSystemAffinityMask) ;

        /// Return Type: BOOL->int
        ///hProcess: HANDLE->void*
        ///dwProcessAffinityMask: DWORD_PTR
        [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll", SetLastError=true)]
        public static extern bool SetProcessAffinityMask(System.IntPtr hProcess, System.UIntPtr dwProcessAffinityMask) ;

        /// Return Type: DWORD_PTR
        ///handle: HANDLE->void*
        ///mask: DWORD_PTR
        [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll")]
        public static extern System.UIntPtr SetThreadAffinityMask(System.IntPtr handle, System.UIntPtr mask) ;

        /// Return Type: HANDLE->void*
        [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll")]
        public static extern System.IntPtr GetCurrentThread() ;

        /// Return Type: LPVOID->void*
        ///lpAddress: LPVOID->void*
        ///dwSize: SIZE_T
        ///flAllocationType: DWORD->unsigned int
        ///flProtect: DWORD->unsigned int
        [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll")]
        public static extern System.IntPtr VirtualAlloc(System.IntPtr lpAddress, System.UIntPtr dwSize, NativeKernel32Api.AllocationType flAllocationType, NativeKernel32Api.MemoryProtection flProtect) ;

        /// Return Type: BOOL->int
        ///lpAddress: LPVOID->void*
        ///dwSize: SIZE_T
        ///dwFreeType: DWORD->unsigned int
        [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll")]
        public static extern bool VirtualFree(System.IntPtr lpAddress, System.UIntPtr dwSize, NativeKernel32Api.FreeType dwFreeType) ;

        /// Return Type: DWORD->unsigned int
        ///Section: LPCSTR
        ///Key: LPCSTR
        ///Value: LPCSTR
        ///Result: LPSTR
        ///Size: DWORD->unsigned int
        ///FileName: LPCSTR
        [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll")]
        public static extern int GetPrivateProfileString(string Section, string Key, string Value, System.Text.StringBuilder Result, int Size, string FileName) ;

        ///section: LPCSTR
        ///key: LPCSTR
        ///val: LPCSTR
        ///filePath: LPCSTR
        [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll")]
        public static extern int WritePrivateProfileString(string section, string key, string val, string filePath) ;
    }
    
    
    
    /// <summary>
    /// A single Unicode Cdecl import. Param1 goes in as a read-only string and Param2 is a
    /// StringBuilder that native code may write into. The wchar_t* result comes back as a raw
    /// IntPtr. The marshaler neither reads nor frees it, so callers turn it into text themselves,
    /// for example with Marshal.PtrToStringUni. The memory it points to stays with the native side.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity()]
    public class NativeMbApi {

        /// Return Type: wchar_t*
        ///Var1: int
        ///Var2: int
        ///Param1: wchar_t*
        ///Param2: wchar_t*
        [System.Runtime.InteropServices.DllImportAttribute("MFCMB.dll", EntryPoint="GBFunc", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true)]
        public static extern System.IntPtr GBFunc(int Var1, int Var2, string Param1, System.Text.StringBuilder Param2) ;
    }
    
    
    
    /// <summary>
    /// These two imports from the same library use different character sets. GBFunc is Unicode, so
    /// its StringBuilder travels as two-byte characters and its IntPtr result points to wide text.
    /// GBFunc1 is Ansi, so both of its builders travel as one-byte buffers. Its int return carries
    /// the native DWORD bit for bit.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity()]
    public class NativeMemoryApi {

        /// Return Type: wchar_t*
        ///Var1: int
        ///Var2: int
        ///Param1: wchar_t*
        ///intptr: BYTE->unsigned char
        [System.Runtime.InteropServices.DllImportAttribute("MFCSPD.dll", EntryPoint="GBFunc", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true)]
        public static extern System.IntPtr GBFunc(int Var1, int Var2, System.Text.StringBuilder Param1, byte intptr) ;
        
        /// Return Type: DWORD->unsigned int
        ///Var1: unsigned int
        ///Var2: unsigned int
        ///Param1: void*
        ///intptr: int
        ///rtnVal: char*
        [System.Runtime.InteropServices.DllImportAttribute("MFCSPD.dll", EntryPoint="GBFunc1", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern int GBFunc1(uint Var1, uint Var2, System.Text.StringBuilder Param1, System.IntPtr intptr, System.Text.StringBuilder rtnVal) ;
    }

    
    /// <summary>
    /// Every method after InitializeApi takes the hGpu handle that InitializeApi returns through
    /// its out parameter. In these declarations, that call is the only source of the handle, and
    /// pCount comes back alongside it. The Modify methods take a signed delta, so negative values
    /// go in unchanged. The Get methods return a plain int chosen by the type selector. All bool
    /// results are read as one byte because of I1. ModuleName repeats the literal in each
    /// DllImport, since attribute arguments need a constant.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    public class NativeNVAPIMethods {
        
        /// File path to nvapi native library.
        [System.NonSerializedAttribute()]
        public const string ModuleName = "GPU_NV.dll";

        /// Return Type: bool
        ///hGpu: HGPU*
        ///pCount: int*
        [System.Runtime.InteropServices.DllImportAttribute("GPU_NV.dll", EntryPoint="InitializeApi", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)] public static extern bool InitializeApi(out System.IntPtr hGpu, out int pCount) ;
        
        /// Return Type: bool
        ///hGpu: HGPU
        ///delta: int
        [System.Runtime.InteropServices.DllImportAttribute("GPU_NV.dll", EntryPoint="ModifyGpuClock", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)] public static extern bool ModifyGpuClock(System.IntPtr hGpu, int delta) ;
        
        /// Return Type: bool
        ///hGpu: HGPU
        ///delta: int
        [System.Runtime.InteropServices.DllImportAttribute("GPU_NV.dll", EntryPoint="ModifyMemClock", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)] public static extern bool ModifyMemClock(System.IntPtr hGpu, int delta) ;
        
        /// Return Type: bool
        ///hGpu: HGPU
        ///delta: int
        [System.Runtime.InteropServices.DllImportAttribute("GPU_NV.dll", EntryPoint="ModifyGpuVol", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)] public static extern bool ModifyGpuVol(System.IntPtr hGpu, int delta) ;
        
        /// Return Type: bool
        ///hGpu: HGPU
        ///power: int
        [System.Runtime.InteropServices.DllImportAttribute("GPU_NV.dll", EntryPoint="SetPowerCap", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)] public static extern bool SetPowerCap(System.IntPtr hGpu, int power) ;
        
        /// Return Type: int
        ///hGpu: HGPU
        ///type: int
        [System.Runtime.InteropServices.DllImportAttribute("GPU_NV.dll", EntryPoint="GetGpuClock", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern int GetGpuClock(System.IntPtr hGpu, int type) ;
        
        /// Return Type: int
        ///hGpu: HGPU
        ///type: int
        [System.Runtime.InteropServices.DllImportAttribute("GPU_NV.dll", EntryPoint="GetMemoryClock", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern int GetMemoryClock(System.IntPtr hGpu, int type) ;
        
        /// Return Type: int
        ///hGpu: HGPU
        ///type: int
        [System.Runtime.InteropServices.DllImportAttribute("GPU_NV.dll", EntryPoint="GetGpuVoltage", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern int GetGpuVoltage(System.IntPtr hGpu, int type) ;
        
        /// Return Type: int
        ///hGpu: HGPU
        ///type: int
        [System.Runtime.InteropServices.DllImportAttribute("GPU_NV.dll", EntryPoint="GetPowerInfo", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern int GetPowerInfo(System.IntPtr hGpu, int type) ;
        
        /// Return Type: bool
        [System.Runtime.InteropServices.DllImportAttribute("GPU_NV.dll", EntryPoint="UnLoadApi", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)] public static extern bool UnLoadApi() ;
    }

    /// <summary>
    /// Fixed character lengths for BIOS text. The last three equal the SizeConst values on the
    /// matching BIOSINFO fields.
    /// </summary>
    internal static class BI {
        /// <summary>
        /// Path length bound of 256. Unlike the three constants below it, it has no matching field
        /// in BIOSINFO.
        /// </summary>
        internal const int BI_MAX_PATH = 256;
        /// <summary>
        /// Equals SizeConst on BIOSINFO.BiosModalname. A ByValTStr of that size holds at most 79
        /// characters plus the terminator.
        /// </summary>
        internal const int BI_MAX_MODAL_NAME = 80;
        /// <summary>
        /// Equals SizeConst on BIOSINFO.BiosPartnumber, which leaves room for 8 characters and a
        /// terminator.
        /// </summary>
        internal const int BI_MAX_PART_NUMBER = 9;
        /// <summary>
        /// Equals SizeConst on BIOSINFO.BiosSmiFlag.
        /// </summary>
        internal const int BI_MAX_SMI_FLAG = 1;
    }

    /// <summary>
    /// C# structs default to sequential layout, so marshaling keeps the fields in declared order. A
    /// numeric field comes first, followed by three fixed-size inline character arrays. Because no
    /// CharSet is given, the arrays marshal as Ansi, one byte per character.
    /// </summary>
    public struct BIOSINFO {
        /// <summary>
        /// A C# long is always 64 bits and marshals as an 8-byte integer.
        /// </summary>
        public long BiosVendorType;
        /// <summary>
        /// ByValTStr embeds the text inline as a fixed array instead of a pointer. Longer strings
        /// are cut to SizeConst - 1 characters so the terminator still fits.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=9)]
        public string BiosPartnumber;
        /// <summary>
        /// Inline buffer of 80 characters, the same size as BI_MAX_MODAL_NAME.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=80)]
        public string BiosModalname;
        /// <summary>
        /// Inline buffer of one character, the same size as BI_MAX_SMI_FLAG.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=1)]
        public string BiosSmiFlag;
    }

    /// <summary>
    /// GBFunc is Unicode and returns an unread IntPtr to wide text, which the caller has to
    /// convert. GBFunc2 is Ansi, and its explicit LPStr on both parameters matches that charset.
    /// Param1 is sent as read-only text. Param2 is a one-byte buffer that native code fills up to
    /// the builder's capacity.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity()]
    public static class NativeCpuApi {

        /// Return Type: wchar_t*
        ///Var1: unsigned int
        ///Var2: unsigned int
        ///Param1: wchar_t*
        ///Param2: BYTE->unsigned char
        [System.Runtime.InteropServices.DllImportAttribute("MFCCPU.dll", EntryPoint="GBFunc", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true)]
        public static extern System.IntPtr GBFunc(uint Var1, uint Var2, string Param1, byte Param2) ;
        
        /// Return Type: int
        ///Var1: int
        ///Var2: int
        ///Param1: LPSTR->CHAR*
        ///Param2: LPSTR->CHAR*
        [System.Runtime.InteropServices.DllImportAttribute("MFCCPU.dll", EntryPoint="GBFunc2", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
        public static extern int GBFunc2(int Var1, int Var2, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPStr)] string Param1, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPStr)] System.Text.StringBuilder Param2) ;
    }
}
