using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

/// <summary>A relay server in this process, and phones as separate host processes that connect to it.</summary>
public sealed class Net : IDisposable
{
	public readonly RelayServer Server = new RelayServer();
	readonly List<(Process process, System.Text.StringBuilder output, string prefs)> phones = new List<(Process, System.Text.StringBuilder, string)>();

	public Net() { Server.Start(0); }

	public string Address => "127.0.0.1:" + Server.Port;

	/// <summary>Starts a phone with its own prefs file; it runs the commands paced, then quits.</summary>
	public int Phone(string commands, string prefs = "", string args = "")
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, prefs);
		var info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "example.dll")}\" --server {Address} --prefs {file} {args}")
		{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		var process = Process.Start(info);
		var output = new System.Text.StringBuilder();
		process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
		process.BeginOutputReadLine();
		process.StandardInput.Write(commands.Replace("\\n", "\n") + "\n");
		process.StandardInput.Close();
		phones.Add((process, output, file));
		return phones.Count - 1;
	}

	/// <summary>What the phone printed, once it has quit (or has been switched off, with stop).</summary>
	public string Output(int phone, bool stop = false)
	{
		var (process, output, _) = phones[phone];
		if (stop && !process.HasExited) process.Kill();
		process.WaitForExit(120000);
		process.WaitForExit();
		lock (output) return output.ToString();
	}

	/// <summary>Waits until the phone has printed that text; false when time ran out.</summary>
	public bool WaitFor(int phone, string text, int seconds = 20)
	{
		var output = phones[phone].output;
		for (int i = 0; i < seconds * 10; i++)
		{
			lock (output) if (output.ToString().Contains(text)) return true;
			System.Threading.Thread.Sleep(100);
		}
		return false;
	}

	/// <summary>The phone's PlayerPrefs file, once it has quit.</summary>
	public string Prefs(int phone) => File.ReadAllText(phones[phone].prefs);

	public void Dispose()
	{
		foreach (var (process, _, file) in phones)
		{
			if (!process.HasExited) process.Kill();
			File.Delete(file);
		}
		Server.Stop();
	}
}
