/*
 * Checks that every translation key the game code asks for resolves to text in the Chinese table,
 * which DoTranslate answers with "error" on a miss. It also checks one achievement line and one
 * label filled by Translate.Localize.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class TranslationTests : GameTest
{
	[Fact]
	public void EveryKeyTheCodeAsksForIsTranslated()
	{
		StartToMenu();
		Menu menu = Menu.instance;
		string code = string.Join("\n", Directory.GetFiles(Repo("src"), "*.cs").Select(File.ReadAllText));
		// Captures only literal uppercase keys passed first to any DoTranslate method. Keys built
		// at runtime are invisible to the regex, so they are added by hand below.
		var keys = Regex.Matches(code, "DoTranslate\\w*\\s*\\(\"([A-Z_0-9]+)\"\\s*[,)]").Select(m => m.Groups[1].Value).ToList();
		for (int i = 1; i <= 5; i++) keys.AddRange(new[] { "ACH_" + i, "ACH_" + i + "_PRIZE", "STATS_" + i, "RANK_" + i, "TUTORIAL_" + i });
		keys.AddRange(new[] { "RATING_0", "RATING_1", "ENGINE", "WHEELS", "FUEL", "SAW", "NITRO", "GUN" });
		// Guards against the regex silently matching nothing, which would make the loop pass
		// vacuously.
		Assert.True(keys.Count > 60);
		foreach (string key in keys.Distinct()) Assert.True(menu.DoTranslate(key) != "error", key);
		Assert.Equal("error", menu.DoTranslate("NO_SUCH_KEY"));
		Assert.Equal("消灭 50 个僵尸", menu.DoTranslateAchievs("ACH_1", 1));
		Translate translate = GameObject.Find("Translate").GetComponent<Translate>();
		// The label is cleared first, so the final assert proves Localize wrote it.
		translate.c_programmer.text = "";
		translate.Localize("Chinese");
		Assert.Equal("-编程-", translate.c_programmer.text);
	}
}
