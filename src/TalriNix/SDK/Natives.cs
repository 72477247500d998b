/*
 * Exposes the native library "hcsdkunity" to managed code as one stateless static class whose
 * public methods forward their arguments unchanged to matching P/Invoke imports. The imports cover
 * the engine loop (init, update, draw, pointer input), server ads and articles, localized strings,
 * profiles with scores, achievements, purchases and server saves, GUI queries, analytics and demo
 * prompts. Data crosses as ints, bools and raw IntPtr values. The one exception is the active
 * localization short name, which is read into a managed String through IntPtrExR. No state is kept
 * and nothing is checked, so call order and argument ranges are whatever the native library
 * accepts.
 */
using System;
using System.Runtime.InteropServices;

using TalriNix.SDK.Utils;

namespace TalriNix.SDK
{
    public static class Natives
    {
        #region Entry point
        /// <summary>
        /// Every import below names this constant, so the runtime resolves one library per
        /// platform, adding the platform's usual prefix and suffix. The library is loaded lazily on
        /// the first call to any import, and that call throws DllNotFoundException if it cannot be
        /// found.
        /// </summary>
        private const String lib_name = "hcsdkunity";

        /// <summary>
        /// No EntryPoint is set on any import, so each extern method's own name is the exported
        /// symbol that gets looked up. Renaming one makes its first call throw
        /// EntryPointNotFoundException. The bool argument uses the default interop marshaling as a
        /// four-byte value.
        /// </summary>
        [DllImport(lib_name)]
        private static extern int nativeInit(int width, int height, IntPtr locales, bool separate_files, int achievements_count, int rms_protocol, int x_key);

        [DllImport(lib_name)]
        private static extern int nativeDeinit();

        [DllImport(lib_name)]
        private static extern int nativeUpdate(int delta);

        [DllImport(lib_name)]
        private static extern int nativeDraw();

        [DllImport(lib_name)]
        private static extern int nativePointerPressed(int id, int x, int y);

        [DllImport(lib_name)]
        private static extern int nativePointerReleased(int id, int x, int y);

        [DllImport(lib_name)]
        private static extern int nativePointerMoved(int id, int x, int y);

        /// <summary>
        /// Each public wrapper in this class has the same shape: it adds no validation, conversion
        /// or error handling, and the native int status comes back to the caller unchanged. The
        /// locales pointer is forwarded as is, so the caller is responsible for its contents and
        /// for keeping it valid during the call.
        /// </summary>
        public static int init(int width, int height, IntPtr locales, bool separate_files, int achievements_count, int rms_protocol, int x_key)
        {
            return nativeInit(width, height, locales, separate_files, achievements_count, rms_protocol, x_key);
        }

        public static int deinit()
        {
            return nativeDeinit();
        }

        /// <summary>
        /// The managed parameter is named dt, but it goes into the native delta argument with no
        /// unit conversion. For example, a caller passing 16 sends exactly 16.
        /// </summary>
        public static int update(int dt)
        {
            return nativeUpdate(dt);
        }

        public static int draw()
        {
            return nativeDraw();
        }

        /// <summary>
        /// The three pointer wrappers pass id, x and y straight through. Coordinates are not
        /// rescaled here against the width and height given to init, so callers must already supply
        /// them in whatever space the library uses.
        /// </summary>
        public static int pointerPressed(int id, int x, int y)
        {
            return nativePointerPressed(id, x, y);
        }

        public static int pointerReleased(int id, int x, int y)
        {
            return nativePointerReleased(id, x, y);
        }

        public static int pointerMoved(int id, int x, int y)
        {
            return nativePointerMoved(id, x, y);
        }
        #endregion

        #region Server ad
        /// <summary>
        /// Unlike the entry-point group, the ad and article imports return void. A failure in them
        /// therefore cannot surface as a return value through these calls.
        /// </summary>
        [DllImport(lib_name)]
        private static extern void nativeServerADInit(int move_type, int align, int x, int y);

