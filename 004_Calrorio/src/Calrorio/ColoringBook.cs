/*
 * Runs a coloring game on top of the Game base class. Load parses the page's JSON into Data, keeps
 * only the named layers that are image layers, and copies the palette. Once loading has finished
 * and play is running and unpaused, each Update turns a touch or mouse press into a raycast
 * through the parent GraphicRaycaster. That raycast picks the first listed layer that is opaque
 * under the pointer. Later drags in Paint or Erase mode stamp the brush along the pointer, while
 * Fill tints the whole layer at once and ends the stroke. Every written pixel is read from the
 * layer's TextureClone and written to its Texture, so a second stroke over the same spot replaces
 * the first instead of darkening it.
 */
using Calrorio.App.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Application = UnityEngine.Application;
using Input = UnityEngine.Input;

namespace Calrorio
{

    /// <summary>
    /// Coloring book game: the player paints, fills or erases the image layers
    /// of the page selected in the game data, using a brush texture.
    /// </summary>
    public class ColoringBook : Game
    {
        /// <summary>
        /// Looked up in both Start and Play; StartPainting ignores every press while this is null.
        /// </summary>
        GraphicRaycaster mRaycaster;

        public Data mData;

        /// <summary>
        /// Load adds only layers whose Type is Image, which is what the ImageLayer casts in
        /// ResetTextures and DestroyTextures rely on.
        /// </summary>
        public List<Layer> mLayers = new List<Layer>();
        public List<Color> mColors = new List<Color>();

        /// <summary>
        /// True from a press that hits a paintable layer until EndPainting; IsInteracting reports
        /// this value.
        /// </summary>
        public bool mIsPainting = false;

        /// <summary>
        /// Last stamped point in layer texture pixels, not screen coordinates; Paint measures the
        /// distance from it to decide between skipping, one stamp or a line of stamps.
        /// </summary>
        public Vector2 mLastPosition = Vector2.zero;

        /// <summary>
        /// Layer hit when the current stroke started; every brush and fill write goes to it, and it
        /// is null between strokes.
        /// </summary>
        public ImageLayer mPaintedLayer = null;

        public Color mCurrentColor = Color.white;
        [SerializeField]
        protected Mode mMode = Mode.Paint;

        /// <summary>
        /// Paint, PaintBrush and PaintLine read its width and height directly, so SetBrush has to
        /// supply a brush before a stroke starts.
        /// </summary>
        public Texture2D mBrushTexture = null;

        public override GamePlayResult mGamePlayResult
        {
            get
            {
                // Builds a new ColoringBookResult around the base result on every read.
                return new ColoringBookResult(base.mGamePlayResult);
            }
        }

        /// <summary>
        /// Update reads the mode on every drag frame, so a change applies immediately; after
        /// switching to Fill mid-stroke, drags draw nothing until the next press.
        /// </summary>
        public Mode PaintMode
        {
            set
            {
                mMode = value;
            }
            get
            {
                return mMode;
            }
        }



        /// <summary>
        /// Structure class holding all of the data needed to for the Coloring book.
        /// </summary>
        [Serializable]
        public class Data
        {
            /// <summary>
            /// Layer names looked up on the page; names that do not resolve, or resolve to
            /// non-image layers, are dropped in Load.
            /// </summary>
            public List<string> layers = new List<string>();

            public List<Color> colors = new List<Color>();
            public bool usedefaultcolors = true;
        }

        /// <summary>
        /// Paint and Erase stamp on the press and on every drag frame; Fill acts once on the press
        /// and ends the stroke.
        /// </summary>
        public enum Mode
        {
            Paint,
            Fill,
            Erase
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();

            mRaycaster = GetComponentInParent<GraphicRaycaster>();
        }

