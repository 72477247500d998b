/*
 * Managed front for the native profile, purchase, score, achievement and save-sync functions.
 * registerCallbacks gives the native side adapter delegates, each kept in a static field so the
 * garbage collector keeps it. The adapters turn native pointers into managed arrays with IntPtrExR
 * and pass them to the callbacks stored by the register methods, getServerScores and
 * submitServerScores. Strings go to native calls as ANSI copies made by IntPtrExW and freed once
 * the call returns. A server sync runs from synchToServer to the exists callback, then to an
 * upload, or to a download that ends in the comparator.
 */
using UnityEngine;
using TalriNix.SDK.Utils;

namespace TalriNix.SDK
{
  public class ProfileManager
  {
    /// <summary>
    /// These network ids go unchanged to the native availability check and open call in
    /// openExternalNetworkURL.
    /// </summary>
    public const int EXTERNAL_NETWORK_VKONTAKTE = 0;
    public const int EXTERNAL_NETWORK_FACEBOOK = 1;
    public const int EXTERNAL_NETWORK_TWITTER = 2;
    public const int EXTERNAL_NETWORK_MAILRU = 3;

    // native function equals
    public delegate void LoadDelegate( byte[] data );
    public delegate byte[] SaveDelegate();
    public delegate bool SynchComparatorDelegate( byte[] server_data );

    public enum PurchaseStates
    {
      PURCHASE_STATE_PURCHASED,
      PURCHASE_STATE_CANCELED,
      PURCHASE_STATE_PURCHASING,
      PURCHASE_STATE_REFUNDED,
      PURCHASE_STATE_WAITING
    };

    /// <summary>
    /// The product and the state both arrive as plain ints from the native side.
    /// </summary>
    public delegate void PurchaseStateChanedDelegate( int priduct, int state );

    /// <summary>
    /// Set by submitServerScores and getServerScores; each call replaces the previous one, so only
    /// the latest caller hears the next native reply.
    /// </summary>
    private static SubmitScoresResultDelegate submit_scores_result_ = null;
    private static GetScoresResultDelegate get_scores_result_ = null;
    private static LoadDelegate on_load_ = null;
    private static SaveDelegate on_save_ = null;
    /// <summary>
    /// The load-from-server adapter reads this without a null check, so it must be set before any
    /// download reaches that adapter.
    /// </summary>
    public static SynchComparatorDelegate synch_compare_ = null;

    // The delegates handed to the native side, held here so that the garbage collector keeps them.
    private static PurchaseStateChanedDelegate purchase_ = null;
    private static SubmitScoresInternalDelegate submit_scores_internal_ = null;
    private static GetScoresInternalDelegate get_scores_internal_ = null;
    private static LoadInternalDelegate load_internal_ = null;
    private static SaveInternalDelegate save_internal_ = null;
    private static LoadInternalDelegate load_from_server_internal_ = null;
    private static BoolParamDelegate server_save_exists_internal_ = null;

    public static void registerLoadCallback( LoadDelegate cb )
    {
      on_load_ = cb;
    }

    public static void registerSaveCallback( SaveDelegate cb )
    {
      on_save_ = cb;
    }

    public static void registerSynchCompareCallback( SynchComparatorDelegate cb )
    {
      synch_compare_ = cb;
    }

    public static void registerPurchaseCallback( PurchaseStateChanedDelegate cb )
    {
      // The assignment yields cb, so the same instance is both stored and handed to the native
      // side.
      Natives.profileRegisterPurchaseCallback( purchase_ = cb );
    }

    public static bool purchaseProduct( int product )
    {
      return Natives.profilePurchaseProduct( product );
    }

    public static bool isProductSupported( int product )
    {
      return Natives.profileIsProductSupported( product );
    }

    public static int getProductsCount( int product )
    {
        return Natives.profileGetProductsCount( product );
    }

