// The start: what Unity's scene file and player would give the scripts, run on the stand-in
// engine in stubs/. The clip is a silent placeholder and the font is not drawn: the player prints
// what the screen would show.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// Makes the assets once, builds scene 0, runs 60 frames a second and prints the show.
/// </summary>
public static class Player
{
    public const float FRAME_TIME = 1f / 60f;

    public static Material m_copper;
    public static Material m_whiteFade;
    public static Material m_whiteFadeBlend;
    public static Material m_logo;
    public static GameObject[] m_printers;
    public static AudioSource m_music;

    private static Material m_font;
    private static SetLetter m_sineLetter;
    private static SetLetter m_flipperLetter;
    private static SetLetter m_plainLetter;
    private static SetLetter m_stillLetter;
    private static AudioClip m_clip;
    private static bool[] m_shown;
    private static float m_nextReport;


    /// <summary>
    /// Space toggles holding the key, since a terminal reports no key release; Escape quits.
    /// </summary>
    public static void Main()
    {
        Load();
        bool space = false;
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        for (long frame = 1; !Engine.hasQuit; frame++)
        {
            while (!Console.IsInputRedirected && Console.KeyAvailable)
            {
                ConsoleKey key = Console.ReadKey(true).Key;
                if (key == ConsoleKey.Spacebar)
                    Input.SetKey(KeyCode.Space, space = !space);
                else if (key == ConsoleKey.Escape)
                    Input.SetKey(KeyCode.Escape, true);
            }

            Engine.Step(FRAME_TIME);
            Report();

            long wait = frame * 1000 / 60 - clock.ElapsedMilliseconds;
            if (wait > 0)
                Thread.Sleep((int)wait);
        }
    }


    /// <summary>
    /// Makes the assets on the first call, then loads scene 0.
    /// </summary>
    public static void Load()
    {
        if (m_font == null)
        {
            m_copper = new Material();
            m_whiteFade = new Material();
            m_whiteFadeBlend = new Material();
            m_logo = new Material();
            m_font = new Material();
            m_clip = new AudioClip(110f);

            m_sineLetter = MakeLetter();
            m_sineLetter.gameObject.AddComponent<MoverLeftSine>();
            m_flipperLetter = MakeLetter();
            Set(m_flipperLetter.gameObject.AddComponent<MoverFlipper>(), "m_targetTransform", m_flipperLetter.transform.GetChild(0));
            m_plainLetter = MakeLetter();
            m_plainLetter.gameObject.AddComponent<Mover>();
            m_stillLetter = MakeLetter();
        }

        Engine.Start(BuildScene);
    }


