/*
 * A texture-swapping button that calls ProfileManager.openExternalNetworkURL with networkId when
 * clicked. Start throws if networkId is still -1 or a texture is missing, and presses are ignored
 * while Core reports touch locked.
 */
using System;
using UnityEngine;

namespace TalriNix.SDK.Components
{
	public class SocialNetBtnCmp : MonoBehaviour
	{
		public int networkId = -1;
		public Texture normal;
		public Texture pressed;

		void Start()
		{
			if (networkId == -1) {
				throw new Exception("[ButtonCmp::Start] Invalid network id!!!");
			} 
			if (normal == null || pressed == null) {
				throw new Exception("[ButtonCmp::Start] Invalid texture!!!");
			}
			renderer.material.mainTexture = normal;
		}
			
		void OnMouseDown()
		{
			if (!Core.touch_locked()) {
				renderer.material.mainTexture = pressed;
			}
		}
		
		void OnMouseUp()
		{
			renderer.material.mainTexture = normal;
		}

		void OnMouseUpAsButton()
		{
			if (!Core.touch_locked()) {
				renderer.material.mainTexture = normal;	
                ProfileManager.openExternalNetworkURL(networkId);
			}
		}	
	}
}
