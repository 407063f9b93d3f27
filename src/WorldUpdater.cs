/*
 * Runs one level from its start to its end screen. Start resets the static counters, loads
 * textures, sounds and screen rects, and stops the clock by setting Time.timeScale to 0. OnGUI
 * then branches on the static state: 0 shows the tutorial or ready screen, 1 runs the level, 2
 * shows the pause panel. While the level runs, each GUI pass calls checkFinal, which reads the
 * TrainMovement component of every Player-tagged object together with the gold and passenger
 * counters. Once checkFinal returns nonzero, the result panel shows win or loss, saves progress,
 * and offers navigation. The static tutorial helpers draw a timed hint banner over the running
 * level.
 */
using UnityEngine;
using System;

[Serializable]
public class WorldUpdater : MonoBehaviour {
	public string tutorial;
	public Texture tutorial_image;
	public int minClicks;
	public int numTNT;
	public int targetMoney;
	/// <summary>
	/// Index i lines up with char_names[i], tex_passengers[i] and passengers_earned[i]. A value of
	/// 0 means that passenger kind is not required. Every loop here runs over exactly four entries.
	/// </summary>
	public int[] targetPassengers = new int[4];
	
	/// <summary>
	/// Filled by disablePassenger: at index i, the child object found for passenger kind i, or
	/// null.
	/// </summary>
	[NonSerialized]
	public static Transform[] characters;
	
	String[] char_names = new string[] { "char_humbert","char_sara","char_freddy","char_lavrof" };
	
	[NonSerialized]
	public static bool is_tutorial;
	
	Rect tutorial_img_rect;
	bool has_tnt;
	
	/// <summary>
	/// The click, TNT, gold and passenger counters are static, so they outlive a scene load. That
	/// is why Start zeroes them each time a level loads.
	/// </summary>
	[NonSerialized][HideInInspector]
	public static int num_clicks;
	
	[NonSerialized][HideInInspector]
	public static int num_tnt_restantes;
	
	[NonSerialized]
	public static float time_last_bomb;
	
	[NonSerialized][HideInInspector]
	public static float gold_earned;
	
	/// <summary>
	/// Compared against targetPassengers in checkFinal and showHUD to decide whether each passenger
	/// goal is met.
	/// </summary>
	[NonSerialized][HideInInspector]
	public static int[] passengers_earned = new int[4];
	
	float moveSpeed=3;
	
	[HideInInspector]
	public bool finish;
	[HideInInspector]
	public int finish_result;
	
	GameObject[] respawns;
	GameObject txt;
	
	GUIStyle textstyle;
	GUIStyle butstyle;
	
	public GUIStyle tutstyle;
	
	[NonSerialized]
	public static bool finished;
	/// <summary>
	/// The last checkFinal result: 0 in progress, 1 lost, 2 won. It stops changing once finished
	/// becomes true.
	/// </summary>
	int end;
	
	Rect rect_title;
	Rect rect_tut;
	Rect rect_tutplay;
	Rect rect_button_levels;
	Rect rect_button_restart;
	Rect rect_button_next;
	Rect rect_button_pause;
	
	Rect rect_button_lupa;
	
	Texture tex_levels;
	Texture tex_restart;
	Texture tex_next;
	Texture tex_play;
	Texture tex_pause;
	Texture tex_star;
	Texture tex_bomb;
	Texture tex_gold;
	Texture tex_bg;
	Texture tex_ready;
	Texture tex_ready3;
	
	[NonSerialized]
	public static Texture[] tex_passengers;
	
	[NonSerialized]
	public static Texture[] tex_passengers_in;
	
	Texture tex_level_success;
	Texture tex_level_fail;
	Texture tex_level_info;
	
	float time_to_start = 5;
	
	[NonSerialized]
	public static float start_time;
	
	/// <summary>
	/// State 1 is entered from showReadyButton or the pause panel's play button. State 2 is entered
	/// from the pause button or the Android keys, and both of those also set timeScale to 0.
	/// </summary>
	[NonSerialized]
	public static int state; // 0 -> Pre | 1 -> Sim | 2 -> Pause
	
	AudioClip click_clip;
	AudioClip ding_clip;
	AudioClip yahoo_clip;
	AudioClip try_again_clip;
	
	/// <summary>
	/// Makes sure only one end-of-level sound plays. It is set after the try-again clip as well as
	/// after the win clip.
	/// </summary>
	bool is_yahoo;
	
	GUIStyle buttonstyle;
	
	/// <summary>
	/// Realtime at which the win was detected. The star animation on the result panel is timed from
	/// it.
	/// </summary>
	float time_finish;
	
	Rect rect_bg;
	Rect rect_bg2;
	Rect rect_bg3;
	Rect rect_play2;
	
