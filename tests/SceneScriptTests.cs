/*
 * Checks the small scene scripts where the menu, garage and track scenes place them: scaling to
 * the screen, screen placement, a pulsing alpha, frame counters, sprite frames, turning models,
 * the draggable garage camera, the car's shadow and the background scroll.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 30: the scene scripts, where the example's scenes place them.</summary>
public class SceneScriptTests : GameTest
{
	/// <summary>
	/// Returns the first scene object's component of type T. First throws InvalidOperationException
	/// when no object has one.
	/// </summary>
	static T Find<T>() where T : Component
	{
		return EngineHost.SceneObjects.Select(o => o.GetComponent<T>()).First(c => c != null);
	}

	[Fact]
	public void MenuSceneScriptsScalePlacePulseCountAndAnimate()
	{
		Screen.width = 1270;
		StartToMenu();
		Do("wait 40");
		// With orthographic size 5 on an 800 high screen, width 1270 gives a view 2 * 5 * 1270 /
		// 800 = 15.875 units wide. The container is scaled to fit 1280 into that, about 0.0124.
		float viewWidth = 2 * 5f * 1270 / 800;
		Assert.Equal(viewWidth / 1280, Find<MainContainer>().transform.localScale.x, 5);
		ScreenPoser poser = Find<ScreenPoser>();
		// The poser puts its object 0.8 of the half width right (6.35), at y = 100 + 4, then
		// disables itself.
		Assert.True(Vector3.Distance(new Vector3(0.8f * viewWidth / 2, 100 + 0.8f * 5, 8), poser.transform.position) < 1e-3f);
		Assert.False(poser.enabled);
		Assert.Equal(Mathf.Sin(Time.time), Find<main_animation>().renderer.material.color.a, 3);
		Assert.Equal("30", Find<FPSCounter>().guiText.text);
		// The FPS line holds milliseconds per frame first and frames per second third, so at about
		// 30 fps the first value is 1000 / 30.
		string[] fps = GameObject.Find("indicatorFPS").guiText.text.Split(' ', '\n');
		Assert.InRange(float.Parse(fps[2], System.Globalization.CultureInfo.InvariantCulture), 29f, 31f);
		Assert.Equal(1000 / float.Parse(fps[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(fps[0], System.Globalization.CultureInfo.InvariantCulture), 0);
		SpriteSheetAnimation sheet = Find<SpriteSheetAnimation>();
		int frame = sheet.curFrame;
		Vector2 uv = sheet.GetComponent<MeshFilter>().mesh.uv[0];
		Do("wait 3");
		Assert.NotEqual(frame, sheet.curFrame);
		Assert.NotEqual(uv, sheet.GetComponent<MeshFilter>().mesh.uv[0]);
	}

	[Fact]
	public void GarageAndTrackScriptsTurnScrollAndFollow()
	{
		ToGarage("select_desert");
		Transform barn = Find<RotateBarn>().transform;
		Transform pivot = Find<CameraGarage>().transform;
		float turned = pivot.eulerAngles.y, blades = barn.eulerAngles.z;
		Do("wait 30");
		// Over 30 frames the barn blades turn back by 13 degrees. Mathf.Repeat keeps this true
		// across the 0/360 wrap.
		Assert.Equal(13f, Mathf.Repeat(blades - barn.eulerAngles.z, 360), 1);
		Assert.NotEqual(turned, pivot.eulerAngles.y);
		turned = pivot.eulerAngles.y;
		Do("drag 200 0 10");
		// A 200 pixel drag turns the pivot by 35/30 degrees per pixel, about 233.3. The 0.5 margin
		// leaves room for the slow self-turn during the drag.
		Assert.InRange(Mathf.Repeat(pivot.eulerAngles.y - turned, 360), 200 * 35f / 30f, 200 * 35f / 30f + 0.5f);

		Do("tap up_go", "wait 30");
		DriveTo(60);
		Transform car = Menu.instance_car.transform;
		Transform shadow = Menu.instance.instance_projector.transform;
		// The shadow projector follows the car's x and stays 2 units above it.
		Assert.Equal(car.position.x, shadow.position.x, 3);
		Assert.Equal(car.position.y + 2, shadow.position.y, 3);
		Renderer background = Find<bgscroll>().renderer;
		// The background's texture offset is x = 1 and y = camera height * 0.002.
		Assert.Equal(new Vector2(1, Camera.main.transform.position.y * 0.002f), background.material.mainTextureOffset);
	}
}
