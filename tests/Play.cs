using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the host in-process on typed commands, unpaced, and keeps what it printed.</summary>
public static class Play
{
	/// <summary>Starts a phone with empty prefs kept in memory.</summary>
	public static void Fresh(int seed = 1)
	{
		PlayerPrefs.path = null;
		UnityEngine.Random.InitState(seed);
	}

	/// <summary>Goes on from where the last run stopped.</summary>
	public static string More(string commands) => Run(commands, null);

	public static string Run(string commands, string scene = "baseScene")
	{
		var sb = new StringBuilder();
		EngineLoop.output = s => sb.AppendLine(s);
		Host.HostProgram.Run(new StringReader(commands), false, scene);
		return sb.ToString();
	}

	/// <summary>Runs frames, giving the network time between them, until done; false when time ran out.</summary>
	public static bool Until(System.Func<bool> done, float seconds, int sleep = 100)
	{
		for (float t = 0; t < seconds; t += 0.1f)
		{
			if (done()) return true;
			More("wait 0.1");
			System.Threading.Thread.Sleep(sleep);
		}
		return done();
	}

	/// <summary>A seed under which the first draw of Random.Range(0, count) is that value.</summary>
	public static int SeedDrawing(int value, int count) =>
		Enumerable.Range(1, 1000).First(s => new System.Random(s).Next(0, count) == value);

	public static GameObject Find(string name) => EngineLoop.objects.First(o => o.name == name);
	public static bool Shown(string name) => EngineLoop.objects.Any(o => o.name == name && o.activeInHierarchy);
}
