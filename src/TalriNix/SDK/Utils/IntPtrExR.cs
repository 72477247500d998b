using UnityEngine;

using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TalriNix.SDK.Utils
{
  /// <summary>
  /// This is a struct, so a copy carries its own read position. Calls must go through one variable,
  /// or the position advances on the copy.
  /// </summary>
  public struct IntPtrExR
  {
      public IntPtrExR( IntPtr ptr )
      {
        ptr_ = ptr;
        pos_ = 0;
      }
			
      public IntPtr ptr()
      {
      	return ptr_;
      }

      // Устанавливает указатель.
      // При этом позиция чтения устанавливается в 0.
      public void set_ptr( IntPtr ptr ) 
	  {
	  	ptr_ = ptr;
		pos_ = 0;
	  }

      // Чтение булевой переменной с инкрементированием указателя.
      public bool readBool()
      {
        // Reads 4 bytes, and any non-zero value becomes true.
        bool val = Convert.ToBoolean( Marshal.ReadInt32( ptr_, pos_ ) );
        pos_ += 4;
        return val;
      }

      // Чтение массива булевых переменных с инкрементированием указателя.
      public bool[] readBoolArray()
      {
          int size = readInt32();
          bool[] out_bool_arr = new bool[ size ];
          for( int i = 0; i < size; ++i )
              out_bool_arr[ i ] = readBool();
          return out_bool_arr;
      }

      // Чтение 32-х битной целой переменной с инкрементированием указателя.
      public int readInt32()
      {
        int val = Marshal.ReadInt32( ptr_, pos_ );
        pos_ += 4;
        return val;
      }

      // Чтение массива 32-х битных целых переменных с инкрементированием указателя.
      public int[] readInt32Array()
      {
          // A negative count makes the array allocation throw.
          int size = readInt32();
          int[] out_int_arr = new int[ size ];
          for( int i = 0; i < size; ++i )
              out_int_arr[ i ] = readInt32();
          return out_int_arr;
      }

      // Чтение 64-х битной целой переменной с инкрементированием указателя.
      public Int64 readInt64()
      {
        Int64 val = Marshal.ReadInt64( ptr_, pos_ );
        pos_ += 8;
        return val;
      }

      // Чтение массива 64-х битных целых переменных с инкрементированием указателя.
      public Int64[] readInt64Array()
      {
          // The count prefix here is 64-bit, unlike the 32-bit counts of the other arrays.
          Int64 size = readInt64();
          Int64[] out_int_arr = new Int64[ size ];
          for( Int64 i = 0; i < size; ++i )
              out_int_arr[ i ] = readInt64();
          return out_int_arr;
      }

      // Чтение 8-ми битной переменной с инкрементированием указателя.
      public byte readInt8()
      {
        byte val = Marshal.ReadByte( ptr_, pos_ );
        pos_++;
        return val;
      }

      // Чтение массива 8-ми битных переменных с инкрементированием указателя.
      public byte[] readInt8Array()
      {
          int size = readInt32();
          byte[] out_int8_arr = new byte[ size ];
          for( int i = 0; i < size; ++i )
              out_int8_arr[ i ] = readInt8();
          return out_int8_arr;
      }

      // Чтение массива 32-х битных кодов символов, преобразует его в строку и выдает
      public string readString()
      {
          // Layout is a 32-bit count, then one 32-bit code per character. "ab" takes 4 + 2*4 = 12
          // bytes.
          int size = readInt32();
          
          StringBuilder out_string = new StringBuilder();
          
        for (int i = 0; i < size; ++i)
          out_string.Append((char)readInt32());

		  return out_string.ToString();
      }

      // Чтение массива строчных переменных с инкрементированием указателя.
      public string[] readStringArray()
      {
          int size = readInt32();
          string[] out_arr = null;
          // A count of 0 or less returns null rather than an empty array. The score callback can
          // therefore pass null names even when error is 0.
          if( size > 0 )
			out_arr = new string[ size ];

          for( int i = 0; i < size; ++i )
              out_arr[ i ] = readString();
          return out_arr;
      }


    private IntPtr ptr_;
    private int pos_;
  }
}
