/*
 * Renders a character grid as a full-screen image effect. FontInit reads XML "char" elements into
 * Charset, which maps each character to its position in FontTexture, normalised to 0..1. Game code
 * writes cells through FrameBuffer[x, y]. Each Update copies the framebuffer's four Color arrays
 * into four small point-filtered textures. OnRenderImage then blits with a material that samples
 * those textures and the font. Init's order matters: MaterialInit reads CharWidth, set by
 * FontInit, and binds the textures created by TextureInit.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Linq; // To read Bitmap Font descriptions
using System.Linq;

public class AsciiText : MonoBehaviourSingleton<AsciiText>
{
    /// <summary>
    /// Compares characters by value, and each char hashes to its own code, so 'A' gives 65.
    /// </summary>
    public class CharComparer : IEqualityComparer<char>
    {
        public bool Equals(char x, char y)
        {
            return x == y;
        }

        public int GetHashCode(char obj)
        {
            return obj;
        }
    }

    public TextAsset FontDescription;
    public Texture2D FontTexture;
    public Texture2D CharCoordsTexture;
    public Texture2D BGCharCoordsTexture;
    public Texture2D ForegroundColorTexture;
    public Texture2D BackgroundColorTexture;
    public Shader Shader;
    private Material material;
    public float CharWidth { get; protected set; }
    public float CharHeight { get; protected set; }
    public Dictionary<char, Vector2> Charset = new Dictionary<char, Vector2>(new CharComparer());
    public int ScreenWidth = 80;
    public int ScreenHeight = 24;
    public Framebuffer FrameBuffer;

    /// <summary>
    /// Creates the material from Shader on first access and caches it. It returns null while Shader
    /// is unset, which OnRenderImage treats as a plain copy. HideAndDontSave keeps the material out
    /// of the hierarchy and out of saved scenes.
    /// </summary>
    public Material Material
    {
        get
        {
            if (material == null && Shader != null)
            {
                material = new Material(Shader);
                material.hideFlags = HideFlags.HideAndDontSave;
            }
            return material;
        }
    }

    void Start()
    {
        Init();
    }

    protected virtual void Init()
    {
        FontInit();

        TextureInit(ref CharCoordsTexture, TextureFormat.RGBAHalf);
        TextureInit(ref BGCharCoordsTexture, TextureFormat.RGBAHalf);
        TextureInit(ref ForegroundColorTexture, TextureFormat.ARGB32);
        TextureInit(ref BackgroundColorTexture, TextureFormat.ARGB32);

        MaterialInit();

        FrameBufferInit();
    }

    void Update() 
    {
        DrawBuffer();
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (Material == null)
        {
            Graphics.Blit(source, destination);
            return;
        }

        // Sets the on-screen size of one cell in pixels, for example 1920 / 80 = 24 across with
        // the default 80 columns.
        Material.SetFloat("_CharWidthOnScreen", Screen.width / (float)ScreenWidth);
        Material.SetFloat("_CharHeightOnScreen", Screen.height / (float)ScreenHeight);

        Graphics.Blit(source, destination, Material);
    }

    protected virtual void FrameBufferInit()
    {
        FrameBuffer = new Framebuffer();

        FrameBuffer.Init(ScreenWidth, ScreenHeight, this);
    }

    protected void DrawBuffer()
    {
        // Nothing is uploaded until FrameBufferInit has run. Only the lower-left Width x Height
        // block of each texture is written, and the extra row and column from TextureInit stay
        // untouched. The row-major arrays match SetPixels order: index x + y * Width.
        if (FrameBuffer != null)
        {
            // Set pixels in the CharCoords texture
            CharCoordsTexture.SetPixels(
                0, 0, 
                FrameBuffer.Width, FrameBuffer.Height, 
                FrameBuffer.CharCoords);
            // Apply uploads the changed pixels to the GPU. It runs for all four textures every
            // frame, whether or not any cell changed.
            CharCoordsTexture.Apply();

            // Foreground Color
            ForegroundColorTexture.SetPixels(
                0, 0, 
                FrameBuffer.Width, FrameBuffer.Height, 
                FrameBuffer.CharColor);
            ForegroundColorTexture.Apply();

            // Background char coords
            BGCharCoordsTexture.SetPixels(
                0, 0,
                FrameBuffer.Width, FrameBuffer.Height,
                FrameBuffer.BGCharCoords
            );
            BGCharCoordsTexture.Apply();

            // Background text color
            BackgroundColorTexture.SetPixels(
                0, 0,
                FrameBuffer.Width, FrameBuffer.Height,
                FrameBuffer.BGCharColor
            );
            BackgroundColorTexture.Apply();
        }
    }

    protected virtual void FontInit()
    {
        // A missing x, y, id, width or height attribute makes .Value throw. An unparsable value
        // leaves the field at 0.
        XDocument document = XDocument.Parse(FontDescription.text);
        List<XElement> elements = document.Descendants("char").ToList();

        float fontTextureWidth = FontTexture.width;
        float fontTextureHeight = FontTexture.height;

        for (int i = 0; i < elements.Count; i++)
        {
            XElement element = elements[i];

            int x = 0, y = 0, id = 0;
            int.TryParse(element.Attribute("x").Value, out x);
            int.TryParse(element.Attribute("y").Value, out y);
            int.TryParse(element.Attribute("id").Value, out id);

            char c = (char)id;

            // When an id appears twice, the first entry wins. For example, x = 128 on a 256-wide
            // font texture gives u = 0.5.
            if (!Charset.ContainsKey(c))
            {
                Charset.Add(c, new Vector2(x / fontTextureWidth, y / fontTextureHeight));
            }

            // Cell size comes only from the last char element, so every glyph is treated as having
            // that width and height.
            if (i == elements.Count - 1)
            {
                // From the last element, read char width and height
                int width = 0, height = 0;
                int.TryParse(element.Attribute("width").Value, out width);
                CharWidth = width;
                int.TryParse(element.Attribute("height").Value, out height);
                CharHeight = height;
            }
        }
    }

    protected virtual void MaterialInit()
    {
        // Shader variables
        Material.SetFloat("_ScreenWidth", ScreenWidth);
        Material.SetFloat("_ScreenHeight", ScreenHeight);

        Material.SetTexture("_FontTexture", FontTexture);

        Material.SetTexture("_CoordsTexture", CharCoordsTexture);
        Material.SetTexture("_BGCoordsTexture", BGCharCoordsTexture);
        Material.SetTexture("_ForegroundColorTexture", ForegroundColorTexture);
        Material.SetTexture("_BackgroundColorTexture", BackgroundColorTexture);

        Material.SetFloat("_CharWidth", CharWidth);
        Material.SetFloat("_CharHeight", CharHeight);

        Material.SetFloat("_FontTexWidth", FontTexture.width);
        Material.SetFloat("_FontTexHeight", FontTexture.height);
    }

    protected virtual void TextureInit(ref Texture2D texture, TextureFormat textureFormat)
    {
        // Replaces whatever texture was assigned in the inspector. Each texture is one texel per
        // cell, plus one spare column and row. Point filtering and clamping stop neighbouring
        // cells from blending when the shader samples them.
        texture = new Texture2D(ScreenWidth + 1, ScreenHeight + 1, textureFormat, false);
        texture.filterMode = FilterMode.Point;
        texture.wrapMode = TextureWrapMode.Clamp;
        texture.Apply();
    }

    /// <summary>
    /// Throws KeyNotFoundException for a character that the font description does not list.
    /// </summary>
    protected Vector2 GetCharCoords(char c)
    {
        return Charset[c];
    }

    /// <summary>
    /// Keeps a CPU copy of every cell: the characters, the glyph coordinates in r and g, and the
    /// colours, for both the foreground and background layers. All arrays have Width * Height
    /// entries in row-major order.
    /// </summary>
    public class Framebuffer
    {
        public int Width = 0;
        public int Height = 0;
        public Color[] CharCoords;
        public Color[] CharColor;
        public char[] Char;
        public char[] BGChar;
        public Color[] BGCharCoords;
        public Color[] BGCharColor;
        private AsciiText controller;
        private Pixel pixelProxy = new Pixel();

        public void Init(int width, int height, AsciiText c)
        {
            this.Width = width;
            this.Height = height;

            int length = width * height;

            this.Char = new char[length];
            this.BGChar = new char[length];
            this.CharCoords = new Color[length];
            this.CharColor = new Color[length];
            this.BGCharCoords = new Color[length];
            this.BGCharColor = new Color[length];

            this.pixelProxy.Init(this);

            this.controller = c;
        }

        /// <summary>
        /// Always returns the same shared Pixel and only moves its index. For example, [3, 2] with
        /// Width 80 gives index 163. A Pixel kept from an earlier lookup therefore jumps to the
        /// newest cell, so use each result before indexing again. Coordinates are not
        /// range-checked.
        /// </summary>
        public Pixel this[int x, int y]
        {
            get
            {
                this.pixelProxy.index = x + y * Width;
                return this.pixelProxy;
            }
        }

        public class Pixel
        {
            public int index = -1;
            Framebuffer framebuffer;

            public char Char
            {
                get
                {
                    return this.framebuffer.Char[this.index];
                }
                // A character missing from Charset leaves coords at Vector2.zero, so the cell
                // shows whatever glyph sits at the texture origin. Only r and g change, and b and
                // a keep their previous values.
                set
                {
                    this.framebuffer.Char[this.index] = value;
                    // Update char coords
                    Vector2 coords = Vector2.zero;
                    framebuffer.controller.Charset.TryGetValue(value, out coords);
                    this.framebuffer.CharCoords[this.index].r = coords.x;
                    this.framebuffer.CharCoords[this.index].g = coords.y;
                }
            }

            public Color ForegroundColor
            {
                get
                {
                    return this.framebuffer.CharColor[this.index];
                }
                set
                {
                    this.framebuffer.CharColor[this.index] = value;
                }
            }

            public char BGChar
            {
                get
                {
                    return this.framebuffer.BGChar[this.index];
                }
                // Unlike Char, this uses the dictionary indexer, so an unknown character throws
                // KeyNotFoundException.
                set
                {
                    this.framebuffer.BGChar[this.index] = value;
                    // Update BG char coords
                    Vector2 coords = framebuffer.controller.Charset[value];
                    this.framebuffer.BGCharCoords[this.index].r = coords.x;
                    this.framebuffer.BGCharCoords[this.index].g = coords.y;
                }
            }

            public Color BackgroundColor
            {
                get
                {
                    return this.framebuffer.BGCharColor[this.index];
                }
                set
                {
                    this.framebuffer.BGCharColor[this.index] = value;
                }
            }

            /// <summary>
            /// Must be called before any property is used, because framebuffer is otherwise null.
            /// Framebuffer.Init does this.
            /// </summary>
            public void Init(Framebuffer fb)
            {
                this.framebuffer = fb;
            }
        }
    }
}
