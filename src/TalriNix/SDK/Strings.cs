/*
 * Serves SDK strings from two places: a text resource parsed into a dictionary for KeyString
 * lookups, and native localization calls for everything else. initialize must run before
 * getKeyString finds anything. The static constructor creates the dictionary when the class loads,
 * so an early lookup returns null instead of failing. Strings passed to native calls are ANSI
 * copies freed right after the call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace TalriNix.SDK
{
  public class Strings
  {
    public enum KeyString
    {
        GLOBAL_RECORDS_REQ,
        GLOBAL_RECORDS_TITLE,
        USER_RECORDS_TITLE,
        USER_RECORDS_WEEK,
        USER_RECORDS_MOUNTH,
        USER_RECORDS_TOTAL
    };
    
    private const string SDK_STRINGS_FILE_NAME = "sdk_strings";
    private static string cur_locale_ = null;
    private static Dictionary<string, string> sdk_strings_;
    
    static Strings()
    {
        sdk_strings_ = new Dictionary<string, string>();
    }
    
    public static void initialize()
    {
        TextAsset cl_file = Resources.Load( SDK_STRINGS_FILE_NAME ) as TextAsset;
        // The try begins after this line, so only errors while reading lines are swallowed; lines
        // read before such an error stay in the dictionary.
        TextReader file = new StreamReader(new MemoryStream(cl_file.bytes));
        try
        {
            // The loop ends at the end of input. A line without ":=" is skipped, and a repeated
            // key keeps the last value.
            while( true )
            {
                string line = file.ReadLine();
                if( line == null ) break;
                // "TITLE := Records" splits into "TITLE " and " Records"; "a:=b:=c" keeps b and
                // drops c; ":=x" leaves one part and is skipped. Keys must match the KeyString
                // names exactly, since getKeyString looks them up by enum name.
                string[] split_line = line.Split(new string[] { ":=" }, System.StringSplitOptions.RemoveEmptyEntries);
                if( split_line.Length < 2 ) continue;
                // Calling initialize again adds to the same dictionary instead of clearing it.
                sdk_strings_[ split_line[ 0 ].Trim() ] = split_line[ 1 ].Trim();
            }
        }
        catch( System.Exception )
        {
        }
        file.Close();
        file.Dispose();
        file = null;
    }

    public static void setLocale( string locale )
    {
        cur_locale_ = locale;
    }
    
    /// <summary>
    /// Answers from what initialize read; a key the file does not hold gives null.
    /// </summary>
    public static string getKeyString( KeyString key )
    {
        string value;
        if( sdk_strings_.TryGetValue( key.ToString(), out value ) )
            return value;
        return null;
    }
    
    public static void activateLocalization( int index )
    {
      Natives.stringsActivateLocalizationIndex( index );
    }

    public static void activateLocalization( string short_lang )
    {
      TalriNix.SDK.Utils.IntPtrExW nmg_ptr_ex_w;
      nmg_ptr_ex_w = new TalriNix.SDK.Utils.IntPtrExW();
      nmg_ptr_ex_w.allocateString( short_lang );

      Natives.stringsActivateLocalizationShortName( nmg_ptr_ex_w.ptr() );

      nmg_ptr_ex_w.release();
    }

    public static int activateNextLocalization()
    {
      return Natives.stringsActivateNextLocalization();
    }

    public static int activatePrevLocalization()
    {
      return Natives.stringsActivatePrevLocalization();
    }

    public static int getActiveLocalizationIndex()
    {
      return Natives.stringsGetActiveLocalizationIndex();
    }

    public static string getActiveLocalizationShort()
    {
      return Natives.stringsGetActiveLocalizationShort();
    }

    public static string getProperty( string key )
    {
      System.IntPtr nativeRes;
      TalriNix.SDK.Utils.IntPtrExW nmg_ptr_ex_w;
      nmg_ptr_ex_w = new TalriNix.SDK.Utils.IntPtrExW();
      nmg_ptr_ex_w.allocateString( key );

      nativeRes = Natives.stringsGetPropertyStr( nmg_ptr_ex_w.ptr() );

      // The key copy is freed before the result is read. The returned pointer is read as a 32-bit
      // length followed by one 32-bit code per char, and it is not freed here.
      nmg_ptr_ex_w.release();

      TalriNix.SDK.Utils.IntPtrExR nmg_ptr_ex_r;
      nmg_ptr_ex_r = new TalriNix.SDK.Utils.IntPtrExR( nativeRes );
      return nmg_ptr_ex_r.readString();
    }
  }
}
