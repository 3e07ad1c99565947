using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The real game as the example builds it, driven by the player's commands the way a person types them.
/// A new Game starts from the main menu, starts a new game and (unless told otherwise) closes the welcome popup.
/// </summary>
public sealed class Game
{
    private readonly StringWriter output = new StringWriter();
    private readonly int exceptionsBefore;

    public Game(bool closeWelcome = true, int seed = 1)
    {
        Scenes.Register();
        Player.Output = output;
        UnityEngine.Random.InitState(seed);
        exceptionsBefore = Player.Exceptions.Count;
        Player.Load("MainMenu");
        Player.Frame();
        Run("click StartButton", "wait 0.1");
        if (closeWelcome) Run("click CloseButton");
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (var command in commands) Player.Execute(command);
        return output.ToString().Substring(start);
    }

    public string Screen() => Run("screen");

    /// <summary>The screen line of the first displayed element with this name (e.g. "Label#moneyText \"€ 50.000\"").</summary>
    public string Line(string name, int index = 1) =>
        Screen().Split('\n').Select(l => l.Trim()).Where(l => l.Contains("#" + name + " ") || l.EndsWith("#" + name)).Skip(index - 1).FirstOrDefault();

    /// <summary>The text of the first displayed text element with this name, or null.</summary>
    public string Text(string name, int index = 1)
    {
        var line = Line(name, index);
        int open = line?.IndexOf('"') ?? -1;
        return open < 0 ? null : line.Substring(open + 1, line.IndexOf('"', open + 1) - open - 1);
    }

    /// <summary>The game's exceptions since this game started (Unity would log them and go on).</summary>
    public Exception[] Exceptions => Player.Exceptions.Skip(exceptionsBefore).ToArray();

    public static T Find<T>(string objectName) where T : Component => GameObject.Find(objectName).GetComponentInChildren<T>();

    /// <summary>A field a script of the scene holds, serialized or not.</summary>
    public static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
}