        [DllImport(lib_name)]
        private static extern void nativeServerADPlay();

        [DllImport(lib_name)]
        private static extern void nativeServerADStop();

        /// <summary>
        /// This wrapper forwards move_type and align as plain ints. No enum or range check happens
        /// on the managed side.
        /// </summary>
        public static void serverADInit(int move_type, int align, int x, int y)
        {
            nativeServerADInit(move_type, align, x, y);
        }

        public static void serverADPlay()
        {
            nativeServerADPlay();
        }

        public static void serverADStop()
        {
            nativeServerADStop();
        }

        #endregion

        #region Server articles
        [DllImport(lib_name)]
        private static extern void nativeServerArticlesInit(int channel_index);

        [DllImport(lib_name)]
        private static extern void nativeServerArticlesShowButton(int channel_index, int x, int y, int anchor);

        [DllImport(lib_name)]
        private static extern void nativeServerArticlesHideButton(int channel_index);

        [DllImport(lib_name)]
        private static extern void nativeServerArticlesHide(int channel_index);

        [DllImport(lib_name)]
        private static extern void nativeServerArticlesShow(int channel_index);

        /// <summary>
        /// A bool return value also uses the default four-byte interop marshaling. If the native
        /// side returns a different width, the declared type here is what decides how the value is
        /// read.
        /// </summary>
        [DllImport(lib_name)]
        private static extern bool nativeServerArticlesIsShown(int channel_index);

        /// <summary>
        /// The flag argument is sent as a four-byte bool. The int result is returned exactly as the
        /// library produces it.
        /// </summary>
        [DllImport(lib_name)]
        private static extern int nativeServerArticlesGetArticlesQty(int channel_index, bool flag);

        public static void serverArticlesInit(int channel_index)
        {
            nativeServerArticlesInit(channel_index);
        }

        public static void serverArticlesShowButton(int channel_index, int x, int y, int anchor)
        {
            nativeServerArticlesShowButton(channel_index, x, y, anchor);
        }

        public static void serverArticlesHideButton(int channel_index)
        {
            nativeServerArticlesHideButton(channel_index);
        }

        /// <summary>
        /// This wrapper and serverArticleShow use the singular "Article" in their public names.
        /// They still call the plural nativeServerArticles entry points.
        /// </summary>
        public static void serverArticleHide(int channel_index)
        {
            nativeServerArticlesHide(channel_index);
        }

        public static void serverArticleShow(int channel_index)
        {
            nativeServerArticlesShow(channel_index);
        }

        public static bool isArticlesShown(int channel_index)
        {
            return nativeServerArticlesIsShown(channel_index);
        }

        public static int getArticlesQty(int channel_index, bool flag)
        {
            return nativeServerArticlesGetArticlesQty(channel_index, flag);
        }
        #endregion

        #region String manager
        [DllImport(lib_name)]
        private static extern void nativeStringsActivateLocalizationIndex(int index);

        /// <summary>
        /// Strings in this region cross as raw IntPtr values rather than managed strings. No
        /// marshaling happens here, so the encoding and lifetime of the pointed-to bytes are set
        /// entirely by the caller.
        /// </summary>
        [DllImport(lib_name)]
        private static extern void nativeStringsActivateLocalizationShortName(IntPtr short_lang);

        /// <summary>
        /// Next and Prev return the native int unchanged. This class does not interpret it, so any
        /// wrap-around or failure value is defined only by the library.
        /// </summary>
        [DllImport(lib_name)]
        private static extern int nativeStringsActivateNextLocalization();

        [DllImport(lib_name)]
        private static extern int nativeStringsActivatePrevLocalization();

        [DllImport(lib_name)]
        private static extern int nativeStringsGetActiveLocalizationIndex();

