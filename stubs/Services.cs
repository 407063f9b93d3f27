// Stand-ins for the game's online services, not the services themselves: Gamecenter is the
// leaderboard service, mobileIntegration the ad and analytics services. Each call is printed with
// its arguments; nothing is sent.
using System;

public class Gamecenter {
	public static void uploadScore(int score, string id, bool flag){
		Console.WriteLine("Gamecenter.uploadScore(" + score + ", " + id + ", " + flag + ")");
	}
}

public class mobileIntegration {
	public static void trackPageView(string name){
		Console.WriteLine("mobileIntegration.trackPageView(" + name + ")");
	}
	
	public static void showAd(){
		Console.WriteLine("mobileIntegration.showAd()");
	}
	
	public static void hideAd(){
		Console.WriteLine("mobileIntegration.hideAd()");
	}
}
