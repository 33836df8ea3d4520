// The start: does the Unity editor's and player's part for the scripts in src/ on the stand-in
// engine. It builds the two scenes of the build settings in code (0 the main menu, 1 the game),
// reads one command a line from standard input, runs frames at 60 a second and prints the scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the game from text commands. Main opens the menu scene, passes each input line to Command,
/// and prints the loaded scene's state after each command that returns true. Open registers
/// BuildMenu and BuildGame as build indices 0 and 1, and a zero-length frame performs the queued
/// load of scene 0. Each builder clears the shared button table and refills it; BuildMenu sets
/// title and BuildGame sets the player, score, panel, wave and wobble fields, and Print picks which
/// set to read by SceneManager.loadedIndex. Commands advance time only through Run, which stops
/// early once Application.quit is set; Wait and Click set Input before their frames, and Wait
/// empties the held values afterwards.
/// </summary>
public static class Program
{
    /// <summary>
    /// Unscaled seconds handed to Engine.Frame per frame; Time.timeScale scales it, so at scale 0
    /// frames still run but no game time passes.
    /// </summary>
    const float frameTime = 1 / 60f;
    /// <summary>
    /// ClickyWaves gets the mask 1 &lt;&lt; 8 = 256, so click raycasts hit only this layer and not
    /// the wobble object, which stays on layer 0.
    /// </summary>
    const int trampolineLayer = 8;

    // The open scene's buttons by name, and the objects that the printout shows.
    static Dictionary<string, Action> buttons = new Dictionary<string, Action>();
    public static Transform title;
    public static PlayerController[] players;
    public static Text[] scores;
    public static GameObject roundOverText;
    public static GameObject gameOverPanel;
    public static WaveController waves;
    public static Mesh wobble;
    /// <summary>
    /// Set by Click as the point under the click flattened to y 0; the builders never reset it, so
    /// it outlives scene loads, and Print reports a wave height only once it has a value.
    /// </summary>
    static Vector3? lastClick;

    public static void Main()
    {
        Open();
        string line;
        // Quit is checked before reading, so no further line is consumed after the Quit button; a
        // null line at the end of input also ends the loop.
        while (!Application.quit && (line = Console.ReadLine()) != null)
        {
            if (Command(line))
                Print();
        }
    }

    // Fills the build settings and loads scene 0.
    public static void Open()
    {
        SceneManager.buildSettings = new List<Action> { BuildMenu, BuildGame };
        SceneManager.LoadScene(0);
        // With 0 seconds no time passes; the load queued by LoadScene runs at the end of this
        // frame and calls BuildMenu, and its behaviours get Start on the next frame.
        Engine.Frame(0);
    }

    // Runs one command; a command or name that it doesn't know is said and skipped.
    public static bool Command(string line)
    {
        // At most three parts, so wait keeps its whole holding list, spaces and all: "wait 25 P1
        // Horizontal=1, P2 Jump=1" gives "wait", "25" and "P1 Horizontal=1, P2 Jump=1".
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 ? words[0] : "";
        // A wait with no list runs the frames with nothing held; a count that does not parse falls
        // through to the unknown message.
        if (verb == "wait" && words.Length > 1 && int.TryParse(words[1], out int frames))
            return Wait(frames, words.Length > 2 ? words[2] : "");
        if (verb == "click" && words.Length == 3 && float.TryParse(words[1], out float x) && float.TryParse(words[2], out float y))
        {
            Click(x, y);
            return true;
        }
        // Only names registered by the current scene's builder work, so "press Restart" in the
        // menu is unknown and returns false.
        if (verb == "press" && words.Length == 2 && buttons.TryGetValue(words[1], out Action press))
        {
            press();
            // One frame, so the button's effect lands before printing; a LoadScene from Play or
            // Menu is applied at the end of this frame.
            Run(1);
            return true;
        }
        Console.WriteLine("unknown: " + line);
        return false;
    }

