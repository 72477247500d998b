/*
 * A static wrapper over the native SDK in Natives. initialize registers the ProfileManager
 * callbacks, passes the screen size, locales and settings to native init, and prepares a 1x1
 * render texture. update then sends each frame's time and touches to native code, and draw blits
 * into that texture before native drawing. Every call that reaches native code returns at once in
 * the editor, and unexpected native result codes become exceptions. touch_locked_ tells scene
 * buttons whether the SDK's own GUI holds input.
 */
using System;
using TalriNix.SDK.Utils;
using UnityEngine;

namespace TalriNix.SDK
{
	public class Core
	{	
		/// <summary>
		/// Native result codes: 0 means success, 1 means the SDK consumed the event, 2 means the
		/// SDK has closed.
		/// </summary>
		const int HC_RESULT_OK = 0;
		const int HC_RESULT_EVENT_HANDLED = 1;
		const int HC_RESULT_EXIT = 2;

		public delegate void PostInitDelegate();
		private static PostInitDelegate post_init_;
		
		private static bool initialized_ = false;
		private static bool touch_locked_ = false;
		private static RenderTexture render_texture_ = null;
		private static Material material_ = null;
		private static Texture2D empty_texture_ = null;
			
		public static void registerPostInitCallback(PostInitDelegate cb)
		{
			post_init_ = cb;
		}
			
		public static bool touch_locked()
		{
			return touch_locked_;
		}
		
		public static bool initialized()
		{
			return initialized_;
		}
		
		public static void terminate()
		{	
			if (Application.isEditor) {
				return;
			}
		
			int res = Natives.deinit();
			
			if (res != HC_RESULT_OK) {
				throw new Exception("[Core::deinit] failed with " + res);
			}
		}

		public static void loadLibs()
		{
			if (Application.isEditor) {
				return;
			}
			Debug.Log("com.rensafen.unity.Lib load end");
		}


        /// <summary>
        /// Only the first call does any work. The locales string is copied into an unmanaged buffer
        /// for the native call and released right after it, before the result is checked.
        /// </summary>
        public static void initialize(int width, int height, string locales, bool separate_files, int achievements_count, int rms_protocol, int x_key)
		{
			Debug.Log("initialize");
			if (Application.isEditor) {
				return;
			}
			if (initialized_) {
				return;
			}
		
            ProfileManager.registerCallbacks();
			
			Debug.Log("initialize1");
            IntPtrExW intPtr = new IntPtrExW();
			intPtr.allocateString(locales);
			IntPtr locales_string = intPtr.ptr();
			
            int res = Natives.init(width, height, locales_string, separate_files, achievements_count, rms_protocol, x_key);
			intPtr.release();
			
			if (res != HC_RESULT_OK) {
				throw new Exception("[Core::init] failed with " + res);	    
			}
			Debug.Log("initialize2");
			
			render_texture_ = new RenderTexture(1, 1, 0);
			
			render_texture_.anisoLevel = 0;
			render_texture_.filterMode = FilterMode.Point;
			render_texture_.format = RenderTextureFormat.ARGB32;
			render_texture_.isCubemap = false;
			render_texture_.isPowerOfTwo = true;
			render_texture_.mipMapBias = 0.0f;
			render_texture_.useMipMap = false;
			render_texture_.wrapMode = TextureWrapMode.Clamp;
			
			if (!render_texture_.Create()) {
				throw new Exception("[Core::init] RenderTexture creation failed!!!!");
			}
			Debug.Log("initialize3");
			Debug.Log("initialize4");
			empty_texture_ = new Texture2D(1, 1);
			initialized_ = true;
			Debug.Log("initialize end");
		}

		public static void update()
		{
			if (Application.isEditor) {
				return;
			}
			if (!initialized_) {
				throw new Exception("[Core::update] SDK was not inited!!!");
			}
			// Frame time goes to native code in whole milliseconds; for example, 0.0167 s becomes
			// 16.
			int delta = (int)(Time.deltaTime * 1000);
			int res = Natives.update(delta);
			// An exit result is only logged, and input is still processed afterward.
			if (res == HC_RESULT_EXIT) {
				Debug.Log("SDK has been closed");
			} else if (res != HC_RESULT_OK) {
				throw new Exception("[Core::update] failed with " + res);	    
			}
			updateInput();
		}

		public static void draw()
		{	
			if (Application.isEditor) {
				return;
			}		
		
			if (!initialized_) {
				throw new Exception("[Core::draw] SDK was not inited!!!");
			}
		
			// The active render texture is switched to the SDK's for the blit and then restored,
			// so the game's render target is unchanged afterward.
			RenderTexture prevRT = RenderTexture.active;
			RenderTexture.active = render_texture_;
			Graphics.Blit(empty_texture_, render_texture_);
			RenderTexture.active = prevRT;
			
			int res = Natives.draw();
			if (res != HC_RESULT_OK) {
				throw new Exception("[Core::preDraw] failed with " + res);	    
			}
		}

		private static void updateInput()
		{
			// Each frame the lock starts from whether the native GUI is fullscreen, and it turns
			// on if the SDK handles any touch. Stationary touches are not forwarded.
			touch_locked_ = Natives.isGUIFullscreen();
			for (int i = 0; i < Input.touchCount; ++i) {
				Touch touch = Input.GetTouch(i);
				int res = 0;
				switch (touch.phase) {
				case TouchPhase.Began:
					// Native code expects a top-left origin, so y is flipped: y 100 on a screen
					// 720 high is sent as 620.
					res = Natives.pointerPressed(touch.fingerId, (int)touch.position.x, (int)(Screen.height - touch.position.y));
					if (res == HC_RESULT_OK) {
					} else if (res == HC_RESULT_EVENT_HANDLED) { 
						touch_locked_ = true;
					} else {
						throw new Exception("[RENSAFENCore::updateInput] failed with " + res);	    
					}
					break;
					
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					res = Natives.pointerReleased(touch.fingerId, (int)touch.position.x, (int)(Screen.height - touch.position.y));
					if (res == HC_RESULT_OK) {
					} else if (res == HC_RESULT_EVENT_HANDLED) { 
						touch_locked_ = true;
					} else {
						throw new Exception("[RENSAFENCore::updateInput] failed with " + res);	    
					}
					break;
					
				case TouchPhase.Moved:
					res = Natives.pointerMoved(touch.fingerId, (int)touch.position.x, (int)(Screen.height - touch.position.y));
					if (res == HC_RESULT_OK) {
					} else if (res == HC_RESULT_EVENT_HANDLED) {
						touch_locked_ = true;
					} else {
						throw new Exception("[RENSAFENCore::updateInput] failed with " + res);	    
					}
					break;
				}	
			}
		}
		
		public static string getApplicationVersion()
		{
			IntPtr ptr = Natives.getAppVersion();
			if (ptr == IntPtr.Zero) {
				Debug.Log("[Core::getApplicationVersion] ptr = NULL");
			}			
			IntPtrExR readable = new IntPtrExR(ptr);
			return readable.readString();
		}
		
		public static bool isDemoVersion()
		{
			return Natives.isDemoVersion() ? true : false;
		}
		
		public static void showDemoDialog()
		{
		Debug.Log("SHOW DEMO DIALOG");
			Natives.showDemoDialog();
		}
	}
}
