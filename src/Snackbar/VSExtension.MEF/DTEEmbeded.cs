/*
 * Declares local COM interop definitions of the EnvDTE property types, so property values can be
 * read by index and through the default Value member without referencing the full automation
 * assembly.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace EnvDTE
{
    [ComImport]
    [TypeIdentifier]
    [Guid("7B988E06-2581-485E-9322-04881E0600D0")]
    [DefaultMember("Value")]
    public interface Property
    {
        object Value
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            set;
        }
    }
    [ComImport]
    [TypeIdentifier]
    [DefaultMember("Item")]
    [Guid("4CC8CCF5-A926-4646-B17F-B4940CAED472")]
    public interface Properties : IEnumerable
    {
        /// <summary>
        /// Dispatch id 0 makes Item the default member, so a setting can be looked up by its name.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Property Item([In][MarshalAs(UnmanagedType.Struct)] object index);
    }
}
