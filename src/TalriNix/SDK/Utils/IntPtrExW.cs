using UnityEngine;

using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TalriNix.SDK.Utils
{
  /// <summary>
  /// Writes have no bounds check. The caller must allocate enough for every prefix and element
  /// written.
  /// </summary>
  public struct IntPtrExW
  {
      // Выделить область памяти указанного размера по глобальным правилам .NET- платформы.
      public void allocate( int size )
      {
	      allocate( size, false );
      }

      // Выделить область памяти указанного размера, возможно нативную
      public void allocate( int size, bool native )
      {
        // Native memory is marked not to be freed by release(). HGlobal memory is freed by
        // release().
        ptr_ = IntPtr.Zero;
        if( native )
        {
			 ptr_ = Natives.allocateMemory( size );
			 mem_release_ = false;
        }
        else
        {
        	ptr_ = Marshal.AllocHGlobal( size );
        	mem_release_ = true;
        }
        // A zero pointer from either allocator throws here instead of being returned.
        if( ptr_ == IntPtr.Zero )
			throw new Exception("[IntPtrExW::allocate] Cant allocate ptr_");
        pos_ = 0;
      }

      // Выделить область памяти указанного размера, в которую поместить строку str
      public void allocateString( string str )
      {
        ptr_ = IntPtr.Zero;
        ptr_ = Marshal.StringToHGlobalAnsi( str );
        if( ptr_ == IntPtr.Zero )
            throw new Exception("[IntPtrExW::allocateString] Cant allocate string");
        mem_release_ = true;
      }

      // Освободить область памяти по глобальным правилам .NET-платформы.
      public void release()
      {
        // A second release() of HGlobal memory throws, because the first one zeroed ptr_. Native
        // memory keeps ptr_ set.
        if( ptr_ == IntPtr.Zero )
            throw new Exception("[IntPtrExW::release] Cant released ptr_");
        if( mem_release_ )
        {
          Marshal.FreeHGlobal( ptr_ );
          ptr_ = IntPtr.Zero;
        }
      }
			
      public IntPtr ptr()
      {
      	return ptr_;
      }

	  // Запись булевой переменной в позицию, определяемую указателем, с инкрементированием указателя.
      public void writeBool( bool val )
      {
        Marshal.WriteInt32( ptr_, pos_, Convert.ToInt32( val ) );
        pos_ += 4;
      }

      // Запись 8-битной целой переменной в позицию, определяемую указателем, с инкрементированием указателя.
      public void writeInt8( byte val )
      {
        Marshal.WriteByte( ptr_, pos_, val );
        pos_++;
      }

      // Запись 8-битного массива байт в позицию, определяемую указателем, с инкрементированием указателя.
	    public void writeInt8Array( byte[] bytes )
      {
		    writeInt32( bytes.Length );
        for( int i = 0; i < bytes.Length; ++i )
			    writeInt8( bytes[ i ] );
      }

      // Запись 32-битной целой переменной в позицию, определяемую указателем, с инкрементированием указателя.
      public void writeInt32( int val )
      {
        Marshal.WriteInt32( ptr_, pos_, val );
        pos_ += 4;
      }

	    public void writeString( string str )
      {
        // The byte count follows Encoding.Default, not str.Length.
        byte[] bytes = Encoding.Default.GetBytes( str );
        // Written layout is the byte count, the count again from writeInt8Array, the bytes, then a
        // zero. "ab" takes 4+4+2+1 = 11 bytes.
        writeInt32( bytes.Length );
        writeInt8Array( bytes );
        writeInt8( 0 );
      }

    private IntPtr ptr_;
    private int pos_;
	  private bool mem_release_;
  }

}
