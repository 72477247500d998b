/*
 * Localizes the menu's text labels. Start picks the system language if it appears in languages and
 * otherwise falls back to Chinese. It then loads that language's section from an INI file into the
 * static words table and fills every TextMesh through menu.DoTranslate keys. It also hides the
 * share button.
 */
using UnityEngine;
using System.Collections.Generic;

public class Translate : MonoBehaviour {
	public Menu menu;
	/// <summary>
	/// Shared by every instance and never cleared, so a key missing from a newly loaded language
	/// keeps its earlier value.
	/// </summary>
	public static Dictionary<string, string> words = new Dictionary<string, string>();
	/// <summary>
	/// Entries must match Unity SystemLanguage names exactly, such as Russian or English, to be
	/// selected.
	/// </summary>
	public string[] languages;

	public TextMesh tutorial;

	public TextMesh results;
	public TextMesh credits;
	public TextMesh c_version;
	public TextMesh c_programmer;
	public TextMesh c_art;
	public TextMesh c_producing;
	public TextMesh c_music;
	public TextMesh c_sounds;
	public TextMesh c_testing;
	public TextMesh c_thanks;
	public TextMesh c_porting;
	public TextMesh pause;
	public TextMesh reset_profile;

	public TextMesh game_mode;
	public TextMesh loading;
	
	public TextMesh[] achieves;
	public TextMesh[] achieves_prize;
	public TextMesh buy;

	public TextMesh exit;
	public TextMesh continue_;

	public TextMesh final_title;
	public TextMesh distance;
	public TextMesh kills;
	public TextMesh coins;
	public TextMesh points;

	public TextMesh exit_title;

	public TextMesh stats;
	public TextMesh[] stats_table;
	public TextMesh stats_1;
	public TextMesh stats_2;
	public TextMesh stats_3;
	public TextMesh stats_4;
	public TextMesh stats_5;

	public TextMesh rank_text;
	public TextMesh rating_header_nickname;
	public TextMesh rating_header_scores;
	public TextMesh skin_title;

	public TextMesh don_item_text;
	public TextMesh[] donate_x;
	public TextMesh donate_all;

	public GameObject vkontakte_button;

	public Transform facebook_button;
	public Transform twitter_button;
	public GameObject vkontakte_button_share;
	public Transform rss_button;

	void Start () {
		string sys_lang = Application.systemLanguage.ToString();
		string local = string.Empty;
	
		// An unmatched system language leaves local empty, which selects Chinese below.
		for(int i=0;i<languages.Length;i++)
		{
			if(languages[i]==Application.systemLanguage.ToString()){
				local=Application.systemLanguage.ToString();
			}
		}
		Localize(local == string.Empty ? "Chinese" : local);
		if ((sys_lang != "Russian") && (sys_lang != "Ukrainian")) {
			vkontakte_button_share.SetActive (false);
		}
		// After this line the share button is inactive whatever the system language.
		vkontakte_button_share.SetActive (false);
	}

	void Update () {
	
	}

	public void Localize(string language){
		IniParser ini = new IniParser ();
		// Every key in the language's section is copied into words, replacing existing entries
		// with the same key.
		string[] keys = ini.EnumSection (language);
		foreach(string i in keys){
			words[i] = ini.GetSetting(language,i);
		}
		// Labels are filled only here, so they change again only through another Localize call.
		SetWords();
	}

	void SetWords(){
		
		don_item_text.text = menu.DoTranslate ("BTN_DONATE");

		tutorial.text = menu.DoTranslate ("TUTORIAL");

		credits.text = menu.DoTranslate("CREDITS");
		reset_profile.text = menu.DoTranslate ("RESET_PROFILE");

		loading.text = menu.DoTranslate ("LOADING");
		results.text = menu.DoTranslate("RESULTS");
		pause.text = menu.DoTranslate("PAUSE");

		buy.text = menu.DoTranslate("BUY");
		exit.text = menu.DoTranslate("EXIT");
		continue_.text = menu.DoTranslate("CONTINUE");

		final_title.text = menu.DoTranslate("FINAL_TITLE");
		distance.text = menu.DoTranslate ("DISTANCE");
		kills.text = menu.DoTranslate ("KILLS");
		coins.text = menu.DoTranslate ("COINS");
		points.text = menu.DoTranslate ("POINTS1");

		exit_title.text = menu.DoTranslate ("REALLY_EXIT");

		stats.text = menu.DoTranslate ("STATS");

		rank_text.text = menu.DoTranslate ("RANK_TEXT");
		rating_header_nickname.text = menu.DoTranslate ("RATING_NICKNAME");
		rating_header_scores.text = menu.DoTranslate ("RATING_SCORES");
		skin_title.text = menu.DoTranslate ("SELECT_SKIN");



		// The version label appends menu.game_version after the translated word, and each credits
		// heading is wrapped in dashes around its translation.
		c_version.text = menu.DoTranslate ("VERSION")+" "+menu.game_version;
		c_programmer.text = "-" + menu.DoTranslate ("PROGRAMMING")+"-";
		c_art.text = "-" + menu.DoTranslate ("ART")+"-";
		c_producing.text = "-" + menu.DoTranslate ("PRODUCING")+"-";
		c_music.text = "-" + menu.DoTranslate ("MUSIC")+"-";
		c_sounds.text = "-" + menu.DoTranslate ("SOUNDS")+"-";
		c_porting.text = "-" + menu.DoTranslate ("PORTING")+"-";
		c_testing.text = "-" + menu.DoTranslate ("TESTING")+"-";
		c_thanks.text = "-" + menu.DoTranslate ("SPECIAL_THANKS")+"-";

		TranslateDonate();
		TranslateAchieves ();
		TranslateStats ();
	}

	void TranslateDonate(){
		for(int i=0; i<donate_x.Length;i++){
			// Every donate label uses the same DONATE_X key, with its index passed to
			// menu.DoTranslateDonate.
			donate_x[i].text = menu.DoTranslateDonate ("DONATE_X", i);
		}

		donate_all.text = menu.DoTranslate ("DONATE_ALL");
	}

	void TranslateAchieves(){
		// Starts at 1, so element 0 of both arrays is left untouched; achieves_prize must be at
		// least as long as achieves. Keys run ACH_1 and ACH_1_PRIZE upward.
		for(int i=1;i<achieves.Length;i++){
			achieves[i].text = menu.DoTranslateAchievs("ACH_"+i, i);
			achieves_prize[i].text = menu.DoTranslate("ACH_"+i+"_PRIZE");
		}
	}
	
	void TranslateStats(){
		// Also skips element 0; keys run STATS_1 upward.
		for(int i=1;i<stats_table.Length;i++){
			stats_table[i].text = menu.DoTranslate("STATS_"+i);
		}
	}
}
