/*
 * Runs a fixed, music-timed demo sequence from one coroutine, Timeline, which waits in steps and
 * in between fades a white overlay and a logo, pulses three channels of a copper material, starts
 * the music, and shows or hides Printer text in a set order, then reloads scene 0 after the music
 * stops. Helper coroutines each animate one material value per frame, and several can run at once
 * on the same value. All waits use scaled time, which Update doubles together with the audio pitch
 * while Space is held.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;




public class Controller : MonoBehaviour
{
    [SerializeField]
    private Material m_copperMaterial;
    [SerializeField]
    private Material m_whiteFadeMaterial;
    [SerializeField]
    private Material m_whiteFadeBlendMaterial;
    [SerializeField]
    private Material m_logoMaterial;
    /// <summary>
    /// Timeline uses entries 0 through 11 by index, so this needs at least twelve objects, each
    /// with a Printer component for Awake to fetch.
    /// </summary>
    [SerializeField]
    private GameObject[] m_printer;
    [SerializeField]
    private AudioSource m_audio;


    

    private int m_copperPropertyID_FadeRed;
    private int m_copperPropertyID_MovementRed;
    private int m_copperPropertyID_WidthRed;
    
    private int m_copperPropertyID_FadeGreen;
    private int m_copperPropertyID_MovementGreen;
    private int m_copperPropertyID_WidthGreen;
    
    private int m_copperPropertyID_FadeBlue;
    private int m_copperPropertyID_MovementBlue;
    private int m_copperPropertyID_WidthBlue;

    /// <summary>
    /// Time.timeSinceLevelLoad at the moment the music starts; the absolute waits in Timeline
    /// measure from it.
    /// </summary>
    private float m_startTime;
    private List<float> m_spaceTimes;

    private Printer[] m_printerPrinters;


    private void Awake()
    {
        m_spaceTimes = new List<float>();

        

        Cursor.visible = false;

        m_copperPropertyID_FadeRed = Shader.PropertyToID("_FadeRed");
        m_copperPropertyID_MovementRed = Shader.PropertyToID("_MovementRed");
        m_copperPropertyID_WidthRed = Shader.PropertyToID("_WidthRed");
        
        m_copperPropertyID_FadeGreen = Shader.PropertyToID("_FadeGreen");
        m_copperPropertyID_MovementGreen = Shader.PropertyToID("_MovementGreen");
        m_copperPropertyID_WidthGreen = Shader.PropertyToID("_WidthGreen");
        
        m_copperPropertyID_FadeBlue = Shader.PropertyToID("_FadeBlue");
        m_copperPropertyID_MovementBlue = Shader.PropertyToID("_MovementBlue");
        m_copperPropertyID_WidthBlue = Shader.PropertyToID("_WidthBlue");

        m_whiteFadeMaterial.color = new Color(1, 1, 1, 0f);
        m_whiteFadeBlendMaterial.color = Color.white;
        m_logoMaterial.color = Color.white;
        
        // All three channels begin at fade 0 and movement 0, with widths 8, 8 and 9; Timeline
        // later changes these and restores the same widths before the fast flashes.
        m_copperMaterial.SetFloat(m_copperPropertyID_FadeRed, 0);
        m_copperMaterial.SetFloat(m_copperPropertyID_MovementRed, 0f);
        m_copperMaterial.SetFloat(m_copperPropertyID_WidthRed, 8f);
        
        m_copperMaterial.SetFloat(m_copperPropertyID_FadeGreen, 0);
        m_copperMaterial.SetFloat(m_copperPropertyID_MovementGreen, 0f);
        m_copperMaterial.SetFloat(m_copperPropertyID_WidthGreen, 8f);

        m_copperMaterial.SetFloat(m_copperPropertyID_FadeBlue, 0);
        m_copperMaterial.SetFloat(m_copperPropertyID_MovementBlue, 0f);
        m_copperMaterial.SetFloat(m_copperPropertyID_WidthBlue, 9f);

        

        Application.targetFrameRate = 0;
        QualitySettings.vSyncCount = 1;

        m_printerPrinters = new Printer[m_printer.Length];

        for(int i = 0; i < m_printer.Length; i++)
        {
            m_printerPrinters[i] = m_printer[i].GetComponent<Printer>();
        }


        StartCoroutine(Timeline());
    }


    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();

        // Time.timeScale speeds up WaitForSeconds, deltaTime and timeSinceLevelLoad, and pitch 2
        // plays the clip twice as fast, so the sequence and the music stay in step while Space is
        // held.
        if(Input.GetKeyDown(KeyCode.Space))
            Time.timeScale = m_audio.pitch = 2f;

        if (Input.GetKeyUp(KeyCode.Space))
        {
            m_audio.pitch = 1f;
            Time.timeScale = 1f;
        }
    }


    private IEnumerator Timeline()
    {
        // Intro: after 2 s the blend overlay fades out over 1 s, the logo starts its 0.625 s fade
        // 0.7 s later, and the music starts 2.1 s after that.
        yield return new WaitForSeconds(2.0f);

        StartCoroutine(WhiteFadeOut(1.0f, m_whiteFadeBlendMaterial));
        
        yield return new WaitForSeconds(0.7f);

        StartCoroutine(LogoFadeOut());

        yield return new WaitForSeconds(2.1f);

        m_startTime = Time.timeSinceLevelLoad;
        
        m_audio.Play();

        // Eight 1.25 s beats share one wait object; a FlashColor lasts about 0.85 s (1/12 s up,
        // one held frame, 1/1.3 s down), so each flash ends before the next beat.
        WaitForSeconds beatWait = new WaitForSeconds(1.25f);

        // Get color ready! :|
        StartCoroutine(FlashColor(m_copperPropertyID_FadeRed));
        yield return beatWait;
        
        StartCoroutine(FlashColor(m_copperPropertyID_FadeGreen));
        yield return beatWait;

        StartCoroutine(FlashColor(m_copperPropertyID_FadeBlue));
        yield return beatWait;

        StartCoroutine(FlashColor(m_copperPropertyID_FadeRed));
        StartCoroutine(FlashColor(m_copperPropertyID_FadeGreen));
        yield return beatWait;

        StartCoroutine(FlashColor(m_copperPropertyID_FadeBlue));
        StartCoroutine(FlashColor(m_copperPropertyID_FadeRed));
        yield return beatWait;

        StartCoroutine(FlashColor(m_copperPropertyID_FadeBlue));
        StartCoroutine(FlashColor(m_copperPropertyID_FadeGreen));
        yield return beatWait;

        StartCoroutine(FlashColor(m_copperPropertyID_FadeRed));
        StartCoroutine(FlashColor(m_copperPropertyID_FadeGreen));
        StartCoroutine(FlashColor(m_copperPropertyID_FadeBlue));
        yield return beatWait;

        m_copperMaterial.SetFloat(m_copperPropertyID_MovementRed, 0.5f);
        m_copperMaterial.SetFloat(m_copperPropertyID_MovementGreen, 0.4f);
        m_copperMaterial.SetFloat(m_copperPropertyID_MovementBlue, 0.2f);
        StartCoroutine(FlashColor(m_copperPropertyID_FadeRed));
        StartCoroutine(FlashColor(m_copperPropertyID_FadeGreen));
        StartCoroutine(FlashColor(m_copperPropertyID_FadeBlue));
        yield return beatWait;


        yield return new WaitForSeconds(0.3f);

        // Printer 0 appears 0.3 s after the last beat; 19.7 s later the copper goes dark with
        // narrower widths 4, 1.7 and 1.2.
        m_printerPrinters[0].Go();

        yield return new WaitForSeconds(19.7f);
        m_copperMaterial.SetFloat(m_copperPropertyID_FadeRed, 0f);
        m_copperMaterial.SetFloat(m_copperPropertyID_MovementRed, 0.5f);
        m_copperMaterial.SetFloat(m_copperPropertyID_WidthRed, 4f);
        
        m_copperMaterial.SetFloat(m_copperPropertyID_FadeGreen, 0f);
        m_copperMaterial.SetFloat(m_copperPropertyID_MovementGreen, 0.4f);
        m_copperMaterial.SetFloat(m_copperPropertyID_WidthGreen, 1.7f);

        m_copperMaterial.SetFloat(m_copperPropertyID_FadeBlue, 0f);
        m_copperMaterial.SetFloat(m_copperPropertyID_MovementBlue, 0.2f);
        m_copperMaterial.SetFloat(m_copperPropertyID_WidthBlue, 1.2f);

        // WhiteFadeIn at rate 1.667 takes about 0.6 s, the length of the next wait, so the copper
        // fade-in and the 4 s white fade-out start from an opaque overlay.
        StartCoroutine(WhiteFadeIn(1.667f));

        yield return new WaitForSeconds(0.6f);

        StartCoroutine(CopperFadeIn());

        StartCoroutine(WhiteFadeOut(0.25f));

        yield return new WaitForSeconds(4f);

        yield return new WaitForSeconds(1.2f);

        m_printerPrinters[1].Go();

        yield return new WaitForSeconds(19.88f); // Should be 19.9f, but there is ~0.02 error for some reason :O

        // Fades happen here:
        StartCoroutine(WhiteFadeIn(2.5f));

        yield return new WaitForSeconds(0.4f);

        // A fade-in at rate 2.5 needs 0.4 s, so this 0.5 s fade-out starts as the overlay reaches
        // full white.
        StartCoroutine(WhiteFadeOut(2f));


        // Steps of 0.1595 s: 20 rounds of three take about 9.57 s, and each channel is restarted
        // every 0.4785 s while a flash lasts about 0.85 s, so flashes on the same property overlap
        // and both write it each frame.
        WaitForSeconds ws = new WaitForSeconds(0.16f - 0.0005f);

        m_copperMaterial.SetFloat(m_copperPropertyID_WidthRed, 8f);
        m_copperMaterial.SetFloat(m_copperPropertyID_WidthGreen, 8f);
        m_copperMaterial.SetFloat(m_copperPropertyID_WidthBlue, 9f);



        for (int i = 0; i < 20; i++)
        {
            StartCoroutine(FlashColor(m_copperPropertyID_FadeRed));
            yield return ws;

            StartCoroutine(FlashColor(m_copperPropertyID_FadeGreen));
            yield return ws;

            StartCoroutine(FlashColor(m_copperPropertyID_FadeBlue));
            yield return ws;
        }
        StartCoroutine(FlashColor(m_copperPropertyID_FadeRed));
        StartCoroutine(FlashColor(m_copperPropertyID_FadeGreen));
        StartCoroutine(FlashColor(m_copperPropertyID_FadeBlue));



        // Absolute wait: the target is 66.395 s after the music started, minus the time already
        // gone, so the overshoot the relative waits have gathered is not carried on; a target
        // already passed gives a wait of zero or less.
        float wai = 66.395f - (Time.timeSinceLevelLoad - m_startTime);
        yield return new WaitForSeconds(wai);

        // Printers 2 to 7 appear 0.16 or 0.32 s apart, each with a new 0.16 s flash from full
        // white on the shared overlay; the last flash runs at rate 1 and lasts 1 s.
        StartCoroutine(WhiteFadeOut(6.25f));
        m_printerPrinters[2].Go();

        yield return new WaitForSeconds(0.16f);

        StartCoroutine(WhiteFadeOut(6.25f));
        m_printerPrinters[3].Go();

        yield return new WaitForSeconds(0.32f);

        StartCoroutine(WhiteFadeOut(6.25f));
        m_printerPrinters[4].Go();

        yield return new WaitForSeconds(0.32f);

        StartCoroutine(WhiteFadeOut(6.25f));
        m_printerPrinters[5].Go();

        yield return new WaitForSeconds(0.32f);

        StartCoroutine(WhiteFadeOut(6.25f));
        m_printerPrinters[6].Go();

        yield return new WaitForSeconds(0.16f);

        StartCoroutine(WhiteFadeOut(1f));
        m_printerPrinters[7].Go();


        m_copperMaterial.SetFloat(m_copperPropertyID_FadeRed, 1f);
        m_copperMaterial.SetFloat(m_copperPropertyID_MovementRed, 0.5f);
        m_copperMaterial.SetFloat(m_copperPropertyID_WidthRed, 4f);

        m_copperMaterial.SetFloat(m_copperPropertyID_FadeGreen, 1f);
        m_copperMaterial.SetFloat(m_copperPropertyID_MovementGreen, 0.4f);
        m_copperMaterial.SetFloat(m_copperPropertyID_WidthGreen, 1.7f);

        m_copperMaterial.SetFloat(m_copperPropertyID_FadeBlue, 1f);
        m_copperMaterial.SetFloat(m_copperPropertyID_MovementBlue, 0.2f);
        m_copperMaterial.SetFloat(m_copperPropertyID_WidthBlue, 1.2f);





        // At 68.95 s into the music the letters of printers 2 to 7 are told to hide and printer 8
        // appears.
        wai = 68.95f - (Time.timeSinceLevelLoad - m_startTime);
        yield return new WaitForSeconds(wai);
        
        m_printerPrinters[2].Hide();
        m_printerPrinters[3].Hide();
        m_printerPrinters[4].Hide();
        m_printerPrinters[5].Hide();
        m_printerPrinters[6].Hide();
        m_printerPrinters[7].Hide();

        m_printerPrinters[8].Go();


        // COOKIE PLACE
        // BEGIN!!

        wai = 99.6f - (Time.timeSinceLevelLoad - m_startTime);
        yield return new WaitForSeconds(wai);

        StartCoroutine(WhiteFadeOut(6.25f));
        yield return new WaitForSeconds(0.16f);

        StartCoroutine(WhiteFadeOut(6.25f));
        yield return new WaitForSeconds(0.32f);

        StartCoroutine(WhiteFadeOut(6.25f));
        yield return new WaitForSeconds(0.32f);

        StartCoroutine(WhiteFadeOut(6.25f));
        yield return new WaitForSeconds(0.32f);

        // Kept as an IEnumerator because StopCoroutine needs that same object; the fade is cut
        // after 0.16 s and the overlay is forced to opaque white before printer 9 appears.
        IEnumerator whco = WhiteFadeOut(1f);
        StartCoroutine(whco);
        yield return new WaitForSeconds(0.16f);

        StopCoroutine(whco);
        m_whiteFadeMaterial.color = Color.white;

        m_printerPrinters[9].Go();

        yield return new WaitForSeconds(0.5f);
        m_printerPrinters[10].Go();

        yield return new WaitForSeconds(4f);
        StartCoroutine(WhiteFadeOut(1f));
        m_printerPrinters[11].Go();

        // WAIT UNTIL END
        wai = 99.6f - (Time.timeSinceLevelLoad - m_startTime);
        yield return new WaitForSeconds(wai);

        // Polls each frame until the music stops; yielding the WhiteFadeIn iterator itself makes
        // Timeline wait out its 2 s before the 3 s hold and the scene reload.
        while(m_audio.isPlaying)
            yield return null;

        m_printerPrinters[9].Hide();
        m_printerPrinters[10].Hide();
        yield return WhiteFadeIn(0.5f);
        yield return new WaitForSeconds(3f);


        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Raises all three fade values together at 2 per second, about 0.5 s from 0; the value is
    /// raised before it is written, so the loop ends on the frame that writes 1 or more.
    /// </summary>
    private IEnumerator CopperFadeIn()
    {
        float c = 0;
        while(c < 1f)
        {
            c += Time.deltaTime * 2f;
            m_copperMaterial.SetFloat(m_copperPropertyID_FadeRed, c);
            m_copperMaterial.SetFloat(m_copperPropertyID_FadeGreen, c);
            m_copperMaterial.SetFloat(m_copperPropertyID_FadeBlue, c);

            yield return null;
        }
    }

    /// <summary>
    /// Alpha rises from 0 at _speedMultiplier per second, so the fade takes 1 / _speedMultiplier
    /// seconds; the final write forces opaque white whatever value the loop stopped at. A null
    /// material means the main white overlay.
    /// </summary>
    private IEnumerator WhiteFadeIn(float _speedMultiplier = 1.667f, Material _material = null)
    {
        if (_material == null)
            _material = m_whiteFadeMaterial;

        Color col = Color.white;
        float c = 0;

        while(c < 1f)
        {
            col.a = c;
            _material.color = col;

            c += Time.deltaTime * _speedMultiplier;
            yield return null;
        }

        _material.color = Color.white;
    }

    /// <summary>
    /// Writes alpha 1 on its first frame, so starting it during another fade sends the overlay back
    /// to full white, and it ends at exactly alpha 0.
    /// </summary>
    private IEnumerator WhiteFadeOut(float _speedMultiplier, Material _material = null)
    {
        if (_material == null)
            _material = m_whiteFadeMaterial;

        Color col = Color.white;
        float c = 1f;

        while(c > 0f)
        {
            col.a = c;
            _material.color = col;

            c -= Time.deltaTime * _speedMultiplier;
            yield return null;
        }

        col.a = 0;
        _material.color = col;
    }

    private IEnumerator LogoFadeOut()
    {
        Color col = Color.white;
        float c = 1f;

        while (c > 0f)
        {
            col.a = c;
            m_logoMaterial.color = col;

            c -= Time.deltaTime * 1.6f;
            yield return null;
        }

        col.a = 0;
        m_logoMaterial.color = col;
    }

    /// <summary>
    /// Pulse on one copper property: up at 12 per second, the value 1 held one extra frame, then
    /// down at 1.3 per second and finally set to 0.
    /// </summary>
    private IEnumerator FlashColor(int _propertyID)
    {
        float c = 0;
        while(c < 1f)
        {
            m_copperMaterial.SetFloat(_propertyID, c);
            c += Time.deltaTime * 12f;
            yield return null;
        }

        m_copperMaterial.SetFloat(_propertyID, 1f);

        yield return null;
        c = 1f;

        while(c > 0f)
        {
            m_copperMaterial.SetFloat(_propertyID, c);
            c -= Time.deltaTime * 1.3f;
            yield return null;
        }

        m_copperMaterial.SetFloat(_propertyID, 0);
    }
}
