// The start: Unity's part of running the game. It registers the two scenes the scripts name, built in
// code (Scenes.cs), and runs the stand-in's headless player on commands read from standard input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Player.Run(Console.In);
    }
}
