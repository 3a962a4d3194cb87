/*
 * Keeps an alpha mask over a sprite and erases it where the player drags, reporting whether a
 * touch lands on an already erased spot. Update lazily builds the mask, shows it when the current
 * drawing's patataExploded flag is set, and fits it to the chosen drawing's playfield each frame.
 * Touch maps screen points to mask pixels and joins the current and previous points with Line. It
 * then stamps the brush along that line through Receive and ApplyBrush.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HideDrawing : MonoBehaviour
{
    public static HideDrawing instance;
    public DrawingInstance drawing;
    public SpriteRenderer rend;
    public Texture2D brush;
    Texture2D mask;
    Color[] pixels;
    int widthBrush;
    int heightBrush;
    Color[] brushPixels;
    Rect drawingRect;
    bool setup;
    bool showing;
    bool onDrag;
    float anim;
    const float animMax = 0.01f;

    /// <summary>
    /// The mask has a quarter of the sprite texture's resolution on each axis, so a 2400x1600
    /// texture gives a 600x400 mask.
    /// </summary>
    const float maskScale = 0.25f;
    iVector2 prevTouch;
    int width = 600;
    int height = 400;
    float pixelsToUnits = 100f;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Setup must run before any brush or check call, since it allocates mask, pixels and
    /// brushPixels. pixels is the CPU-side copy that every edit writes and then uploads.
    /// </summary>
    public void Setup()
    {
        width = Mathf.RoundToInt(rend.sprite.texture.width * maskScale);
        height = Mathf.RoundToInt(rend.sprite.texture.height * maskScale);

        mask = new Texture2D(width, height, TextureFormat.Alpha8, false);
        mask.filterMode = FilterMode.Point;
        pixels = mask.GetPixels();
        brushPixels = brush.GetPixels();
        widthBrush = brush.width;
        heightBrush = brush.height;
        pixelsToUnits = rend.sprite.pixelsPerUnit;
        rend.material.SetTexture("_Mask", mask);
        setup = true;
    }

    public void ResetMask()
    {
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                // White has alpha 1, so the whole drawing is covered again.
                pixels[i + j * width] = Color.white;
            }
        }
        mask.SetPixels(pixels);
        mask.Apply();
    }

    public void Receive(iVector2[] _positions)
    {
        for (int i = 0; i < _positions.Length; i++)
        {
            // Only the first and last points get the full brush; interior points of the segment
            // get the cheaper minimal stamp.
            Receive(_positions[i], !(i == 0 || i == _positions.Length - 1));
        }
    }

    public void Receive(iVector2 _position, bool _minimal = false)
    {
        // Skips a point whose brush rectangle, reaching half the brush size each way, lies
        // entirely outside the mask.
        if (_position.x - Mathf.FloorToInt(widthBrush * 0.5f) >= width || _position.y - Mathf.FloorToInt(heightBrush * 0.5f) >= height || _position.x + Mathf.FloorToInt(widthBrush * 0.5f) < 0 || _position.y + Mathf.FloorToInt(heightBrush * 0.5f) < 0)
            return;
        ApplyBrush(_position.x, _position.y, _minimal);
    }

    public void ApplyBrush(int _x, int _y, bool _minimal)
    {
        // Minimal mode stamps only a few lines of brush texels through the point: the centre
        // column and the main diagonal in the first loop, the centre row and a reversed diagonal
        // in the second.
        if (_minimal)
        {
            for (int i = 0; i < Mathf.Min(widthBrush, heightBrush); i++)
            {
                int a = Mathf.FloorToInt(widthBrush * 0.5f); int j = i;
                int b = i; int k = i;
                int x1 = _x - (a - Mathf.FloorToInt(widthBrush * 0.5f));
                int y1 = _y - (j - Mathf.FloorToInt(heightBrush * 0.5f));
                int x2 = _x - (b - Mathf.FloorToInt(widthBrush * 0.5f));
                int y2 = _y - (k - Mathf.FloorToInt(heightBrush * 0.5f));
                if (y1 >= 0 && y1 < height)
                {
                    if (x1 >= 0 && x1 < width)
                    {
                        // Taking the minimum makes erasing cumulative and order-independent, so a
                        // texel only ever becomes more transparent until ResetMask.
                        pixels[x1 + width * y1].a = Mathf.Min(pixels[x1 + width * y1].a, brushPixels[a + widthBrush * j].a);
                    }
                }
                if (y2 >= 0 && y2 < height)
                {
                    if (x2 >= 0 && x2 < width)
                    {
                        pixels[x2 + width * y2].a = Mathf.Min(pixels[x2 + width * y2].a, brushPixels[b + widthBrush * k].a);
                    }
                }
            }

            for (int j = 0; j < heightBrush; j++)
            {
                int a = j; int b = Mathf.FloorToInt(heightBrush * 0.5f);
                int c = widthBrush - j; int d = j;
                int x1 = _x - (a - Mathf.FloorToInt(widthBrush * 0.5f));
                int y1 = _y - (b - Mathf.FloorToInt(heightBrush * 0.5f));
                int x2 = _x - (c - Mathf.FloorToInt(widthBrush * 0.5f));
                int y2 = _y - (d - Mathf.FloorToInt(heightBrush * 0.5f));
                if (y1 >= 0 && y1 < height)
                {
                    if (x1 >= 0 && x1 < width)
                    {
                        pixels[x1 + width * y1].a = Mathf.Min(pixels[x1 + width * y1].a, brushPixels[a + widthBrush * b].a);
                    }
                }
                if (y2 >= 0 && y2 < height)
                {
                    if (x2 >= 0 && x2 < width)
                    {
                        pixels[x2 + width * y2].a = Mathf.Min(pixels[x2 + width * y2].a, brushPixels[c + widthBrush * d].a);
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < brushPixels.Length; i++)
            {
                int _tx = i % widthBrush;
                int _ty = i / widthBrush;
                // Subtracting the texel offset places the brush flipped on both axes and centred
                // on (_x,_y); with a 9-wide brush, texel column 0 lands at _x+4.
                int x = _x - (_tx - Mathf.FloorToInt(widthBrush * 0.5f));
                int y = _y - (_ty - Mathf.FloorToInt(heightBrush * 0.5f));
                if (y >= 0 && y < height)
                {
                    if (x >= 0 && x < width)
                    {
                        pixels[x + width * y].a = Mathf.Min(pixels[x + width * y].a, brushPixels[i].a);
                    }
                }
            }
        }

        mask.SetPixels(pixels);
        mask.Apply();
    }

    void CheckPosition()
    {
        drawingRect = drawing.GetOwnPlayfield();
        Debug.DrawLine(new Vector3(drawingRect.xMin, drawingRect.yMin, 0), new Vector3(drawingRect.xMax, drawingRect.yMin, 0), Color.cyan, 1f);
        Debug.DrawLine(new Vector3(drawingRect.xMin, drawingRect.yMax, 0), new Vector3(drawingRect.xMax, drawingRect.yMax, 0), Color.cyan, 1f);
        Debug.DrawLine(new Vector3(drawingRect.xMin, drawingRect.yMin, 0), new Vector3(drawingRect.xMin, drawingRect.yMax, 0), Color.cyan, 1f);
        Debug.DrawLine(new Vector3(drawingRect.xMax, drawingRect.yMin, 0), new Vector3(drawingRect.xMax, drawingRect.yMax, 0), Color.cyan, 1f);
        // Centres the mask on the playfield and scales it so the sprite's world width (texture
        // width / pixelsPerUnit) matches the playfield width, plus 0.1 extra scale.
        transform.position = drawingRect.center;
        float x = drawingRect.width / (rend.sprite.texture.width / pixelsToUnits);
        transform.localScale = Vector3.one * (x + 0.1f);
    }

    /// <summary>
    /// Returns true if any texel in the 3x3 block around (_x,_y) is fully erased (alpha exactly 0).
    /// Neighbours are bounds-tested only through their flattened index.
    /// </summary>
    public bool CheckPoint(int _x, int _y)
    {
        bool occupied = false;
        int _r = 1;
        for (int i = -_r; i < _r + 1; i++)
        {
            for (int j = -_r; j < _r + 1; j++)
            {
                int x = _x + i;
                int y = _y + j;
                int _p = x + width * y;
                if (_p >= 0 && _p < pixels.Length)
                {
                    if (pixels[_p].a == 0) occupied = true;
                }
            }
        }
        return occupied;
    }

    private Vector2 WorldToNormalize(Vector3 _origin)
    {
        // zero is the world position of the mask's bottom-left corner, and width / (maskScale *
        // pixelsToUnits) is the sprite's unscaled world width, e.g. 600 / (0.25 * 100) = 24 units.
        Vector3 zero = transform.position - new Vector3(width * transform.localScale.x, height * transform.localScale.y, 0) * 0.5f / (maskScale * pixelsToUnits);
        float x = (_origin.x - zero.x) / ((width / (maskScale * pixelsToUnits)) * transform.localScale.x);
        float y = (_origin.y - zero.y) / ((height / (maskScale * pixelsToUnits)) * transform.localScale.y);
        return new Vector2(x, y);
    }

    private iVector2 NormalizeToTexture(Vector2 _origin)
    {
        iVector2 v;
        int x = Mathf.FloorToInt(width * _origin.x);
        int y = Mathf.FloorToInt(height * _origin.y);
        v.x = x; v.y = y;
        return v;
    }

    private iVector2 WorldToTexture(Vector3 _origin)
    {
        return NormalizeToTexture(WorldToNormalize(_origin));
    }

    void Show()
    {
        ResetMask();
        showing = true;
        anim = animMax;
    }

    public void Update()
    {
        if (!setup) Setup();

        if (showing)
        {
            // Hides the mask by moving it below the view whenever play stops, no drawing is active
            // or its flag clears.
            if (!Game2.instance.inGame || Game2.instance.currentDrawing == null || !Game2.instance.currentDrawing.patataExploded)
            {
                showing = false;
                transform.position = new Vector3(0, -20, 0);
            }
        }

        if (!showing)
        {
            // Show resets the mask so each new reveal starts fully covered.
            if(Game2.instance.currentDrawing != null && Game2.instance.currentDrawing.patataExploded)
            {
                Show();
            }
        }

        // After a countdown of animMax seconds the target drawing is taken from reflex_quad,
        // indexed by the current drawing's patataInput.
        if (anim > 0)
        {
            anim -= Time.deltaTime;
            if (anim <= 0)
            {
                showing = true;
                drawing = Game2.instance.reflex_quad[Game2.instance.currentDrawing.patataInput];
            }
        }

        if (showing)
        {
            if (Game2.instance.inGame)
            {
                onDrag = false;
                // Refitted every frame while in game so the mask follows the drawing's playfield.
                CheckPosition();
            }
        }
    }

    /// <summary>
    /// Returns whether the current touch point was already erased before this step's stroke is
    /// stamped. The previous point is found by subtracting the screen delta.
    /// </summary>
    public bool Touch(Vector2 _touch, Vector2 _delta)
    {
        iVector2 vector1 = WorldToTexture(Camera.main.ScreenToWorldPoint(_touch));
        iVector2 vector2 = WorldToTexture(Camera.main.ScreenToWorldPoint(_touch - _delta));
        iVector2[] _line = Line(vector1.x, vector1.y, vector2.x, vector2.y);
        bool p = CheckPoint(vector1.x, vector1.y);
        Receive(_line);
        return p;
    }

    public bool Check(Vector2 _position)
    {
        iVector2 vector = WorldToTexture(Camera.main.ScreenToWorldPoint(_position));
        return CheckPoint(vector.x, vector.y);
    }

    public struct iVector2
    {
        public int x;
        public int y;
    }

    List<iVector2> line;
    public iVector2[] Line(int x, int y, int x2, int y2)
    {
        // The list is reused between calls, and ToArray hands callers an independent copy.
        if (line == null) line = new List<iVector2>(200);
        else line.Clear();
        int width = x2 - x;
        int height = y2 - y;
        int dx1 = 0, dy1 = 0, dx2 = 0, dy2 = 0;
        if (width < 0)
            dx1 = -1;
        else if (width > 0)
            dx1 = 1;
        if (height < 0)
            dy1 = -1;
        else if (height > 0)
            dy1 = 1;
        if (width < 0)
            dx2 = -1;
        else if (width > 0)
            dx2 = 1;
        int longest = Mathf.Abs(width);
        int shortest = Mathf.Abs(height);
        // When the line is at least as steep as it is wide, y becomes the main axis and the
        // non-diagonal step moves only in y.
        if (!(longest > shortest))
        {
            longest = Mathf.Abs(height);
            shortest = Mathf.Abs(width);
            if (height < 0)
                dy2 = -1;
            else if (height > 0)
                dy2 = 1;
            dx2 = 0;
        }
        // Bresenham-style error term, started at half the long span so rounding is centred. For
        // example, (0,0) to (3,1) yields (0,0),(1,0),(2,1),(3,1): always longest+1 points,
        // including both ends.
        int numerator = longest >> 1;
        for (int i = 0; i <= longest; i++)
        {
            line.Add(new iVector2() { x = x, y = y });
            numerator += shortest;
            if (!(numerator < longest))
            {
                numerator -= longest;
                x += dx1;
                y += dy1;
            }
            else
            {
                x += dx2;
                y += dy2;
            }
        }
        return line.ToArray();
    }
}
