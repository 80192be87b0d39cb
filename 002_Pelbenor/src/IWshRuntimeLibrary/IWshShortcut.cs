/*
 * Declares a managed view of a COM interface, bound by the GUID on its attribute, with a read-only
 * name, two read-write strings and a Save method. Every string crosses the boundary as a COM BSTR.
 */
namespace IWshRuntimeLibrary
{
    [System.Runtime.InteropServices.Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), System.Runtime.InteropServices.ComImport, System.Reflection.DefaultMember("FullName")]
    public interface IWshShortcut
    {
        /// <summary>
        /// DispId 0 pairs with the DefaultMember attribute, making FullName the object's default
        /// value for late-bound callers.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)]
        string FullName
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// These dispatch identifiers must match the COM type's own.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0x3e8)]
        string Arguments
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        [System.Runtime.InteropServices.DispId(0x3ed)]
        string TargetPath
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        [System.Runtime.InteropServices.DispId(0x7d1)]
        void Save();
    }

}
