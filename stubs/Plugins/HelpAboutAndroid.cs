// Stand-in for the carrier's help and about plugin: it writes that the dialog opened.
using UnityEngine;

public class HelpAboutAndroid
{
	static HelpAboutAndroid instance;

	public static HelpAboutAndroid Instance
	{
		get
		{
			if (instance == null)
				instance = new HelpAboutAndroid();
			return instance;
		}
	}

	public void showHelp()
	{
		Debug.Log("[HelpAbout] the carrier's help dialog opens");
	}

	public void showAbout()
	{
		Debug.Log("[HelpAbout] the carrier's about dialog opens");
	}
}
