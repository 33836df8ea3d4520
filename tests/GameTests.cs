/*
 * Plays the example's scenes through Program's commands and frame loop and checks what the scripts
 * are expected to do: menu buttons, the title's motion, the wave table sent to the renderer,
 * clicks, player motion, falls, rounds, the match end, the wobble mesh and gizmos. xUnit builds a
 * new GameTests for each test, whose constructor resets time scale, full screen and quit, sends
 * console output to a StringWriter, and reopens the menu scene. Helpers map a world position to
 * the wave table's 0..1 coordinates as x / 20 + .5 across the 20-unit trampoline, and read heights
 * through WaveController.GetWaveAtPosition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the scripts do, played through the example's scenes and the frame loop.
public class GameTests
{
    /// <summary>
    /// Player 1 is left alone; the signs match each other player's start corner: player 2 at (3, 3)
    /// gets +1, +1, player 3 at (-3, -3) gets -1, -1, and player 4 at (3, -3) gets +1, -1.
    /// </summary>
    const string pushThreeOff = "P2 Horizontal=1, P2 Vertical=1, P3 Horizontal=-1, P3 Vertical=-1, P4 Horizontal=1, P4 Vertical=-1";
    StringWriter output = new StringWriter();

    public GameTests()
    {
        // An earlier test may have ended a match, which leaves the time scale at 0.
        Time.timeScale = 1;
        Screen.fullScreen = false;
        Application.quit = false;
        // Everything printed from here on, sound lines included, goes into output for the tests to
        // search.
        Console.SetOut(output);
        Program.Open();
    }

    static Vector4[] Waves()
    {
        // The array the WaveController last passed to its renderer's property block, a copy taken
        // when it was set.
        return Program.waves.GetComponent<Renderer>().propertyBlock.vectorArrays["_Waves"];
    }

    // A live wave centred at world x, z.
    static bool HasWave(float x, float z, float strength)
    {
        // An entry counts as live while its z is below 1; world x 2 maps to 2 / 20 + .5 = .6, and
        // strength must match exactly.
        return Waves().Any(w => w.z < 1 && MathF.Abs(w.x - (x / 20 + .5f)) < 1e-4f && MathF.Abs(w.y - (z / 20 + .5f)) < 1e-4f && w.w == strength);
    }

    static float Height(float x, float z)
    {
        return Program.waves.GetWaveAtPosition(new Vector3(x, 0, z)).height;
    }

    // Pushes players 2 to 4 off until player 1's score goes up; the frames that took.
    static int WinRound()
    {
        string score = Program.scores[0].text;
        int frames = 0;
        // Capped at 1200 frames, 20 seconds; if the score never changes the count ends at 1201.
        while (Program.scores[0].text == score && frames++ < 1200)
            Program.Wait(1, pushThreeOff);
        return frames;
    }

    [Fact]
    public void MenuButtonsPlayQuitAndGoFullScreen()
    {
        Assert.True(Program.Command("press FullScreen"));
        Assert.True(Screen.fullScreen);
        Program.Command("press Play");
        Assert.Equal(1, SceneManager.loadedIndex);
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("Player").Length);
        // Quit is not among the game scene's buttons, so the command is unknown and returns false.
        Assert.False(Program.Command("press Quit"));

        Program.Open();
        Program.Command("press Quit");
        Assert.True(Application.quit);
    }

    [Fact]
    public void TitleShrinksTurningOneWayThenGrowsTurningBack()
    {
        // 60 frames are one second at the default time scale.
        Program.Run(60);
        Transform title = Program.title;
        Assert.InRange(title.localScale.x, .7f, .8f);
        Assert.InRange(title.eulerAngles.z, -30.5f, -29.5f);
        Program.Run(60);
        Assert.InRange(title.localScale.x, 1.05f, 1.15f);
        Assert.InRange(title.eulerAngles.z, -1.5f, -.5f);
        Program.Run(60);
        Assert.InRange(title.localScale.x, .8f, .9f);
        Assert.InRange(title.eulerAngles.z, -31f, -29f);
    }

    [Fact]
    public void StartWaveRisesAsItsRingPassesAndFadesWithinTwoSeconds()
    {
        Program.Command("press Play");
        // With all players inactive, only the start wave is in play.
        foreach (PlayerController p in Program.players)
            p.gameObject.SetActive(false);
        float nearCentre = 0;
        float atCorner = 0;
        for (int i = 1; i <= 120; i++)
        {
            Program.Run(1);
            nearCentre = MathF.Max(nearCentre, Height(1, 0));
            atCorner = MathF.Max(atCorner, Height(10, 10));
            // The table goes to the renderer each frame, the wave one frame older.
            Assert.Equal(i * .5f / 60, Waves()[0].z, 4);
        }
        // The ring reaches the corner late, when it has faded by a third.
        Assert.InRange(nearCentre, .9f, 1);
        Assert.InRange(atCorner, .55f, .75f);
        // After 120 frames the first entry's z is 120 * .5 / 60 = 1, so it is no longer live and
        // the heights are back to exactly 0.
        Assert.Equal(0, Height(1, 0));
        Assert.Equal(0, Height(0, 0));
    }

    [Fact]
    public void FullWaveTableReusesTheOldestSlot()
    {
        Program.Command("press Play");
        foreach (PlayerController p in Program.players)
            p.gameObject.SetActive(false);
        Program.Run(1);
        // With the start wave in slot 0 and these 31 behind it, the test takes the table to be
        // full.
        for (int i = 0; i < 31; i++)
            Program.waves.MakeWave(new Vector3(i * .5f - 8, 0, 5), 1);
        Program.Run(1);
        Program.waves.MakeWave(new Vector3(5, 0, 0), 2);
        Program.Run(1);
        Program.waves.MakeWave(new Vector3(5, 0, 0), 3);
        Program.Run(1);
        // World x 5 maps to .75; the strength-2 wave took slot 0 of the start wave and the
        // strength-3 wave slot 1, so 30 of the 31 waves at z 5 remain.
        Assert.Equal((.75f, 2f), (Waves()[0].x, Waves()[0].w));
        Assert.Equal((.75f, 3f), (Waves()[1].x, Waves()[1].w));
        Assert.Equal(30, Waves().Count(w => w.y == .75f));
    }

    [Fact]
    public void ClickOnTheTrampolineMakesAWaveAndElsewhereNone()
    {
        Program.Command("press Play");
        // Screen pixel 450, 300 is above world (2, 0); 700, 300 above the wobble mesh at (12, 0).
        Program.Command("click 450 300");
        Program.Command("click 700 300");
        // Pixel (10, 10) is 390 and 290 pixels from the centre, so it is above world (-15.6,
        // -11.6), beyond the trampoline's edge at 10.
        Program.Command("click 10 10");
        Assert.True(HasWave(2, 0, 1));
        Assert.False(HasWave(12, 0, 1));
        Assert.False(HasWave(-15.6f, -11.6f, 1));
    }

    [Fact]
    public void PlayersMoveFaceBounceAndArePushedByRipples()
    {
        Program.Command("press Play");
        PlayerController p1 = Program.players[0];
        Transform p2 = Program.players[1].transform;
        Transform p3 = Program.players[2].transform;
        Program.Command("wait 25 P1 Horizontal=1, P2 Jump=1");
        // Player 1 starts at x -3 and is expected to move right and face that way.
        Assert.True(p1.transform.position.x > -2.8f);
        Assert.True(p1.GetComponent<SpriteRenderer>().flipX);
        Assert.False(Program.players[2].GetComponent<SpriteRenderer>().flipX);
        // Jump held pulls player 2 down harder than player 3 beside it.
        Assert.True(p2.position.y < p3.position.y - .3f);
        Program.Run(60);
        Assert.Contains("sound: bounce", output.ToString());
        // The trampoline updates first, so its shadows are one frame behind.
        Vector3 was = p1.transform.position;
        Program.Run(1);
        Vector4 shadow = Program.waves.GetComponent<Renderer>().propertyBlock.vectorArrays["_PlayerPoints"][0];
        // The shadow's x is the world x mapped to 0..1, and its y is the height less 1.
        Assert.Equal(was.x / 20 + .5f, shadow.x, 5);
        Assert.Equal(was.y - 1, shadow.y, 5);
        Program.Run(120);
        // The ripples push player 3, still at the start, outward from the centre (4.24 away).
        Assert.True(new Vector3(p3.position.x, 0, p3.position.z).magnitude > 4.27f);
    }

    [Fact]
    public void TakeOffMakesAWaveAsStrongAsTheLandingAtMostOneASecond()
    {
        Program.Command("press Play");
        PlayerController p = Program.players[1];
        HashSet<Vector4> seen = new HashSet<Vector4>();
        List<int> madeAt = new List<int>();
        int takeOffs = 0;
        float landing = 0;
        for (int frame = 0; frame < 360; frame++)
        {
            // The landing speed is read while grounded, before the frame in which the take-off may
            // happen.
            bool wasAirborne = p.airborne;
            if (!p.airborne)
                landing = p.hitSpeed;
            Program.Run(1);
            takeOffs += !wasAirborne && p.airborne ? 1 : 0;
            // The key drops the age in z, so each wave is handled once as it ages.
            foreach (Vector4 w in Waves().Where(w => w.z < 1 && seen.Add(new Vector4(w.x, w.y, 0, w.w))))
            {
                if (MathF.Abs(w.x - (p.transform.position.x / 20 + .5f)) < .01f && MathF.Abs(w.y - (p.transform.position.z / 20 + .5f)) < .01f && w.w > 0)
                {
                    madeAt.Add(frame);
                    // The test expects the take-off wave's strength to be the landing speed over
                    // 1.5, times .2.
                    Assert.Equal(MathF.Abs(landing / 1.5f) * .2f, w.w, 4);
                }
            }
        }
        Assert.True(madeAt.Count > 1);
        // More take-offs than waves means some take-offs made no wave.
        Assert.True(takeOffs > madeAt.Count);
        for (int i = 1; i < madeAt.Count; i++)
            Assert.True(madeAt[i] - madeAt[i - 1] >= 60);
    }

    [Fact]
    public void PlayerHeldTowardTheRimFallsOffAndDiesOnce()
    {
        Program.Command("press Play");
        PlayerController p1 = Program.players[0];
        // Player 1 starts at (-3, 3), so -1, +1 heads out past the nearer corner for five seconds.
        Program.Command("wait 300 P1 Horizontal=-1, P1 Vertical=1");
        Assert.True(p1.dead);
        Assert.Equal(1, p1.transform.position.y);
        Assert.True(p1.GetComponent<Animator>().bools["Dead"]);
        Assert.Equal(3, Camera.main.GetComponent<GameManager>().playersAlive);
        // The lose sound must appear exactly once across all the output.
        Assert.Single(output.ToString().Split('\n'), l => l == "sound: lose");
    }

    [Fact]
    public void LastPlayerStandingWinsTheRoundTwoSecondsLater()
    {
        Program.Command("press Play");
        int frames = 0;
        while (Camera.main.GetComponent<GameManager>().playersAlive > 1 && frames++ < 600)
            Program.Wait(1, pushThreeOff);
        // 115 to 125 frames is about two seconds at 60 a second.
        Assert.InRange(WinRound(), 115, 125);
        Assert.Equal("Score: 1", Program.scores[0].text);
        Assert.Equal("Score: 0", Program.scores[1].text);
        Assert.Equal("The Jock Wins!", Program.roundOverText.GetComponent<UnityEngine.UI.Text>().text);
        foreach (PlayerController p in Program.players)
        {
            Assert.False(p.dead);
            // Positions are compared as two-decimal strings, so tiny float drift still matches.
            Assert.Equal(p.startPos.ToString(), p.transform.position.ToString());
        }
        Program.Run(175);
        Assert.True(Program.roundOverText.activeSelf);
        Program.Run(10);
        // The text shows for at least 175 frames after the score and is gone by 185, about three
        // seconds.
        Assert.False(Program.roundOverText.activeSelf);

        // All four fall in the same frame: 2 s later the round starts again with no winner.
        GameManager manager = Camera.main.GetComponent<GameManager>();
        while (manager.playersAlive > 0 && frames++ < 1200)
            Program.Wait(1, pushThreeOff + ", P1 Horizontal=-1, P1 Vertical=1");
        Assert.Equal(0, manager.playersAlive);
        Program.Run(125);
        // After 125 more frames all four are alive again, and with no winner player 1's score
        // stays at 1.
        Assert.Equal(4, manager.playersAlive);
        Assert.All(Program.players, p => Assert.False(p.dead));
        Assert.Equal("Score: 1", Program.scores[0].text);
    }

    [Fact]
    public void ThreeRoundWinsEndTheMatchAndRestartPlaysAgain()
    {
        Program.Command("press Play");
        WinRound();
        WinRound();
        Assert.False(Program.gameOverPanel.activeSelf);
        WinRound();
        Assert.True(Program.gameOverPanel.activeSelf);
        Assert.Equal("The Jock Wins The Game!", Program.gameOverPanel.GetComponentsInChildren<UnityEngine.UI.Text>().Single().text);
        // The match end sets the time scale to 0, which freezes play.
        Assert.Equal(0, Time.timeScale);

        Program.Command("press Restart");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Program.gameOverPanel.activeSelf);
        Assert.Equal("Score: 0", Program.scores[0].text);
    }

    [Fact]
    public void MainMenuAfterTheMatchRunsTimeAgain()
    {
        Program.Command("press Play");
        // Two wins already, so the next round win ends the match.
        Camera.main.GetComponent<GameManager>().p1Wins = 2;
        WinRound();
        Assert.Equal(0, Time.timeScale);
        Program.Command("press Menu");
        Assert.Equal(0, SceneManager.loadedIndex);
        Program.Command("press Play");
        Program.Run(60);
        // Players start at height 3, so dropping below 2.5 needs time running again after the Menu
        // button.
        Assert.True(Program.players[0].transform.position.y < 2.5f);
    }

    [Fact]
    public void WobbleMeshFollowsTimeAndItsColliderTheMesh()
    {
        Program.Command("press Play");
        Program.Run(30);
        // Scaled time since the game scene loaded.
        float t = Time.timeSinceLevelLoad;
        // Vertex 0 of Grid(5, 2) sits at x -1.
        Assert.Equal(MathF.Sin(-1 + t), Program.wobble.vertices[0].y, 5);
        // Below the trampoline's layer: the wobble's collider is on the default layer at (12, 0, 0).
        Assert.True(Physics.Raycast(new Ray(new Vector3(12.25f, 20, .2f), new Vector3(0, -1, 0)), out RaycastHit hit, 100, 1));
        // The ray hits local (.25, .2), inside the cell from x 0 to .5, and the expected height is
        // the blend halfway in x of the vertex heights at x 0 and .5, which the test takes as
        // sin(t) and sin(.5 + t).
        Assert.Equal((MathF.Sin(t) + MathF.Sin(.5f + t)) / 2, hit.point.y, 4);
    }

    [Fact]
    public void SelectedTrampolineDrawsAGridOfGizmosOnTheWaves()
    {
        Program.Command("press Play");
        Program.Run(10);
        // One sphere and one ray for each point of a 24 by 24 grid.
        Assert.Equal(24 * 24, Gizmos.spheres.Count);
        Assert.Equal(24 * 24, Gizmos.rays.Count);
        Vector3 first = Gizmos.spheres[0];
        Vector3 rowEnd = Gizmos.spheres[23];
        Vector3 last = Gizmos.spheres[24 * 24 - 1];
        // Points run along x first, row by row, from (-10, -10) to (10, 10), the trampoline's
        // extent.
        Assert.Equal("-10.00 -10.00 10.00 -10.00 10.00 10.00", $"{first.x:0.00} {first.z:0.00} {rowEnd.x:0.00} {rowEnd.z:0.00} {last.x:0.00} {last.z:0.00}");
        Vector3 middle = Gizmos.spheres[12 * 24 + 12];
        Assert.True(middle.y > 0);
        // Each sphere's height must equal the wave height at that point.
        Assert.Equal(middle.y, Height(middle.x, middle.z));
    }
}
