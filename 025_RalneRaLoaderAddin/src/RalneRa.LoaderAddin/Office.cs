/*
 * Declares COM interface definitions for the Office add-in, ribbon and Excel add-in objects,
 * marked with TypeIdentifier and ComImport so .NET treats each as equivalent to the Office type
 * that has the same GUID. The COMAddIns collection hands out COMAddIn entries through Item.
 * IRibbonExtensibility supplies ribbon XML, IRibbonUI refreshes or activates ribbon parts, and
 * IRibbonControl identifies a control.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
   /// <summary>
   /// DefaultMember makes Description the default property, matching its dispatch ID 0.
   /// </summary>
   [DefaultMember("Description")]
   [TypeIdentifier]
   [Guid("000C033A-0000-0000-C000-000000000046")]
   [ComImport]
   public interface COMAddIn : _IMsoDispObj
   {
      [DispId(0)]
      string Description
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(0)]
         [return: MarshalAs(UnmanagedType.BStr)]
         get;
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(0)]
         [param: In]
         [param: MarshalAs(UnmanagedType.BStr)]
         set;
      }

      [DispId(3)]
      string ProgId
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(3)]
         [return: MarshalAs(UnmanagedType.BStr)]
         get;
      }
   }

   /// <summary>
   /// Because the collection implements IEnumerable, callers can use foreach over its entries as
   /// well as Item.
   /// </summary>
   [DefaultMember("Item")]
   [TypeIdentifier]
   [Guid("000C0339-0000-0000-C000-000000000046")]
   [ComImport]
   public interface COMAddIns : _IMsoDispObj, System.Collections.IEnumerable
   {
      /// <summary>
      /// Index is passed by reference and marshaled as a VARIANT, so the caller must supply a boxed
      /// value in a local variable.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(0)]
      [return: MarshalAs(UnmanagedType.Interface)]
      COMAddIn Item([In][MarshalAs(UnmanagedType.Struct)] ref object Index);
   }

   [Guid("000C0395-0000-0000-C000-000000000046")]
   [TypeIdentifier]
   [ComImport]
   public interface IRibbonControl
   {
      [DispId(1)]
      string Id
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(1)]
         [return: MarshalAs(UnmanagedType.BStr)]
         get;
      }
   }

   [Guid("000C0396-0000-0000-C000-000000000046")]
   [TypeIdentifier]
   [ComImport]
   public interface IRibbonExtensibility
   {
      /// <summary>
      /// The returned string is the ribbon XML that Office loads for the requested RibbonID.
      /// </summary>
      [DispId(1)]
      [return: MarshalAs(UnmanagedType.BStr)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      string GetCustomUI([In][MarshalAs(UnmanagedType.BStr)] string RibbonID);
   }

   [TypeIdentifier]
   [Guid("000C03A7-0000-0000-C000-000000000046")]
   [ComImport]
   public interface IRibbonUI
   {
      /// <summary>
      /// Invalidating a control makes Office query that control's callbacks again the next time it
      /// is drawn.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(2)]
      void InvalidateControl([In][MarshalAs(UnmanagedType.BStr)] string ControlID);

      /// <summary>
      /// Activates a tab given by its ID and the XML namespace that qualifies that ID.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(6)]
      void ActivateTabQ([In][MarshalAs(UnmanagedType.BStr)] string ControlID, [In][MarshalAs(UnmanagedType.BStr)] string Namespace);
   }
}

namespace Microsoft.Office.Interop.Excel
{
   /// <summary>
   /// InterfaceIsIDispatch routes every call through IDispatch, so the DispIds below must match
   /// Excel's dispatch IDs.
   /// </summary>
   [Guid("00020857-0000-0000-C000-000000000046")]
   [TypeIdentifier]
   [ComImport]
   [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
   public interface AddIn
   {
      [DispId(550)]
      bool Installed
      {
         [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
         [DispId(550)] get;
         // Setting Installed to true or false changes whether Excel loads the add-in.
         [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
         [DispId(550)] set;
      }

      [DispId(110)]
      string Name
      {
         [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
         [DispId(110)]
         [return: MarshalAs(UnmanagedType.BStr)]
         get;
      }
   }
}
