// Stand-in for the Unity engine, not the engine: only the members that this project's code calls,
// and the few static fields that the host (example/Level.cs) sets or reads for each frame. Nothing is
// rendered or played: GUI calls are recorded, sounds printed, and a scene asked for is recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public class Object {
		public string name;
	}
	
	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		
		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}
	}
	
	public class MonoBehaviour : Component {
	}
	
	public class GameObject : Object {
		// The objects of the loaded scene, which Find and FindGameObjectsWithTag search. The host
		// clears it when it loads a scene.
		public static List<GameObject> scene = new List<GameObject>();
		
		public string tag;
		public bool active = true;
		public Transform transform;
		List<Component> components = new List<Component>();
		
		public GameObject(string name){
			this.name = name;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}
		
		public T AddComponent<T>() where T : Component, new() {
			var c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}
		
		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}
		
		public void SetActiveRecursively(bool state){
			active = state;
			foreach(var child in scene.Where(o => o.transform.parent == transform))
				child.SetActiveRecursively(state);
		}
		
		public static GameObject Find(string name){
			return scene.FirstOrDefault(o => o.name == name);
		}
		
		public static GameObject[] FindGameObjectsWithTag(string tag){
			return scene.Where(o => o.tag == tag).ToArray();
		}
	}
	
	public class Transform : Component {
		public Transform parent;
		public Vector3 position;
		
		// A direct child by name, or null.
		public Transform Find(string name){
			return GameObject.scene.Where(o => o.transform.parent == this && o.name == name).Select(o => o.transform).FirstOrDefault();
		}
	}
	
	public struct Vector3 {
		public float x, y, z;
		
		public Vector3(float x, float y, float z){
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
	
	public class Camera : Component {
		public float fieldOfView = 60;
	}
	
	public class Texture : Object {
		public int width, height;
	}
	
	public class Texture2D : Texture {
	}
	
	public class Font : Object {
	}
	
	public class AudioClip : Object {
	}
	
	public static class Resources {
		public static Object Load(string path){
			return Load(path, typeof(Object));
		}
		
		// A file under Resources/ beside the program, of any extension: a PNG is a Texture2D with the
		// width and height of its header, a WAV an AudioClip, any other a Font. Null when missing.
		public static Object Load(string path, Type type){
			var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			var name = Path.GetFileName(path);
			var file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
			if(file == null)
				return null;
			
			Object o;
			var ext = Path.GetExtension(file).ToLowerInvariant();
			if(ext == ".png"){
				var b = File.ReadAllBytes(file);
				o = new Texture2D { width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23] };
			}else if(ext == ".wav")
				o = new AudioClip();
			else
				o = new Font();
			o.name = name;
			return type.IsInstanceOfType(o) ? o : null;
		}
	}
	
	public struct Rect {
		public float x, y, width, height;
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float left { get { return x; } }
		public float top { get { return y; } }
		
		public Rect(float x, float y, float width, float height){
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}
	
	public struct Color {
		public float r, g, b, a;
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		
		public Color(float r, float g, float b, float a){
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}
	
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, LowerRight }
	
	public class GUIStyleState {
		public Color textColor;
		public Texture2D background;
	}
	
	public class GUIStyle {
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
	}
	
	// One GUI call of the frame: a Label, Button, Box or DrawTexture, its text or texture name, and
	// GUI.color's alpha; a label also keeps its font size and alignment.
	public record Drawn(string kind, Rect rect, string what, float alpha, int size, TextAnchor alignment) {
		public override string ToString(){
			return kind + " \"" + what + "\" at " + rect.x + "," + rect.y + " " + rect.width + "x" + rect.height + " alpha " + alpha + (kind == "Label" ? " size " + size + " " + alignment : "");
		}
	}
	
	public static class GUI {
		public static Color color = Color.white;
		
		// What the frame drew, in order; the host clears it before each OnGUI.
		public static List<Drawn> drawn = new List<Drawn>();
		
		static bool Draw(string kind, Rect r, string what, GUIStyle style){
			drawn.Add(new Drawn(kind, r, what, color.a, style == null ? 0 : style.fontSize, style == null ? 0 : style.alignment));
			return Input.press is Vector3 p && p.x >= r.x && p.x < r.x + r.width && p.y >= r.y && p.y < r.y + r.height;
		}
		
		public static bool Button(Rect r, Texture t, GUIStyle style){
			return Draw("Button", r, t.name, style);
		}
		
		// An empty text shows the style's background, so that is what is recorded.
		public static bool Button(Rect r, string text, GUIStyle style){
			return Draw("Button", r, text == string.Empty ? style.normal.background.name : text, style);
		}
		
		public static void Box(Rect r, string text, GUIStyle style){
			Draw("Box", r, text == string.Empty ? style.normal.background.name : text, style);
		}
		
		public static void DrawTexture(Rect r, Texture t){
			Draw("DrawTexture", r, t.name, null);
		}
		
		public static void Label(Rect r, string text, GUIStyle style){
			Draw("Label", r, text, style);
		}
	}
	
	public static class Screen {
		public static int width = 1280, height = 720;
	}
	
	public static class Time {
		public static float timeScale = 1;
		// Set by the host each frame.
		public static float realtimeSinceStartup;
	}
	
	public enum RuntimePlatform { Android }
	
	public static class Application {
		public static int targetFrameRate;
		public static RuntimePlatform platform;
		public static int loadedLevel;
		public static string loadedLevelName;
		// The scene asked for by LoadLevel, for the host to load.
		public static string requested;
		
		public static void LoadLevel(string name){
			requested = name;
		}
	}
	
	public enum KeyCode { Escape, Menu, Home }
	
	public static class Input {
		// Set by the host for one frame: the press, in GUI coordinates (top-left origin), and the
		// keys held; and the keys held in the frame before.
		public static Vector3? press;
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static HashSet<KeyCode> keysBefore = new HashSet<KeyCode>();
		
		public static bool GetKeyDown(KeyCode key){
			return keys.Contains(key) && !keysBefore.Contains(key);
		}
		
		public static bool GetMouseButton(int button){
			return button == 0 && press != null;
		}
	}
	
	public class AudioSource {
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position){
			Console.WriteLine("sound: " + clip.name);
		}
	}
	
	public static class AudioListener {
		public static float volume = 1;
		public static bool pause;
	}
	
	// Ints kept in memory, read on first use from PlayerPrefs.txt in the working folder and written
	// there by Save, one key=value a line.
	public static class PlayerPrefs {
		static Dictionary<string, int> prefs;
		
		static Dictionary<string, int> Prefs(){
			if(prefs == null){
				prefs = new Dictionary<string, int>();
				if(File.Exists("PlayerPrefs.txt"))
					foreach(var line in File.ReadAllLines("PlayerPrefs.txt")){
						var kv = line.Split('=');
						prefs[kv[0]] = int.Parse(kv[1]);
					}
			}
			return prefs;
		}
		
		public static int GetInt(string key, int defaultValue){
			return Prefs().TryGetValue(key, out var v) ? v : defaultValue;
		}
		
		public static void SetInt(string key, int value){
			Prefs()[key] = value;
		}
		
		public static void Save(){
			File.WriteAllLines("PlayerPrefs.txt", Prefs().Select(p => p.Key + "=" + p.Value));
		}
	}
	
	public static class Mathf {
		public static float Lerp(float a, float b, float t){
			return a + (b - a) * Math.Clamp(t, 0, 1);
		}
	}
	
	public class HideInInspector : Attribute {
	}
}