        /// <summary>
        /// The four getters here hand back raw pointers. Only the active short name is converted to
        /// a String, in stringsGetActiveLocalizationShort below; the others reach callers as
        /// IntPtr.
        /// </summary>
        [DllImport(lib_name)]
        private static extern IntPtr nativeStringsGetActiveLocalizationShort();

        [DllImport(lib_name)]
        private static extern IntPtr nativeStringsGetLocalizationsFull();

        [DllImport(lib_name)]
        private static extern IntPtr nativeStringsGetLocalizationsShort();

        [DllImport(lib_name)]
        private static extern IntPtr nativeStringsGetLocalizationsUseSystemFont();

        [DllImport(lib_name)]
        private static extern IntPtr nativeStringsGetPropertyStr(IntPtr ptr);

        [DllImport(lib_name)]
        private static extern void nativeStringsSetUTFReadMode(bool mode);

        [DllImport(lib_name)]
        private static extern void nativeStringsSetProperty(IntPtr key, IntPtr val);

        /// <summary>
        /// All four arguments are forwarded as pointers with no null check. A null IntPtr.Zero goes
        /// to the native call exactly as given.
        /// </summary>
        [DllImport(lib_name)]
        private static extern void nativeStringsReadFile(IntPtr file, IntPtr key_suffix, IntPtr key_form, IntPtr key_until);

        [DllImport(lib_name)]
        private static extern bool nativeStringsIsUseSystemFont();

        [DllImport(lib_name)]
        private static extern bool nativeStringsIsMultilang();

        [DllImport(lib_name)]
        private static extern IntPtr nativeStringsGetXProperty(IntPtr key);

        [DllImport(lib_name)]
        private static extern void nativeStringsGetStrings();

        /// <summary>
        /// In all three Def variants the default is passed as a pointer, even for the int and bool
        /// forms. The bool form is declared to return int, so callers get the raw integer rather
        /// than a marshaled bool.
        /// </summary>
        [DllImport(lib_name)]
        private static extern IntPtr nativeStringsGetPropertyStrDef(IntPtr key, IntPtr def_val);

        [DllImport(lib_name)]
        private static extern int nativeStringsGetPropertyIntDef(IntPtr key, IntPtr def_val);

        [DllImport(lib_name)]
        private static extern int nativeStringsGetPropertyBoolDef(IntPtr key, IntPtr def_val);

        public static void stringsActivateLocalizationIndex(int index)
        {
            nativeStringsActivateLocalizationIndex(index);
        }

        public static void stringsActivateLocalizationShortName(IntPtr short_lang)
        {
            nativeStringsActivateLocalizationShortName(short_lang);
        }
        
        public static int stringsActivateNextLocalization()
        {
            return nativeStringsActivateNextLocalization();
        }

        public static int stringsActivatePrevLocalization()
        {
            return nativeStringsActivatePrevLocalization();
        }

        public static int stringsGetActiveLocalizationIndex()
        {
            return nativeStringsGetActiveLocalizationIndex();
        }

        /// <summary>
        /// This is the one wrapper that turns a native result into a managed String. It takes the
        /// returned pointer, loads it into a fresh IntPtrExR and returns whatever readString
        /// produces from it.
        /// </summary>
        public static String stringsGetActiveLocalizationShort()
        {
            // A new reader is created on every call. Nothing is cached between calls, so each call
            // reads the pointer the library returns at that moment.
            IntPtrExR reader = new IntPtrExR();
            reader.set_ptr(nativeStringsGetActiveLocalizationShort());

            return reader.readString();
        }

        /// <summary>
        /// The raw pointer is returned without being read. Decoding it, and knowing how long it
        /// stays valid, is left to the caller.
        /// </summary>
        public static IntPtr stringsGetLocalizationsFull()
        {
            return nativeStringsGetLocalizationsFull();
        }

        public static IntPtr stringsGetLocalizationsShort()
        {
            return nativeStringsGetLocalizationsShort();
        }