	/// <summary>
	/// OnGUI runs many times while the result panel is up. This flag keeps the ad, the progress
	/// save and the skip bookkeeping to one run per level load.
	/// </summary>
	bool finish_done;
	bool bannerHidden;
	
	/// <summary>
	/// fps holds the number of Update calls counted in the last realtime window of at least
	/// updateInterval seconds.
	/// </summary>
	int frames = 0;
	int fps = 0;
	const float updateInterval = 1.0F;
	double lastInterval = 0;
	
	int skips_left;
	
	/// <summary>
	/// Localization key for the loss reason, shown under TRY_AGAIN when it is not empty.
	/// </summary>
	public string error_cause = string.Empty;
	
	[NonSerialized]
	public static String tutorial_text;

	[NonSerialized]
	public static Rect tutorial_rect;

	[NonSerialized]
	public static Texture tutorial_tex;

	[NonSerialized]
	public static float tutorial_time;

	[NonSerialized]
	public static bool tutorial_on;
	
	[NonSerialized]
	public static Texture tutorial_img;
	
	[NonSerialized]
	public static Rect tutorial_img_rect2;
	
	public virtual void Start(){
		is_tutorial = false;
		
		tutorial_on = false;
		
		finished = false;
		state = 0;
		
		// Caps the frame rate at 30 for this level.
		Application.targetFrameRate = 30;
		
		bannerHidden = false;
		
		// Picks the camera FOV from the aspect ratio, and Lerp clamps t to [0,1]. At 16:9, ratio
		// is 1.7777 and t is 0, giving FOV 14. At 4:3, t is -2.25 * (1.3333 - 1.7777) ≈ 1.0,
		// giving FOV 18. Screens wider than 16:9 stay at 14.
		float ratio = (float) Screen.width / Screen.height;
		ratio = -2.25f * (ratio - 1.7777f);
		camera.fieldOfView = Mathf.Lerp(14f, 18f, ratio);
		
		tex_bg = (Texture) Resources.Load("Textures/pause_bg");
		// The panel background is 90% of screen width with 5% margins on each side, keeps the
		// texture's aspect, and is centered vertically. On a 1000-pixel-wide screen that gives x =
		// 50 and w = 900.
		var p = 0.05f;
		var w = Screen.width * (1 - 2*p);
		var h = w * tex_bg.height / tex_bg.width;
		rect_bg = new Rect(Screen.width * p, (Screen.height - h)/2, w, h);
		
		float ww;
		float hh;
		// This is only the first placement. drawRectTutorial overwrites tutorial_img_rect before
		// every draw.
		if(tutorial_image!=null){
			ww = Screen.width * 0.25f;
			hh = ww * tutorial_image.height / tutorial_image.width;
			tutorial_img_rect = new Rect(rect_bg.x + rect_bg.width *0.1f, rect_bg.y + rect_bg.height/2 - hh/2, ww, hh);
		}
		
		num_clicks = 0;
		num_tnt_restantes = numTNT;
		gold_earned = 0;
		passengers_earned[0] = 0;
		passengers_earned[1] = 0;
		passengers_earned[2] = 0;
		passengers_earned[3] = 0;
		
		click_clip = (AudioClip) Resources.Load("Audio/click", typeof(AudioClip));
		ding_clip = (AudioClip) Resources.Load("Audio/Rails/Start", typeof(AudioClip));
		yahoo_clip = (AudioClip) Resources.Load("Audio/WinLoose/Level complete con yahoo", typeof(AudioClip));
		// The try-again clip alternates by scene index: an even index loads "Try again1", an odd
		// one "Try again2".
		try_again_clip = (AudioClip) Resources.Load("Audio/WinLoose/Try again" + (Application.loadedLevel % 2 + 1) , typeof(AudioClip));
		
		int audioPref = PlayerPrefs.GetInt("GameAudio",1);
		
		// A saved value of 0 mutes and pauses the listener. Any other value, including the default
		// 1, turns sound on.
		if( audioPref == 0 ){
			AudioListener.volume =0;
			AudioListener.pause = true;	
		}
		else{
			AudioListener.volume =1;
			AudioListener.pause = false;
		}
		
		start_time = Time.realtimeSinceStartup;
		
		// Gameplay stays frozen until the ready button sets timeScale back to 1. That is why every
		// UI timer here uses realtimeSinceStartup rather than Time.time.
		Time.timeScale = 0;
		
		// These button rects use Screen.width for both width and height, so they stay square on
		// any aspect ratio.
		rect_title = new Rect(Screen.width*0.1f, Screen.height*0.2f, Screen.width*0.8f, Screen.height*0.4f);
		rect_button_levels = new Rect(Screen.width*0.41f, Screen.height*0.67f, Screen.width*0.1f, Screen.width*0.1f);
		rect_button_restart = new Rect(Screen.width*0.57f, Screen.height*0.67f, Screen.width*0.1f, Screen.width*0.1f);
		rect_button_next = new Rect(Screen.width*0.73f, Screen.height*0.67f, Screen.width*0.1f, Screen.width*0.1f);
		rect_button_pause = new Rect(Screen.height*0.05f, Screen.height*0.05f, Screen.width*0.1f, Screen.width*0.1f);
		
		rect_button_lupa = new Rect(Screen.width*0.65f, Screen.height*0.6f, Screen.width*0.1f, Screen.width*0.1f);
		
		rect_tutplay = new Rect(Screen.width*0.45f, Screen.height*0.66f, Screen.width*0.1f, Screen.width*0.1f);
		rect_tut = new Rect(Screen.width*0.1f, Screen.height*0.1f, Screen.width*0.8f, Screen.height*0.8f);
		
		tex_levels = (Texture) Resources.Load("Buttons/backlevels");
		tex_restart = (Texture) Resources.Load("Buttons/reload");
		tex_next = (Texture) Resources.Load("Buttons/next");
		tex_play = (Texture) Resources.Load("Buttons/play");
		tex_pause = (Texture) Resources.Load("Buttons/pause");
		tex_star = (Texture) Resources.Load("Buttons/star");
		tex_bomb = (Texture) Resources.Load("Buttons/bomb");
		tex_gold = (Texture) Resources.Load("Buttons/gold");
		
		tex_ready = (Texture) Resources.Load("Textures/ready_bg");
		tex_ready3 = (Texture) Resources.Load("Textures/ready_bg3");
		
		tex_level_success = (Texture) Resources.Load("Textures/icon_win");
		tex_level_fail = (Texture) Resources.Load("Textures/icon_loose");
		tex_level_info = (Texture) Resources.Load("Textures/icon_info");

		tex_passengers = new Texture[4];
		tex_passengers[0] = (Texture) Resources.Load("Textures/passenger0");
		tex_passengers[1] = (Texture) Resources.Load("Textures/passenger1");
		tex_passengers[2] = (Texture) Resources.Load("Textures/passenger2");
		tex_passengers[3] = (Texture) Resources.Load("Textures/passenger3");
		
		tex_passengers_in = new Texture[4];
		tex_passengers_in[0] = (Texture) Resources.Load("Textures/passenger0_in");
		tex_passengers_in[1] = (Texture) Resources.Load("Textures/passenger1_in");
		tex_passengers_in[2] = (Texture) Resources.Load("Textures/passenger2_in");
		tex_passengers_in[3] = (Texture) Resources.Load("Textures/passenger3_in");
		
		// The ready banner sits at the top-left, is half the screen wide, and keeps the aspect of
		// tex_ready. Its play button sits inside the banner's right end.
		rect_bg2 = new Rect(0, 0, Screen.width*0.5f, Screen.width*0.5f*tex_ready.height / tex_ready.width);
		
		rect_play2 = new Rect(rect_bg2.width - Screen.width*0.13f, Screen.height*0.017f, Screen.width*0.1f, Screen.width*0.1f);
		
		var h3 = Screen.width*0.5f*tex_ready3.height / tex_ready3.width;
		// The HUD strip is anchored at the top-right and raised by 45% of its height, so part of
		// it lies above the screen.
		rect_bg3 = new Rect(Screen.width - Screen.width*0.5f, -h3*0.45f, Screen.width*0.5f, h3);
		
		// Every object tagged Player must carry a TrainMovement. disablePassenger and checkFinal
		// read its fields without a null check.
		respawns = GameObject.FindGameObjectsWithTag("Player");
		
		
		txt = GameObject.Find("wintext");
		if(txt!=null)
			txt.active = false;
		
		textstyle = new GUIStyle();
		
		textstyle.font = (Font) Resources.Load("Fonts/GLAWB");
		textstyle.normal.textColor = Color.white;
		textstyle.alignment = TextAnchor.MiddleCenter;
		
		butstyle = new GUIStyle();
		
		buttonstyle = new GUIStyle();
		buttonstyle.normal.textColor = Color.white;
		buttonstyle.alignment = TextAnchor.MiddleCenter;
		
		
		// An empty tutorial string means there is no tutorial panel. Otherwise the field is used
		// as a LocaleManager key and replaced by the translated text, and the panel's play button
		// later sets it to null.
		if(tutorial==string.Empty)
			tutorial=null;
		else{
			tutorial = LocaleManager.getLiteral(tutorial);
			is_tutorial = true;
		}
		
		if(numTNT > 0)
			has_tnt = true;
		else
			has_tnt = false;
		
		
		
		mobileIntegration.trackPageView(Application.loadedLevelName);
		
		if(GlobalData.isLite || GlobalData.notGeniune)
			mobileIntegration.showAd();
		
		skips_left = PlayerPrefs.GetInt("NumberSkipsLeft", 3);
		
		// Must run after respawns is filled above.
		disablePassenger();
	}
	
