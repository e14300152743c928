/*
 * Tests that load the player scene and drive it frame by frame, checking cue timings, letter
 * layout, glyph UVs, letter motion and fades. Each test calls Player.Load first. It then either
 * steps with Run until a condition holds or calls a printer's Go and Hide directly. Run returns
 * Time.timeSinceLevelLoad, so timing checks compare seconds since load. Conditions are read back
 * through Player.Letters, Player.m_printers and each letter's child mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the player's scene on the stand-in engine at a fixed 1/60 s a frame, without pacing.
/// The engine is static, so these tests share one class and run one at a time.
/// </summary>
public class ShowTests
{
    /// <summary>
    /// Looked up once and used to poll the copper material's float while a fade runs.
    /// </summary>
    private static readonly int m_fadeRed = Shader.PropertyToID("_FadeRed");


    /// <summary>
    /// Steps frames until the condition holds, failing after the limit; returns the level time.
    /// </summary>
    private static float Run(Func<bool> _until, float _seconds = 130f)
    {
        // The condition is tested before any step, so Run returns at once without stepping if it
        // already holds.
        for (int frame = 0; !_until(); frame++)
        {
            // The limit counts frames at 60 per second, so a 0.5 s limit allows 30 steps before
            // failing.
            Assert.True(frame < _seconds * 60f, "not reached in time");
            Engine.Step(Player.FRAME_TIME);
        }
        return Time.timeSinceLevelLoad;
    }


    private static bool Shown(int _printer)
    {
        // A printer whose letter list is empty counts as not shown.
        return Player.Letters(_printer).Any(_l => _l.gameObject.activeSelf);
    }


    private static Printer PrinterAt(int _index)
    {
        return Player.m_printers[_index].GetComponent<Printer>();
    }


    private static Vector2[] UVs(Transform _letter)
    {
        // Reads the UVs of the first child's shared mesh.
        return _letter.GetChild(0).GetComponent<MeshFilter>().sharedMesh.uv;
    }


    [Fact]
    public void ShowRunsThroughToTheReload()
    {
        Player.Load();
        // Each Run continues from the current frame, so every expected value is time since load,
        // not since the previous cue.
        Assert.Equal(4.8, Run(() => Player.m_music.isPlaying), 0.05);
        Assert.Equal(15.1, Run(() => Shown(0)), 0.05);
        Assert.Equal(71.2, Run(() => Shown(2)), 0.05);
        Assert.Equal(1f, Player.m_whiteFade.color.a);
        // Range(2, 6) covers printers 2 to 7.
        Assert.Equal(72.5, Run(() => Enumerable.Range(2, 6).All(Shown)), 0.1);
        Assert.InRange(Run(() => Player.Letters(2).Count == 0), 73.75, 74.5);
        Assert.InRange(Run(() => Shown(9) && Shown(10) && Shown(11)), 104.4, 112);

        // The old array is kept so the reload shows up as a new array, after which the old first
        // printer converts to false.
        GameObject[] before = Player.m_printers;
        Assert.Equal(114.8, Run(() => !Player.m_music.isPlaying), 0.05);
        Run(() => Player.m_printers != before, 10f);
        Assert.False(before[0]);
        Assert.Equal(0f, Player.m_whiteFade.color.a);
        Assert.DoesNotContain(Enumerable.Range(0, 12), Shown);
    }


    [Fact]
    public void SpaceDoublesSpeedAndEscapeQuits()
    {
        Player.Load();
        Input.SetKey(KeyCode.Space, true);
        int start = Engine.frameCount;
        Engine.Step(Player.FRAME_TIME);
        Assert.Equal(2f, Time.timeScale);
        Assert.Equal(2f, Player.m_music.pitch);
        Run(() => Shown(0));
        // At time scale 2 the first printer's 15.1 s cue takes about 15.1 * 60 / 2 = 453 frames.
        Assert.InRange(Engine.frameCount - start, 450, 458);

        Input.SetKey(KeyCode.Space, false);
        Engine.Step(Player.FRAME_TIME);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1f, Player.m_music.pitch);

        Assert.False(Engine.hasQuit);
        Input.SetKey(KeyCode.Escape, true);
        Engine.Step(Player.FRAME_TIME);
        Assert.True(Engine.hasQuit);
    }


    [Fact]
    public void PrinterLaysOutShowsAndHides()
    {
        Player.Load();
        // Printer 2's seven letters are centred on zero, while printer 0 starts at zero and counts
        // up.
        Assert.Equal(new[] { -3f, -2f, -1f, 0f, 1f, 2f, 3f }, Player.Letters(2).Select(_l => _l.localPosition.x));
        Assert.Equal(new[] { 0f, 1f, 2f }, Player.Letters(0).Take(3).Select(_l => _l.localPosition.x));
        // Printer 10 ends at zero: its first letter sits at -12 and its letter 12 at 0.
        Assert.Equal(-12f, Player.Letters(10)[0].localPosition.x);
        Assert.Equal(0f, Player.Letters(10)[12].localPosition.x);

        List<Mover> movers = Player.Letters(0).Select(_l => _l.GetComponent<Mover>()).ToList();
        for (int i = 0; i < movers.Count; i++)
            Assert.Equal(i * 0.5f, movers[i].m_offset, 4);

        Assert.False(Shown(10));
        PrinterAt(10).Go();
        Assert.All(Player.Letters(10), _l => Assert.True(_l.gameObject.activeSelf));
        PrinterAt(10).Hide();
        // On printer 10, Hide leaves every letter active straight after the call.
        Assert.All(Player.Letters(10), _l => Assert.True(_l.gameObject.activeSelf));
    }


    [Fact]
    public void SetLetterPointsTheQuadAtTheGlyph()
    {
        Player.Load();
        // Printer 1 reads "THE BARS ...", printer 10 ends in a lower-case letter.
        List<Transform> letters = Player.Letters(1);
        float left = 0.12695f, right = 0.24805f, top = 0.99805f, bottom = 0.87695f;
        // Pairs follow the mesh's vertex order: left-bottom, right-top, right-bottom, left-top.
        float[] expected = { left, bottom, right, top, right, bottom, left, top };
        float[] b = UVs(letters[4]).SelectMany(_uv => new[] { _uv.x, _uv.y }).ToArray();
        for (int i = 0; i < expected.Length; i++)
            Assert.Equal(expected[i], b[i], 5);

        // Letter 3 is the space, whose quad gets all-zero UVs.
        Assert.All(UVs(letters[3]), _uv => Assert.True(_uv.x == 0f && _uv.y == 0f));
        Assert.Equal(new[] { 0f, 0f, 1f, 1f, 1f, 0f, 0f, 1f }, UVs(Player.Letters(10)[12]).SelectMany(_uv => new[] { _uv.x, _uv.y }));
        // Each letter owns its mesh, so writing one letter's UVs leaves the others alone.
        Assert.NotSame(letters[4].GetChild(0).GetComponent<MeshFilter>().sharedMesh, letters[5].GetChild(0).GetComponent<MeshFilter>().sharedMesh);
    }


    [Fact]
    public void MoverLeftSineScrollsOnAWave()
    {
        Player.Load();
        PrinterAt(0).Go();
        // The target is 0.999 rather than 1 so that accumulated float error cannot make the loop
        // step one frame past a second.
        Run(() => Time.timeSinceLevelLoad >= 0.999f);

        // After 1 s at move speed 1 and time speed 2, letter i sits at x = i - 1 on sin(2 - offset).
        float[] heights = new float[2];
        for (int i = 0; i < 2; i++)
        {
            Transform letter = Player.Letters(0)[i];
            float wave = MathF.Sin(2f - i * 0.5f);
            // For letter 1 this gives x = 0, y = sin(1.5) ≈ 0.997 and an angle of about 9.97
            // degrees.
            Assert.Equal(i - 1f, letter.localPosition.x, 3);
            Assert.Equal(wave, letter.localPosition.y, 3);
            Assert.Equal(wave * 10f, Player.Angle(letter.localRotation), 2);
            heights[i] = letter.localPosition.y;
        }
        Assert.NotEqual(heights[0], heights[1], 2);
    }


    [Fact]
    public void MoverFlipperTurnsAwayFlipsAndGoes()
    {
        Player.Load();
        PrinterAt(2).Go();
        Engine.Step(Player.FRAME_TIME);
        foreach (Transform letter in Player.Letters(2))
        {
            Vector3 away = letter.position - Camera.main.transform.position;
            Vector3 forward = letter.rotation * Vector3.forward;
            // A positive horizontal dot product means the letter faces away from the camera, and
            // the near-zero cross term means it faces straight away.
            Assert.True(forward.x * away.x + forward.z * away.z > 0f);
            Assert.Equal(0f, forward.x * away.z - forward.z * away.x, 4);
        }

        // Each letter's phase is offset, so every letter swings both ways within two seconds.
        List<Transform> letters = Player.Letters(2);
        // Both arrays start at zero, so each letter must swing past -10 and past +10 to pass.
        float[] least = new float[letters.Count], most = new float[letters.Count];
        for (int frame = 0; frame < 120; frame++)
        {
            Engine.Step(Player.FRAME_TIME);
            for (int i = 0; i < letters.Count; i++)
            {
                float angle = Player.Angle(letters[i].GetChild(0).localRotation);
                Assert.InRange(angle, -90.001f, 90.001f);
                least[i] = Math.Min(least[i], angle);
                most[i] = Math.Max(most[i], angle);
            }
        }
        Assert.All(least, _a => Assert.True(_a < -10f));
        Assert.All(most, _a => Assert.True(_a > 10f));

        PrinterAt(2).Hide();
        Run(() => Player.Letters(2).Count == 0, 0.5f);
        // Hiding again after every letter is gone, then stepping once, must not throw.
        PrinterAt(2).Hide();
        Engine.Step(Player.FRAME_TIME);
    }


    [Fact]
    public void MoverHideDeactivatesTheLetter()
    {
        Player.Load();
        PrinterAt(9).Go();
        PrinterAt(9).Hide();
        Assert.False(Shown(9));
    }


    [Fact]
    public void FadesEndWhereTheyShould()
    {
        Player.Load();
        Run(() => Player.m_music.isPlaying);
        // Fade red reaches 1 within 0.2 s of the music starting, then returns to 0 within one
        // second.
        Run(() => Player.m_copper.GetFloat(m_fadeRed) == 1f, 0.2f);
        Run(() => Player.m_copper.GetFloat(m_fadeRed) == 0f, 1f);

        Run(() => Player.m_whiteFade.color.a > 0f);
        Run(() => Player.m_whiteFade.color.a == 0f, 5f);

        Run(() => Shown(9));
        Run(() => Shown(10) || Player.m_whiteFade.color.a < 1f, 1f);
        // Alpha still being 1 shows that printer 10 appeared while the screen was fully white.
        Assert.Equal(1f, Player.m_whiteFade.color.a);

        Run(() => !Player.m_music.isPlaying);
        // Once the music stops, the white fade must climb back to full within 2.5 s.
        Run(() => Player.m_whiteFade.color.a == 1f, 2.5f);
    }
}