        protected override void Update()
        {
            // While loading, the frame only polls for completion; OnLoaded runs on the first frame
            // IsLoadingFinished is true, and that frame handles no input.
            if (mIsLoading)
            {
                if (IsLoadingFinished())
                {
                    OnLoaded();
                }
                return;
            }

            if (!mIsPlaying || mIsPaused)
            {
                return;
            }

            if (mIsPainting)
            {
                // Because && binds tighter than ||, this reads as (touch supported and (no touches
                // or first touch ended)) or left mouse button released.
                if (Input.touchSupported && (Input.touchCount == 0 || Input.touches[0].phase == TouchPhase.Ended) || Input.GetMouseButtonUp(0))
                {
                    EndPainting();
                }
                else
                {
                    // A touch drag is followed only with exactly one finger in the Moved phase; a
                    // Stationary touch paints nothing that frame, and Fill has no case here.
                    if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Moved)
                    {
                        switch (mMode)
                        {
                            case Mode.Paint:
                                Paint(Input.touches[0].position, mCurrentColor);
                                break;
                            case Mode.Erase:
                                // Erasing goes through the same brush path with white, so the
                                // result is the brush pixel times the original clone pixel.
                                Paint(Input.touches[0].position, Color.white);
                                break;
                        }

                    }
                    else if (Input.GetMouseButton(0))
                    {
                        switch (mMode)
                        {
                            case Mode.Paint:
                                Paint(Input.mousePosition, mCurrentColor);
                                break;
                            case Mode.Erase:
                                Paint(Input.mousePosition, Color.white);
                                break;
                        }
                    }
                }
            }
            else
            {

                // A stroke can only begin with a single-finger Began touch or a left-button press.
                if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)
                {

                    StartPainting(Input.touches[0].position);
                }
                else if (Input.GetMouseButtonDown(0))
                {

                    StartPainting(Input.mousePosition);
                }

            }
        }

        public override void Reset()
        {
            base.Reset();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Overrides the base Load function to also load the coloring book specific JSON data.
        /// </summary>
        public override void Load(Page aPage, string aData, string aTypeId)
        {
            // Reset runs before base.Load so the previous page's state is cleared before the new
            // data is read.
            Reset();

            base.Load(aPage, aData, aTypeId);

            // If parsing yields null, the method returns with mLayers and mColors still holding
            // their previous contents.
            mData = JsonUtility.FromJson<Data>(mJsonData);

            if (mData == null)
            {
                return;
            }

            mLayers.Clear();
            foreach (string l in mData.layers)
            {
                // Layers keep the order listed in the data.
                Layer layer = mPage.GetLayer(l);
                if (layer != null && layer.Type == Layer.LayerType.Image)
                {
                    mLayers.Add(layer);
                }
            }

            mColors.Clear();
            // GetColor and SetColor(int) index into this list; with an empty palette both fall
            // back to white.
            mColors.AddRange(mData.colors);
        }



        /// <summary>
        /// Overrides the base Play to also look up the raycaster used for painting.
        /// </summary>
        public override void Play()
        {
            base.Play();
            // Refreshes the raycaster at play time, whether or not Start has already run.
            mRaycaster = GetComponentInParent<GraphicRaycaster>();
        }


        /// <summary>
        /// Overrides the base Stop to also destroy the painted textures.
        /// </summary>
        public override void Stop()
        {
            base.Stop();

            // After the base stop, every layer's texture is reset with ResetTexture(true).
            DestroyTextures();
        }

        /// <summary>
        /// Same loop as DestroyTextures, but passes false to ResetTexture.
        /// </summary>
        public void ResetTextures()
        {
            foreach (Layer l in mLayers)
            {
                ImageLayer layer = (ImageLayer)l;
                layer.ResetTexture(false);
            }
        }

        public void DestroyTextures()
        {
            foreach (Layer l in mLayers)
            {
                ImageLayer layer = (ImageLayer)l;
                layer.ResetTexture(true);
            }
        }

        public override string GetScoreText()
        {
            return base.GetScoreText();
        }

        /// <summary>
        /// Overrides base game so we can handle game over event for this and later, subclasses.
        /// </summary>
        public override void GameOver(bool aVictory = false)
        {
            base.GameOver(aVictory);
        }


        /// <summary>
        /// Any out-of-range index returns white; with three colors, index 3 or -1 gives white.
        /// </summary>
        public Color GetColor(int aIndex)
        {
            if (aIndex >= 0 && aIndex < mColors.Count)
            {
                return mColors[aIndex];
            }
            return Color.white;
        }

        /// <summary>
        /// An invalid index selects white, which makes painting look the same as erasing.
        /// </summary>
        public void SetColor(int aIndex)
        {
            if (aIndex >= 0 && aIndex < mColors.Count)
            {
                mCurrentColor = mColors[aIndex];
            }
            else
            {
                mCurrentColor = Color.white;
            }
        }

        public void SetColor(Color aColor)
        {
            mCurrentColor = aColor;
        }

        public void SetBrush(Texture2D aBrush)
        {
            mBrushTexture = aBrush;
        }

        /// <summary>
        /// A press is ignored while a stroke is active, while the page is not playing, or before a
        /// raycaster is found.
        /// </summary>
        void StartPainting(Vector2 aPos)
        {
            if (mIsPainting)
            {
                return;
            }
            if (!mPage.IsPlaying)
            {
                return;
            }
            if (mRaycaster == null)
            {
                return;
            }

            // A pointer event with no EventSystem is built only to carry the screen position into
            // the raycaster.
            PointerEventData data = new PointerEventData(null);
            data.position = aPos;
            List<RaycastResult> list = new List<RaycastResult>();
            mRaycaster.Raycast(data, list);
            if (list.Count == 0)
            {
                return;
            }
            // The results are walked in the order the raycaster returns them, and the first
            // ImageLayer that is in mLayers and opaque under the pointer wins. A press on a
            // transparent part of a top layer therefore falls through to the layer beneath.
            foreach (RaycastResult r in list)
            {
                ImageLayer layer = r.gameObject.GetComponent<ImageLayer>();
                if (layer == null)
                {
                    continue;
                }

                if (!mLayers.Contains(layer))
                {
                    continue;
                }
                if (!CanPaintLayer(layer, aPos))
                {
                    continue;
                }

                mIsPainting = true;
                mPaintedLayer = layer;
                // Starting a stroke on any layer sets mVictory.
                mVictory = true;
                break;
            }

            if (!mIsPainting)
            {
                return;
            }

            // The first stamp passes aContinue false, so it always draws and resets mLastPosition
            // to the press point.
            switch (mMode)
            {
                case Mode.Paint:
                    Paint(aPos, mCurrentColor, false);
                    break;
                case Mode.Fill:
                    Fill();
                    break;
                case Mode.Erase:
                    Paint(aPos, Color.white, false);
                    break;
            }
        }

        bool CanPaintLayer(ImageLayer aLayer, Vector2 aPos)
        {
            if (aLayer == null)
            {
                return false;
            }
            Vector2 pos = GetPositionOnTexture(aLayer.Transform, aPos);
            Color c = aLayer.Texture.GetPixel((int)(pos.x), (int)(pos.y));
            // Only a texel with alpha above zero counts, so a fully transparent area of a layer
            // can never start a stroke.
            return c.a > 0;
        }

        void Paint(Vector2 aWorldPos, Color aColor, bool aContinue = true)
        {
            if (!mIsPainting || mPaintedLayer == null)
            {
                return;
            }

            // Get pixel position.
            Vector2 pos = GetPositionOnTexture(mPaintedLayer.Transform, aWorldPos);

            // Example with a 32-pixel-wide brush, which gives a threshold of 16: a move under 1
            // pixel is ignored without updating mLastPosition, 1 to 16 pixels gives one stamp, and
            // over 16 pixels fills the gap with a line.
            if (aContinue)
            {
                float dis = Vector2.Distance(mLastPosition, pos);
                if (dis < 1)
                {
                    return;
                }
                else if (aContinue && dis > (float)(mBrushTexture.width) * 0.5f)
                {
                    PaintLine(mLastPosition, pos, aColor);
                }
                else
                {
                    PaintBrush(pos, aColor);
                }

                mLastPosition = pos;
            }
            else
            {
                // Resetting the anchor here makes the first drag measure from the press point, not
                // from the end of the previous stroke.
                mLastPosition = pos;
                PaintBrush(pos, aColor);
            }
        }

        /// <summary>
        /// Paints a single brush effect at the position on layer canvas.
        /// </summary>
        /// <param name="aCanvasPos">Position on layer canvas.</param>
        /// <param name="aColor">Color of the brush.</param>
        void PaintBrush(Vector2 aCanvasPos, Color aColor)
        {
            // The clone is generated on the first stamp of a layer; if generation fails, the stamp
            // is skipped and the texture is left unchanged.
            if (mPaintedLayer.TextureClone == null)
            {
                if (!mPaintedLayer.GenerateTextureClone())
                {
                    return;
                }
            }
            // The brush is centred on the point; a 32-wide brush at canvas x 100 covers columns 84
            // to 115, and width/2 uses integer division for odd sizes.
            for (int x = 0; x < mBrushTexture.width; x++)
            {
                for (int y = 0; y < mBrushTexture.height; y++)
                {
                    int w_x = (int)(aCanvasPos.x) - mBrushTexture.width / 2 + x;
                    int w_y = (int)(aCanvasPos.y) - mBrushTexture.height / 2 + y;
                    // Texels outside the layer texture are skipped, so a stamp near an edge is
                    // clipped; the clone is read at the same coordinates.
                    if (w_x >= 0 && w_x <= mPaintedLayer.Texture.width - 1 && w_y >= 0 && w_y <= mPaintedLayer.Texture.height - 1)
                    {
                        Color cb = mPaintedLayer.TextureClone.GetPixel(w_x, w_y);
                        Color cp = mBrushTexture.GetPixel(x, y);
                        // The product is taken channel by channel, including alpha. For example,
                        // red (1,0,0,1) times a brush texel (1,1,1,0.5) times opaque white gives
                        // (1,0,0,0.5).
                        Color c = aColor * cp * cb;
                        // A result with zero alpha leaves the current texel untouched, so
                        // transparent brush texels and transparent areas of the original stay as
                        // they are.
                        if (c.a > 0)
                        {
                            mPaintedLayer.Texture.SetPixel(w_x, w_y, c);
                        }
                    }
                }
            }
            // A single Apply per stamp uploads all the texels changed above.
            mPaintedLayer.Texture.Apply();
        }

        /// <summary>
        /// Paints a line of brush effects between two positions.
        /// </summary>
        /// <param name="aStart">Start position on layer canvas.</param>
        /// <param name="aEnd">End position on layer canvas.</param>
        /// <param name="aColor">Color of the brush.</param>
        void PaintLine(Vector2 aStart, Vector2 aEnd, Color aColor)
        {
            Vector2 norm = (aEnd - aStart).normalized;
            float distance = Vector2.Distance(aStart, aEnd);
            float step = (float)(mBrushTexture.width) * 0.5f;

            // Before we attempt to draw a line make sure we have enough distance to cover.
            if (distance < 1 || step < 1 || distance < step)
            {
                return;
            }

            List<Vector2> positions = new List<Vector2>();
            // Example with distance 40 and step 16: stamps land at 16 and 32, then at the end
            // point 40. The start point is not stamped again, because the previous frame already
            // stamped it.
            for (float s = step; s < distance; s += step)
            {
                Vector2 pos = aStart + norm * s;
                positions.Add(pos);
            }
            positions.Add(aEnd);
            foreach (Vector2 pos in positions)
            {
                for (int x = 0; x < mBrushTexture.width; x++)
                {
                    for (int y = 0; y < mBrushTexture.height; y++)
                    {
                        int w_x = (int)(pos.x) - mBrushTexture.width / 2 + x;
                        int w_y = (int)(pos.y) - mBrushTexture.height / 2 + y;
                        if (w_x >= 0 && w_x <= mPaintedLayer.Texture.width - 1 && w_y >= 0 && w_y <= mPaintedLayer.Texture.height - 1)
                        {
                            Color cb = mPaintedLayer.TextureClone.GetPixel(w_x, w_y);
                            Color cp = mBrushTexture.GetPixel(x, y);
                            Color c = aColor * cp * cb;
                            if (c.a > 0)
                            {
                                mPaintedLayer.Texture.SetPixel(w_x, w_y, c);
                            }
                        }
                    }
                }
            }
            // One Apply after the whole line instead of one per stamp.
            mPaintedLayer.Texture.Apply();
        }

        /// <summary>
        /// Fills the whole layer canvas with the specific color.
        /// </summary>
        void Fill()
        {
            if (!mIsPainting || mPaintedLayer == null)
            {
                return;
            }
            if (mPaintedLayer.TextureClone == null)
            {
                mPaintedLayer.GenerateTextureClone();
            }

            // Each original texel is multiplied by the current color, so white areas take exactly
            // that color, black outlines stay black, and alpha is scaled by the color's alpha.
            Color[] colors = mPaintedLayer.TextureClone.GetPixels();
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] *= mCurrentColor;
            }
            mPaintedLayer.Texture.SetPixels(colors);
            mPaintedLayer.Texture.Apply();

            // Fill ends the stroke at once, so holding and dragging afterwards does nothing until
            // the next press.
            EndPainting();
        }

        /// <summary>
        /// Returns the position of the transformed point on the texture canvas.
        /// </summary>
        Vector2 GetPositionOnTexture(RectTransform aTransform, Vector2 aInput)
        {
            // The local point is shifted by size times pivot so the rect's bottom-left corner
            // becomes (0,0). For a 200x100 rect with pivot (0.5,0.5), the local centre (0,0) maps
            // to (100,50).
            return (Vector2)aTransform.InverseTransformPoint(aInput) + new Vector2(aTransform.sizeDelta.x * aTransform.pivot.x, aTransform.sizeDelta.y * aTransform.pivot.y);
        }

        /// <summary>
        /// Stops the painting process.
        /// </summary>
        void EndPainting()
        {
            // Clearing the layer makes Paint and Fill return at their guards until the next stroke
            // starts.
            mIsPainting = false;
            mPaintedLayer = null;
        }

        /// <summary>
        /// Creates a screenshot.
        /// </summary>
        public void TakeScreenshot()
        {
            DateTime dt = DateTime.Now;
            // The name is built from local time fields joined without zero padding.
            string fileName = "Painting_" + dt.Year + dt.Month + dt.Day + "_" + dt.Hour + dt.Minute + dt.Second + ".jpg";
            // Without a BookController instance, no screenshot is taken.
            if (BookController.Instance == null)
            {
                return;
            }
            BookController.Instance.TakeScreenshot("My Paintings", fileName, true);
        }

        public override bool IsInteracting()
        {
            // True from a press on an opaque listed layer until release, or until a Fill
            // completes.
            return mIsPainting;
        }
    }
}