	/// <summary>
	/// For each wagon, and for each required passenger kind not yet found, looks up the child named
	/// char_names[i] and deactivates it. The first wagon holding that child wins; if a wagon lacks
	/// it, the slot stays null and the next wagon is tried. With targetPassengers {0,2,0,1}, only
	/// indices 1 and 3 are searched.
	/// </summary>
	public virtual void disablePassenger(){
		characters = new Transform[4];
		foreach(GameObject respawn in respawns){
			TrainMovement comp = respawn.GetComponent<TrainMovement>();
			
			if(comp.is_wagon){
				for(int i=0;i<4;i++){
					if(characters[i] == null && targetPassengers[i]>0){
						characters[i] = respawn.transform.Find(char_names[i]);
						if(characters[i]!=null)
							characters[i].gameObject.SetActiveRecursively(false);
					}
				}
			}
		}
	}
	
	public virtual void Update(){
		
		frames++;
        float timeNow = Time.realtimeSinceStartup;
        if(timeNow >= lastInterval + updateInterval){
            fps = frames;
            frames = 0;
            lastInterval = timeNow;
        }
		
		// The Android back, menu and home keys leave for intro_level when the level is in the
		// ready state, paused, or finished. While it is running and not finished, they pause it
		// instead.
		if(Application.platform == RuntimePlatform.Android){
			if(Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home)){
				
				if(state == 0){
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					Application.LoadLevel("intro_level");
				}
				else if(state == 2){
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					Application.LoadLevel("intro_level");
				}else if(!finished){
						Time.timeScale = 0;
						state = 2;
				}else{
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					Application.LoadLevel("intro_level");
				}
			}
		}
	}
	
	
	/// <summary>
	/// Returns 0 while play goes on, 1 for a loss, 2 for a win. A win needs every non-wagon with
	/// color &gt; 0 to be finalizado, no loss, gold at least targetMoney, and every passenger
	/// target met. For example, with targetMoney 50 and gold_earned 40, the result is 1 with
	/// NOT_ENOUGH_MONEY, even if every train arrived correctly.
	/// </summary>
	public virtual int checkFinal(){
		
		var win = true;
		var loose = false;
		var hasPassengersEnough = true;
		
		foreach(GameObject respawn in respawns){
			TrainMovement comp = respawn.GetComponent<TrainMovement>();
			
			if(comp.color > 0 && !comp.is_wagon && !comp.finalizado){
				win = false;
				if(!loose)
					error_cause = "WRONG_DESTINATION";
			}
			
			if(!comp.is_wagon && comp.finalizado && !comp.finalizado_ok){
				loose = true;
				error_cause = "WRONG_DESTINATION";
			}
			
			// This derail check has no is_wagon test, so a wagon derailed for 3 or more in
			// tiempo_descarrilado also causes a loss.
			if(comp.descarrilado==1 && comp.tiempo_descarrilado >= 3){
				loose = true;
				error_cause = "CRASHED_TRAINS";
			}
				
		}
		
		// A kind counts as missing only when its target is above zero and fewer passengers have
		// been earned than the target.
		for(var i=0;i<4;i++){
					if(targetPassengers[i] > 0 && passengers_earned[i] < targetPassengers[i]){	
						if(!loose)
							error_cause = "MISSING_PASSENGERS";
						hasPassengersEnough = false;	
					}
				}
		
		// A loss outranks everything else, and a check that is not a loss leaves its cause. If
		// several checks fail, error_cause keeps the last one written.
		if(loose)
			return 1;
		else if(win){
			if(gold_earned < targetMoney){
				error_cause = "NOT_ENOUGH_MONEY";
				return 1;
			}
			else if(hasPassengersEnough)
				return 2;
			else{
				error_cause = "MISSING_PASSENGERS";
				return 1;
			}
		}else
			return 0;

	}
	
	
	/// <summary>
	/// Sizes the icon at 20% of the panel width, keeping the texture's aspect, and centers it 23.5%
	/// across and 31% down the panel. It writes the result into the shared tutorial_img_rect.
	/// </summary>
	public virtual void drawRectTutorial(Texture tut_img){
		var img_width = rect_bg.width * 0.2f;
		var img_height = img_width * tut_img.height / tut_img.width;
		tutorial_img_rect.x = rect_bg.x + rect_bg.width * 0.235f - img_width/2;
		tutorial_img_rect.y = rect_bg.y + rect_bg.height * 0.31f - img_height/2;
		tutorial_img_rect.width = img_width;
		tutorial_img_rect.height = img_height;
		GUI.DrawTexture(tutorial_img_rect, tut_img);
	}
	
	public virtual void OnGUI () {
		if(state == 0){	
			
			// With no tutorial, the ready banner is drawn with click enabled and the HUD behind
			// it. Starting play switches state to 1.
			if(tutorial==null){
				is_tutorial = false;
				showReadyButton(true, 1);
				showHUD();
			}else{
			
				showBG();
			
				if(tutorial_image!=null){
					drawRectTutorial(tutorial_image);
					
					MainMenu.default_anchor = TextAnchor.MiddleLeft;
					MainMenu.showLabel(rect_tut.left + rect_tut.width*0.4f, rect_tut.top, rect_tut.width*0.5f, rect_tut.height*0.8f, 30, tutorial);
				}else{
					drawRectTutorial(tex_level_info);
					
					MainMenu.default_anchor = TextAnchor.MiddleLeft;
					MainMenu.showLabel(rect_tut.left + rect_tut.width*0.4f, rect_tut.top, rect_tut.width*0.5f, rect_tut.height*0.8f, 30, tutorial);
				}
				
				// Clearing tutorial sends the next GUI pass into the ready-banner branch above.
				if( GUI.Button(rect_tutplay, tex_play, butstyle) ){
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					
					tutorial = null;
				}
			}
			
        }else if(state == 2){ //PAUSE
			
			showBG();
			drawRectTutorial(tex_level_info);
			
			MainMenu.default_anchor = TextAnchor.UpperCenter;
			MainMenu.showLabel(rect_bg.xMin + rect_bg.width*0.3f, rect_bg.yMin + rect_bg.height* 0.16f, rect_bg.width*0.7f, rect_bg.height, 70, LocaleManager.getLiteral("PAUSED"));
			
			// Resume reuses the next button's position, drawn with the play texture.
			if( GUI.Button(rect_button_next, tex_play, butstyle) ){
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				Time.timeScale = 1;
				state = 1;
			}
			
			if( GUI.Button(rect_button_levels, tex_levels, butstyle) ){
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				Application.LoadLevel("intro_level");
			}
			
			if( GUI.Button(rect_button_restart, tex_restart, butstyle) ){
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				Application.LoadLevel(Application.loadedLevelName);
			}
			
		}else {
			
			// For the first 0.5 s of play, the ready banner fades out with alpha 1 - 2t; at t =
			// 0.25 the alpha is 0.5. click is false here, so the fading banner cannot restart the
			// level.
			float time_in_load = Time.realtimeSinceStartup - start_time;
			
			if(time_in_load < 0.5f){
				
				GUI.color = new Color(1,1,1,1-time_in_load*2);
				
				showReadyButton(false, 1-time_in_load*2);
				
				GUI.color = new Color(1,1,1,1);
			}
			
			// For GlobalData.isLite or notGeniune builds, the ad is hidden once, after 10 s of
			// play.
			if((GlobalData.isLite || GlobalData.notGeniune) && time_in_load > 10 && !bannerHidden){
				bannerHidden = true;
				mobileIntegration.hideAd();
			}
			
			if(!finished){
				
				// checkFinal runs on every GUI pass until it returns nonzero. After that, finished
				// stays true and end is frozen.
				end = checkFinal();
				if(end > 0)
					finished = true;
				
				if(end == 2){
					if(!is_yahoo){
						AudioSource.PlayClipAtPoint(yahoo_clip, transform.position);
						is_yahoo = true;
						time_finish = Time.realtimeSinceStartup;
					}
				}else if(end > 0 && !is_yahoo){
					AudioSource.PlayClipAtPoint(try_again_clip, transform.position);
					is_yahoo = true;
				}
				
				// The pause button only appears after the 0.5 s fade, so it does not overlap the
				// fading banner.
				if(time_in_load > 0.5f)
				if(GUI.Button (rect_button_pause, tex_pause, butstyle)) { //pause
					
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					Time.timeScale = 0;
					
					state = 2;
				}
			}
			
			showHUD();
			
			if(finished){
				
				showBG();
				
				if(end == 2){
					drawRectTutorial(tex_level_success);
					
					MainMenu.default_anchor = TextAnchor.UpperCenter;
					MainMenu.showLabel(rect_bg.xMin + rect_bg.width*0.3f, rect_bg.yMin + rect_bg.height* 0.16f, rect_bg.width*0.7f, rect_bg.height, 70, LocaleManager.getLiteral("LEVEL_COMPLETE"));
					
					if (GUI.Button (rect_button_next, tex_next, butstyle)) { //next
						AudioSource.PlayClipAtPoint(click_clip, transform.position);

						GoToNextLevel();
					}
					
					
					// Every click beyond minClicks costs one star, clamped to the range 0 to 3.
					// With minClicks 4, five clicks give 2 stars; three clicks give 4, which is
					// clamped to 3.
					var numStars = 3 - (num_clicks - minClicks);
					
					if(numStars<0) numStars = 0;
					if(numStars>3) numStars = 3;
					
					int i;
					var star_size = Screen.width * 0.14f;
					buttonstyle.normal.background = (Texture2D) tex_star;
					var spacing = 0.5f;
					float animStar = 0;
					for(i=0; i<numStars; i++){
						
						// Star i starts 0.5·i s after the win and grows over 0.5 s from its
						// center. animStar is the grow fraction, running from 0 to 1.
						if(Time.realtimeSinceStartup - time_finish >= spacing*i){
							
							animStar = (Time.realtimeSinceStartup - time_finish - spacing*i) / spacing;
							if(animStar > 1)
								animStar = 1;
							
							var r = new Rect((Screen.width-1.6f*star_size)/2 + i*(star_size * 1.14f) + star_size*(1-animStar)/2
									, Screen.height * 0.4f + star_size*(1-animStar)/2
									, star_size * animStar, star_size * animStar);
							GUI.Button(r, string.Empty, buttonstyle);
						}
					}
					
					if(!finish_done){
						if(GlobalData.isLite || GlobalData.notGeniune)
							mobileIntegration.showAd();
						
						// The saved value is 1 + stars: 0 means never completed, and 1 means
						// completed with no stars or skipped. It is only written when it is not
						// lower than the stored record.
						var ls = PlayerPrefs.GetInt("LevelComplete_" + MainMenu.currentWorld + "_" + MainMenu.currentLevel, 0);
						
						if(ls <= 1 + numStars){
							PlayerPrefs.SetInt("LevelComplete_" + MainMenu.currentWorld + "_" + MainMenu.currentLevel, 1 + numStars);
							// Gold is truncated to int and saved with a better star record, or at
							// the same star count when it is more than the saved gold.
							if(ls < 1 + numStars || (int) gold_earned > PlayerPrefs.GetInt("Cookies_" + MainMenu.currentWorld + "_" + MainMenu.currentLevel, 0))
								PlayerPrefs.SetInt("Cookies_" + MainMenu.currentWorld + "_" + MainMenu.currentLevel, (int) gold_earned);
							PlayerPrefs.Save();
							
							// The leaderboard totals are recomputed from prefs after the save, so
							// they include this level's new record.
							var starsEarned = MainMenu.countTotalEarnedStars();
							var totalCookiesEarned = MainMenu.countEarnedCookies();
							Gamecenter.uploadScore(starsEarned, "YOUR_STARS_LEADERBOARD_ID", false);
							Gamecenter.uploadScore(totalCookiesEarned, "YOUR_COOKIES_LEADERBOARD_ID", false);
							Gamecenter.uploadScore(starsEarned + totalCookiesEarned, "YOUR_STARSCOOKIES_LEADERBOARD_ID", false);
						}
						
						finish_done = true;
					}
					
				}else if(end == 1){
					drawRectTutorial(tex_level_fail);
					
					MainMenu.default_anchor = TextAnchor.UpperCenter;
					MainMenu.showLabel(rect_bg.xMin + rect_bg.width*0.3f, rect_bg.yMin + rect_bg.height* 0.16f, rect_bg.width*0.7f, rect_bg.height, 70, LocaleManager.getLiteral("TRY_AGAIN"));
					
					if(error_cause != string.Empty){
						MainMenu.default_anchor = TextAnchor.UpperCenter;
						MainMenu.showLabel(rect_bg.xMin + rect_bg.width*0.35f, rect_bg.yMin + rect_bg.height* 0.36f, rect_bg.width*0.6f, rect_bg.height*0.5f, 40, LocaleManager.getLiteral(error_cause));
					}
					
					// The skip button shows only while skips remain. A skip is only used up, and
					// the level marked with 1, when the level has never been completed.
					if(skips_left > 0){
						MainMenu.showLabel(rect_button_next.x - Screen.width * 0.1f, rect_button_next.yMin - Screen.height * 0.05f, rect_button_next.width + Screen.width * 0.2f, Screen.height * 0.05f, 22, LocaleManager.getLiteral("SKIP_LEVEL", "skips_left", "" + skips_left));
						
						if(GUI.Button(rect_button_next, tex_next, butstyle)) { //next
							AudioSource.PlayClipAtPoint(click_clip, transform.position);

							if(!finish_done){
								var ls = PlayerPrefs.GetInt("LevelComplete_" + MainMenu.currentWorld + "_" + MainMenu.currentLevel, 0);
								
								if(ls == 0){
									PlayerPrefs.SetInt("NumberSkipsLeft", skips_left-1);
									PlayerPrefs.SetInt("LevelComplete_" + MainMenu.currentWorld + "_" + MainMenu.currentLevel, 1);
								
									PlayerPrefs.Save();
								}
								finish_done = true;
							}
							GoToNextLevel();						
						}
					
					}
				}
				
				// The levels and restart buttons appear on both the win panel and the loss panel.
				if(GUI.Button (rect_button_levels, tex_levels, butstyle)) { //levels
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					Application.LoadLevel("intro_level");
				}
				
				if(GUI.Button (rect_button_restart, tex_restart, butstyle)) { //restart
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					Application.LoadLevel(Application.loadedLevelName);
				}
				
			}else{
				// While the level runs, any active hint banner is drawn over the HUD.
				showTutorialText();
			}
			
        }
		
	}
	
	public virtual void GoToNextLevel(){
					// Indexes with currentLevel - 1, so currentLevel is treated as 1-based.
					var is_final = LevelSelection.LevelIntros[MainMenu.currentWorld][MainMenu.currentLevel-1];
					
					// A value of 2 or 3 loads a final scene named LevelPath plus a two-digit level
					// number plus "_final". Level 7, for example, appends "07_final". Any other
					// value moves on through MainMenu.loadNextLevel.
					if(is_final == 2 || is_final == 3){
						var s = string.Empty;
						var level_number = LevelSelection.LevelNumbers[MainMenu.currentWorld][MainMenu.currentLevel-1];
						
						if(level_number < 10 )
							s += "0";
						s += level_number;
						
						Application.LoadLevel( LevelSelection.LevelPath[MainMenu.currentWorld] + s + "_final");
					}else
						MainMenu.loadNextLevel();
	}
	
	
	/// <summary>
	/// Lays out the HUD from right to left. start_pos begins at 1, the right edge as a fraction of
	/// screen width, and shifts left before each item drawn. Example with gold and one passenger:
	/// gold at 0.85, passenger at 0.74, stars at 0.63. With no other items, the stars land at 0.89.
	/// </summary>
	public virtual void showHUD(){
		Rect r = new Rect();
		var start = true;
		float start_pos = 1;
		
		showBG3(1);
		if(targetMoney > 0){
			if(start){
				start_pos -= 0.15f;
				start = false;
			}
			
			
			MainMenu.default_anchor = TextAnchor.UpperLeft;
			MainMenu.showLabel(Screen.width*(start_pos),  0, Screen.width*0.19f, Screen.height*0.2f, 30, "" + gold_earned + "/" + targetMoney);
			
			r = new Rect(Screen.width*(start_pos - 0.055f), Screen.width*0, Screen.width*0.05f, Screen.width*0.05f);
			buttonstyle.normal.background = (Texture2D) tex_gold;
			// Empty buttons are used only to draw a texture. Every such call changes the
			// background of the shared buttonstyle first.
			GUI.Button (r, string.Empty, buttonstyle);
			start = true;
		}
		
		if(has_tnt){
			if(start){
				start_pos -= 0.09f;
				start = false;
			}
			
			MainMenu.default_anchor = TextAnchor.UpperLeft;
			MainMenu.showLabel(Screen.width*(start_pos), 0, Screen.width*0.1f, Screen.height*0.2f, 30, "" + num_tnt_restantes);
			r = new Rect(Screen.width*(start_pos - 0.065f), -Screen.width*0.01f, Screen.width*0.06f, Screen.width*0.06f);
			
			buttonstyle.normal.background = (Texture2D) tex_bomb;
			GUI.Button (r, string.Empty, buttonstyle);
			
			start = true;
		}
		
		for(var i=0;i<4;i++){
			if(targetPassengers[i] > 0){
				if(start){
					start_pos -= 0.11f;
					start = false;
				}
				
				r = new Rect(Screen.width*(start_pos - 0.04f), Screen.width*0.002f, Screen.width*0.05f, Screen.width*0.05f);
	
				if(passengers_earned[i] >= targetPassengers[i])
					buttonstyle.normal.background = (Texture2D) tex_passengers_in[i];
				else
					buttonstyle.normal.background = (Texture2D) tex_passengers[i];
				GUI.Button (r, string.Empty, buttonstyle);
				
				start = true;
			}
		}
		
		if(start){
			start_pos -= 0.11f;
			start = false;
		}
		
		// The live star count uses the same formula as the result panel, so the HUD shows the
		// stars the player would get at this moment.
		var numStars = 3 - (num_clicks - minClicks);
		
		if(numStars<0) numStars = 0;
		if(numStars>3) numStars = 3;
		
		MainMenu.default_anchor = TextAnchor.UpperLeft;
		MainMenu.showLabel(Screen.width*(start_pos),  0, Screen.width*0.1f, Screen.height*0.2f, 30, "" + numStars);
		
		r = new Rect(Screen.width*(start_pos - 0.045f), Screen.width*0.004f, Screen.width*0.04f, Screen.width*0.04f);
		buttonstyle.normal.background = (Texture2D) tex_star;
		GUI.Button (r, string.Empty, buttonstyle);
	}
	
	/// <summary>
	/// Draws the centered panel background. It also changes the shared buttonstyle background, so
	/// later callers must set their own.
	/// </summary>
	public virtual void showBG(){
		buttonstyle.normal.background = (Texture2D) tex_bg;
		GUI.Box(rect_bg, string.Empty, buttonstyle);
	}
	
	/// <summary>
	/// The banner is tinted black at 75% of alpha. GUI.color is then left as white with that alpha
	/// for the draws that follow, which is why OnGUI resets it after the fade.
	/// </summary>
	public virtual void showBG2(float alpha){
		GUI.color = new Color(0,0,0,0.75f*alpha);
		buttonstyle.normal.background = (Texture2D) tex_ready;
		GUI.Box(rect_bg2, string.Empty, buttonstyle);
		GUI.color = new Color(1,1,1,alpha);
	}
	
	/// <summary>
	/// Same as showBG2, but for the top-right HUD strip, at 55% of alpha.
	/// </summary>
	public virtual void showBG3(float alpha){
		GUI.color = new Color(0,0,0,0.55f*alpha);
		buttonstyle.normal.background = (Texture2D) tex_ready3;
		GUI.Box(rect_bg3, string.Empty, buttonstyle);
		GUI.color = new Color(1,1,1,alpha);
	}
	
	public virtual void showReadyButton(bool click, float alpha){
		
		showBG2(alpha);
		
		// Holding mouse button 0 anywhere also counts as pressing play. Only calls with click true
		// start the level, resetting start_time so the fade timing begins at this moment.
		if( GUI.Button(rect_play2, tex_play, butstyle) || Input.GetMouseButton(0) ){
			if(click){
				AudioSource.PlayClipAtPoint(ding_clip, transform.position);
				Time.timeScale = 1;
				state = 1;
				start_time = Time.realtimeSinceStartup;
			}	
		}
		
		MainMenu.default_anchor = TextAnchor.UpperRight;
		MainMenu.showLabel(Screen.width*0.02f, 0, rect_bg2.width*0.65f, rect_bg2.height*0.8f, 50, LocaleManager.getLiteral("READY"));
		MainMenu.default_anchor = TextAnchor.LowerRight;
		MainMenu.showLabel(Screen.width*0.02f, 0, rect_bg2.width*0.65f, rect_bg2.height*0.8f, 30, LocaleManager.getLiteral("NIVEL_NUMBER", "nivel", "" + MainMenu.currentLevel));
	}
	
	//tutorial
	
	public static void createTutorialText(String t){
		// Overload with no image; any image from an earlier banner is cleared.
		createTutorialText(t, null);
	}
	
	public static void createTutorialText(String t, Texture i){
			// The banner texture and rect are computed only on the first call, sized to the screen
			// at that moment. The banner is 80% of screen width and sits just above the bottom
			// edge.
			if(tutorial_tex==null){
				tutorial_tex = (Texture) Resources.Load("Textures/tutorial_bg");
				var h = tutorial_tex.height * Screen.width * 0.8f / tutorial_tex.width;
				tutorial_rect = new Rect(Screen.width*0.1f, Screen.height*0.96f-h, Screen.width*0.8f, h);
			}
			
			if(i!=null){
				// The image matches the banner's height, keeps its own aspect, and sits at the
				// banner's left, raised by 20% of the banner's height.
				tutorial_img_rect2 = new Rect(tutorial_rect.xMin + tutorial_rect.width * 0.01f, tutorial_rect.yMin - tutorial_rect.height * 0.2f, tutorial_rect.height * i.width / i.height, tutorial_rect.height);
				tutorial_img = i;
			}else{
				tutorial_img = null;
			}
			
			tutorial_text = t;
			tutorial_time = Time.realtimeSinceStartup;
			tutorial_on = true;
			
	}
	
	/// <summary>
	/// Hides the banner at once, without waiting for the 5 s timeout.
	/// </summary>
	public static void destroyTutorial(){
		tutorial_on = false;
	}
	
	/// <summary>
	/// The banner fades in over its first second by setting the GUI alpha to the elapsed time. Once
	/// more than 5 s have passed, it switches itself off but is still drawn for that one pass.
	/// </summary>
	public static void showTutorialText(){
		if(tutorial_on){
			
			var t = Time.realtimeSinceStartup - tutorial_time;
			
			if(t < 1){
				var c = GUI.color;
				c.a = t;
				GUI.color = c;
			}
			if(t > 5)
				tutorial_on = false;
			
			GUI.DrawTexture(tutorial_rect, tutorial_tex);
			
			if(tutorial_img != null){
				// With an image, the text starts 10% in from the left edge, leaving room for the
				// image.
				MainMenu.showLabel(tutorial_rect.x + tutorial_rect.width*0.1f, tutorial_rect.y, tutorial_rect.width*0.9f, tutorial_rect.height, 34, tutorial_text);
			
				GUI.DrawTexture(tutorial_img_rect2, tutorial_img);
			}else{
				MainMenu.showLabel(tutorial_rect.x, tutorial_rect.y, tutorial_rect.width, tutorial_rect.height, 34, tutorial_text);
			}
		}
	}
	
	public virtual void Main () {
		
	}
}
