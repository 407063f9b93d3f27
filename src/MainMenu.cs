/*
 * Holds the current world and 1-based level, draws white labels, sums saved stars and cookies over
 * LevelSelection's levels, and loads the next level.
 */
using UnityEngine;

public class MainMenu {
	public static TextAnchor default_anchor;
	public static int currentWorld = 0;
	// 1-based.
	public static int currentLevel = 1;
	
	static GUIStyle labelstyle;
	
	public static void showLabel(float x, float y, float w, float h, int size, string text){
		// The style is built once; size and alignment are reset on each call.
		if(labelstyle==null){
			labelstyle = new GUIStyle();
			labelstyle.font = (Font) Resources.Load("Fonts/GLAWB");
			labelstyle.normal.textColor = Color.white;
		}
		labelstyle.fontSize = size;
		labelstyle.alignment = default_anchor;
		GUI.Label(new Rect(x, y, w, h), text, labelstyle);
	}
	
	// A level's record is 1 + its stars, so 0 and 1 hold none.
	public static int countTotalEarnedStars(){
		var stars = 0;
		for(int w=0;w<LevelSelection.LevelNumbers.Length;w++){
			for(int l=1;l<=LevelSelection.LevelNumbers[w].Length;l++){
				// LevelComplete_0_1 at record 3, for example, adds 2 stars.
				var ls = PlayerPrefs.GetInt("LevelComplete_" + w + "_" + l, 0);
				if(ls > 1)
					stars += ls - 1;
			}
		}
		return stars;
	}
	
	public static int countEarnedCookies(){
		var cookies = 0;
		for(int w=0;w<LevelSelection.LevelNumbers.Length;w++){
			for(int l=1;l<=LevelSelection.LevelNumbers[w].Length;l++)
				cookies += PlayerPrefs.GetInt("Cookies_" + w + "_" + l, 0);
		}
		return cookies;
	}
	
	public static void loadNextLevel(){
		// Raising the level first makes index currentLevel-1 the next entry, so from level 1 it
		// asks for world1_02.
		currentLevel++;
		Application.LoadLevel(LevelSelection.LevelPath[currentWorld] + LevelSelection.LevelNumbers[currentWorld][currentLevel-1].ToString("00"));
	}
}
