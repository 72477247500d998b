/*
 * Shows frame time and frames per second in an on-screen label, in edit mode too. Update counts
 * frames. Once more than updateInterval real seconds have passed, it creates the hidden label if
 * needed, computes the rates, writes them with one decimal and recolors the font. The label object
 * is destroyed when the component is disabled.
 */
using UnityEngine;

namespace TalriNix.SDK.Components
{
	[ExecuteInEditMode]
	public class FPSCmp : MonoBehaviour
	{	
		private float updateInterval = 1.0f;
		
		private GameObject fpsLabel;
		private double lastInterval;
		private float timeNow;
		private float fps;
		private float ms;
		private int frames;
		
		private GUIText gui = new GUIText();
	
		void Start()
		{
			lastInterval = Time.realtimeSinceStartup;
			frames = 0;
		}

		void OnDisable()
		{
			if(gui) {
                DestroyImmediate(gui.gameObject);
			}
		}

		void Update()
		{
			drawIndicatorFPS();
		}
        
		public void drawIndicatorFPS()
	    {
	        ++frames;
	        timeNow = Time.realtimeSinceStartup;
	        if (timeNow > lastInterval + updateInterval) {
				initGuiLabel();
				calculate();
				setFormatLabel("f1");
				frames = 0;
	            lastInterval = timeNow;
				changeColors();
			}
		}
		private void changeColors(){
			try{
				// The font is red below 10 fps, yellow below 30 and green otherwise; any exception
				// raised while recoloring is ignored.
				if(fps < 10){
					gui.font.material.color = Color.red;
				}
				else if(fps < 30){
					gui.font.material.color = Color.yellow;
				}
				else{
					gui.font.material.color = Color.green;
				}
			}catch{}
		}
		
		private void initGuiLabel()
		{
			if (!gui) {
				fpsLabel = new GameObject("indicatorFPS", typeof(GUIText));
                fpsLabel.hideFlags = HideFlags.HideAndDontSave;
                fpsLabel.transform.position = new Vector3( 0.02f, 0.05f, 0.0f );
                gui = fpsLabel.guiText;
                gui.fontSize = 35;
                gui.pixelOffset = new Vector2(5, 55);
			}
		}
		
		private void calculate()
		{
			// Example: 58 frames over 1.05 s gives 55.2 fps and 18.1 ms; the Max guard keeps ms
			// finite when fps is 0.
			fps = (float)(frames / (timeNow - lastInterval));
			ms =  1000.0f / Mathf.Max(fps, 0.00001f);
		}
		
		private void setFormatLabel()
		{
			gui.text = ms.ToString("f1") + " ms\n" + fps.ToString("f1") + " fps"; 
		}
		
		private void setFormatLabel(string format)
		{
			gui.text = ms.ToString(format) + " ms\n" + fps.ToString(format) + " fps";
		}
	}
}