    // Holds the named axes and buttons (such as "P1 Horizontal=1, P2 Jump=1") for frames frames.
    public static bool Wait(int frames, string holding)
    {
        Dictionary<string, float> held = new Dictionary<string, float>();
        foreach (string pair in holding.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            string[] nameValue = pair.Split('=');
            // A name outside P1 to P4 with Horizontal, Vertical or Jump, or a value that is not an
            // invariant-culture float, rejects the whole command before any frame runs.
            if (nameValue.Length != 2 || !Regex.IsMatch(nameValue[0].Trim(), "^P[1-4] (Horizontal|Vertical|Jump)$")
                || !float.TryParse(nameValue[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                Console.WriteLine("unknown: " + pair);
                return false;
            }
            // A name given twice keeps its last value.
            held[nameValue[0].Trim()] = value;
        }
        Input.held = held;
        Run(frames);
        // Cleared even when Run stopped early for quit, so held values never leak into later
        // commands.
        Input.held = new Dictionary<string, float>();
        return true;
    }

    // A left click at screen pixel x, y, then a frame.
    public static void Click(float x, float y)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        // Frame clears this flag, so exactly the next frame sees GetMouseButtonDown(0).
        Input.mouseClicked = true;
        // In the game scene the camera sits at (0, 20, 0) with size 12, so one pixel is 24 / 600 =
        // 0.04 units: pixel (450, 300) is 50 pixels right of centre and gives origin (2, 20, 0).
        Vector3 above = Camera.main.ScreenPointToRay(Input.mousePosition).origin;
        lastClick = new Vector3(above.x, 0, above.z);
        Run(1);
    }

    public static void Run(int frames)
    {
        for (int i = 0; i < frames && !Application.quit; i++)
            Engine.Frame(frameTime);
    }

    static void Print()
    {
        // Scene 0 prints only this line and the title; scene 1 prints players, scores, texts, the
        // clicked wave and the wobble.
        Console.WriteLine($"scene {SceneManager.loadedIndex}, time scale {Time.timeScale}, full screen {(Screen.fullScreen ? "on" : "off")}");
        if (SceneManager.loadedIndex == 0)
        {
            Console.WriteLine($"title scale {title.localScale.x:0.00}, turn {title.eulerAngles.z:0.0}");
            return;
        }
        foreach (PlayerController p in players)
            Console.WriteLine($"P{p.playerNumber} at {p.transform.position}{(p.dead ? " dead" : "")}");
        Console.WriteLine(string.Join(" | ", scores.Select(s => s.text)));
        if (roundOverText.activeSelf)
            Console.WriteLine(roundOverText.GetComponent<Text>().text);
        // GetComponentsInChildren returns only active objects, so nothing prints while the game
        // over panel is hidden.
        foreach (Text t in gameOverPanel.GetComponentsInChildren<Text>())
            Console.WriteLine(t.text);
        if (lastClick != null)
            Console.WriteLine($"wave height at the last click {lastClick}: {waves.GetWaveAtPosition(lastClick.Value).height:0.000}");
        Console.WriteLine($"wobble vertex 0: {wobble.vertices[0]}");
    }

    public static void BuildMenu()
    {
        buttons.Clear();
        // The MainCamera tag is what Camera.main searches for, and Click needs it.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        Menus menus = new GameObject("Menus").AddComponent<Menus>();
        title = new GameObject("Title").AddComponent<ZoomAndMove>().transform;
        buttons["Play"] = () => menus.LoadLevel(1);
        buttons["Quit"] = menus.QuitGame;
        buttons["FullScreen"] = menus.MakeFullScreen;
    }

    public static void BuildGame()
    {
        buttons.Clear();
        GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
        // A camera 20 units up with size 12 shows 24 units tall and 32 wide on the 800 by 600
        // screen, the whole 20-unit trampoline included.
        cam.transform.position = new Vector3(0, 20, 0);
        cam.AddComponent<Camera>().orthographicSize = 12;
        // The GameManager sits on the camera, so other code can reach it through Camera.main.
        GameManager manager = cam.AddComponent<GameManager>();
        // One audio source shared by all four players; each PlayOneShot prints its clip's name.
        AudioSource audio = cam.AddComponent<AudioSource>();

        GameObject trampoline = new GameObject("Trampoline") { tag = "Trampoline", layer = trampolineLayer };
        trampoline.AddComponent<Renderer>();
        // The filter and collider share one grid instance, so raycasts hit the very mesh the
        // filter holds: 2 by 2 vertices with corners at plus and minus 10.
        trampoline.AddComponent<MeshFilter>().mesh = trampoline.AddComponent<MeshCollider>().sharedMesh = Grid(2, 20);
        waves = trampoline.AddComponent<WaveController>();
        ClickyWaves clicky = trampoline.AddComponent<ClickyWaves>();
        // Set as Unity's serializer sets the inspector's value.
        typeof(ClickyWaves).GetField("trampLayer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(clicky, (LayerMask)(1 << trampolineLayer));
        // The editor has the trampoline selected, so its gizmos are drawn.
        Engine.selected = trampoline;

        players = new PlayerController[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject player = new GameObject("Player " + (i + 1)) { tag = "Player" };
            // Players 1 to 4 start at (-3, 3, 3), (3, 3, 3), (-3, 3, -3) and (3, 3, -3), each
            // about 4.24 units from the centre across the ground.
            player.transform.position = new Vector3(i % 2 == 0 ? -3 : 3, 3, i < 2 ? 3 : -3);
            player.AddComponent<Animator>();
            player.AddComponent<SpriteRenderer>();
            players[i] = player.AddComponent<PlayerController>();
            players[i].playerNumber = i + 1;
            players[i].audioSourceForAll = audio;
            players[i].BounceSound = new AudioClip { name = "bounce" };
            players[i].lose = new AudioClip { name = "lose" };
            players[i].win = new AudioClip { name = "win" };
        }

        scores = new Text[4];
        for (int i = 0; i < 4; i++)
        {
            scores[i] = new GameObject("P" + (i + 1) + " Score").AddComponent<Text>();
            scores[i].text = "Score: 0";
        }
        manager.p1Score = scores[0];
        manager.p2Score = scores[1];
        manager.p3Score = scores[2];
        manager.p4Score = scores[3];
        roundOverText = manager.roundOverTextObj = new GameObject("Round Over Text");
        roundOverText.AddComponent<Text>();
        // Hidden until the manager shows it; Print prints its text only while it is active.
        roundOverText.SetActive(false);
        gameOverPanel = manager.gameOverPanel = new GameObject("Game Over Panel");
        GameObject gameOverText = new GameObject("Game Over Text");
        // As the panel's child, it is found by the panel's GetComponentsInChildren and hidden with
        // it, since activeInHierarchy follows the parent.
        gameOverText.transform.parent = gameOverPanel.transform;
        gameOverText.AddComponent<Text>().text = "[X] Wins The Game!";
        gameOverPanel.SetActive(false);
        buttons["Restart"] = manager.RestartLevel;
        buttons["Menu"] = manager.ReturnToMainMenu;

        GameObject wobbleObject = new GameObject("Wobble");
        // At x 12 it lies outside the trampoline, whose edge is at 10.
        wobbleObject.transform.position = new Vector3(12, 0, 0);
        // The filter's mesh is its own copy, as Unity's MeshFilter.mesh gives.
        wobble = wobbleObject.AddComponent<MeshFilter>().mesh = Grid(5, 2);
        // A second, separate grid on the default layer 0, outside the trampoline's mask of 256.
        wobbleObject.AddComponent<MeshCollider>().sharedMesh = Grid(5, 2);
        wobbleObject.AddComponent<WobbleTest>();
    }

    // A flat square of size x size units at height 0 around the origin, n x n vertices.
    static Mesh Grid(int n, float size)
    {
        // Every call here passes n of 2 or 5; the spacing divides by n - 1.
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        for (int i = 0; i < n; i++)
        {
            for (int j = 0; j < n; j++)
            {
                // Vertex (i, j) sits at x = size (j / (n - 1) - .5), z = size (i / (n - 1) - .5):
                // for Grid(5, 2) vertex 0 is at (-1, 0, -1) and the steps are .5.
                vertices.Add(new Vector3(size * (j / (n - 1f) - .5f), 0, size * (i / (n - 1f) - .5f)));
                int k = i * n + j;
                if (i > 0 && j > 0)
                    triangles.AddRange(new[] { k - n - 1, k - n, k, k - n - 1, k, k - 1 });
            }
        }
        return new Mesh { vertices = vertices.ToArray(), triangles = triangles.ToArray() };
    }
}
