/*
 * Drives the SDK's Core from a scene object. Start launches two coroutines. init loads the
 * libraries, waits for the end of the frame, then initializes Core with the screen size and the
 * inspector settings. tick runs after every frame and calls Core.update, and also Core.draw when
 * _enabled is set. The static inited_ flag keeps tick idle until init has finished.
 */
using TalriNix.SDK;
using TalriNix.SDK.Utils;
using System.Collections;
using UnityEngine;

namespace TalriNix.SDK.Components
{
	public class CoreCmp : MonoBehaviour
	{
		public string locales = string.Empty;
		public bool separateFiles = false;
        public int achievementsCount = 40;
        public int rmsProtocol = 1;
		public bool isDestroyOnNextLevel;
		public int xorKey = 0xE8;
		public bool _enabled = true;
		static bool inited_ = false;

		void Start()
		{
            // Resetting the flag stops a new instance from ticking before its own init completes.
            inited_ = false;
			StartCoroutine("init");
			StartCoroutine("tick");
		}

        void Awake()
		{
            if (!isDestroyOnNextLevel) {
				DontDestroyOnLoad(gameObject);
			}
		}
		
		void OnEnable()
		{
		}
		
		void OnDisable()
		{
		}
		
		void OnPostRender()
		{
		}
		
		private IEnumerator init()
		{
			Debug.Log("core cmp init");
			Core.loadLibs();
			Debug.Log("core cmp load library end");
			yield return new WaitForEndOfFrame();
			Core.initialize(Screen.width, Screen.height, locales, separateFiles, achievementsCount, rmsProtocol, xorKey);
			Debug.Log("core cmp initialize end");
			inited_ = true;
			Debug.Log("core cmp init end");
		}
		
		private IEnumerator tick()
		{
			while (true) {
				
				yield return new WaitForEndOfFrame();
				if (inited_) {
                    Core.update();
					if(_enabled)
						Core.draw();
				}
			}
		}
	}
}
