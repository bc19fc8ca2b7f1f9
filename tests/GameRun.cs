/*
 * Starts the two processes the tests run against. GameServer runs the Node server in stubs/server
 * on a free loopback port with its own patch folder, and blocks until the server prints its ready
 * line. Game runs Example.dll under dotnet with the game pointed at that server and at its own
 * data folder. It types commands on standard input and collects everything printed on both output
 * streams. Each class deletes its temporary folder in Dispose, so a test's state does not reach
 * the next one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Runs the game as the README starts it (the example host) against the server stand-in, each on
/// its own port and data folders, with typed lines as input.
/// </summary>
public sealed class GameServer : IDisposable
{
    /// <summary>
    /// Found once per process by walking up from the test binaries to the folder that holds
    /// Assembly-CSharp.csproj. The server folder and the game's working directory are both resolved
    /// from it.
    /// </summary>
    public static readonly string Root = FindRoot();
    public readonly int Port = FreePort();
    public readonly string PatchDir = Path.Combine(Path.GetTempPath(), "patch-" + Guid.NewGuid().ToString("N"));
    Process process;

    static string FindRoot()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj"))) return d.FullName;
        throw new InvalidOperationException("project root not found");
    }

    /// <summary>
    /// Binding to port 0 lets the system choose a free port. The listener is stopped right away so
    /// the Node process can bind that port itself.
    /// </summary>
    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public string Url => "http://127.0.0.1:" + Port;

    public GameServer Start()
    {
        string dir = Path.Combine(Root, "stubs", "server");
        // npm ci runs only when node_modules is missing. The lock keeps tests running in parallel
        // in this process from installing at the same time.
        lock (typeof(GameServer))
            if (!Directory.Exists(Path.Combine(dir, "node_modules")))
                Run("npm", "ci --no-audit --no-fund", dir);
        var psi = new ProcessStartInfo("node", "server.js") { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
        psi.Environment["PORT"] = Port.ToString();
        psi.Environment["PATCH_DIR"] = PatchDir;
        process = Process.Start(psi);
        var ready = new ManualResetEventSlim();
        // The handler is attached before reading begins, so the ready line cannot be missed.
        // Reading stderr as well keeps both pipes drained. Start throws when no ready line appears
        // within 20 seconds.
        process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("server stand-in on")) ready.Set(); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        if (!ready.Wait(TimeSpan.FromSeconds(20))) throw new InvalidOperationException("server stand-in did not start");
        return this;
    }

    static void Run(string file, string args, string dir)
    {
        using var p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = dir });
        p.WaitForExit();
    }

    public void Dispose()
    {
        // Kill(true) ends the whole process tree. The exception is swallowed when the process has
        // already exited. Null-conditional calls cover a GameServer that was never started.
        try { process?.Kill(true); } catch (InvalidOperationException) { }
        process?.WaitForExit();
        if (Directory.Exists(PatchDir)) Directory.Delete(PatchDir, true);
    }
}

public sealed class Game : IDisposable
{
    /// <summary>
    /// Handed to the game as its Unity persistent data path, so PlayerPrefs.json and other saves
    /// land here. The constructor creates the folder.
    /// </summary>
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
    readonly string serverUrl;

    public Game(string serverUrl) { this.serverUrl = serverUrl; Directory.CreateDirectory(DataDir); }
    /// <summary>The scene name the game is started with (the example's first argument), or none.</summary>
    public string Scene;

    /// <summary>
    /// Starts the game, types the lines one by one and returns all it printed. An Action among the
    /// lines runs once the game has printed every "screen" typed before it.
    /// </summary>
    public string Play(params object[] lines)
    {
        string exe = Path.Combine(AppContext.BaseDirectory, "Example.dll");
        // Starts the game with the scene name as its only argument when Scene is set. The working
        // directory is the project root.
        var psi = new ProcessStartInfo("dotnet", "exec \"" + exe + "\"" + (Scene != null ? " " + Scene : ""))
        {
            WorkingDirectory = GameServer.Root,
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
        };
        psi.Environment["EXAMPLE_HOSTS_URL"] = serverUrl;
        psi.Environment["UNITY_PERSISTENT_DATA_PATH"] = DataDir;
        using var p = Process.Start(psi);
        var output = new StringBuilder();
        // Both streams go into one buffer under a lock, because the two handlers run on separate
        // threads.
        p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        // Counts how many "screen" lines have been typed so far. An Action waits until the output
        // holds at least that many "== screen" markers, for up to 60 seconds, then runs anyway.
        // For example, after typing "screen" twice it waits for two markers.
        int screens = 0;
        foreach (var line in lines)
        {
            if (line is System.Action action)
            {
                var sw = Stopwatch.StartNew();
                while (Count(output, "== screen") < screens && sw.Elapsed.TotalSeconds < 60) Thread.Sleep(50);
                action();
                continue;
            }
            if ((string)line == "screen") screens++;
            p.StandardInput.WriteLine(line);
        }
        // "quit" ends the session after the given lines. Closing input sends end of file. After
        // 120 seconds the game is killed and the collected output goes into the exception.
        p.StandardInput.WriteLine("quit");
        p.StandardInput.Close();
        if (!p.WaitForExit(120000)) { p.Kill(true); throw new TimeoutException("game did not end:\n" + output); }
        // Waiting again without a timeout makes sure the redirected streams have reached end of
        // file, so no output is still arriving when the buffer is read.
        p.WaitForExit();
        lock (output) return output.ToString();
    }

    static int Count(StringBuilder output, string what)
    {
        // Splitting on the marker gives one more piece than there are matches. For example, "a==
        // screen b== screen" splits into 3 pieces, which counts 2.
        lock (output) return output.ToString().Split(what).Length - 1;
    }

    public void Dispose() { if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true); }
}