        public static IntPtr stringsGetLocalizationsUseSystemFont()
        {
            return nativeStringsGetLocalizationsUseSystemFont();
        }

        public static IntPtr stringsGetPropertyStr(IntPtr ptr)
        {
            return nativeStringsGetPropertyStr(ptr);
        }

        /// <summary>
        /// The bool mode argument goes to the library as a four-byte value. This class does not
        /// record which mode is active.
        /// </summary>
        public static void stringsSetUTFReadMode(bool mode)
        {
            nativeStringsSetUTFReadMode(mode);
        }

        public static void stringsSetProperty(IntPtr key, IntPtr val)
        {
            nativeStringsSetProperty(key, val);
        }

        public static void stringsReadFile(IntPtr file, IntPtr key_suffix, IntPtr key_form, IntPtr key_until)
        {
            nativeStringsReadFile(file, key_suffix, key_form, key_until);
        }

        public static bool stringsIsUseSystemFont()
        {
            return nativeStringsIsUseSystemFont();
        }

        public static bool stringsIsMultilang()
        {
            return nativeStringsIsMultilang();
        }

        public static IntPtr stringsGetXProperty(IntPtr key)
        {
            return nativeStringsGetXProperty(key);
        }

        public static void stringsGetStrings()
        {
            nativeStringsGetStrings();
        }

        public static IntPtr stringsGetPropertyStrDef(IntPtr key, IntPtr def_val)
        {
            return nativeStringsGetPropertyStrDef(key, def_val);
        }

        public static int stringsGetPropertyIntDef(IntPtr key, IntPtr def_val)
        {
            return nativeStringsGetPropertyIntDef(key, def_val);
        }

        public static int stringsGetPropertyBoolDef(IntPtr key, IntPtr def_val)
        {
            return nativeStringsGetPropertyBoolDef(key, def_val);
        }
        #endregion

        #region Profile manager
        /// <summary>
        /// The ext_net selector is a plain int, and the int-taking imports in this region do no
        /// range checking. An out-of-range index reaches the native side unchanged.
        /// </summary>
        [DllImport(lib_name)]
        private static extern void nativeProfileOpenExternalNetworkURL(int ext_net);

        [DllImport(lib_name)]
        private static extern void nativeProfileOpenMoreGamesURL();

        [DllImport(lib_name)]
        private static extern bool nativeProfileIsExternalNetworkURLAvailable(int ext_net);

		[DllImport(lib_name)]
		private static extern int nativeProfileNewProfile(IntPtr name);

		[DllImport(lib_name)]
		private static extern bool nativeProfileRenameActiveProfile(IntPtr new_name);

		[DllImport(lib_name)]
		private static extern bool nativeProfileNameExists(IntPtr name);

        [DllImport(lib_name)]
        private static extern int nativeProfileGetProfileQty();

        [DllImport(lib_name)]
        private static extern IntPtr nativeProfileGetNameByIndex(int index);

        [DllImport(lib_name)]
        private static extern int nativeProfileGetIndexByName(IntPtr name);

        /// <summary>
        /// The index argument is forwarded even though the result is also an index. The wrapper
        /// simply passes through whatever the caller supplies.
        /// </summary>
        [DllImport(lib_name)]
        private static extern int nativeProfileGetActiveProfileIndex(int index);

        [DllImport(lib_name)]
        private static extern int nativeProfileDeleteProfile(int index);

        [DllImport(lib_name)]
        private static extern int nativeProfileDeleteActiveProfile();
        
        [DllImport(lib_name)]
        private static extern bool nativeProfileActivateProfile(int index);

        [DllImport(lib_name)]
        private static extern int nativeProfileActivatePrev();
        
        [DllImport(lib_name)]
        private static extern int nativeProfileActivateNext();

        [DllImport(lib_name)]
        private static extern void nativeProfileSyncAchievements();
        
