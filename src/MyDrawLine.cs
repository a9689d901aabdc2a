/*
 * Lets the player paint on a sprite with the mouse and reports when the painted stroke joins two
 * marker points. Start copies the sprite's pixels into a separate texture and lays a 50 by 30 grid
 * of check points across the sprite's world bounds. While drawing is on and the left button is
 * held over the sprite, Update paints a disc into the texture, marks the grid points under the
 * brush, swaps in a sprite rebuilt from the texture, and tests the line. The test first looks for
 * the paint colour at and around both markers in the texture. It then spreads through marked grid
 * points from the start marker's point, and if it reaches the end marker's point it raises
 * "LineConected".
 */
using UnityEngine;

public class MyDrawLine : MonoBehaviour
{
    /// <summary>
    /// Its SpriteRenderer gets a newly built sprite on every painted frame.
    /// </summary>
    public GameObject obj;
    /// <summary>
    /// Kept so the original sprite is never passed to Destroy.
    /// </summary>
    Sprite OriginSprite;
    Texture2D myTexture;
    public Color PaintColor;
    public GameObject StartPos;
    public GameObject EndPos;
    /// <summary>
    /// In Paint this is the brush radius in texture pixels. The grid code divides it by 100 to get
    /// world units, matching the 100 pixels per unit of the rebuilt sprite; for example, 30 gives
    /// 0.3 units.
    /// </summary>
    public float PaintSize;
    /// <summary>
    /// The sprite's world-space bounds, captured once in Start; mouse and marker positions are
    /// mapped through it.
    /// </summary>
    Rect spriteRect;
    int texWidth;
    int texHeight;

    /// <summary>
    /// The step is the size divided by count minus 1, so the first and last points sit on the
    /// edges. For example, a width of 9.8 units gives a step of 0.2.
    /// </summary>
    int CheckPointCount_x = 50;
    int CheckPointCount_y = 30;
    float CheckPointStep_x;
    float CheckPointStep_y;

    Vector2Int StartPosInpixel;
    Vector2Int EndPosInpixel;
    /// <summary>
    /// True where the brush has passed within its radius. Marks build up for as long as the object
    /// exists, because the array is only created in Start.
    /// </summary>
    bool[,] CheckPoints;


    bool IsDrawing = false;
    public void SetDrawing(bool state)
    {
        IsDrawing = state;
    }

    /// <summary>
    /// Painting goes into a new texture cut from the sprite's textureRect, so the shared source
    /// texture is never written to. GetPixels needs that source texture to be readable. The grid
    /// steps are set before the markers are converted to pixel positions.
    /// </summary>
    void Start()
    {
        OriginSprite = obj.GetComponent<SpriteRenderer>().sprite;
        myTexture = new Texture2D((int)OriginSprite.rect.width, (int)OriginSprite.rect.height);
        Color[] pixels = OriginSprite.texture.GetPixels((int)OriginSprite.textureRect.x,(int)OriginSprite.textureRect.y,(int)OriginSprite.textureRect.width,(int)OriginSprite.textureRect.height);
        myTexture.SetPixels(pixels);
        myTexture.Apply();
        texWidth = myTexture.width;
        texHeight = myTexture.height;
        Bounds bounds = obj.GetComponent<SpriteRenderer>().bounds;
        spriteRect = new Rect(bounds.min, bounds.size);
        CreateCheckPoint(spriteRect);
        CheckPointStep_x = spriteRect.width / (CheckPointCount_x - 1);
        CheckPointStep_y = spriteRect.height / (CheckPointCount_y - 1);
        StartPosInpixel = GetPixelPosOnTexture(StartPos.transform.position, spriteRect, myTexture);
        EndPosInpixel = GetPixelPosOnTexture(EndPos.transform.position, spriteRect, myTexture);
    }

