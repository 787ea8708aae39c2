/*
 * Exposes an Outlook attachment to managed code as an embedded COM interface, so callers can read
 * its names, index, size, type and property accessor, or save it to a file.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// The GUID plus TypeIdentifier make this type-equivalent to Outlook's Attachment interface, so
    /// COM objects that Outlook returns can be cast to it.
    /// </summary>
    [Guid("00063007-0000-0000-C000-000000000046"), TypeIdentifier]
    [ComImport]
    public interface Attachment
    {
        [DispId(12289)]
        string DisplayName { [MethodImpl(MethodImplOptions.InternalCall), DispId(12289)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(12289)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(14084)]
        string FileName { [MethodImpl(MethodImplOptions.InternalCall), DispId(14084)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x5b)]
        int Index { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x5b)] get; }
        /// <summary>
        /// Saves the attachment's contents to Path, which is passed in as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(104)]
        void SaveAsFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(64253)]
        PropertyAccessor PropertyAccessor { [MethodImpl(MethodImplOptions.InternalCall), DispId(64253)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(64489)]
        int Size { [MethodImpl(MethodImplOptions.InternalCall), DispId(64489)] get; }
        [DispId(14085)]
        OlAttachmentType Type { [MethodImpl(MethodImplOptions.InternalCall), DispId(14085)] get; }
    }
}