        /// <summary>
        /// Table ids are pointers, while offsets and counts are ints. The counts go across
        /// unclamped, so negative or very large values reach the native call as given.
        /// </summary>
        [DllImport(lib_name)]
        private static extern void nativeProfileGetServerScores(IntPtr table_id, int top_offset, int top_count, int above_count, int below_count);

        [DllImport(lib_name)]
        private static extern void nativeProfileSubmitServerScores(IntPtr table_id);
        
        [DllImport(lib_name)]
        private static extern void nativeProfileSetScore(IntPtr table_id, int score);

        [DllImport(lib_name)]
        private static extern int nativeProfileGetScore(IntPtr table_id);
        
        [DllImport(lib_name)]
        private static extern bool nativeProfileAddAchievement(int index);

        [DllImport(lib_name)]
        private static extern bool nativeProfileGetAchievement(int index);
        
        [DllImport(lib_name)]
        private static extern void nativeProfileLoadFromServer();

        [DllImport(lib_name)]
        private static extern void nativeProfileSaveToServer();

        /// <summary>
        /// Delegates passed to these imports are marshaled into native function pointers. The
        /// marshaler does not keep the delegate alive for later invocations, so the registering
        /// code must hold a reference for as long as the library may call back.
        /// </summary>
        [DllImport(lib_name)]
        private static extern void nativeProfileRegisterSubmitScoresCallback(ProfileManager.SubmitScoresInternalDelegate cb);

        [DllImport(lib_name)]
        private static extern void nativeProfileRegisterGetScoresCallback(ProfileManager.GetScoresInternalDelegate cb);

        [DllImport(lib_name)]
        private static extern void nativeProfileRegisterLoadCallback(ProfileManager.LoadInternalDelegate cb);

        [DllImport(lib_name)]
        private static extern void nativeProfileRegisterSaveCallback(ProfileManager.SaveInternalDelegate cb);

        /// <summary>
        /// These two declarations spell "Profie" and "Proflie". Because the method name is the
        /// looked-up symbol, those spellings must match the library's exports exactly.
        /// </summary>
        [DllImport(lib_name)]
        private static extern void nativeProfieRegisterLoadFromServerCallback(ProfileManager.LoadInternalDelegate cb);

        [DllImport(lib_name)]
        private static extern void nativeProflieRegisterIsServerSaveExistsCallback(ProfileManager.BoolParamDelegate cb);

        /// <summary>
        /// This query and the server load, save and delete calls return void. Their outcomes are
        /// not visible through the calls themselves, and a BoolParamDelegate registration sits
        /// alongside this one.
        /// </summary>
        [DllImport(lib_name)]
        private static extern void nativeProfileIsServerSaveExists();

        [DllImport(lib_name)]
        private static extern void nativeProfileDeleteServerSave();

        [DllImport(lib_name)]
        private static extern void nativeProfileSave();
        
        [DllImport(lib_name)]
        private static extern void nativeProfileRegisterPurchaseStateChangedCallback(ProfileManager.PurchaseStateChanedDelegate cb);

        [DllImport(lib_name)]
        private static extern bool nativeProfilePurchaseProduct(int product);

        [DllImport(lib_name)]
        private static extern bool nativeProfileIsProductSupported(int product);

        /// <summary>
        /// The product argument is an int id. The returned count is passed back unchanged without
        /// interpretation.
        /// </summary>
        [DllImport(lib_name)]
        private static extern int nativeProfileGetProductsCount(int product);

        public static void openExternalNetworkURL(int ext_net)
        {
            nativeProfileOpenExternalNetworkURL(ext_net);
        }

        public static void openMoreGamesURL()
        {
            nativeProfileOpenMoreGamesURL();
        }

        public static bool isExternalNetworkURLAvailable(int ext_net)
        {
            return nativeProfileIsExternalNetworkURLAvailable(ext_net);
        }

		public static int profileNewProfile(IntPtr name)
		{
			return nativeProfileNewProfile(name);
		}