    void Update()
    {
        if (!IsDrawing)
        {
            return;
        }

        if (Input.GetMouseButton(0))
        {
            bool IsContains = false;
            // ProMouse supplies the screen position, and the main camera turns it into world
            // space.
            Vector2 MousePos = ProMouse.Instance.GetLocalMousePosition();
            Vector2 MousePosInWorld = Camera.main.ScreenToWorldPoint(MousePos);
            int pos_x, pos_y;
            GetPixelPosOnTexture(MousePosInWorld, spriteRect, myTexture, out pos_x, out pos_y, out IsContains);
            // Presses outside the sprite's bounds do nothing.
            if (IsContains)
            {
                CheckPointUpdate(MousePosInWorld, spriteRect);
                // Paint edits this same texture, and MyUpdateTexture uploads the change with
                // Apply.
                myTexture = Paint(new Vector2(pos_x, pos_y), PaintSize, PaintColor, 0, myTexture);
                MyUpdateTexture(myTexture);
                // The rebuilt sprite uses a centre pivot and 100 pixels per unit; the source
                // sprite needs the same or the image shifts. The one rebuilt last frame is destroyed.
                if (obj.GetComponent<SpriteRenderer>().sprite != OriginSprite)
                    Destroy(obj.GetComponent<SpriteRenderer>().sprite);
                obj.GetComponent<SpriteRenderer>().sprite = Sprite.Create(myTexture, new Rect(0, 0, myTexture.width, myTexture.height), new Vector2(0.5f, 0.5f), 100f);
                // The test runs on each painted frame, so "LineConected" can fire on several
                // frames while the button stays down.
                bool IsConnected = CheckLineIsDone(StartPosInpixel, EndPosInpixel, myTexture);
                Debug.Log("IsConnected：" + IsConnected);
                if (IsConnected)
                {
                    MyEventManager.TriggerEvent("LineConected");
                }
            }
        }
    }

    /// <summary>
    /// Returns pixel coordinates only when the point lies inside the rect. For example, with a rect
    /// starting at x 0, 4 units wide, and a texture 400 pixels wide, x 1.0 maps to pixel 100.
    /// </summary>
    void GetPixelPosOnTexture(Vector2 pos, Rect texRect, Texture2D tex, out int x0, out int y0, out bool IsContains)
    {
        y0 = 0;
        x0 = 0;
        IsContains = texRect.Contains(pos);
        if (IsContains)
        {
            x0 = (int)((pos.x - texRect.min.x) / texRect.width * tex.width);
            y0 = (int)((pos.y - texRect.min.y) / texRect.height * tex.height);
        }
    }

    /// <summary>
    /// Same mapping without the containment test; Start uses it for the two markers.
    /// </summary>
    Vector2Int GetPixelPosOnTexture(Vector2 pos, Rect texRect, Texture2D tex)
    {
        int y0 = 0;
        int x0 = (int)((pos.x - texRect.min.x) / texRect.width * tex.width);
        y0 = (int)((pos.y - texRect.min.y) / texRect.height * tex.height);
        return new Vector2Int(x0, y0);
    }

    void MyUpdateTexture(Texture2D tex)
    {
        tex.Apply();
    }

