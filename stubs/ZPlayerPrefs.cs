// Stand-in for ZPlayerPrefs, an outside plug-in that keeps Unity's saved settings encrypted: here they are
// plain "key=value" lines in ZPlayerPrefs.txt in the working directory. Initialize, at the game's start,
// reads what the last run saved; before it, the first use reads it.
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class ZPlayerPrefs {
	const string file = "ZPlayerPrefs.txt";
	static Dictionary<string, string> values;

	static Dictionary<string, string> Values => values ??= Read();

	static Dictionary<string, string> Read() =>
		File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new();

	public static void Initialize(string password, string salt) => values = Read();

	public static bool HasKey(string key) => Values.ContainsKey(key);

	public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;

	public static string GetString(string key, string defaultValue = "") => Values.GetValueOrDefault(key, defaultValue);

	public static void SetInt(string key, int value) => Values[key] = value.ToString();

	public static void SetString(string key, string value) => Values[key] = value;

	public static void Save() => File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value));
}
