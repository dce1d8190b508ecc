// The player: Unity's part for the game's scripts. Loads a scene, then reads commands from standard input,
// one a line (# starts a comment): frames N, wait SECONDS, tap NAME|X Y, hold SECONDS NAME [DX DY], drag X1 Y1 X2 Y2|NAME DX DY,
// type TEXT, key NAME, screen, seed N. It prints Debug.Log lines, scene loads and server calls as they happen.
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		string start = args.Length > 0 ? args[0] : "Scene Start";
		Runtime.SceneLoader = Scenes.Load;
		Resources.PrefabFactory = Scenes.Prefab;
		Console.WriteLine("[player] start at \"" + start + "\"");
		Application.LoadLevel(start);
		Runtime.Frame();

		string line;
		while (!Application.quit && (line = Console.ReadLine()) != null)
		{
			int hash = line.IndexOf('#');
			if (hash >= 0) line = line.Substring(0, hash);
			line = line.Trim();
			if (line.Length == 0) continue;
			Console.WriteLine("> " + line);
			try { Run(line); }
			catch (Exception e) { Console.WriteLine("[player] " + e.Message); }
		}
		Console.WriteLine("[player] end");
		return 0;
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Frames(int n)
	{
		for (int i = 0; i < n && !Application.quit; i++) Runtime.Frame();
	}

	static void Run(string line)
	{
		string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		string rest = line.Substring(w[0].Length).Trim();
		switch (w[0])
		{
			case "frames": Frames(int.Parse(w[1])); break;
			case "wait": Frames((int)Math.Ceiling(Number(w[1]) / Runtime.FrameTime)); break;
			case "tap":
				Vector3 p;
				if (w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out p.x))
					p = new Vector3(Number(w[1]), Number(w[2]), 0);
				else
					p = View.PointOf(rest);
				Touch(p, p);
				break;
			case "hold":
				// hold SECONDS NAME [DX DY]: at the object's point, or that many pixels off it (a stick pushed one way)
				float dx;
				Vector3 q = w.Length == 5 && float.TryParse(w[3], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
					? View.PointOf(w[2]) + new Vector3(dx, Number(w[4]), 0)
					: View.PointOf(line.Substring(line.IndexOf(w[2])).Trim());
				Touch(q, q, Number(w[1]));
				break;
			case "drag":
				if (w.Length == 4)
				{
					// drag NAME DX DY: from the object's screen point, by DX DY pixels.
					Vector3 from = View.PointOf(w[1]);
					Touch(from, from + new Vector3(Number(w[2]), Number(w[3]), 0));
				}
				else
					Touch(new Vector3(Number(w[1]), Number(w[2]), 0), new Vector3(Number(w[3]), Number(w[4]), 0));
				break;
			case "type": View.Type(rest); Frames(1); break;
			case "key": Runtime.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Frames(1); break;
			case "screen": View.Print(); break;
			case "seed": UnityEngine.Random.seed = int.Parse(w[1]); break;
			default: Console.WriteLine("[player] unknown command: " + w[0]); break;
		}
	}

	// The touch goes down at one point on one frame (and stays there for the seconds held), moves to the other
	// over a few frames, and goes up on the next.
	static void Touch(Vector3 from, Vector3 to, float seconds = 0)
	{
		Runtime.Pointer(from, true);
		Frames(1);
		for (int i = 1; i < (int)Math.Ceiling(seconds / Runtime.FrameTime); i++)
		{
			Runtime.Pointer(from, true);
			Frames(1);
		}
		if (from != to)
			for (int i = 1; i <= 5; i++)
			{
				Runtime.Pointer(Vector3.Lerp(from, to, i / 5f), true);
				Frames(1);
			}
		Runtime.Pointer(to, false);
		Frames(1);
	}
}
