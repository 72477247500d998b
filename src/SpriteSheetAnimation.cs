/*
 * Plays a flipbook animation. A coroutine started in Start assigns the sprite sheet to the
 * material, then rewrites the mesh's first four UVs to show one tile at a time, waiting frameDelay
 * seconds between tiles. curFrame and normalizedTime report progress, and when looping is off the
 * object can destroy itself at the end.
 */
using UnityEngine;
using System.Collections;
public class SpriteSheetAnimation : MonoBehaviour {
	public Texture2D sequence;
	public bool loopAnimation = true;
	public float frameDelay = 0.03f;
	public int xTiles;
	public int yTiles;
	public bool autodestruct;	
	private int _curFrame;
	private float _normalizedTime;
	public int curFrame {
		get {
			return _curFrame;
		}
	}
	
	public float normalizedTime {
		get {
			return _normalizedTime;
		}
	}
	
	private IEnumerator AnimIE() {
		if (sequence != null) {
			renderer.material.mainTexture = sequence;
			Mesh mh = gameObject.GetComponent<MeshFilter>().mesh;
			
			int uvCount = mh.uv.Length;
			// Reduces to 1/xTiles by 1/yTiles; with 4 by 2 tiles each frame covers 0.25 by 0.5 of
			// the texture.
			Vector2 frameSize = new Vector2(((float)sequence.width/xTiles)/sequence.width,((float)sequence.height/yTiles)/sequence.height);
			int frameCount = xTiles*yTiles;
			do {
				_curFrame = 0;
				// Rows run from the top row (yStep = yTiles-1) downward and tiles run left to
				// right, with an extra one-frame wait after each row.
				for (int yStep = yTiles-1; yStep >=0; yStep--) {
					for (int xStep = 0; xStep < xTiles; xStep++) {
						Vector2 curFrameCoord = new Vector2(frameSize.x*xStep,frameSize.y*yStep);
						// Needs at least four UVs, ordered bottom-left, bottom-right, top-left,
						// top-right; any further UVs are set to zero.
						Vector2[] newUV = new Vector2[uvCount];
						newUV[0] = new Vector2(curFrameCoord.x,curFrameCoord.y);
						newUV[1] = new Vector2(curFrameCoord.x+frameSize.x,curFrameCoord.y);
						newUV[2] = new Vector2(curFrameCoord.x,curFrameCoord.y+frameSize.y);
						newUV[3] = new Vector2(curFrameCoord.x+frameSize.x,curFrameCoord.y+frameSize.y);
						mh.uv = newUV;
						_curFrame++;
						// Reaches 1 on the last tile of each pass.
						_normalizedTime = (float)_curFrame/frameCount;
						yield return new WaitForSeconds(frameDelay);
					}
					yield return null;
				}	
			} while (loopAnimation);
			
			if (autodestruct) {
				Destroy(gameObject);
			}
		}
	}
	
	protected void Start() {
		StartCoroutine("AnimIE");
	}
}
