// The tracks, scenes 3 to 6.
using UnityEngine;

public static partial class Scenes
{
	static void RegisterTracks()
	{
	}
}
