/*
 * Plays the example Level frame by frame and checks WorldUpdater's screens, counters, saved
 * records and printed service calls. Each test builds a Level, which runs Start, and drives it
 * with presses, keys and the static counters the game reads. It then inspects GUI.drawn, the scene
 * Frame returns, PlayerPrefs and the captured output. State lives in statics and PlayerPrefs, so
 * the constructor resets the prefs each test relies on, and Start resets the counters.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The level keeps its state in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// WorldUpdater played through the example's scene and frames.
public class LevelTests {
	/// <summary>
	/// Collects the test's console output, so sound lines and printed service calls can be counted.
	/// </summary>
	StringWriter output = new StringWriter();
	
	/// <summary>
	/// xUnit makes a new instance per test, so each test starts with audio on, three skips, and no
	/// record or cookies in world 0.
	/// </summary>
	public LevelTests(){
		Console.SetOut(output);
		GlobalData.isLite = false;
		PlayerPrefs.SetInt("GameAudio", 1);
		PlayerPrefs.SetInt("NumberSkipsLeft", 3);
		for(int l=1;l<=3;l++){
			PlayerPrefs.SetInt("LevelComplete_0_" + l, 0);
			PlayerPrefs.SetInt("Cookies_0_" + l, 0);
		}
	}
	
	/// <summary>
	/// Splitting "showAd x showAd" on showAd gives three pieces, so the count is 2.
	/// </summary>
	int Count(string text){
		return output.ToString().Split(text).Length - 1;
	}
	
	// The texts and textures that the last frame drew.
	static string[] Drawn(){
		return GUI.drawn.Select(d => d.what).ToArray();
	}
	
	// One frame with a press at x,y; the scene it asked for.
	static string Click(Level level, float x, float y){
		Input.press = new Vector3(x, y, 0);
		return level.Frame();
	}
	
	static void Frames(Level level, int n){
		for(int i=0;i<n;i++)
			level.Frame();
	}
	
	// A level started with a press on the ready screen, its panel faded.
	static Level Running(params string[] args){
		var level = new Level(args);
		Click(level, 600, 600);
		Frames(level, 16);
		return level;
	}
	
	// The engine reaches its destination, then one frame.
	static void Arrive(Level level){
		// The wagon is left alone: checkFinal then reports a win if the targets are met, else a
		// loss.
		level.trains[0].finalizado = true;
		level.trains[0].finalizado_ok = true;
		level.Frame();
	}
	
	[Fact]
	public void StartSetsTheViewResetsTheCountersAndFreezesTime(){
		WorldUpdater.num_clicks = 5;
		WorldUpdater.gold_earned = 5;
		WorldUpdater.passengers_earned[1] = 1;
		WorldUpdater.state = 1;
		Time.timeScale = 1;
		var level = new Level("numTNT=2", "targetPassengers=0,1,0,0");
		// Field of view follows the screen: 14 at the default 1280x720, 18 at 1024x768.
		Assert.Equal(14, level.world.camera.fieldOfView, 3);
		Assert.Equal(0, WorldUpdater.num_clicks);
		Assert.Equal(0, WorldUpdater.gold_earned);
		Assert.Equal(0, WorldUpdater.passengers_earned[1]);
		Assert.Equal(2, WorldUpdater.num_tnt_restantes);
		Assert.Equal(0, WorldUpdater.state);
		Assert.Equal(0, Time.timeScale);
		Assert.False(AudioListener.pause);
		// Target 1 at index 1 hides char_sara, the wagon's second child; char_humbert, with target
		// 0, stays shown.
		Assert.False(GameObject.Find("char_sara").active);
		Assert.True(GameObject.Find("char_humbert").active);
		Assert.Contains("trackPageView(world1_01)", output.ToString());
		
		PlayerPrefs.SetInt("GameAudio", 0);
		level = new Level("screen=1024x768");
		Assert.Equal(18, level.world.camera.fieldOfView, 2);
		Assert.Equal(0, AudioListener.volume);
		Assert.True(AudioListener.pause);
	}
	
	[Fact]
	public void TutorialShowsItsTextThenTheReadyScreen(){
		var level = new Level("tutorial=TRY_AGAIN");
		// The tutorial text goes through LocaleManager, and the ready screen waits until a press
		// at 640,540 dismisses it.
		level.Frame();
		Assert.Contains("TRY AGAIN", Drawn());
		Assert.DoesNotContain("READY", Drawn());
		Click(level, 640, 540);
		level.Frame();
		Assert.Contains("READY", Drawn());
		Assert.Equal(0, WorldUpdater.state);
	}
	
	[Fact]
	public void ReadyScreenStartsOnAPressAnywhereAndFades(){
		var level = new Level("level=2");
		level.Frame();
		Assert.Contains("READY", Drawn());
		Assert.Contains("level 2", Drawn());
		Assert.Equal(0, Time.timeScale);
		Click(level, 1200, 700);
		Assert.Equal(1, WorldUpdater.state);
		Assert.Equal(1, Time.timeScale);
		Frames(level, 16);
		Assert.DoesNotContain("READY", Drawn());
	}
	
	[Fact]
	public void HudShowsGoldTntPassengersAndStars(){
		var level = Running("targetMoney=10", "numTNT=1", "targetPassengers=0,0,2,0", "minClicks=3");
		WorldUpdater.gold_earned = 4;
		WorldUpdater.num_clicks = 4;
		level.Frame();
		// Gold over target, TNT left, then the stars: 2 with 4 clicks against a minimum of 3, 0
		// with 10 clicks, 3 with 0.
		Assert.Equal(new[] { "4/10", "1", "2" }, GUI.drawn.Where(d => d.kind == "Label").Select(d => d.what));
		Assert.Contains("passenger2", Drawn());
		WorldUpdater.passengers_earned[2] = 2;
		WorldUpdater.num_clicks = 10;
		level.Frame();
		Assert.Contains("passenger2_in", Drawn());
		Assert.Equal("0", GUI.drawn.Last(d => d.kind == "Label").what);
		WorldUpdater.num_clicks = 0;
		level.Frame();
		Assert.Equal("3", GUI.drawn.Last(d => d.kind == "Label").what);
	}
	
	[Fact]
	public void PauseFreezesResumesRestartsAndLeaves(){
		var level = Running();
		// 100,100 pauses; on the pause panel 1000,550 resumes, 790,550 restarts the level's own
		// scene, which Frame rebuilds, and 590,550 leaves for intro_level.
		Click(level, 100, 100);
		Assert.Equal(2, WorldUpdater.state);
		Assert.Equal(0, Time.timeScale);
		level.Frame();
		Assert.Contains("PAUSED", Drawn());
		Click(level, 1000, 550);
		Assert.Equal(1, WorldUpdater.state);
		Assert.Equal(1, Time.timeScale);
		
		Click(level, 100, 100);
		Assert.Equal("world1_01", Click(level, 790, 550));
		Assert.Equal(0, WorldUpdater.state);
		
		level = Running();
		Click(level, 100, 100);
		Assert.Equal("intro_level", Click(level, 590, 550));
	}
	
	[Fact]
	public void AndroidKeysPauseARunningLevelAndLeaveOtherwise(){
		var level = Running();
		Input.keys.Add(KeyCode.Escape);
		Assert.Null(level.Frame());
		Assert.Equal(2, WorldUpdater.state);
		Assert.Equal(0, Time.timeScale);
		// Still held: the level stays paused.
		Input.keys.Add(KeyCode.Escape);
		// Frame moved Escape into keysBefore, so GetKeyDown is false for it.
		Assert.Null(level.Frame());
		Assert.Equal(2, WorldUpdater.state);
		Input.keys.Add(KeyCode.Menu);
		Assert.Equal("intro_level", level.Frame());
		
		level = new Level();
		Input.keys.Add(KeyCode.Home);
		Assert.Equal("intro_level", level.Frame());
	}
	
	[Fact]
	public void CheckFinalTellsRunningLossAndWin(){
		var level = new Level("targetMoney=10", "targetPassengers=0,1,0,0");
		var world = level.world;
		var train = level.trains[0];
		var wagon = level.trains[1];
		WorldUpdater.passengers_earned[1] = 1;
		// checkFinal gives 0 while running, 1 on a loss with error_cause set, and 2 on a win.
		Assert.Equal(0, world.checkFinal());
		
		wagon.descarrilado = 1;
		wagon.tiempo_descarrilado = 2.9f;
		Assert.Equal(0, world.checkFinal());
		wagon.tiempo_descarrilado = 3;
		Assert.Equal(1, world.checkFinal());
		Assert.Equal("CRASHED_TRAINS", world.error_cause);
		wagon.descarrilado = 0;
		
		// Gold is still 0 here, yet the cause is the destination, so that check comes first.
		train.finalizado = true;
		Assert.Equal(1, world.checkFinal());
		Assert.Equal("WRONG_DESTINATION", world.error_cause);
		
		train.finalizado_ok = true;
		WorldUpdater.gold_earned = 9;
		Assert.Equal(1, world.checkFinal());
		Assert.Equal("NOT_ENOUGH_MONEY", world.error_cause);
		
		WorldUpdater.gold_earned = 10;
		WorldUpdater.passengers_earned[1] = 0;
		Assert.Equal(1, world.checkFinal());
		Assert.Equal("MISSING_PASSENGERS", world.error_cause);
		
		// The wagon never arrived.
		WorldUpdater.passengers_earned[1] = 1;
		Assert.Equal(2, world.checkFinal());
	}
	
	[Fact]
	public void WinSavesABetterRecordAndSendsTheTotals(){
		// Level 2 already holds record 3 and 7 cookies, which the uploaded totals include.
		PlayerPrefs.SetInt("LevelComplete_0_2", 3);
		PlayerPrefs.SetInt("Cookies_0_2", 7);
		var level = Running("minClicks=4");
		// 5 clicks against a minimum of 4 earn two stars, saved as record 3; the 12 gold becomes
		// the level's cookies.
		WorldUpdater.num_clicks = 5;
		WorldUpdater.gold_earned = 12;
		Arrive(level);
		Frames(level, 40);
		Assert.Contains("LEVEL COMPLETE", Drawn());
		Assert.Equal(2, GUI.drawn.Count(d => d.what == "star" && d.rect.width > 100));
		Assert.Equal(1, Count("sound: Level complete con yahoo"));
		Assert.Equal(3, PlayerPrefs.GetInt("LevelComplete_0_1", 0));
		Assert.Equal(12, PlayerPrefs.GetInt("Cookies_0_1", 0));
		// Stars 2 + 2 = 4, cookies 7 + 12 = 19, and their sum 23.
		Assert.Contains("uploadScore(4, YOUR_STARS_LEADERBOARD_ID", output.ToString());
		Assert.Contains("uploadScore(19, YOUR_COOKIES_LEADERBOARD_ID", output.ToString());
		Assert.Contains("uploadScore(23, YOUR_STARSCOOKIES_LEADERBOARD_ID", output.ToString());
		
		level = Running("minClicks=4");
		// More clicks keep the old record and cookies despite 50 gold, and nothing is uploaded
		// again.
		WorldUpdater.num_clicks = 10;
		WorldUpdater.gold_earned = 50;
		Arrive(level);
		Assert.Equal(3, PlayerPrefs.GetInt("LevelComplete_0_1", 0));
		Assert.Equal(12, PlayerPrefs.GetInt("Cookies_0_1", 0));
		Assert.Equal(1, Count("YOUR_STARS_LEADERBOARD_ID"));
	}
	
	[Fact]
	public void LossShowsTheCauseAndSpendsASkipOnlyOnALevelWithNoRecord(){
		var level = Running("targetMoney=10");
		// Start set gold to 0, under the target of 10, so this arrival loses.
		Arrive(level);
		level.Frame();
		Assert.Contains("TRY AGAIN", Drawn());
		Assert.Contains("Not enough money", Drawn());
		Assert.Contains("Skip level (3 left)", Drawn());
		Assert.Equal(1, Count("sound: Try again"));
		// Skipping loads the next scene, spends a skip and saves record 1, done with no stars, for
		// a level with none.
		Assert.Equal("world1_02", Click(level, 1000, 550));
		Assert.Equal(2, PlayerPrefs.GetInt("NumberSkipsLeft", 3));
		Assert.Equal(1, PlayerPrefs.GetInt("LevelComplete_0_1", 0));
		
		PlayerPrefs.SetInt("LevelComplete_0_2", 3);
		level = Running("level=2", "targetMoney=10");
		Arrive(level);
		Assert.Equal("world1_03", Click(level, 1000, 550));
		Assert.Equal(2, PlayerPrefs.GetInt("NumberSkipsLeft", 3));
		Assert.Equal(3, PlayerPrefs.GetInt("LevelComplete_0_2", 0));
		
		PlayerPrefs.SetInt("NumberSkipsLeft", 0);
		level = Running("targetMoney=10");
		Arrive(level);
		// With no skips left, no next button is drawn and the press asks for no scene.
		Assert.DoesNotContain("next", Drawn());
		Assert.Null(Click(level, 1000, 550));
	}
	
	[Fact]
	public void NextLevelLoadsTheNextSceneOrTheFinalOne(){
		var level = Running();
		Arrive(level);
		Assert.Equal("world1_02", Click(level, 1000, 550));
		
		level = Running("level=3");
		Arrive(level);
		// LevelIntros marks level 3 with 2, so its next scene adds _final.
		Assert.Equal("world1_03_final", Click(level, 1000, 550));
	}
	
	[Fact]
	public void TutorialHintFadesInAndGoesAfterFiveSeconds(){
		var level = Running();
		WorldUpdater.createTutorialText("Mind the gap");
		level.Frame();
		var hint = GUI.drawn.Single(d => d.what == "Mind the gap");
		// Near-zero alpha shows the fade in; after 151 more frames, about 5 s, the hint is still
		// drawn, and after 153 it is not.
		Assert.True(hint.alpha < 0.1f);
		Frames(level, 150);
		Assert.Contains("Mind the gap", Drawn());
		Frames(level, 2);
		Assert.DoesNotContain("Mind the gap", Drawn());
	}
	
	[Fact]
	public void LiteBuildShowsAdsAtStartAndOnAWin(){
		GlobalData.isLite = true;
		var level = Running();
		// One showAd on start; hideAd comes between 297 and 317 frames after building, near 10 s,
		// and a win shows the ad again.
		Assert.Equal(1, Count("showAd"));
		Frames(level, 280);
		Assert.Equal(0, Count("hideAd"));
		Frames(level, 20);
		Assert.Equal(1, Count("hideAd"));
		Arrive(level);
		level.Frame();
		Assert.Equal(2, Count("showAd"));
	}
}
