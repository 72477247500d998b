/*
 * Starts the server ad once Core reports that it is initialized. init polls at the end of each
 * frame, then configures ServerAD with the move type, alignment and position, and plays the ad if
 * autoPlay is set. After that, enabling or disabling the object plays or stops the ad when
 * autoPlay is on, and show and hide do the same on demand.
 */
using System.Collections;
using UnityEngine;

namespace TalriNix.SDK.Components {	
	public class ServerADCmp : MonoBehaviour
	{
        public bool autoPlay = true;
		public ServerAD.MoveType moveType = ServerAD.MoveType.FROM_LEFT_TOP;
		public ServerAD.Align align;
		public int x;
		public int y;
        public static bool inited_ = false;

		void Awake()
		{
		}
		
		void Start()
		{
			inited_ = false;
			StartCoroutine("init");
		}
		
		private IEnumerator init()
		{
			while (!Core.initialized()) {
				yield return new WaitForEndOfFrame();
			}
			ServerAD.init((int)moveType, (int)align, x, y);
			inited_ = true;
            if (autoPlay) {
                ServerAD.play();
            }
		}
		
		void OnEnable()
		{
            if (inited_ && autoPlay) {
				ServerAD.play();
			}
		}
		
		void OnDisable()
        {
            if (inited_ && autoPlay) {
				ServerAD.stop();
			}
		}
        
		public void show()
	    {
            if (inited_) {
				ServerAD.play();
			}
		}
		
		public void hide()
	    {
            if (inited_) {
				ServerAD.stop();
			}
		}
	}
}
