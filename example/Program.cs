// The start: builds the level from the arguments (key=value) and runs the commands read from
// standard input, one a line; README.md lists them.
using System;
using UnityEngine;

var level = new Level(args);
string line;
while((line = Console.ReadLine()) != null){
	var w = line.Trim().Split(' ');
	switch(w[0]){
		case "frames":
			for(int i=0;i<(w.Length > 1 ? int.Parse(w[1]) : 1);i++){
				var scene = level.Frame();
				if(scene != null){
					Console.WriteLine("scene: " + scene);
					// Any scene but the level's own is not part of this project.
					if(scene != Application.loadedLevelName)
						return;
				}
			}
			break;
		case "click":
			Input.press = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0);
			break;
		case "key":
			Input.keys.Add(Enum.Parse<KeyCode>(w[1]));
			break;
		case "arrive":
			level.trains[int.Parse(w[1])].finalizado = true;
			level.trains[int.Parse(w[1])].finalizado_ok = w[2] == "ok";
			break;
		case "derail":
			level.trains[int.Parse(w[1])].descarrilado = 1;
			level.trains[int.Parse(w[1])].tiempo_descarrilado = float.Parse(w[2]);
			break;
		case "gold":
			WorldUpdater.gold_earned = float.Parse(w[1]);
			break;
		case "passengers":
			WorldUpdater.passengers_earned[int.Parse(w[1])] = int.Parse(w[2]);
			break;
		case "clicks":
			WorldUpdater.num_clicks = int.Parse(w[1]);
			break;
		case "hint":
			WorldUpdater.createTutorialText(line.Trim().Substring(5));
			break;
		case "show":
			Console.WriteLine("scene " + Application.loadedLevelName + ", state " + WorldUpdater.state + ", timeScale " + Time.timeScale + ", field of view " + level.world.camera.fieldOfView + ", volume " + AudioListener.volume + (AudioListener.pause ? ", paused" : ""));
			foreach(var d in GUI.drawn)
				Console.WriteLine("  " + d);
			break;
		case "":
			break;
		default:
			Console.WriteLine("unknown command: " + line);
			break;
	}
}
