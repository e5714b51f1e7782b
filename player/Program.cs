// The start: builds what the game's scene holds, then runs frames, taking the player's commands
// from standard input between them (screen pixels, y up):
//   click X Y | down X Y | move X Y | up X Y | wait SECONDS | quit
// PlayerPrefs live in the file given by --prefs (default: playerprefs.txt here).
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	/// <summary>Builds the scene: the camera with Main and DetectLeaks, the sprite managers, texts,
	/// audio sources and the prefab and frame block Main clones. Main starts on the first frame.</summary>
	public static Main BuildScene(string prefsPath)
	{
		Host.Reset();
		PlayerPrefs.path = prefsPath;
		GameObject cameraObject = new GameObject("Main Camera");
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographicSize = 160;
		cameraObject.transform.position = new Vector3(240, 160, -20);
		Camera.main = camera;
		Main main = cameraObject.AddComponent<Main>();
		cameraObject.AddComponent<DetectLeaks>();
		main.smUI = Manager("smUI", (Material)Resources.Load("matUI"));
		main.smBackground = Manager("smBackground", null);
		main.smBaddies = Manager("smBaddies", null);
		main.smGameObjects = Manager("smGameObjects", null);
		main.smLoading = Manager("smLoading", new Material { mainTexture = new Texture2D(1024, 1024) });
		main.smOverlay = Manager("smOverlay", null);
		main.smBorder = Manager("smBorder", null);
		main.txtDebug = new GameObject("txtDebug").AddComponent<GUIText>();
		main.txtLicense = new GameObject("txtLicense").AddComponent<GUIText>();
		main.asMusic = new GameObject("asMusic").AddComponent<AudioSource>();
		main.asSoundFX = new GameObject("asSoundFX").AddComponent<AudioSource>();
		main.prefab = new GameObject("prefab").transform;
		main.frameBlock = new GameObject("frameBlock");
		return main;
	}

	static SpriteManager Manager(string name, Material material)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<Renderer>().material = material;
		SpriteManager sm = go.AddComponent<SpriteManager>();
		sm.material = material;
		return sm;
	}

	/// <summary>Runs frames for the given seconds of unscaled frame time, or until the game quits.</summary>
	public static void Run(float seconds)
	{
		for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Host.FrameTime)) && !Host.quit; i++) Host.Frame();
	}

	public static int Main(string[] args)
	{
		string prefs = args.Length == 2 && args[0] == "--prefs" ? args[1] : "playerprefs.txt";
		BuildScene(prefs);
		Run(0);
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			float F(int i) { return float.Parse(w[i], CultureInfo.InvariantCulture); }
			switch (w[0])
			{
				case "click":
					Input.SetButton(new Vector3(F(1), F(2)), true);
					Run(0);
					Input.SetButton(new Vector3(F(1), F(2)), false);
					Run(0);
					break;
				case "down": Input.SetButton(new Vector3(F(1), F(2)), true); Run(0); break;
				case "up": Input.SetButton(new Vector3(F(1), F(2)), false); Run(0); break;
				case "move": Input.mousePosition = new Vector3(F(1), F(2)); Run(0); break;
				case "wait": Run(F(1)); break;
				case "quit": Application.Quit(); break;
				default: Console.WriteLine("unknown command: " + line); break;
			}
		}
		return 0;
	}
}
