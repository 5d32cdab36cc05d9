// The host's part, as the Unity player would do it: builds the scene object, runs the frames,
// feeds the input read from standard input and prints the screen as text.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Drives the game from text commands: it builds one of two scenes, runs a first frame, and then
/// turns each input line into frames of simulated mouse and key input. A quit requested in any
/// frame ends the program with exit code 0.
/// </summary>
public static class Program
{
	static readonly CultureInfo s_inv = CultureInfo.InvariantCulture;

	public static int Main(string[] args)
	{
		string scene = "game";
		// The value after each --scene is taken, so the last one wins; a --scene with nothing
		// after it is ignored.
		for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--scene") scene = args[i + 1];
		if (scene == "sandbox")
		{
			GameObject cam = new GameObject("MainCamera");
			Camera camera = cam.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 4;
			cam.transform.position = new Vector3(0, 0, -10);
			new GameObject("PaperCraft").AddComponent<PaperCraft>();
		}
		else
		{
			new GameObject("Main").AddComponent<main>();
		}
		// This first frame runs Start on the new behaviours before any command is read.
		frame();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			// Lines that are blank or start with # are skipped, so a command script can carry
			// notes.
			if (line.Length == 0 || line.StartsWith("#")) continue;
			try
			{
				run(line);
			}
			catch (QuitException)
			{
				Console.WriteLine("quit");
				return 0;
			}
		}
		return 0;
	}

	class QuitException : Exception
	{
	}

	static void frame()
	{
		EngineLoop.Step();
		// The flag is checked only after the whole frame, and the exception leaves run from inside
		// any command and reaches the catch in Main.
		if (EngineLoop.quitRequested) throw new QuitException();
	}

	static void run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// rest is everything after the command word, ends trimmed. key and type use it whole, so
		// typed text keeps its inner spaces.
		string rest = line.Substring(words[0].Length).Trim();
		// at indexes the next unread word; point moves it past the words it used, and then the
		// optional step count is read there.
		int at = 1;
		switch (words[0])
		{
			case "tap":
				Vector3 tapAt;
				if (!point(words, ref at, out tapAt)) return;
				press(0, tapAt, tapAt, 0);
				break;
			case "drag":
			case "rdrag":
			case "hold":
				Vector3 from, to;
				if (!point(words, ref at, out from) || !point(words, ref at, out to)) return;
				// rdrag presses button 1 and the others button 0. Steps default to 10. A hold
				// leaves the button down until a later release command.
				press(words[0] == "rdrag" ? 1 : 0, from, to, at < words.Length ? int.Parse(words[at]) : 10, words[0] != "hold");
				break;
			case "release":
				Input.setButton(0, false);
				frame();
				break;
			case "key":
			case "down":
			case "up":
				// The key name must match a KeyCode member exactly, e.g. "key Space".
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), rest);
				Input.setKey(key, words[0] != "up");
				frame();
				// down and up set the key for one frame and leave it so; key presses for one frame
				// and releases in the next.
				if (words[0] != "key") break;
				Input.setKey(key, false);
				frame();
				break;
			case "type":
				Input.type(rest);
				frame();
				break;
			case "wait":
				// The seconds become whole frames, e.g. "wait 0.5" at 1/30 s a frame gives 0.5 *
				// 30 = 15 frames.
				int frames = Mathf.RoundToInt(float.Parse(rest, s_inv) / Time.deltaTime);
				for (int i = 0; i < frames; i++) frame();
				break;
			case "screen":
				printScreen();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
	}

	/// NAME (the object's collider centre, else its position, in screen pixels) or X Y.
	static bool point(string[] words, ref int at, out Vector3 screen)
	{
		float x, y;
		// Two numbers win: if both words parse as floats they are X Y, otherwise the word is
		// looked up as an object name.
		if (at + 1 < words.Length && float.TryParse(words[at], NumberStyles.Float, s_inv, out x) && float.TryParse(words[at + 1], NumberStyles.Float, s_inv, out y))
		{
			at += 2;
			screen = new Vector3(x, y, 0);
			return true;
		}
		screen = Vector3.zero;
		GameObject go = at < words.Length ? GameObject.Find(words[at]) : null;
		if (go == null)
		{
			Console.WriteLine("no object " + (at < words.Length ? words[at] : ""));
			return false;
		}
		at++;
		BoxCollider box = go.GetComponent<BoxCollider>();
		// The box centre is local, so it is scaled and added to the position, e.g. position
		// (1,2,0), scale 2, centre (0.5,0,0) gives (2,2,0).
		Vector3 world = box != null ? go.transform.position + Vector3.Scale(go.transform.lossyScale, box.center) : go.transform.position;
		screen = Camera.main.WorldToScreenPoint(world);
		screen.z = 0;
		return true;
	}

	/// Press at from, move to to over steps frames, release unless told to hold.
	static void press(int button, Vector3 from, Vector3 to, int steps, bool release = true)
	{
		Input.mousePosition = from;
		// The pointer rests at from for a frame before the button goes down, so the press starts
		// there.
		frame();
		Input.setButton(button, true);
		frame();
		for (int i = 1; i <= steps; i++)
		{
			// With steps 10, step 5 puts the pointer halfway; with steps 0 the loop does not run
			// and the release happens at from.
			Input.mousePosition = from + (to - from) * ((float)i / steps);
			frame();
		}
		if (!release) return;
		Input.setButton(button, false);
		frame();
	}

	static string f(float v)
	{
		// At most two decimals, trailing zeros dropped: 1.50 prints as 1.5 and 2.004 as 2.
		return v.ToString("0.##", s_inv);
	}

	static void printScreen()
	{
		Console.WriteLine("--- screen ---");
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			// Only roots start a tree here; children follow through printObject, indented two
			// spaces per level.
			if (go.transform.parent == null) printObject(go, 0);
		}
		Console.WriteLine("--- end ---");
	}

	static void printObject(GameObject go, int depth)
	{
		StringBuilder sb = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
		UILabel label = go.GetComponent<UILabel>();
		// Newlines are escaped so every object stays on one output line.
		if (label != null) sb.Append(" \"").Append((label.text ?? "").Replace("\n", "\\n")).Append('"');
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null) sb.Append(" <").Append(sprite.spriteName).Append('>');
		if (go.GetComponent<BoxCollider>() != null) sb.Append(" [tap]");
		MeshFilter filter = go.GetComponent<MeshFilter>();
		if (filter != null && filter.mesh.vertices.Length > 0)
		{
			Bounds b = filter.mesh.bounds;
			sb.Append(" mesh ").Append(f(b.min.x)).Append(',').Append(f(b.min.y)).Append(" .. ").Append(f(b.max.x)).Append(',').Append(f(b.max.y));
		}
		Vectrosity.VectorLineObject line = go.GetComponent<Vectrosity.VectorLineObject>();
		if (line != null && line.line != null && line.line.active)
		{
			sb.Append(" line");
			foreach (Vector3 p in line.line.points3) sb.Append(' ').Append(f(p.x)).Append(',').Append(f(p.y));
		}
		Renderer renderer = go.GetComponent<Renderer>();
		// Only the vertical part of a non-zero texture offset is printed.
		if (renderer != null && renderer.material.mainTextureOffset != Vector2.zero) sb.Append(" offset ").Append(f(renderer.material.mainTextureOffset.y));
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget != null && widget.alpha == 0) sb.Append(" hidden");
		Console.WriteLine(sb.ToString());
		foreach (Transform child in go.transform) printObject(child.gameObject, depth + 1);
	}
}
