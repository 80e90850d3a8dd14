using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then runs it from commands read one a line from standard input.
/// The end of input quits, which saves PlayerPrefs.
/// </summary>
public class Program {
    public static void Main() {
        var host = new Host(Scene.Build(), Console.Out);
        host.Start();

        string line;
        while ((line = Console.ReadLine()) != null) {
            host.Command(line);
        }

        Engine.Quit();
    }
}