    /// <summary>
    /// Must run before any sync, score, load or save request, since the native side can only reach
    /// these adapters once they are registered.
    /// </summary>
    public static void registerCallbacks()
    {
      Natives.profileRegisterSubmitScoresCallback( 
        submit_scores_internal_ = delegate( int error, 	
		        int record_id,
		        int global_pos,
		        int mounth_pos,
		        int week_pos ) {
						// record_id is dropped here; only the error code and the three positions
						// reach the result callback.
						submit_scores_result_( error, global_pos, mounth_pos, week_pos );
					  }
			);
			
			Natives.profileRegisterGetScoresCallback( 
        get_scores_internal_ = delegate( int error, 	
		        System.IntPtr positions,
		        System.IntPtr names,
		        System.IntPtr records ) {
			        int[] positions_;
			        string[] names_;
			        long[] records_; 
						// On a nonzero error the three arrays are passed on as null.
						positions_ = null;
			      names_ = null;
			      records_ = null;
			      if( error == 0 ) //OK
			      {
				      IntPtrExR nmg_ptr_ex;
				      nmg_ptr_ex = new IntPtrExR();

				      // set_ptr rewinds the reader to offset 0, so one reader serves all three
				      // buffers. Each buffer starts with its own count: positions and names with a
				      // 32-bit one, records with a 64-bit one. For example, a positions buffer
				      // holding 2, 5, 9 yields {5, 9}.
				      nmg_ptr_ex.set_ptr( positions );
				      positions_ = nmg_ptr_ex.readInt32Array();

				      nmg_ptr_ex.set_ptr( names );
				      // Each name is a 32-bit length followed by one 32-bit code per char; a name
				      // count of zero gives null, not an empty array.
				      names_ = nmg_ptr_ex.readStringArray();

				      nmg_ptr_ex.set_ptr( records );
				      records_ = nmg_ptr_ex.readInt64Array();
			      }
						get_scores_result_( error, positions_, names_, records_ );
					}
			);
						  

			Natives.profileRegisterLoadCallback( 
        load_internal_ = delegate( System.IntPtr ptr ) {
            Debug.Log( "[UNITY] load callback" );
            // Создаем область работы с памятью и привязываем ее к указателю
            IntPtrExR btc_ptr_ex;
            btc_ptr_ex = new IntPtrExR(ptr);
            
  			    // The block is a 32-bit length followed by that many bytes; if no load callback is
  			    // registered, the bytes are read and dropped.
  			    byte[] bin_data_block = btc_ptr_ex.readInt8Array();
            if( on_load_ != null )
              on_load_( bin_data_block );
            
  				}
			);
			
  		Natives.profileRegisterSaveCallback( 
        save_internal_ = delegate(  ) {
            Debug.Log( "[UNITY] save callback" );
            // Called without a null check, so registerSaveCallback must come before the native
            // side asks for a save.
            byte[] data = on_save_();

				    IntPtrExW nmg_ptr_ex_w;
				    nmg_ptr_ex_w = new IntPtrExW();
				    // Four extra bytes hold the length prefix that writeInt8Array writes first;
				    // for example, 10 bytes of data need 14.
				    int size = data.Length + 4;

				    // Allocated through Natives.allocateMemory and not released here; the pointer
				    // goes back to the native caller as the return value.
				    nmg_ptr_ex_w.allocate( size, true );
				    nmg_ptr_ex_w.writeInt8Array( data );
			    
 				    return nmg_ptr_ex_w.ptr();
  				}
			);

       Natives.profileRegisterLoadFromServerCallback( 
        load_from_server_internal_ = delegate( System.IntPtr ptr ) {
            Debug.Log( "[UNITY] load from server callback" );
            // Создаем область работы с памятью и привязываем ее к указателю
            IntPtrExR srv_ptr_ex;
            srv_ptr_ex = new IntPtrExR(ptr);
            
            // Читаем напрямую во выделенную память данных сохранения
            byte[] bin_server_data = srv_ptr_ex.readInt8Array();

            Debug.Log ("[SYNCH] Data from server length : " + bin_server_data.Length);
                // When the comparator returns true, the local profile is pushed to the server;
                // when it returns false, the sync ends with nothing more done.
                if( synch_compare_( bin_server_data ) )
                    {
                        Natives.profileSaveToServer();
                    }
            
          }
      );

      Natives.profileRegisterIsServerSaveExistsCallback(
         server_save_exists_internal_ = delegate( bool exists )
            {
                // With no server copy the local profile is uploaded; otherwise it is downloaded,
                // which leads into the load-from-server adapter above.
                if( !exists )
                    Natives.profileSaveToServer();
                else
                    Natives.profileLoadFromServer();
            }
      );

    }
    
    public static void synchToServer()
    {
        // Only asks whether a server save exists; the rest of the sync happens in the callbacks
        // set up by registerCallbacks.
        Natives.profileIsServerSaveExists();
    }
    
    public static void deleteServerSave()
    {
        Natives.profileDeleteServerSave();
    }
    
    public static void loadFromServer()
    {
        Natives.profileLoadFromServer();
    }
    
    public static void saveToServer()
    {
        Natives.profileSaveToServer();
    }
    
    public static void openExternalNetworkURL( int ext_net )
    {
      // In the editor the call does nothing, and an unavailable network is only logged.
      if( UnityEngine.Application.isEditor )
            return;

      if( ! Natives.isExternalNetworkURLAvailable( ext_net ) )
        Debug.Log( "[ProfileManager::openExternalNetworkURL]Network is not available!!!!!" );
      else
        Natives.openExternalNetworkURL( ext_net );
    }

