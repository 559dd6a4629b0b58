using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using SimpleSQL;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's scene on a fresh save folder, started as the host starts it. Static events outlive a
/// scene, so those the previous test left are cleared first.
/// </summary>
public sealed class GameScene : IDisposable
{
    static readonly Type[] EventTypes = typeof(GameController).Assembly.GetTypes().Append(typeof(RemoteSettings)).ToArray();

    public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public GameScene(Action<GameScene> beforeStart = null)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        foreach (Type t in EventTypes)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(null, null);
                }
            }
        }
        Directory.CreateDirectory(SaveFolder);
        Application.persistentDataPath = SaveFolder;
        beforeStart?.Invoke(this);
        SceneBuilder.BuildAndStart(SaveFolder);
    }

    public static GameController Game { get { return JaldeRexSingleton<GameController>.Instance; } }

    public static SimpleSQLManager Db { get { return JaldeRexSingleton<DatabaseController>.Instance.dbManager; } }

    /// <summary>Runs host commands; returns what they print.</summary>
    public string Run(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string command in commands)
        {
            Commands.Run(command, output);
        }
        return output.ToString();
    }

    /// <summary>Runs an action with the console captured; returns what it printed.</summary>
    public static string Console(Action action)
    {
        TextWriter original = System.Console.Out;
        var output = new StringWriter();
        System.Console.SetOut(output);
        try { action(); } finally { System.Console.SetOut(original); }
        return output.ToString();
    }

    /// <summary>The column V of the first row, as a double; null without a row.</summary>
    public static double? Value(string sql, params object[] args)
    {
        SimpleDataTable table = Db.QueryGeneric(sql, args);
        return table.rows.Count == 0 ? null : Convert.ToDouble(table.rows[0]["V"]);
    }

    public static long Count(string table, string where)
    {
        return (long)Db.QueryGeneric("SELECT count(*) as N FROM " + table + " WHERE " + where).rows[0]["N"];
    }

    /// <summary>How many handlers of target the static events, the controller's and the company's hold.</summary>
    public static int Handlers(object target)
    {
        var events = EventTypes.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)).Select(f => f.GetValue(null)))
            .Concat(new object[] { Game, Game.SelectedCompany }.SelectMany(o => o.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Select(f => f.GetValue(o))));
        return events.OfType<Delegate>().SelectMany(d => d.GetInvocationList()).Count(d => d.Target == target);
    }

    public static GameObject Find(string path) { return GameObject.Find(path); }

    public static T Find<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }

    public static string Text(string path) { return Find<Text>(path).text; }

    public static bool IsOpen(string window) { return Find("Canvas/" + window + "/Container") != null; }

    public void Dispose()
    {
        Assert.Empty(Engine.Errors);
    }
}
