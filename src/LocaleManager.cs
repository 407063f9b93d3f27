/*
 * Turns text keys into English strings from one fixed table; a key the table lacks comes back
 * unchanged, so it is shown as the key itself.
 */
using System.Collections.Generic;

public class LocaleManager {
	static Dictionary<string, string> english = new Dictionary<string, string> {
		{ "READY", "READY" },
		{ "NIVEL_NUMBER", "level {nivel}" },
		{ "PAUSED", "PAUSED" },
		{ "LEVEL_COMPLETE", "LEVEL COMPLETE" },
		{ "TRY_AGAIN", "TRY AGAIN" },
		{ "SKIP_LEVEL", "Skip level ({skips_left} left)" },
		{ "WRONG_DESTINATION", "A train reached the wrong destination" },
		{ "CRASHED_TRAINS", "Trains crashed" },
		{ "MISSING_PASSENGERS", "Passengers are missing" },
		{ "NOT_ENOUGH_MONEY", "Not enough money" }
	};
	
	// An unknown key comes back as it is.
	public static string getLiteral(string key){
		string s;
		if(english.TryGetValue(key, out s))
			return s;
		return key;
	}
	
	// Puts value in place of {name}.
	public static string getLiteral(string key, string name, string value){
		// For example NIVEL_NUMBER with nivel and 2 gives "level 2"; every occurrence of the
		// placeholder is replaced.
		return getLiteral(key).Replace("{" + name + "}", value);
	}
}
