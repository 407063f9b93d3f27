// The engine's part for one level scene: builds it as the editor would hold it (the camera with
// WorldUpdater and its inspector fields from key=value arguments, a train and a wagon with its
// passengers), calls Start, and runs frames of 1/30 s. Program.cs and the tests use it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Level {
	public Dictionary<string, string> args = new Dictionary<string, string>();
	public WorldUpdater world;
	// 0 the engine, 1 the wagon.
	public TrainMovement[] trains;
	
	public Level(params string[] a){
		foreach(var s in a){
			var kv = s.Split('=', 2);
			args[kv[0]] = kv[1];
		}
		var size = arg("screen", "1280x720").Split('x');
		Screen.width = int.Parse(size[0]);
		Screen.height = int.Parse(size[1]);
		MainMenu.currentLevel = int.Parse(arg("level", "1"));
		Build();
	}
	
	string arg(string key, string fallback){
		return args.TryGetValue(key, out var v) ? v : fallback;
	}
	
	public void Build(){
		GameObject.scene.Clear();
		Application.platform = RuntimePlatform.Android;
		Application.loadedLevel = MainMenu.currentLevel;
		Application.loadedLevelName = LevelSelection.LevelPath[MainMenu.currentWorld] + LevelSelection.LevelNumbers[MainMenu.currentWorld][MainMenu.currentLevel-1].ToString("00");
		
		var cam = new GameObject("Main Camera");
		cam.AddComponent<Camera>();
		world = cam.AddComponent<WorldUpdater>();
		world.tutorial = arg("tutorial", "");
		if(args.ContainsKey("tutorial_image"))
			world.tutorial_image = (Texture) Resources.Load(args["tutorial_image"]);
		world.minClicks = int.Parse(arg("minClicks", "0"));
		world.numTNT = int.Parse(arg("numTNT", "0"));
		world.targetMoney = int.Parse(arg("targetMoney", "0"));
		world.targetPassengers = arg("targetPassengers", "0,0,0,0").Split(',').Select(int.Parse).ToArray();
		
		var train = new GameObject("train") { tag = "Player" }.AddComponent<TrainMovement>();
		train.color = 1;
		var wagon = new GameObject("wagon") { tag = "Player" }.AddComponent<TrainMovement>();
		wagon.is_wagon = true;
		foreach(var name in new[] { "char_humbert", "char_sara", "char_freddy", "char_lavrof" })
			new GameObject(name).transform.parent = wagon.transform;
		trains = new[] { train, wagon };
		
		world.Start();
	}
	
	// Runs one frame (Update, then OnGUI) with the press and keys set for it, and returns the scene
	// asked for in it, if any. A restart builds the level again.
	public string Frame(){
		Time.realtimeSinceStartup += 1/30f;
		world.Update();
		GUI.drawn.Clear();
		world.OnGUI();
		Input.press = null;
		Input.keysBefore = Input.keys;
		Input.keys = new HashSet<KeyCode>();
		
		var scene = Application.requested;
		Application.requested = null;
		if(scene == Application.loadedLevelName)
			Build();
		return scene;
	}
}