		public static bool profileRenameActiveProfile(IntPtr new_name)
		{
			return nativeProfileRenameActiveProfile(new_name);
		}

		public static bool profileNameExists(IntPtr name)
		{
			return nativeProfileNameExists(name);
		}

        public static int profileGetProfileQty()
        {
            return nativeProfileGetProfileQty();
        }

        public static IntPtr profileGetNameByIndex(int index)
        {
            return nativeProfileGetNameByIndex(index);
        }

        public static int profileGetIndexByName(IntPtr name)
        {
            return nativeProfileGetIndexByName(name);
        }

        public static int profileGetActiveProfileIndex(int index)
        {
            return nativeProfileGetActiveProfileIndex(index);
        }

        public static int profileDeleteProfile(int index)
        {
            return nativeProfileDeleteProfile(index);
        }

        public static int profileDeleteActiveProfile()
        {
            return nativeProfileDeleteActiveProfile();
        }

        public static bool profileActivateProfile(int index)
        {
            return nativeProfileActivateProfile(index);
        }

        public static int profileActivatePrev()
        {
            return nativeProfileActivatePrev();
        }

        public static int profileActivateNext()
        {
            return nativeProfileActivateNext();
        }

        public static void profileSyncAchievements()
        {
            nativeProfileSyncAchievements();
        }

        public static void profileGetServerScores(IntPtr table_id, int top_offset, int top_count, int above_count, int below_count)
        {
            nativeProfileGetServerScores(table_id, top_offset, top_count, above_count, below_count);
        }

        public static void profileSubmitServerScores(IntPtr table_id)
        {
            nativeProfileSubmitServerScores(table_id);
        }

        public static void profileSetScore(IntPtr table_id, int score)
        {
            nativeProfileSetScore(table_id, score);
        }

        public static int profileGetScore(IntPtr table_id)
        {
            return nativeProfileGetScore(table_id);
        }

        public static bool profileAddAchievement(int index)
        {
            return nativeProfileAddAchievement(index);
        }

        public static bool profileGetAchievement(int index)
        {
            return nativeProfileGetAchievement(index);
        }

        public static void profileLoadFromServer()
        {
            nativeProfileLoadFromServer();
        }

        public static void profileSaveToServer()
        {
            nativeProfileSaveToServer();
        }

        /// <summary>
        /// Each registration wrapper forwards the delegate object directly. The wrapper's own local
        /// reference ends when it returns, so a caller passing a delegate created inline keeps
        /// nothing alive past the call.
        /// </summary>
        public static void profileRegisterSubmitScoresCallback(ProfileManager.SubmitScoresInternalDelegate cb)
        {
            nativeProfileRegisterSubmitScoresCallback(cb);
        }

        public static void profileRegisterGetScoresCallback(ProfileManager.GetScoresInternalDelegate cb)
        {
            nativeProfileRegisterGetScoresCallback(cb);
        }

        public static void profileRegisterLoadCallback(ProfileManager.LoadInternalDelegate cb)
        {
            nativeProfileRegisterLoadCallback(cb);
        }

        public static void profileRegisterSaveCallback(ProfileManager.SaveInternalDelegate cb)
        {
            nativeProfileRegisterSaveCallback(cb);
        }

        /// <summary>
        /// This public method has the correctly spelled name and calls the misspelled
        /// nativeProfieRegisterLoadFromServerCallback import. It takes the same
        /// LoadInternalDelegate type as profileRegisterLoadCallback.
        /// </summary>
        public static void profileRegisterLoadFromServerCallback(ProfileManager.LoadInternalDelegate cb)
        {
            nativeProfieRegisterLoadFromServerCallback(cb);
        }

        public static void profileRegisterIsServerSaveExistsCallback(ProfileManager.BoolParamDelegate cb)
        {
            nativeProflieRegisterIsServerSaveExistsCallback(cb);
        }