    public static int createProfile( string name )
    {
      // In the editor -1 is returned without reaching the native side.
      if( UnityEngine.Application.isEditor )
        return -1;

      int profile_index = -1;

      IntPtrExW nmg_ptr_ex_w;
      nmg_ptr_ex_w = new IntPtrExW();
      // The ANSI copy lives only until the release below, so the native call must not keep the
      // pointer; every method here that passes a string follows this pattern.
      nmg_ptr_ex_w.allocateString( name );

      System.IntPtr local_ptr =  nmg_ptr_ex_w.ptr();
      profile_index = Natives.profileNewProfile( local_ptr );

      nmg_ptr_ex_w.release();

      return profile_index;
    }

    public static bool profileNameExists( string name )
    {
      IntPtrExW nmg_ptr_ex_w;
      nmg_ptr_ex_w = new IntPtrExW();
      nmg_ptr_ex_w.allocateString( name );

      System.IntPtr local_ptr =  nmg_ptr_ex_w.ptr();
      bool out_res = Natives.profileNameExists( local_ptr );

      nmg_ptr_ex_w.release();

      return out_res;
    }

    public static bool activateProfile( int index )
    {
        return Natives.profileActivateProfile( index );
    }

    public static int getProfileIndexByName( string name )
    {
      IntPtrExW nmg_ptr_ex_w;
      nmg_ptr_ex_w = new IntPtrExW();
      nmg_ptr_ex_w.allocateString( name );

      System.IntPtr local_ptr =  nmg_ptr_ex_w.ptr();
      int out_res = Natives.profileGetIndexByName( local_ptr );

      nmg_ptr_ex_w.release();

      return out_res;
    }

    public static void syncAchievements()
    {
      Natives.profileSyncAchievements();
    }

    public static void getServerScores( string table_id, int top_offset, int top_count, 
                                      int above_count, int below_count, GetScoresResultDelegate cb )
    {
      // Stored before the request, since the reply comes through the get-scores adapter, which
      // reads this field.
      get_scores_result_ = cb;
      IntPtrExW nmg_ptr_ex_w;
      nmg_ptr_ex_w = new IntPtrExW();
      nmg_ptr_ex_w.allocateString( table_id );

      System.IntPtr local_ptr =  nmg_ptr_ex_w.ptr();
      Natives.profileGetServerScores( local_ptr, top_offset, top_count, above_count, below_count );

      nmg_ptr_ex_w.release();
    }

    public static void submitServerScores( string table_id, SubmitScoresResultDelegate cb )
    {
      submit_scores_result_ = cb;
      IntPtrExW nmg_ptr_ex_w;
      nmg_ptr_ex_w = new IntPtrExW();
      nmg_ptr_ex_w.allocateString( table_id );

      System.IntPtr local_ptr =  nmg_ptr_ex_w.ptr();
      Natives.profileSubmitServerScores( local_ptr );

      nmg_ptr_ex_w.release();
    }

    public static void setScore( string table_id, int score )
    {
      IntPtrExW nmg_ptr_ex_w;
      nmg_ptr_ex_w = new IntPtrExW();
      nmg_ptr_ex_w.allocateString( table_id );

      System.IntPtr local_ptr =  nmg_ptr_ex_w.ptr();
      Natives.profileSetScore( local_ptr, score );

      nmg_ptr_ex_w.release();
    }

    public static int getScore( string table_id )
    {
      IntPtrExW nmg_ptr_ex_w;
      nmg_ptr_ex_w = new IntPtrExW();
      nmg_ptr_ex_w.allocateString( table_id );

      System.IntPtr local_ptr =  nmg_ptr_ex_w.ptr();
      int out_res = Natives.profileGetScore( local_ptr );

      nmg_ptr_ex_w.release();

      return out_res;
    }
    
    public static bool addAchievement( int index )
    {
      return Natives.profileAddAchievement( index );
    }

    public static bool getAchievement( int index )
    {
      return Natives.profileGetAchievement( index );
    }

    public static void save()
    {
      Natives.profileSave();
    }

    /// <summary>
    /// These signatures match what the native side calls; the pointer parameters refer to the
    /// length-prefixed buffers read in registerCallbacks.
    /// </summary>
    public delegate void SubmitScoresInternalDelegate( int error, 	
		        int record_id,
		        int global_pos,
		        int mounth_pos,
		        int week_pos
					);

    public delegate void GetScoresInternalDelegate( int error, 	
		        System.IntPtr positions,
		        System.IntPtr names,
		        System.IntPtr records
		  );

    public delegate void SubmitScoresResultDelegate( int error, 	
		        int global_pos,
		        int mounth_pos,
		        int week_pos
					);

    public delegate void GetScoresResultDelegate( int error, 	
		        int[] positions,
		        string[] names,
		        long[] records
		);

    public delegate void LoadInternalDelegate( System.IntPtr ptr );
    public delegate System.IntPtr SaveInternalDelegate();
    public delegate void BoolParamDelegate( bool flag ); 
    

  }
}
