/*
 * Keeps one persistent instance that loads per-level high score tables, walk counts and a
 * notes-pressed counter from PlayerPrefs, pads them to levelCount levels, and writes them back on
 * SaveGame. Lists are stored as strings with each entry followed by "|", and empty entries are
 * dropped when loading. The static methods reach the data through i, so an instance must be
 * enabled before any of them is called.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class Save : MonoBehaviour {
	public static int levelCount = 3;

	public static Save i;

	string[] split;
	
	[HideInInspector]
	public List<List<float>> highscore;

	[HideInInspector]
	public List<List<string>> highscoreName;

	[HideInInspector]
	public List<int> walks;

	[HideInInspector]
	public int notesPressed;

    void OnEnable() {
		if (i == null) {
			i = this;
			DontDestroyOnLoad(gameObject);
		}
		else
			Destroy(gameObject);

		split = new string[]{"|"};

		GetData();
		InitData();
	}

	void InitData() {
		for (int i=walks.Count; i<levelCount; i++) {
			walks.Add(0);
		}
		for (int i=0; i<levelCount; i++) {
			if (highscore.Count < i) {
				highscore.Add(new List<float>());
				highscoreName.Add(new List<string>());
			}
			
			// An empty table gets a placeholder 0 score named "NUL", so the top-score getters find
			// an entry at index 0.
			if (highscore[i].Count == 0) {
				highscore[i].Add(0);
				highscoreName[i].Add("NUL");
			}
		}
	}

	void GetData() {
		GetHighscores();

		walks = StringToIntList(PlayerPrefs.GetString("walks").Split(split, System.StringSplitOptions.RemoveEmptyEntries));
		notesPressed = PlayerPrefs.GetInt("notesPressed");
	}

	public static void SaveGame() {
		i.SetData();
	}
	void SetData() {
		SetHighscores();

		string s = string.Empty;
		// For example, walks [2, 0, 5] is stored as "2|0|5|".
		for (int i=0; i<levelCount; i++)
			s += walks[i] + split[0];

		PlayerPrefs.SetString("walks", s);
		PlayerPrefs.SetInt("notesPressed", notesPressed);
	}

	void GetHighscores() {
		highscore = new List<List<float>>();
		highscoreName = new List<List<string>>();
		for (int i=0; i<levelCount; i++) {
			highscore.Add(StringToFloatList(PlayerPrefs.GetString("highscores" + i).Split(split, System.StringSplitOptions.RemoveEmptyEntries)));
			highscoreName.Add(PlayerPrefs.GetString("highscoreNames" + i).Split(split, System.StringSplitOptions.RemoveEmptyEntries).ToList());
		}
	}

	void SetHighscores() {
		for (int i=0; i<levelCount; i++) {
			string s = string.Empty;
			string n = string.Empty;
			for (int j=0; j<highscore[i].Count; j++) {
				// Scores and names are written entry for entry, so the two lists must stay the
				// same length.
				s += highscore[i][j] + split[0];
				n += highscoreName[i][j] + split[0];
			}
			PlayerPrefs.SetString("highscores" + i, s);
			PlayerPrefs.SetString("highscoreNames" + i, n);
		}
	}

	public static void AddHighscore(float score, string name, int levelIndex) {
		// The new score goes before the first lower score: in [0.9, 0.5], a score of 0.7 lands at
		// index 1, and a tie goes after the existing equal score. The table has no size limit.
		int index = 0;
		for (index=0; index<i.highscore[levelIndex].Count; index++)
			if (score > i.highscore[levelIndex][index]) break;

		i.highscore[levelIndex].Insert(index, score);
		// The name is inserted at the same index so it stays paired with its score.
		i.highscoreName[levelIndex].Insert(index, name);
	}

	public static float GetTopHighscore(int levelIndex) {
		return i.highscore[levelIndex][0];
	}

	public static string GetTopHighscoreName(int levelIndex) {
		return i.highscoreName[levelIndex][0];
	}

	List<float> StringToFloatList(string[] s) {
		List<float> ret = new List<float>();
		for (int i=0; i<s.Length; i++)
			ret.Add(float.Parse(s[i]));
		return ret;
	}
	List<int> StringToIntList(string[] s) {
		List<int> ret = new List<int>();
		for (int i=0; i<s.Length; i++)
			ret.Add(int.Parse(s[i]));
		return ret;
	}
}