    /// <summary>
    /// A letter prefab: a root with SetLetter over a child quad with the whole atlas on it.
    /// </summary>
    private static SetLetter MakeLetter()
    {
        GameObject root = new GameObject();
        GameObject quad = new GameObject();
        quad.transform.parent = root.transform;

        MeshFilter filter = quad.AddComponent<MeshFilter>();
        filter.sharedMesh = new Mesh
        {
            vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) },
            uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 1f), new Vector2(1f, 0f), new Vector2(0f, 1f) }
        };

        SetLetter letter = root.AddComponent<SetLetter>();
        Set(letter, "meshFilter", filter);
        Set(letter, "meshRenderer", quad.AddComponent<MeshRenderer>());
        return letter;
    }


    private static void BuildScene()
    {
        Console.WriteLine("scene 0 loaded");
        GameObject camera = new GameObject();
        camera.AddComponent<Camera>();
        camera.transform.localPosition = new Vector3(0f, 0f, -10f);

        // Align: 0 left, 1 centre, 2 right. Scrollers start right of the view.
        m_printers = new[]
        {
            MakePrinter("WELCOME TO THE COPPER BARS - PRESS SPACE FOR DOUBLE SPEED, ESCAPE TO QUIT", m_sineLetter, 0, 11f, -3f, 0.5f),
            MakePrinter("THE BARS FLASH IN TIME WITH THE MUSIC AND THE LETTERS RIDE A SINE WAVE", m_sineLetter, 0, 11f, 3f, 0.5f),
            MakePrinter("LETTERS", m_flipperLetter, 1, 0f, 4f, 0.2f),
            MakePrinter("THAT", m_flipperLetter, 1, 0f, 2.5f, 0.2f),
            MakePrinter("FLIP", m_flipperLetter, 1, 0f, 1f, 0.2f),
            MakePrinter("TO", m_flipperLetter, 1, 0f, -0.5f, 0.2f),
            MakePrinter("THE", m_flipperLetter, 1, 0f, -2f, 0.2f),
            MakePrinter("BEAT", m_flipperLetter, 1, 0f, -3.5f, 0.2f),
            MakePrinter("NOW THE SCROLLER RUNS TO THE END OF THE SONG (THANKS FOR WATCHING!)", m_sineLetter, 0, 11f, -4f, 0.5f),
            MakePrinter("THE END", m_plainLetter, 1, 0f, 2f, 1f),
            MakePrinter("SEE YOU AGAIn", m_stillLetter, 2, 6f, 0f, 1f),
            MakePrinter("ONCE MORE", m_flipperLetter, 1, 0f, -2.5f, 0.2f)
        };

        GameObject show = new GameObject();
        m_music = show.AddComponent<AudioSource>();
        m_music.clip = m_clip;
        Controller controller = show.AddComponent<Controller>();
        Set(controller, "m_copperMaterial", m_copper);
        Set(controller, "m_whiteFadeMaterial", m_whiteFade);
        Set(controller, "m_whiteFadeBlendMaterial", m_whiteFadeBlend);
        Set(controller, "m_logoMaterial", m_logo);
        Set(controller, "m_printer", m_printers);
        Set(controller, "m_audio", m_music);

        m_shown = new bool[m_printers.Length];
        m_nextReport = 0f;
    }


    private static GameObject MakePrinter(string _message, SetLetter _letterPrefab, int _align, float _x, float _y, float _offset)
    {
        GameObject go = new GameObject();
        go.transform.localPosition = new Vector3(_x, _y, 0f);
        Printer printer = go.AddComponent<Printer>();
        Set(printer, "message", _message);
        Set(printer, "fontMaterial", m_font);
        Set(printer, "letterPrefab", _letterPrefab);
        Set(printer, "m_align", _align);
        Set(printer, "m_offset", _offset);
        return go;
    }


    /// <summary>
    /// Sets a serialized field by name, private ones too, as the engine's scene loader does.
    /// </summary>
    private static void Set(Component _target, string _field, object _value)
    {
        FieldInfo field = _target.GetType().GetField(_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        field.SetValue(_target, field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, _value) : _value);
    }


    /// <summary>
    /// Prints each printer's font cells when its letters first show, and about twice a second of
    /// show time the music, the fades and the first shown letter of each printer.
    /// </summary>
    private static void Report()
    {
        for (int i = 0; i < m_printers.Length; i++)
        {
            if (m_shown[i])
                continue;

            List<Transform> letters = Letters(i);
            if (letters.Count == 0 || !letters[0].gameObject.activeSelf)
                continue;

            m_shown[i] = true;
            string cells = "";
            foreach (Transform letter in letters)
            {
                // A cell is 1/8 of the atlas; a blank letter has no width, an unset one the
                // whole atlas.
                Vector2[] uv = letter.GetChild(0).GetComponent<MeshFilter>().sharedMesh.uv;
                float width = uv[2].x - uv[0].x;
                cells += width > 0f && width < 0.125f ? $" {(int)(uv[0].x * 8f)},{(int)((1f - uv[3].y) * 8f)}" : " -";
            }
            Console.WriteLine($"printer {i} shows, font cells:{cells}");
        }

        if (Time.timeSinceLevelLoad < m_nextReport)
            return;

        m_nextReport += 0.5f;
        Console.WriteLine($"t {Time.timeSinceLevelLoad:F2} x{Time.timeScale} | music {m_music.time:F2} pitch {m_music.pitch} {(m_music.isPlaying ? "playing" : "stopped")}"
            + $" | white {m_whiteFade.color.a:F2} blend {m_whiteFadeBlend.color.a:F2} logo {m_logo.color.a:F2}"
            + $" | copper {Fade("_FadeRed")} {Fade("_FadeGreen")} {Fade("_FadeBlue")}");

        for (int i = 0; i < m_printers.Length; i++)
        {
            Transform first = null;
            int shown = 0;
            foreach (Transform letter in Letters(i))
            {
                if (letter.gameObject.activeSelf && shown++ == 0)
                    first = letter;
            }

            if (first == null)
                continue;

            Vector3 p = first.position;
            Console.WriteLine($"  printer {i}: {shown} shown, first at ({p.x:F2}, {p.y:F2}, {p.z:F2}) angle {Angle(first.GetChild(0).rotation):F1}");
        }
    }


    /// <summary>
    /// The signed turn in degrees. Letters turn about one axis only (z to scroll, y to flip), so
    /// one angle tells the turn.
    /// </summary>
    public static float Angle(Quaternion _q)
    {
        return 2f * Mathf.Atan2(_q.y + _q.z, _q.w) * Mathf.Rad2Deg;
    }


    private static string Fade(string _property)
    {
        return m_copper.GetFloat(Shader.PropertyToID(_property)).ToString("F2");
    }


    /// <summary>
    /// The letters of printer _printer, in message order, less those destroyed.
    /// </summary>
    public static List<Transform> Letters(int _printer)
    {
        Transform printer = m_printers[_printer].transform;
        List<Transform> letters = new List<Transform>();
        for (int i = 0; i < printer.childCount; i++)
            letters.Add(printer.GetChild(i));
        return letters;
    }
}
