/*
 * Builds the reader's scene for tests on top of the app scene, which is built first and given one
 * frame. Everything goes under an inactive "scene" root: a prefab container that stays inactive, a
 * Config with layer, audio and game prefabs, a page prefab, ResourceHandler, BookStatistics, the
 * reader with its PageTurner, book and controls, and a BkrController for book "b1". The reader
 * object is turned off and the root activated last, so components start with all their references
 * set. FlipClip swaps a card layer's sides when a flip starts.
 */
using Calrorio;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Presenter.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.Tests.Helpers
{
    /// <summary>
    /// What the app scene and the reader's prefabs hold, built with the project's own components:
    /// the layer, audio and page prefabs in Config, the book with its page turner, the reader's
    /// controller, ResourceHandler, BookStatistics and the book details' BkrController.
    /// </summary>
    /// <summary>What the card prefab's flip clips do to the sides: the shown one goes, the other comes.</summary>
    public sealed class FlipClip : MonoBehaviour
    {
        /// <summary>
        /// This needs a CardLayer on the same object; LayerPrefab adds it before FlipClip.
        /// </summary>
        void Awake()
        {
            var card = GetComponent<CardLayer>();
            card.EventFlipStart += c =>
            {
                // If the front is active, it turns off and the back turns on; if it is inactive,
                // it turns on and the back turns off, so exactly one side shows after each flip.
                card.mFront.gameObject.SetActive(!card.mFront.gameObject.activeSelf);
                card.mBack.gameObject.SetActive(!card.mFront.gameObject.activeSelf);
            };
        }
    }

    /// <summary>
    /// Bkr and Book are always set; Controls is set only when extended is true.
    /// </summary>
    public sealed class Reader
    {
        public BkrController Bkr;
        public BookAw Book;
        /// <summary>
        /// Controls is set only when extended is true.
        /// </summary>
        public BookControllerExtended Controls;

        /// <summary>The game prefabs: each is its game's component on a RectTransform, with the parts its prefab holds.</summary>
        public static readonly (string, System.Type, System.Action<Game, Transform>)[] Games =
        {
            ("quiz", typeof(Quiz), null),
            ("memorygame", typeof(MemoryGame), null),
            ("wordfinder", typeof(WordFinder), (g, p) =>
            {
                // The letter template goes under the inactive prefab container, while the rows and
                // selection rects go under the game object itself.
                var w = (WordFinder)g;
                w.mNodePrefab = Go("letter", p, typeof(ItemWordNode));
                w.mRowRoot = Go("rows", g.transform).GetComponent<RectTransform>();
                w.mSelection = Go("selection", g.transform, typeof(Image)).GetComponent<RectTransform>();
            }),
            ("wordordering", typeof(WordOrdering), (g, p) =>
            {
                var w = (WordOrdering)g;
                // The word layout and its rect come from one FlowLayoutGroup child of the game.
                w.mLayout = Go("flow", g.transform, typeof(UnityEngine.UI.Extensions.FlowLayoutGroup)).GetComponent<UnityEngine.UI.Extensions.FlowLayoutGroup>();
                w.mLayoutRect = w.mLayout.GetComponent<RectTransform>();
            }),
            ("draganddrop", typeof(DragAndDrop), null),
            ("labelling", typeof(Labelling), null),
            ("labellingwithwrong", typeof(LabellingWithWrong), null),
            ("textcompletion", typeof(TextCompletion), null),
            ("dragtogroup", typeof(DragAndGroup), (g, p) =>
            {
                var d = (DragAndGroup)g;
                // Two empty rect children serve as the two target groups.
                d.mGroup1 = Go("group 1", g.transform).GetComponent<RectTransform>();
                d.mGroup2 = Go("group 2", g.transform).GetComponent<RectTransform>();
            }),
            ("listening", typeof(Listening), null),
            ("maze", typeof(Maze), (g, p) => ((Maze)g).mNodePrefab = Go("node", p, typeof(ItemMazeNode))),
            ("photo_album", typeof(PhotoAlbum), null),
            ("coloring_book", typeof(ColoringBook), (g, p) => ((ColoringBook)g).mBrushTexture = Texture2D.whiteTexture),
            ("flashcards", typeof(FlashCards), (g, p) => ((FlashCards)g).mAudioSource = g.gameObject.AddComponent<AudioSource>()),
        };

        /// <summary>A UI object (with its RectTransform) under parent, with the components given.</summary>
        internal static GameObject Go(string name, Transform parent, params System.Type[] types)
        {
            // The RectTransform is added before parenting, and SetParent with false keeps local
            // values; a null parent leaves the object at the root.
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            foreach (var t in types) go.AddComponent(t);
            return go;
        }

        /// <summary>A UI object under parent holding one component, which is returned.</summary>
        internal static T Part<T>(Transform parent, string name) where T : Component => Go(name, parent, typeof(T)).GetComponent<T>();

        /// <summary>
        /// The prefab is named after its layer type and carries Rotation and CanvasGroup before T
        /// is added; set then fills T's references from the prefab object.
        /// </summary>
        static GameObject LayerPrefab<T>(Transform prefabs, System.Action<T, GameObject> set) where T : Calrorio.Layer
        {
            var go = Go(typeof(T).Name, prefabs, typeof(Rotation), typeof(CanvasGroup));
            set(go.AddComponent<T>(), go);
            return go;
        }

        /// <summary>The reader in scene "app" (whose BkrHandler downloads), once Main has taken the stored settings; extended: the app's controls with their page strip, else the plain ones.</summary>
        public Reader(bool extended = false)
        {
            // One frame runs after the app is built, so its startup happens before the reader is
            // made.
            Calrorio.Start.Scenes.BuildApp();
            UnityStub.Host.RunFrames(1);
            var scene = Go("scene", null);
            // The root stays inactive while it is built, so no component under it wakes with
            // fields unset.
            scene.SetActive(false);
            var prefabs = Go("prefabs", scene.transform).transform;
            // The prefab container stays inactive even after the root turns on, so the templates
            // under it never run themselves.
            prefabs.gameObject.SetActive(false);

            var config = ScriptableObject.CreateInstance<Config>();
            // Slot 0 is left null, and the image, text, button and card layers follow in slots 1
            // to 4.
            config.mLayerPrefabs.Add(null);
            config.mLayerPrefabs.Add(LayerPrefab<ImageLayer>(prefabs, (l, go) => l.mImage = go.AddComponent<RawImage>()));
            config.mLayerPrefabs.Add(LayerPrefab<TextLayer>(prefabs, (l, go) =>
            {
                l.mImageBackground = go.AddComponent<Image>();
                l.mTextComponent = Go("text", go.transform, typeof(Text)).GetComponent<Text>();
                l.mScrollRect = go.AddComponent<ScrollingExpandable>();
                // The scroll view's content is the text's rect, so long text scrolls inside the
                // layer.
                l.mScrollRect.content = l.mTextComponent.rectTransform;
                l.mHighlight = Go("highlight", go.transform, typeof(CanvasRenderer));
            }));
            config.mLayerPrefabs.Add(LayerPrefab<ButtonLayer>(prefabs, (l, go) =>
            {
                l.mBackground = go.AddComponent<RawImage>();
                l.mForeground = Go("foreground", go.transform, typeof(RawImage)).GetComponent<RawImage>();
                l.mText = Go("text", go.transform, typeof(Text)).GetComponent<Text>();
            }));
            config.mLayerPrefabs.Add(LayerPrefab<CardLayer>(prefabs, (l, go) =>
            {
                l.mBack = Go("back", go.transform, typeof(RawImage)).GetComponent<RawImage>();
                l.mFront = Go("front", go.transform, typeof(RawImage)).GetComponent<RawImage>();
                l.mImage = Go("image", go.transform, typeof(RawImage)).GetComponent<RawImage>();
                l.mText = Go("text", go.transform, typeof(Text)).GetComponent<Text>();
                l.mAnimComponent = go.AddComponent<Animation>();
                go.AddComponent<FlipClip>();
            }));
            var audio = Go("audio", prefabs, typeof(AudioSource));
            audio.AddComponent<Calrorio.AudioEffect>().mAudioSource = audio.GetComponent<AudioSource>();
            config.mAudioPrefab = audio;
            foreach (var (id, type, set) in Games)
            {
                var game = Go(id, prefabs, type);
                // GetComponent<Game> finds the game type Go just added; a null setup adds no extra
                // parts.
                set?.Invoke(game.GetComponent<Game>(), prefabs);
                config.mGamePrefabs.Add(new GamePrefab { id = id, mPrefab = game });
            }
            // CreateInstance is called only after all the prefab lists are filled.
            config.CreateInstance();

            var page = Go("page", prefabs);
            var p = page.AddComponent<Page>();
            p.mLayerRoot = Go("layers", page.transform).GetComponent<RectTransform>();
            p.mAudioRoot = Go("effects", page.transform).transform;

            Go("resources", scene.transform, typeof(ResourceHandler));
            Go("statistics", scene.transform, typeof(BookStatistics));

            var reader = Go("reader", scene.transform, typeof(GraphicRaycaster));
            var wrapper = Go("wrapper", reader.transform);
            var turner = wrapper.AddComponent<PageTurner>();
            // The two PageView children act as the previous and next views, each with its own
            // Animation.
            turner.mPeviousPageView = Go("view a", wrapper.transform, typeof(Animation), typeof(PageView)).GetComponent<PageView>();
            turner.mNextPageView = Go("view b", wrapper.transform, typeof(Animation), typeof(PageView)).GetComponent<PageView>();
            var loading = Go("loading", wrapper.transform, typeof(LoadingScreen)).GetComponent<LoadingScreen>();
            loading.mTransform = loading.GetComponent<RectTransform>();
            loading.mDefaultScreen = Go("default", loading.transform);
            loading.mCustomScreen = Go("custom", loading.transform);
            turner.mNextLoadingScreen = loading;
            turner.mNextButton = Go("next", reader.transform, typeof(Button)).GetComponent<Button>();
            turner.mPreviousButton = Go("prev", reader.transform, typeof(Button)).GetComponent<Button>();
            var bookWrapper = wrapper.AddComponent<BookWrapper>();
            bookWrapper.mHideableObjects = wrapper.transform;

            var book = Go("book", reader.transform);
            Book = book.AddComponent<BookAw>();
            Book.mPageRoot = book.GetComponent<RectTransform>();
            Book.mPagePrefab = page;
            Book.mBookWrapper = bookWrapper;
            var controls = Go("controls", reader.transform);
            // Without extended, only a plain BookController is attached, and Controls stays null.
            if (!extended) controls.AddComponent<BookController>().mBook = Book;
            else
            {
                Controls = controls.AddComponent<BookControllerExtended>();
                Controls.mBook = Book;
                (Controls.mButtonPrev, Controls.mButtonNext) = (Part<Button>(controls.transform, "prev"), Part<Button>(controls.transform, "next"));
                Controls.mGameOverlay = Part<App.UI.GameOverlay>(controls.transform, "overlay");
                Controls.mPageListRect = Part<ScrollRect>(controls.transform, "pages");
                Controls.mPageListItemRoot = Controls.mPageListRect.transform;
                // The page strip's item template lives under the inactive prefab container, with a
                // Button, an Image and a "number" Text.
                var item = Go("page item", prefabs, typeof(Button), typeof(Image));
                var listItem = item.AddComponent<PageListItem>();
                (listItem.mButton, listItem.mImage, listItem.mText) = (item.GetComponent<Button>(), item.GetComponent<Image>(), Part<Text>(item.transform, "number"));
                Controls.mPageListItemPrefab = item;
            }

            // BkrController gets book "b1" and the reader object.
            Bkr = Go("details", scene.transform, typeof(BkrController)).GetComponent<BkrController>();
            Bkr.bookId = "b1";
            Bkr.reader = reader;
            // The reader is turned off before the root turns on, so it stays inactive until
            // something activates it.
            reader.SetActive(false);
            scene.SetActive(true);
        }
    }
}
