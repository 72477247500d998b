/*
 * Shows the server articles button at a screen corner once Core is initialized. Start converts the
 * alignment and the percentage offsets into a pixel position and an anchor. init then waits for
 * Core, initializes ServerArticles and shows the button if autoPlay is set. Enabling and disabling
 * the object show or hide the button, and show and hide work only after init.
 */
using UnityEngine;
using System.Collections;

namespace TalriNix.SDK.Components
{
	public class ServerArticlesCmp : MonoBehaviour
	{
        public bool autoPlay = true;

		public enum Align
		{
			TOP_LEFT = 1,
			TOP_RIGHT,
			BOTTOM_LEFT,
			BOTTOM_RIGHT,
		}
		
		public Align align = Align.TOP_LEFT;
		public int offsetX = 0;
        public int offsetY = 0;

		private ServerArticles.Anchor anchor_;
		private int x_;
        private int y_;
        private bool inited_ = false;
		
		/// <summary>
		/// Offsets are percentages of the screen size: offsetX 5 on a screen 1280 wide gives 64
		/// pixels.
		/// </summary>
		private float calcAbsoluteX()
		{
			return Screen.width * offsetX * 0.01f;
		}
		
		private float calcAbsoluteY()
		{
			return Screen.height * offsetY * 0.01f;
		}
			
        void Start()
        {
            inited_ = false;
            setPosition();
            StartCoroutine("init");
        }
		
		private IEnumerator init()
		{
            while (!Core.initialized())
            {
                yield return new WaitForEndOfFrame();
            }
            ServerArticles.init();
            inited_ = true;
			if (autoPlay) {
				ServerArticles.showButton(x_, y_, (int)anchor_);
			}
		}
		
		void OnEnable()
		{
			if (inited_ && autoPlay) {
				ServerArticles.showButton(x_, y_, (int)anchor_);
			}
		}
		
		void OnDisable()
		{
			if (inited_ && autoPlay) {
				ServerArticles.hideButton();
			}
		}
		
		void show()
        {
            if (inited_) {
				ServerArticles.showButton(x_, y_, (int)anchor_);
			}
		}
		
		void hide()
		{
			if (inited_) {
				ServerArticles.hideButton();
			}
		}
		
		/// <summary>
		/// Right and bottom alignments measure from the far edge: BOTTOM_RIGHT with offsets 5 and
		/// 10 on 1280x720 gives x 1216 and y 648. The position is computed only once, in Start, so
		/// later changes to screen size or offsets are not applied.
		/// </summary>
		private void setPosition()
		{
			switch (align) {
			case Align.TOP_LEFT:
				anchor_ = ServerArticles.Anchor.TOP | ServerArticles.Anchor.LEFT;
				x_ = 0 + (int)calcAbsoluteX();
				y_ = 0 + (int)calcAbsoluteY();
				break;
			
			case Align.TOP_RIGHT:
				anchor_ = ServerArticles.Anchor.TOP | ServerArticles.Anchor.RIGHT;
				x_ = Screen.width - (int)calcAbsoluteX();
				y_ = 0 + (int)calcAbsoluteY();
				break;
			
			case Align.BOTTOM_LEFT:
				anchor_ = ServerArticles.Anchor.BOTTOM | ServerArticles.Anchor.LEFT;
				x_ = 0 + (int)calcAbsoluteX();
				y_ = Screen.height - (int)calcAbsoluteY();
				break;
			
			case Align.BOTTOM_RIGHT:
				anchor_ = ServerArticles.Anchor.BOTTOM | ServerArticles.Anchor.RIGHT;
				x_ = Screen.width - (int)calcAbsoluteX();
				y_ = Screen.height - (int)calcAbsoluteY();
				break;
			}
		}
	}
}