    /// <summary>
    /// Reads the box of pixels around pos, clamped to the texture, in row-by-row order, which is
    /// why the index is y times w plus x. Pixels within rad of the box centre are recoloured.
    /// </summary>
    public static Texture2D Paint(Vector2 pos, float rad, Color col, float hardness, Texture2D tex)
    {
        Vector2 v0 = new Vector2(Mathf.Clamp(pos.x - rad, 0, tex.width), Mathf.Clamp(pos.y - rad, 0, tex.height));
        Vector2 v1 = new Vector2(Mathf.Clamp(pos.x + rad, 0, tex.width), Mathf.Clamp(pos.y + rad, 0, tex.height));
        float w = Mathf.Round(v1.x - v0.x);
        float h = Mathf.Round(v1.y - v0.y);
        // Only pixels closer than rad minus 50 get the full colour; outside that, Lerp blends
        // toward the old colour. For example, with rad 60, pixels within 10 are fully painted, and
        // at distance 35 t is (1225 minus 100) over 3500, about 0.32.
        float hardRad = (rad - 50) * (rad - 50);
        float rad2 = rad * rad;
        Color[] cols = tex.GetPixels((int)v0.x, (int)v0.y, (int)w, (int)h, 0);
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                Vector2 v2 = new Vector2(x, y);
                float dFc = (new Vector2(0.5f * w, 0.5f * h) - v2).sqrMagnitude;
                Color c = Color.black;
                if (dFc <= rad2)
                {
                    if (dFc > hardRad)
                    {
                        Color o = cols[(y * (int)w) + x];
                        c = Color.Lerp(col, o, (dFc - hardRad) / (rad2 - hardRad));
                    }
                    else
                    {
                        c = col;
                    }

                    cols[(y * (int)w) + x] = c;
                }
            }
        }

        tex.SetPixels((int)v0.x, (int)v0.y, (int)w, (int)h, cols, 0);
        return tex;
    }

    /// <summary>
    /// Returns 360 raised to minus ((distance over inRadius) to the power 2.5 plus 0.01), clamped
    /// to 0..1. That is about 0.943 at distance 0 and about 0.0026 at distance equal to inRadius.
    /// </summary>
    public static float GaussFalloff(float distance, float inRadius)
    {
        return Mathf.Clamp01(Mathf.Pow(360.0f, -Mathf.Pow(distance / inRadius, 2.5f) - 0.01f));
    }

    void CreateCheckPoint(Rect texRect)
    {
        CheckPoints = new bool[CheckPointCount_x, CheckPointCount_y];
    }
    void CheckPointUpdate(Vector2 MousePos, Rect spriteRect)
    {
        // Works in world units measured from the sprite's bottom-left corner. Only the index
        // window around the brush is scanned.
        Vector2 posInSpriteRect = MousePos - spriteRect.min;
        float LocalPaintSize = PaintSize / 100f;
        // For example, with a step of 0.2, x at 1.05 and a radius of 0.3, the window is
        // round(3.75)=4 to round(6.75)=7. Points 4 to 6, at 0.8, 1.0 and 1.2, lie within 0.3 in x;
        // whether they are marked also depends on y.
        int Checkpoint_x_min = Mathf.RoundToInt((posInSpriteRect.x - LocalPaintSize) / CheckPointStep_x);
        int Checkpoint_x_max = Mathf.RoundToInt((posInSpriteRect.x + LocalPaintSize) / CheckPointStep_x);
        int Checkpoint_y_min = Mathf.RoundToInt((posInSpriteRect.y - LocalPaintSize) / CheckPointStep_y);
        int Checkpoint_y_max = Mathf.RoundToInt((posInSpriteRect.y + LocalPaintSize) / CheckPointStep_y);
        Checkpoint_x_min = Mathf.Clamp(Checkpoint_x_min, 0, CheckPointCount_x - 1);
        Checkpoint_x_max = Mathf.Clamp(Checkpoint_x_max, 0, CheckPointCount_x - 1);
        Checkpoint_y_min = Mathf.Clamp(Checkpoint_y_min, 0, CheckPointCount_y - 1);
        Checkpoint_y_max = Mathf.Clamp(Checkpoint_y_max, 0, CheckPointCount_y - 1);
        for (int y = Checkpoint_y_min; y <= Checkpoint_y_max; y++)
        {
            for (int x = Checkpoint_x_min; x <= Checkpoint_x_max; x++)
            {
                if (Vector2.Distance(posInSpriteRect, new Vector2(x * CheckPointStep_x, y * CheckPointStep_y)) < LocalPaintSize)
                {
                    CheckPoints[x, y] = true;
                }
            }
        }
    }
    /// <summary>
    /// Each marker counts as painted when its own pixel or one of four diagonal pixels 20 pixels
    /// away matches PaintColor. Only when both count does the grid search run.
    /// </summary>
    bool CheckLineIsDone(Vector2Int startPosInPixel, Vector2Int endPosInPixel, Texture2D tex)
    {
        Color StartPosColor = tex.GetPixel(startPosInPixel.x, startPosInPixel.y);
        Color p1 = tex.GetPixel(startPosInPixel.x + 20, startPosInPixel.y + 20);
        Color p2 = tex.GetPixel(startPosInPixel.x - 20, startPosInPixel.y - 20);
        Color p3 = tex.GetPixel(startPosInPixel.x + 20, startPosInPixel.y - 20);
        Color p4 = tex.GetPixel(startPosInPixel.x - 20, startPosInPixel.y + 20);
        Color EndPosColor = tex.GetPixel(endPosInPixel.x, endPosInPixel.y);
        Color p6 = tex.GetPixel(endPosInPixel.x + 20, endPosInPixel.y - 20);
        Color p7 = tex.GetPixel(endPosInPixel.x + 20, endPosInPixel.y + 20);
        Color p8 = tex.GetPixel(endPosInPixel.x - 20, endPosInPixel.y - 20);
        Color p9 = tex.GetPixel(endPosInPixel.x - 20, endPosInPixel.y + 20);

        bool IsStartPosPainted = StartPosColor.IsColorEqualTo(PaintColor) || p1.IsColorEqualTo(PaintColor) || p2.IsColorEqualTo(PaintColor) || p3.IsColorEqualTo(PaintColor) || p4.IsColorEqualTo(PaintColor);
        bool IsEndPosPainted = EndPosColor.IsColorEqualTo(PaintColor) || p6.IsColorEqualTo(PaintColor) || p7.IsColorEqualTo(PaintColor) || p8.IsColorEqualTo(PaintColor) || p9.IsColorEqualTo(PaintColor);
        if(IsStartPosPainted && IsEndPosPainted)
        {
            Debug.Log("startPos,endPosIsPainted");
            int start_x, start_y;
            GetCheckPoint(StartPos.transform.position, spriteRect, out start_x, out start_y);

            int end_x, end_y;
            GetCheckPoint(EndPos.transform.position, spriteRect, out end_x, out end_y);
            return TryToConnectCheckList( start_x,  start_y,  end_x,  end_y);
        }
        else
        {
            return false;
        }
        
    }
    /// <summary>
    /// Repeats the grid sweep up to 100 times, so the work is at most 100 times 50 times 30 cell
    /// visits. The start point is seeded even if it is unmarked, and each sweep spreads to marked
    /// neighbours in four directions.
    /// </summary>
    bool TryToConnectCheckList(int start_x,int start_y,int end_x,int end_y)
    {
        int HandleTimes = 100;
        bool[,] PaintPoint = new bool[CheckPointCount_x, CheckPointCount_y];
        Debug.Log(start_x.ToString() + ":" + start_x.ToString());
        Debug.Log(start_y.ToString() + ":" + start_y.ToString());
        Debug.Log(end_x.ToString() + ":" + end_x.ToString());
        Debug.Log(end_y.ToString() + ":" + end_y.ToString());
        PaintPoint[start_x, start_y] = true;
        // Within one sweep, spread toward higher indices can run many cells, because those cells
        // are visited later; spread toward lower indices moves one cell per sweep.
        for (int n = 0;n < HandleTimes;n ++)
        {
            for (int x = 0;x < CheckPointCount_x;x ++)
            {
                for (int y = 0;y < CheckPointCount_y;y ++)
                {
                    if(PaintPoint[x,y])
                    {
                        if(x >0)
                        {
                            if(CheckPoints[x - 1, y])
                            {
                                PaintPoint[x - 1, y] = true;
                            }
                        }
                        if(x < CheckPointCount_x - 1)
                        {
                            if (CheckPoints[x + 1, y])
                            {
                                PaintPoint[x + 1, y] = true;
                            }
                        }
                        if (y > 0)
                        {
                            if (CheckPoints[x,y - 1])
                            {
                                PaintPoint[x , y - 1] = true;
                            }
                        }
                        if (y < CheckPointCount_y - 1)
                        {
                            if (CheckPoints[x , y + 1])
                            {
                                PaintPoint[x , y + 1] = true;
                            }
                        }
                    }


                    // Checked after every cell, so the search stops as soon as the end point is
                    // reached.
                    if (PaintPoint[end_x,end_y])
                    {
                        return true;
                    }

                }
            }




        }

        return false;

    }
    /// <summary>
    /// Picks the first grid point in the brush window closer than the brush radius minus 0.2 units.
    /// If none qualifies, it falls back to the grid point nearest the position.
    /// </summary>
    void GetCheckPoint(Vector2 PosInWorld, Rect spriteRect, out int Checkpoint_x, out int Checkpoint_y)
    {
        Vector2 posInSpriteRect = PosInWorld - spriteRect.min;
        float LocalPaintSize = PaintSize / 100f;
        int Checkpoint_x_min = Mathf.RoundToInt((posInSpriteRect.x - LocalPaintSize) / CheckPointStep_x);
        int Checkpoint_x_max = Mathf.RoundToInt((posInSpriteRect.x + LocalPaintSize) / CheckPointStep_x);
        int Checkpoint_y_min = Mathf.RoundToInt((posInSpriteRect.y - LocalPaintSize) / CheckPointStep_y);
        int Checkpoint_y_max = Mathf.RoundToInt((posInSpriteRect.y + LocalPaintSize) / CheckPointStep_y);
        Checkpoint_x_min = Mathf.Clamp(Checkpoint_x_min, 0, CheckPointCount_x - 1);
        Checkpoint_x_max = Mathf.Clamp(Checkpoint_x_max, 0, CheckPointCount_x - 1);
        Checkpoint_y_min = Mathf.Clamp(Checkpoint_y_min, 0, CheckPointCount_y - 1);
        Checkpoint_y_max = Mathf.Clamp(Checkpoint_y_max, 0, CheckPointCount_y - 1);
        // The fallback point is set before the scan, so the out values always hold an index inside
        // the grid.
        Checkpoint_x = Mathf.Clamp(Mathf.RoundToInt(posInSpriteRect.x / CheckPointStep_x), 0, CheckPointCount_x - 1);
        Checkpoint_y = Mathf.Clamp(Mathf.RoundToInt(posInSpriteRect.y / CheckPointStep_y), 0, CheckPointCount_y - 1);
        for (int y = Checkpoint_y_min; y <= Checkpoint_y_max; y++)
        {
            for (int x = Checkpoint_x_min; x <= Checkpoint_x_max; x++)
            {
                if (Vector2.Distance(posInSpriteRect, new Vector2(x * CheckPointStep_x, y * CheckPointStep_y)) < LocalPaintSize - 0.2f)
                {
                    Checkpoint_x = x;
                    Checkpoint_y = y;
                    return;
                }
            }
        }
    }



   

}
