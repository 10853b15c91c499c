/*
 * Wraps native VtpControl structures for managed callers: the application-binary list and its
 * enumerator, the IPv4 configuration block, and helpers that hold unmanaged string memory until
 * they are disposed. The list classes keep a raw native list pointer and hand it to a new
 * enumerator on every GetEnumerator call, so several enumerations can run side by side.
 * Enumerators advance through NativeInterop.MoveNext on their native enumerator state. Each
 * wrapper releases its native state in Dispose. marshal_context collects disposable helpers and
 * disposes them all together when it is itself disposed.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;

using VtpControl;
using msclr.interop;

namespace Vector.VTP.Control
{
  /// Will be used to enumerate an IVAppExecutableInformationList.
  /// 
  /// @ingroup VTP
  public partial class AppExecutableInfoEnumeratorBase : System.Collections.Generic.IEnumerator<VAppExecutableInformation>
  {
    /// <summary>
    /// Native enumerator state; MoveNext and Reset both work directly on this block rather than on
    /// any managed field.
    /// </summary>
    protected unsafe AppExecutableNativeEnumerator* mEnumerator;
    protected int id;

    /// <summary>
    /// The non-generic Current forwards to the typed Current, so the generic and non-generic
    /// interfaces yield the same element.
    /// </summary>
    object System.Collections.IEnumerator.Current
    {
      get
      {
        return Current;
      }
    }

    public virtual unsafe bool MoveNext()
    {
      // The enumerator pointer is reinterpreted as a list pointer for the shared MoveNext helper;
      // a false result ends a foreach loop.
      return NativeInterop.MoveNext((AppExecutableNativeList*)mEnumerator);
    }

    /// <summary>
    /// Writes -1 into the int stored four bytes into the native enumerator, putting its position
    /// back so the next MoveNext starts over.
    /// </summary>
    public virtual unsafe void Reset()
    {
      *(int*)((byte*)mEnumerator + 4) = -1;
    }

    protected virtual void Dispose(bool disposing)
    {
      // Cleanup runs whether or not disposing is set, so the native release does not depend on
      // which path called it.
      Cleanup();
    }

    public void Dispose()
    {
      Dispose(true);
      // Cleanup has already run, so finalization is suppressed.
      System.GC.SuppressFinalize(this);
    }
  }

  public class VAppExecutableInformationListEnumerator : AppExecutableInfoEnumeratorBase
  {
    public unsafe VAppExecutableInformationListEnumerator(VtpControl.IVAppExecutableInformationList* list) : base(list) {}
  }


  /////////////////////////////////////////////////////////////
  //////////////////////// VAppExecutableInformationList
  /// Represents a collection of application binaries.
  /// 
  /// @ingroup VTP
  public partial class AppExecutableInfoListBase : System.Collections.Generic.IEnumerable<VAppExecutableInformation>, System.IDisposable
  {
    private unsafe VtpControl.IVAppExecutableInformationList* mList;

    public unsafe AppExecutableInfoListBase(VtpControl.IVAppExecutableInformationList* list)
    {
      mList = list;
    }

    public virtual unsafe System.Collections.Generic.IEnumerator<VAppExecutableInformation> GetEnumerator()
    {
      // Each call builds a new enumerator over the same native list; the caller should dispose it,
      // which foreach does automatically.
      return new VAppExecutableInformationListEnumerator(mList);
    }

    public virtual System.Collections.IEnumerator GetEnumerator2()
    {
      return GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      // Routed through the virtual GetEnumerator2, so a subclass that overrides it also changes
      // non-generic enumeration.
      return GetEnumerator2();
    }

    protected virtual void Dispose(bool disposing)
    {
      Cleanup();
    }

    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
  }

  public class VAppExecutableInformationList : AppExecutableInfoListBase
  {
    public unsafe VAppExecutableInformationList(VtpControl.IVAppExecutableInformationList* list) : base(list) {}
  }

  ////////////////////////////////////////////////////
  ////////////////////////////////////////////////////
  ////////////////////// VIpv4Config
  public class Ipv4ConfigBase : System.IDisposable
  {
    protected unsafe VtpControl.VIpv4Config* mNative;

    public unsafe Ipv4ConfigBase()
    {
      // Allocates the native struct on construction; every VIpv4Config property reads and writes
      // straight into this block, so no value is kept on the managed side.
      mNative = (VtpControl.VIpv4Config*)NativeInterop.AllocNative((uint)sizeof(VtpControl.VIpv4Config));
    }

    ~Ipv4ConfigBase()
    {
      // The finalizer path frees the native block as well, so an instance that was never disposed
      // still releases it when it is collected.
      Dispose(false);
    }

    private unsafe void ReleaseNative()
    {
      NativeInterop.FreeNative(mNative, 16u);
      // Nulling the pointer stops a second release; the properties and Native() must not be used
      // after Dispose, because they would then see a null pointer.
      mNative = null;
    }

    /// <summary>
    /// Returns the raw block for passing to native calls; it stays valid only until Dispose.
    /// </summary>
    public unsafe VtpControl.VIpv4Config* Native()
    {
      return mNative;
    }

    protected virtual void Dispose(bool disposing)
    {
      ReleaseNative();
    }

    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
  }

  public class VIpv4Config : Ipv4ConfigBase
  {
    /// Standard constructor
    public VIpv4Config()
    {
    }

    public unsafe uint Ipv4Address
    {
      get { return mNative->Ipv4Address; }
      set { mNative->Ipv4Address = value; }
    }
    public unsafe uint Ipv4Netmask
    {
      get { return mNative->Ipv4Netmask; }
      set { mNative->Ipv4Netmask = value; }
    }
    public unsafe uint Ipv4Gateway
    {
      get { return mNative->Ipv4Gateway; }
      set { mNative->Ipv4Gateway = value; }
    }
    public unsafe bool DhcpEnabled
    {
      get { return mNative->DhcpEnabled; }
      set { mNative->DhcpEnabled = value; }
    }
  }


  ////////////////////////////////////////////////
  ///// VtpApplicationList
  public class VtpApplicationEnumerator : AppEnumeratorBase
  {
    public unsafe VtpApplicationEnumerator(VtpControl.IVtpApplicationList* list) : base(list) {}
  }
  public class VtpApplicationList : AppListBase
  {
    public unsafe VtpApplicationList(VtpControl.IVtpApplicationList* list) : base(list) {}
  }
}


namespace msclr.interop
{
  internal class context_node_base
  {
    public context_node_base() {}
    /// <summary>
    /// Static, so a single value is shared by every helper node.
    /// </summary>
    public static bool _Needs_Context = true;
  }

  /// <summary>
  /// The marshal_context class is the primary class used to marshal data between the CLR and the native environment.
  /// marshal_context is an IDisposable object that performs the appropriate cleanup actions for
  /// all the marshaling operations that happen during its lifetime when it is disposed.
  /// </summary>
  internal class marshal_context : System.IDisposable
  {
    /// <summary>
    /// Helpers registered here are owned by the context and disposed together when it is disposed.
    /// </summary>
    internal readonly System.Collections.Generic.LinkedList<object> _clean_up_list = new System.Collections.Generic.LinkedList<object>();

    /// <summary>
    /// Constructor.
    /// </summary>
    public marshal_context() {}

    private void internal_destruction()
    {
      // Walks the list in insertion order and silently skips any entry that is not IDisposable.
      foreach (object iter in _clean_up_list)
      {
        System.IDisposable dispose_me = iter as System.IDisposable;
        if (dispose_me != null)
        {
          dispose_me.Dispose();
        }
      }
    }

    /// <summary>
    /// The cleanup actions happen here when disposing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      // Cleanup runs only on explicit Dispose; the disposing=false path does nothing.
      if (disposing)
      {
        internal_destruction();
      }
    }

    /// <summary>
    /// Deterministic destruction for the marshal context.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
  }

  internal class NativeStringPointer : context_node_base, System.IDisposable
  {
    private unsafe sbyte* _ptr;

    private unsafe void FreePointer()
    {
      // Releases the native string buffer held in _ptr.
      NativeInterop.FreeNative(_ptr, 0u);
    }

    protected virtual void Dispose(bool disposing)
    {
      FreePointer();
    }

    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
  }

  internal class MarshaledStringBuffer : context_node_base, System.IDisposable
  {
    private System.IntPtr _ip;

    public unsafe MarshaledStringBuffer(char** _to_object, string _from_object)
    {
      // StringToHGlobalUni copies the string into unmanaged memory as null-terminated UTF-16; a
      // null string yields IntPtr.Zero, so the caller's slot receives null.
      _ip = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(_from_object);
      *_to_object = (char*)_ip.ToPointer();
    }

    private void FreeBuffer()
    {
      // The zero check and the reset make repeated Dispose calls harmless, and they skip the free
      // when the source string was null.
      if (_ip != System.IntPtr.Zero)
      {
        System.Runtime.InteropServices.Marshal.FreeHGlobal(_ip);
        _ip = System.IntPtr.Zero;
      }
    }

    protected virtual void Dispose(bool disposing)
    {
      FreeBuffer();
    }

    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
  }
}
