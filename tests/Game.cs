using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A player at the game: the host started in a folder of its own, commands typed, the screen read.
public class Game : IDisposable
{
    /// <summary>
    /// Each game gets a fresh temp folder, so saved data never leaks between tests.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    public readonly StringWriter log = new StringWriter();
    public Host host;
    public string screen;

    public Game()
    {
        // Error output is captured so tests can search what the game logged.
        Console.SetError(log);
        AdsManager.instance = null; // a new process
        Start();
    }

    /// <summary>
    /// Calling this again on the same folder is a relaunch: the new host sees what the last one
    /// saved.
    /// </summary>
    public void Start()
    {
        host = new Host(folder);
        screen = host.Screen();
    }

    public string Do(params string[] commands)
    {
        foreach (string command in commands) screen = host.Run(command);
        return screen;
    }

    public Game LogIn(string name = "Bob")
    {
        Do("click Personalised", "click Start", "type Username " + name, "click Login");
        return this;
    }

    // Runs code on the current device, as its own scripts would.
    public T On<T>(Func<T> read)
    {
        T result = default(T);
        // The lambda runs inside the device, so the result is carried out through the local.
        host.Device.Enter(() => result = read());
        return result;
    }

    public int Bank { get { return On(SavedDataManager.GetBank); } }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }
}
