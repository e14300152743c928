/*
 * Textures one letter quad from a font atlas: a static table, built by the first instance's Awake,
 * maps characters to 32-pixel cells of a 256-pixel grid, and Doit writes that cell's corners as
 * the four UVs of this object's own mesh copy. Printer calls Doit right after Instantiate, so
 * Awake must already have run there to build the table and the mesh copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetLetter : MonoBehaviour
{
    /// <summary>
    /// UV rectangle of one cell. The constructor turns pixel coordinates counted from the top-left
    /// into UVs with v flipped and insets each edge by 0.001953125; for 'B' at (32, 0) that gives
    /// left 0.126953125, right 0.248046875, top 0.998046875 and bottom 0.876953125.
    /// </summary>
    private class Glyph
    {
        public float top;
        public float left;
        public float bottom;
        public float right;

        public Glyph(float x, float y)
        {
            top = 1f - (y / 256f + 0.001953125f);
            bottom = 1f - ((y + 32f) / 256f - 0.001953125f);
            left = x / 256f + 0.001953125f;
            right = (x + 32f) / 256f - 0.001953125f;
        }
    }

    [SerializeField]
    private MeshRenderer meshRenderer;

    [SerializeField]
    private MeshFilter meshFilter;


    /// <summary>
    /// Static, so all letters share one table; the null check in Awake builds it only once.
    /// </summary>
    private static Dictionary<int, Glyph> glyphs;

    private Mesh myMesh;
    private List<Vector2> uvs;


    private void SetupGlyphs()
    {
        // 256x256 fonts
        glyphs = new Dictionary<int, Glyph>();

       
        // LINE 1
        glyphs[(int)'A'] = new Glyph(0f, 0f);
        glyphs[(int)'B'] = new Glyph(32f, 0f);
        glyphs[(int)'C'] = new Glyph(64f, 0f);
        glyphs[(int)'D'] = new Glyph(96f, 0f);
        glyphs[(int)'E'] = new Glyph(128f, 0f);
        glyphs[(int)'F'] = new Glyph(160f, 0f);
        glyphs[(int)'G'] = new Glyph(192f, 0f);
        glyphs[(int)'H'] = new Glyph(224f, 0f);

        // LINE 2
        glyphs[(int)'I'] = new Glyph(0f, 32f);
        glyphs[(int)'J'] = new Glyph(32f, 32f);
        glyphs[(int)'K'] = new Glyph(64f, 32f);
        glyphs[(int)'L'] = new Glyph(96f, 32f);
        glyphs[(int)'M'] = new Glyph(128f, 32f);
        glyphs[(int)'N'] = new Glyph(160f, 32f);
        glyphs[(int)'O'] = new Glyph(192f, 32f);
        glyphs[(int)'P'] = new Glyph(224f, 32f);

        // LINE 3
        glyphs[(int)'Q'] = new Glyph(0f, 64f);
        glyphs[(int)'R'] = new Glyph(32f, 64f);
        glyphs[(int)'S'] = new Glyph(64f, 64f);
        glyphs[(int)'T'] = new Glyph(96f, 64f);
        glyphs[(int)'U'] = new Glyph(128f, 64f);
        glyphs[(int)'V'] = new Glyph(160f, 64f);
        glyphs[(int)'W'] = new Glyph(192f, 64f);
        glyphs[(int)'X'] = new Glyph(224f, 64f);

        // LINE 4
        glyphs[(int)'Y'] = new Glyph(0f, 96f);
        glyphs[(int)'Z'] = new Glyph(32f, 96f);
        glyphs[(int)'0'] = new Glyph(64f, 96f);
        glyphs[(int)'1'] = new Glyph(96f, 96f);
        glyphs[(int)'2'] = new Glyph(128f, 96f);
        glyphs[(int)'3'] = new Glyph(160f, 96f);
        glyphs[(int)'4'] = new Glyph(192f, 96f);
        glyphs[(int)'5'] = new Glyph(224f, 96f);

        // LINE 5
        glyphs[(int)'6'] = new Glyph(0f, 128f);
        glyphs[(int)'7'] = new Glyph(32f, 128f);
        glyphs[(int)'8'] = new Glyph(64f, 128f);
        glyphs[(int)'9'] = new Glyph(96f, 128f);

        // LINE 6
        glyphs[(int)'!'] = new Glyph(0f, 160f);
        glyphs[(int)'?'] = new Glyph(32f, 160f);
        glyphs[(int)'\''] = new Glyph(64f, 160f);
        glyphs[(int)'('] = new Glyph(96f, 160f);
        glyphs[(int)')'] = new Glyph(128f, 160f);
        
        glyphs[(int)','] = new Glyph(160f, 160f);
        glyphs[(int)'-'] = new Glyph(192f, 160f);
        glyphs[(int)'.'] = new Glyph(224f, 160f);

        //HACK FOR SPACE
        Glyph g = new Glyph(0, 0);
        g.top = 0;
        g.bottom = 0;
        g.left = 0;
        g.right = 0;
        glyphs[(int)' '] = g;
    }


    private void Awake()
    {
        if(glyphs == null)
            SetupGlyphs();


        // meshFilter.mesh gives this object its own mesh copy, so UV edits do not change the other
        // letters. OnDestroy frees it.
        myMesh = meshFilter.mesh;
        // Four entries so Doit can assign by index; SetUVs takes a list whose count must match the
        // mesh's vertex count, so the mesh is expected to have four vertices.
        uvs = new List<Vector2>(4);
        uvs.Add(Vector2.zero);
        uvs.Add(Vector2.zero);
        uvs.Add(Vector2.zero);
        uvs.Add(Vector2.zero);
    }


    /// <summary>
    /// The mesh copy is this letter's own, so it goes with the letter.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(myMesh);
    }


    /// <summary>
    /// Takes a character code (Printer passes a char, which converts to int) and assigns the shared
    /// material without copying it. Characters missing from the table, such as lowercase letters,
    /// leave the mesh's UVs as they were.
    /// </summary>
    public void Doit(int _letter, Material _material)
    {
        meshRenderer.sharedMaterial = _material;
        if (glyphs.ContainsKey(_letter))
        {
            Glyph curGlyph = glyphs[_letter];

            // Vertex i gets uvs[i], so this order (bottom-left, top-right, bottom-right, top-left)
            // has to match the mesh's vertex order.
            uvs[0] = new Vector2(curGlyph.left, curGlyph.bottom);
            uvs[1] = new Vector2(curGlyph.right, curGlyph.top);
            uvs[2] = new Vector2(curGlyph.right, curGlyph.bottom);
            uvs[3] = new Vector2(curGlyph.left, curGlyph.top);

            myMesh.SetUVs(0, uvs);
        }
    }
}