        public static void profileIsServerSaveExists()
        {
            nativeProfileIsServerSaveExists();
        }
        
        public static void profileDeleteServerSave()
        {
            nativeProfileDeleteServerSave();
        }

        public static void profileSave()
        {
            nativeProfileSave();
        }

        /// <summary>
        /// The public name is shortened to profileRegisterPurchaseCallback, but it registers
        /// through nativeProfileRegisterPurchaseStateChangedCallback. It takes the delegate type
        /// spelled PurchaseStateChanedDelegate.
        /// </summary>
        public static void profileRegisterPurchaseCallback(ProfileManager.PurchaseStateChanedDelegate cb)
        {
            nativeProfileRegisterPurchaseStateChangedCallback(cb);
        }

        public static bool profilePurchaseProduct(int product)
        {
            return nativeProfilePurchaseProduct(product);
        }

        public static bool profileIsProductSupported(int product)
        {
            return nativeProfileIsProductSupported(product);
        }
        
        public static int profileGetProductsCount(int product)
        {
            return nativeProfileGetProductsCount(product);
        }
        #endregion

        #region GUI manager
        [DllImport(lib_name)]
        private static extern bool nativeIsGUIActive();

        /// <summary>
        /// The size is an int and is not checked here, so zero or negative values go to the
        /// library. The returned pointer is handed back as is.
        /// </summary>
        [DllImport(lib_name)]
        private static extern IntPtr nativeAllocateMemory(int size);

        /// <summary>
        /// The callback passed here is subject to the same lifetime rule as the profile callbacks.
        /// It must stay referenced by the caller while the dialog may still invoke it.
        /// </summary>
        [DllImport(lib_name)]
        private static extern void nativeShowQuitDialog(QuitDialog.QuitDialogDelegate callback);

        [DllImport(lib_name)]
        private static extern bool nativeIsGUIFullscreen();

        [DllImport(lib_name)]
        private static extern IntPtr nativeGetAppVersion();

        public static bool isGUIActive()
        {
            return nativeIsGUIActive();
        }

        public static IntPtr allocateMemory(int size)
        {
            return nativeAllocateMemory(size);
        }

        public static void showQuitDialog(QuitDialog.QuitDialogDelegate callback)
        {
            nativeShowQuitDialog(callback);
        }

        public static bool isGUIFullscreen()
        {
            return nativeIsGUIFullscreen();
        }

        /// <summary>
        /// The version comes back as a raw pointer, not a String. Callers must read it themselves,
        /// for example with the same IntPtrExR approach used for the localization short name.
        /// </summary>
        public static IntPtr getAppVersion()
        {
            return nativeGetAppVersion();
        }
        #endregion

        #region Analytics
        [DllImport(lib_name)]
        private static extern void nativeAnalyticsTrack(IntPtr event_name, IntPtr event_params);

        /// <summary>
        /// Both the event name and its parameters cross as pointers, and nothing here formats or
        /// validates them. The native call receives exactly the buffers the caller prepared.
        /// </summary>
        public static void analyticsTrack(IntPtr event_name, IntPtr event_params)
        {
            nativeAnalyticsTrack(event_name, event_params);
        }
        #endregion

        #region Demo
        [DllImport(lib_name)]
        private static extern bool nativeIsDemoVersion();

        [DllImport(lib_name)]
        private static extern void nativeShowDemoDialog();
        
        [DllImport(lib_name)]
        private static extern void nativeShowRateMe();

        public static bool isDemoVersion()
        {
            return nativeIsDemoVersion();
        }

        public static void showDemoDialog()
        {
            nativeShowDemoDialog();
        }
        
        /// <summary>
        /// Like showDemoDialog, this wrapper takes no arguments and returns nothing. It triggers
        /// the native prompt without giving the caller any feedback.
        /// </summary>
        public static void showRateMe()
        {
            nativeShowRateMe();
        }
        #endregion
    }
}
