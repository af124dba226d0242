// The start: a console program that plays the engine's host part and no more. It starts the game-server stand-in
// on this machine, keeps the player's preferences and the server's state under ./run, registers the scene builders
// (Scenes.cs), loads the boot scene and runs frames as standard input asks, one command a line:
//   frames N   run N frames (1/30 s each)
//   tap X Y    touch the screen at pixel (X, Y) (from the bottom left of 1136 x 640) and run the two frames
//              of the press and the release
//   type TEXT  give the open touch keyboard TEXT (may be empty) and close it, then run two frames
//   dump       print the active objects, with their texts and, for what can be touched, where to tap
//   quit       save the preferences (as the engine does on quit) and stop; so does the end of the input
//   hold X Y FRAMES           a long press at (X, Y): the finger stays FRAMES frames, then lets go
//   drag X1 Y1 X2 Y2 FRAMES   a drag from (X1, Y1) to (X2, Y2) over FRAMES frames, then the finger lets go
// The game's log (Debug.Log) goes to standard output.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string folder = Path.GetFullPath("run");
			GameServer.Server server = new GameServer.Server(GameServer.Server.DEFAULT_PORT, Path.Combine(folder, "GameServerState"));
			server.Start();
			EngineHost.PrefsFolder = Path.Combine(folder, "Prefs");
			Directory.CreateDirectory(EngineHost.PrefsFolder);
			Scenes.Register();
			EngineHost.LoadScene(Scenes.BOOT);

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
				{
					continue;
				}
				if (words[0] == "quit")
				{
					break;
				}
				else if (words[0] == "frames" && words.Length == 2)
				{
					EngineHost.Step(int.Parse(words[1], CultureInfo.InvariantCulture));
				}
				else if (words[0] == "hold" && words.Length == 4)
				{
					int frames = int.Parse(words[3], CultureInfo.InvariantCulture);
					EngineHost.Hold(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)), frames);
					EngineHost.Step(frames + 2);
				}
				else if (words[0] == "drag" && words.Length == 6)
				{
					int frames = int.Parse(words[5], CultureInfo.InvariantCulture);
					EngineHost.Drag(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)),
						new Vector2(float.Parse(words[3], CultureInfo.InvariantCulture), float.Parse(words[4], CultureInfo.InvariantCulture)), frames);
					EngineHost.Step(frames + 2);
				}
				else if (words[0] == "tap" && words.Length == 3)
				{
					EngineHost.Tap(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
					EngineHost.Step(2);
				}
				else if (words[0] == "type")
				{
					// The rest of the line, as typed, goes to the open touch keyboard.
					string text = line.Trim().Length > 4 ? line.Trim().Substring(5) : string.Empty;
					if (!EngineHost.Type(text))
					{
						Console.WriteLine("no keyboard is open");
					}
					EngineHost.Step(2);
				}
				else if (words[0] == "dump")
				{
					Dump();
				}
				else
				{
					Console.WriteLine("commands: frames N | tap X Y | hold X Y FRAMES | drag X1 Y1 X2 Y2 FRAMES | type TEXT | dump | quit");
				}
			}
			EngineHost.Quit();
			PlayerPrefs.Save();
			server.Stop();
			return 0;
		}

		/// <summary>The active objects as the screen shows them: each with its text, and where to tap it.</summary>
		public static void Dump()
		{
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
			{
				if (go.transform.parent == null)
				{
					Dump(go.transform, 0);
				}
			}
		}

		private static void Dump(Transform t, int depth)
		{
			if (!t.gameObject.activeSelf)
			{
				return;
			}
			string line = new string(' ', depth * 2) + t.name;
			TextMesh text = t.GetComponent<TextMesh>();
			if (text != null && !string.IsNullOrEmpty(text.text))
			{
				line += " \"" + text.text.Replace("\n", " ") + "\"";
			}
			// A cat tells what it is doing (its state: walking, going to a decoration, using one).
			Character chara = t.GetComponent<Character>();
			if (chara != null)
			{
				line += " (" + chara.State + ")";
			}
			// A sprite drawn in a tint tells it (the fish book's uncaught fish are black).
			exSpriteBase sprite = t.GetComponent<exSpriteBase>();
			if (sprite != null && sprite.color != Color.white)
			{
				line += " (tint " + sprite.color + ")";
			}
			Collider collider = t.GetComponent<Collider>();
			if (collider != null && collider.enabled)
			{
				foreach (Camera camera in Scenes.Cameras)
				{
					Vector3 p = camera == null ? Vector3.zero : camera.WorldToScreenPoint(t.position);
					if (camera != null && p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height && p.z > 0f)
					{
						line += " [tap " + (int)p.x + " " + (int)p.y + "]";
						break;
					}
				}
			}
			Console.WriteLine(line);
			foreach (Transform child in t)
			{
				Dump(child, depth + 1);
			}
		}
	}
}
