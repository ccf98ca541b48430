/*
 * Plays every game page of book b2 from the test server as the reader Mia, calling the layers'
 * pointer handlers directly and pumping frames until the game's state changes. The constructor
 * logs in with an access token and waits until b2 is in the local book table. It then builds a
 * Reader for that book and points the speech scoring and connection test URLs at the server.
 * Open<T> starts playback and jumps to a page, L finds a layer of the current page by guid, Press
 * and Drag fake the pointer, and Overlay assembles a GameOverlay. Finished results are checked on
 * the game object, through BookStatistics.ResultSent, or in the server's result table.
 */
using System.Linq;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.Server;
using Calrorio.Tests.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using M = Calrorio.DataConnection.Model;

namespace Calrorio.Tests
{
    /// <summary>J27–J40: the games of the server's book b2 (one page a game), played as Mia through the pointer events their layers listen to.</summary>
    public class GameTests : ServerTest
    {
        readonly Reader reader;
        /// <summary>
        /// Read before the constructor overwrites the variable, so Dispose can put the old value
        /// back. The connection test URL is reset to null instead.
        /// </summary>
        readonly string scoringBefore = System.Environment.GetEnvironmentVariable("CALRORIO_SPEECH_SCORING_URL");

        public GameTests()
        {
            System.Environment.SetEnvironmentVariable("CALRORIO_SPEECH_SCORING_URL", Server.BaseUrl + "speech/score");
            System.Environment.SetEnvironmentVariable("CALRORIO_CONNECTION_TEST_URL", Server.BaseUrl + "api/mobile/books/latestUpdate");
            // The login answer isn't checked here. The wait on the next line makes sure the book's
            // data has arrived.
            Answer<LoginState>(cb => Users.LoginWithAccessToken(cb, "CLASS-MIA"));
            Pump(() => DatabaseTables.bookTable.GetById("b2") != null);
            reader = new Reader();
            reader.Bkr.bookId = "b2";
            BookSettings.TurnPage = false;
            BookSettings.ResumeReading = false;
        }

        public override void Dispose()
        {
            base.Dispose();
            System.Environment.SetEnvironmentVariable("CALRORIO_SPEECH_SCORING_URL", scoringBefore);
            System.Environment.SetEnvironmentVariable("CALRORIO_CONNECTION_TEST_URL", null);
            // One flash card test lets the server score speech, so this puts it back to refusing
            // for the next test.
            StandInServer.SpeechScoringAccepts = false;
        }

        T Open<T>(int page) where T : Calrorio.Game
        {
            // Play is called on every Open. The jump happens only when the playing page isn't
            // already the wanted one.
            reader.Bkr.Play();
            Pump(() => reader.Book.CurrentPage?.IsPlaying == true);
            if (page != reader.Book.mPageIndex)
            {
                reader.Book.JumpToPage(page);
                Pump(() => reader.Book.mPageIndex == page && reader.Book.CurrentPage.IsPlaying);
            }
            // Assert.IsType fails the test if the page holds another kind of game, and returns the
            // game typed as T.
            var game = Assert.IsType<T>(reader.Book.CurrentPage.Game);
            Pump(() => game.IsPlaying);
            return game;
        }

        Calrorio.Layer L(string guid) => reader.Book.CurrentPage.GetLayer(guid);

        static void Press(Component c)
        {
            // Down and up go to the same object with one event at the component's position, which
            // is what a tap looks like to the layer's handlers.
            var e = new PointerEventData(EventSystem.current) { position = c.transform.position };
            ExecuteEvents.Execute(c.gameObject, e, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(c.gameObject, e, ExecuteEvents.pointerUpHandler);
        }

        /// <summary>Drags the layer onto the other one's place, and waits for the drag to end.</summary>
        static void Drag(Calrorio.Layer layer, Calrorio.Layer onto)
        {
            // The event starts at the dragged layer's position and is moved onto the target before
            // drag and end drag, so the drop lands over the other layer.
            var e = new PointerEventData(EventSystem.current) { position = layer.transform.position };
            ExecuteEvents.Execute(layer.gameObject, e, ExecuteEvents.beginDragHandler);
            e.position = onto.transform.position;
            ExecuteEvents.Execute(layer.gameObject, e, ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(layer.gameObject, e, ExecuteEvents.endDragHandler);
            // Waits for the layer to stop interacting, so a layer sent back after a refused drop
            // is already at its start position when the caller checks it.
            Pump(() => !layer.mIsInteracing);
        }

        Quiz PlayQuiz()
        {
            var quiz = Open<Quiz>(0);
            bool over = false;
            quiz.EventGameFinished += () => over = true;
            Assert.Equal("What shines at night?", ((TextLayer)L("q")).TextComponent.text);
            // On the first question a1 is the right answer, so one correct attempt is counted at
            // once.
            Press(L("a1"));
            Assert.Equal(1, ((QuizResult)quiz.mGamePlayResult).mNumberOfCorrectAttempts);
            // The next question is ready once the index is 1 and a1 takes presses again.
            Pump(() => quiz.mQuestionIndex == 1 && L("a1").InteractionEnabled);
            Assert.Equal("2/2", quiz.GetScoreText());
            // The same press on the second question is the wrong answer, which gives the true,
            // false answer list checked below.
            Press(L("a1"));
            Pump(() => over);
            return quiz;
        }

        [Fact]
        public void QuizCountsARightAndAWrongAnswer()
        {
            var quiz = PlayQuiz();
            var result = (QuizResult)quiz.mGamePlayResult;
            Assert.Equal((1, 1, 2), (result.mNumberOfCorrectAttempts, result.mNumberOfWrongAttempts, result.mNumberOfElements));
            Assert.Equal(new[] { true, false }, quiz.mAnswers.Select(a => a.iscorrect));
            // One right answer out of two rates as Average.
            Assert.Equal(Calrorio.Game.Rating.Average, quiz.UserRating);
        }

        [Fact]
        public void FinishedGamesResultsAndTheBooksFlashCardsSumReachTheServerAndComeBack()
        {
            var since = System.DateTime.Now; // other tests leave the quiz they jump past on the server
            M.GamePlayResult Sent(string gameType)
            {
                M.GamePlayResult sent = null;
                Pump(() =>
                {
                    // Every 30th frame, one second of Time.time at the default step, the result
                    // table is reloaded from the server. The lookup keeps only rows for b2 of this
                    // game type that begin after the test started.
                    if (UnityEngine.Time.frameCount % 30 == 0) DatabaseTables.gamePlayResultTable.RefreshTable(state => { }, true);
                    sent = DatabaseTables.gamePlayResultTable.SelectItem(r => r.bookId == "b2" && r.gameTypeId == gameType && r.beginsAt >= since);
                    return sent != null;
                });
                return sent;
            }
            PlayQuiz();
            // Leaving page 0 is what sends the quiz's result.
            reader.Book.ShowNextPage();
            var quiz = Sent("quiz");
            // The quiz row is for the active user and page 0, with status true.
            Assert.Equal((Users.GetActiveUser().id, 0, true), (quiz.userId, quiz.pageNumber, quiz.status));
            Assert.True(quiz.duration > 0);

            var cards = Open<FlashCards>(13); // a book-wide result: it goes out in the book's sum when the book ends
            Press(L("c1"));
            Pump(() => cards.mTappedCardLeft);
            reader.Book.ShowNextPage();
            Pump(() => reader.Book.mPageIndex == 14 && reader.Book.CurrentPage.IsPlaying);
            reader.Book.BookEnd(false);
            var sum = Assert.IsType<M.LabellingResult>(Sent("flashcards"));
            // One tapped card of two, with status false since the book ended before the second was
            // tapped.
            Assert.Equal((1, 2, false), (sum.numberOfAttempts, sum.numberOfElements, sum.status));
        }

        [Fact]
        public void TheMazeFigureFollowsThePathToTheEndCell()
        {
            var maze = Open<Maze>(1);
            foreach (var n in maze.mNodes) n.transform.position = new Vector3(n.mCol * 100, -n.mRow * 100, 0); // where the layout puts the cells
            maze.Play();
            // Pressing the figure layer starts the drag. From here the figure follows
            // Input.mousePosition across frames.
            ExecuteEvents.Execute(L("pl").gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Input.mousePosition = new Vector3(50, 80, 0); // off the path: the figure stays on it
            // With the mouse at (50, 80), the figure is kept on the path's row at y 0 and takes
            // the mouse's x. It hasn't reached the next cell, so mCurrentNode stays 0.
            Pump(() => L("pl").transform.position == new Vector3(50, 0, 0));
            Assert.Equal(0, maze.mCurrentNode);
            // (200, 0) is the cell in column 2 of row 0 in the layout set above.
            Input.mousePosition = new Vector3(200, 0, 0);
            Pump(() => maze.mIsFinished);
            Assert.True(maze.WasVictorious);
            Assert.IsType<MazeResult>(maze.mGamePlayResult);
        }

        [Fact]
        public void TheMemoryGameMissesAPairAndMatchesOne()
        {
            var memory = Open<MemoryGame>(2);
            CardLayer C(string guid) => (CardLayer)L(guid);
            Press(C("c1"));
            Pump(() => C("c1").IsFrontVisible);
            // c1 and c3 aren't a pair, so c1 isn't marked as a success.
            Press(C("c3"));
            Pump(() => C("c3").IsFrontVisible);
            Assert.False(C("c1").IsInteractSuccessful);
            Pump(() => memory.mInteractedLayers.Count == 0 && !C("c1").mIsFlipping && !C("c3").mIsFlipping && C("c1").IsBackVisible); // flipped back after the delay
            Assert.Equal("0/2", memory.GetScoreText());
            Press(C("c1"));
            Pump(() => C("c1").IsFrontVisible);
            // c1 and c2 are a pair, which raises the score to 1.
            Press(C("c2"));
            Pump(() => memory.mScore == 1);
            Assert.True(C("c1").IsInteractSuccessful && C("c2").IsInteractSuccessful);
            Assert.Equal("1/2", memory.GetScoreText());
        }

        [Fact]
        public void TheWordFinderFindsAWordAlongALine()
        {
            var finder = Open<WordFinder>(3);
            // Select presses the first node, then enters the second with mouse button 0 held, so
            // the enter counts as dragging. It releases the button before the pointer up on the
            // first node ends the selection.
            void Select(int from, int to)
            {
                var e = new PointerEventData(EventSystem.current);
                ExecuteEvents.Execute(finder.mNodes[from].gameObject, e, ExecuteEvents.pointerDownHandler);
                Input.ButtonsHeld.Add(0);
                ExecuteEvents.Execute(finder.mNodes[to].gameObject, e, ExecuteEvents.pointerEnterHandler);
                Input.ButtonsHeld.Remove(0);
                ExecuteEvents.Execute(finder.mNodes[from].gameObject, e, ExecuteEvents.pointerUpHandler);
            }
            Assert.False(L("sun").Active);
            Select(0, 1); // not a word
            Assert.False(finder.mWords[0].mIsFound);
            // Nodes 0 to 2 make the word, which shows the sun layer and wins the only word of the
            // game.
            Select(0, 2);
            Assert.True(finder.mWords[0].mIsFound && L("sun").Active && finder.WasVictorious);
            var result = (WordFinderResult)finder.mGamePlayResult;
            Assert.Equal((1, 1), (result.mNumberOfCorrectAttempts, result.mNumberOfElements));
        }

        [Fact]
        public void WordOrderingRefusesTheWrongOrderAndAcceptsTheRightOne()
        {
            var ordering = Open<WordOrdering>(4);
            // w2 is dropped before w1, which is the wrong order.
            Drag(L("w2"), L("line"));
            Drag(L("w1"), L("line"));
            Assert.Empty(ordering.mLayersInPlace); // wrong order: both go back
            // (-300, -300) is where a refused word goes back to.
            Assert.Equal(new Vector3(-300, -300, 0), L("w1").transform.position);
            Assert.False(ordering.WasVictorious);
            Drag(L("w1"), L("line"));
            Drag(L("w2"), L("line"));
            Assert.True(ordering.WasVictorious);
            var result = (WordOrderingResult)ordering.mGamePlayResult;
            // Four drags make four attempts over the game's two words.
            Assert.Equal((4, 2), (result.mNumberOfAttempts, result.mNumberOfElements));
        }

        [Fact]
        public void DragAndDropRefusesTheWrongPlaceAndAcceptsTheRightOnes()
        {
            Assert.IsType<DragAndDropResult>(DropsOnTheWrongTargetGoBackAndOnTheRightOnesWin(Open<DragAndDrop>(5)));
        }

        [Fact]
        public void DragAndDropWithoutTheCounterEndsOnceEveryItemIsPlaced()
        {
            var game = Open<DragAndDrop>(5);
            // Turning the counter off before any drop checks that placing both items alone ends
            // the game.
            game.mData.usecounter = false;
            Drag(L("s1"), L("t1"));
            Drag(L("s2"), L("t2"));
            Pump(() => game.WasVictorious, 5);
        }

        [Fact]
        public void WordPairingAcceptsTheRightPairsAndCountsThemAsItsOwnResult()
        {
            // Config's prefab list says which game a game id plays; here drag and drop's page plays word pairing.
            Config.Instance.GetGamePrefabs().Find(g => g.id == M.GamePlayResult.Draganddrop).mPrefab = Reader.Go("wordpairing", null, typeof(WordPairing));
            Assert.IsType<WordPairingResult>(DropsOnTheWrongTargetGoBackAndOnTheRightOnesWin(Open<WordPairing>(5)));
        }

        /// <summary>Words s1, s2 dragged first onto the wrong target t2, then onto t1 and t2: refused, then 2/2 and won with one wrong attempt.</summary>
        GamePlayResult DropsOnTheWrongTargetGoBackAndOnTheRightOnesWin(Game game)
        {
            // s1 belongs on t1, so this drop is refused and the score stays 0/2.
            Drag(L("s1"), L("t2"));
            Assert.Equal((new Vector3(-300, -300, 0), "0/2"), (L("s1").transform.position, game.GetScoreText()));
            Drag(L("s1"), L("t1"));
            Drag(L("s2"), L("t2"));
            Assert.Equal("2/2", game.GetScoreText());
            Pump(() => game.WasVictorious);
            // Both games' results share CorrectAndWrongResult, which lets one check serve both.
            // The result is returned so the caller can assert its exact type.
            var result = (CorrectAndWrongResult)game.mGamePlayResult;
            // Traced: s1 onto t2 is the one wrong attempt, and s1 onto t1 and s2 onto t2 are the
            // two correct ones, out of two elements.
            Assert.Equal((2, 1, 2), (result.mNumberOfCorrectAttempts, result.mNumberOfWrongAttempts, result.mNumberOfElements));
            return result;
        }

        [Fact]
        public void LabellingShowsTheLabelOfEachPressedPartAndTheOverlayItsScore()
        {
            var labelling = Open<Labelling>(6);
            App.UI.GameResult window = null;
            Overlay(o =>
            {
                // The result window is built from parts, hidden at first, and given one "good"
                // object that the result should turn on.
                window = o.mWindowResult = Reader.Part<App.UI.GameResult>(o.transform, "result window");
                (window.mAnimator, window.mTextResult) = (window.gameObject.AddComponent<Animator>(), Reader.Part<UnityEngine.UI.Text>(window.transform, "score"));
                window.mObjectsGood.Add(new GameObject("stars"));
                window.gameObject.SetActive(false);
            });
            Assert.False(L("l1").Active);
            Press(L("n1"));
            // A second press on the same part still counts only once, so the score stays 1/2.
            Press(L("n1"));
            Assert.Equal((true, "1/2", false), (L("l1").Active, labelling.GetScoreText(), labelling.WasVictorious));
            // Pressing n2 shows its label and hides l1's, so only one label is visible at a time.
            Press(L("n2"));
            Assert.Equal((true, false, "2/2"), (L("l2").Active, L("l1").Active, labelling.GetScoreText()));
            Assert.True(labelling.WasVictorious);
            Pump(() => window.gameObject.activeSelf); // after the game's end delay
            // The window shows the final score and turns on the good object, and the page is
            // paused behind it.
            Assert.Equal(("2/2", true, true), (window.mTextResult.text, window.mObjectsGood[0].activeSelf, reader.Book.CurrentPage.IsPaused));
        }

        [Fact]
        public void LabellingWithWrongCountsTheWrongPart()
        {
            var labelling = Open<LabellingWithWrong>(7);
            // In this game n2 is the wrong part. The score counts the single right part, 0 of 1.
            Press(L("n2"));
            Assert.Equal(("0/1", false), (labelling.GetScoreText(), labelling.WasVictorious));
            Press(L("n1"));
            Assert.True(labelling.WasVictorious);
            var result = (LabellingWithWrongResult)labelling.mGamePlayResult;
            // One right press, one wrong press, one element.
            Assert.Equal((1, 1, 1), (result.mNumberOfCorrectAttempts, result.mNumberOfWrongAttempts, result.mNumberOfElements));
        }

        [Fact]
        public void TextCompletionRefusesTheWrongGapAndFillsTheRightOnes()
        {
            Assert.IsType<TextCompletionResult>(DropsOnTheWrongTargetGoBackAndOnTheRightOnesWin(Open<TextCompletion>(8)));
        }

        [Fact]
        public void DragAndGroupRefusesTheWrongGroupAndSortsIntoTheRightOnes()
        {
            var group = Open<DragAndGroup>(9);
            // s1 belongs to group 1, so dropping it on g2 is refused.
            Drag(L("s1"), L("g2"));
            Assert.Equal((new Vector3(-300, -300, 0), "0/2"), (L("s1").transform.position, group.GetScoreText()));
            Drag(L("s1"), L("g1"));
            // An accepted item is moved under its group's transform.
            Assert.Equal((group.mGroup1, "1/2"), (L("s1").transform.parent, group.GetScoreText()));
            Drag(L("s2"), L("g2"));
            Assert.Equal((group.mGroup2, "2/2"), (L("s2").transform.parent, group.GetScoreText()));
            Pump(() => group.WasVictorious);
            var result = (DragAndGroupResult)group.mGamePlayResult;
            Assert.Equal((2, 1, 2), (result.mNumberOfCorrectAttempts, result.mNumberOfWrongAttempts, result.mNumberOfElements));
        }

        [Fact]
        public void ListeningCountsAWrongPictureAndARightOne()
        {
            var listening = Open<Listening>(10);
            bool over = false;
            listening.EventGameFinished += () => over = true;
            Assert.Equal((true, false, false), (L("sym1").Active, L("sym2").Active, L("r2").Active));
            Press(L("o2")); // the first sound wants the star
            // The wrong choice shows r2, and the score doesn't rise.
            Assert.Equal((true, "0/2"), (L("r2").Active, listening.GetScoreText()));
            // Waits for the second sound, whose symbol replaces the first.
            Pump(() => listening.mCurrentIndex == 1 && L("sym2").Active);
            Assert.False(L("sym1").Active || L("r2").Active);
            // For the second sound, o2 is the right choice.
            Press(L("o2"));
            Assert.Equal("1/2", listening.GetScoreText());
            Pump(() => over);
            Assert.Equal(new[] { false, true }, listening.mAnswers.Select(a => a.iscorrect));
            // One right answer out of two still wins, rated Average.
            Assert.Equal((true, Calrorio.Game.Rating.Average), (listening.WasVictorious, listening.UserRating));
            var result = (ListeningResult)listening.mGamePlayResult;
            Assert.Equal((1, 1, 2), (result.mNumberOfCorrectAttempts, result.mNumberOfWrongAttempts, result.mNumberOfElements));
        }

        /// <summary>Leaves the page and waits for its game's result to be sent.</summary>
        T LeaveAndAwaitResult<T>(int page) where T : Calrorio.GamePlayResult
        {
            T sent = null;
            // Only a result of type T for this page is taken, since leaving the page can also send
            // other results. The handler is removed in finally, even if the wait fails.
            System.Action<Calrorio.GamePlayResult> on = r => { if (r is T t && t.mPageNumber == page) sent = t; };
            BookStatistics.ResultSent += on;
            try
            {
                reader.Book.ShowNextPage();
                Pump(() => sent != null);
            }
            finally { BookStatistics.ResultSent -= on; }
            return sent;
        }

        [Fact]
        public void ThePhotoAlbumOpensShowsItsPhotosInOrderAndRecordsItsResult()
        {
            var album = Open<PhotoAlbum>(11);
            Assert.False(L("p2").InteractionEnabled); // in order: only the first photo
            // Pressing tg opens the album and shows both photos.
            Press(L("tg"));
            Assert.Equal((true, true, true), (album.mIsEnabled, L("p1").Active, L("p2").Active));
            Press(L("p1"));
            // Pressing p1 hides it, records it as pressed, and makes p2 the next photo that takes
            // presses.
            Assert.Equal((false, 1, true), (L("p1").Active, album.mItemsPressed.Count, L("p2").InteractionEnabled));
            Press(L("p2"));
            Assert.Equal((0, true), (album.mItemsPressed.Count, L("p1").Active)); // all seen: the album fills again
            var result = LeaveAndAwaitResult<PhotoAlbumResult>(11);
            Assert.Equal(("photo_album", "b2"), (result.mGameTypeId, result.mBookId));
        }

        /// <summary>The reader's game overlay with the window or overlay set, loaded for the current page as BookControllerExtended loads a game page.</summary>
        App.UI.GameOverlay Overlay(System.Action<App.UI.GameOverlay> set)
        {
            // The overlay gets its texts and root objects before set fills in the window the test
            // needs. Load then binds the overlay to the playing page.
            var overlay = Reader.Part<App.UI.GameOverlay>(null, "overlay");
            (overlay.mTextInfo, overlay.mTextScore) = (Reader.Part<UnityEngine.UI.Text>(overlay.transform, "info"), Reader.Part<UnityEngine.UI.Text>(overlay.transform, "score"));
            (overlay.mRootScore, overlay.mInteractBlocker, overlay.mInfoClosed, overlay.mInfoOpen) = (new GameObject("score"), new GameObject("blocker"), new GameObject("closed"), new GameObject("open"));
            set(overlay);
            overlay.Load(reader.Book.CurrentPage);
            return overlay;
        }

        [Fact]
        public void TheColouringBookPaintsWithTheChosenColourSavesOnlyWithThePermissionAndRecordsItsResult()
        {
            var colouring = Open<ColoringBook>(12);
            // pic is the only colourable layer on this page.
            Assert.Equal(new[] { "pic" }, colouring.mLayers.Select(l => l.Guid));
            ColoringBookOverlay tools = null;
            Overlay(o =>
            {
                tools = o.mColoringBookOverlay = Reader.Part<ColoringBookOverlay>(o.transform, "colouring tools");
                tools.mColorPrefab = new GameObject("swatch", typeof(ColorSelector));
                var t = Enumerable.Range(0, 5).Select(i => Reader.Part<UnityEngine.UI.Toggle>(tools.transform, "toggle")).ToArray();
                (tools.mToggleFill, tools.mToggleErase, tools.mToggleBrush1, tools.mToggleBrush2, tools.mToggleBrush3) = (t[0], t[1], t[2], t[3], t[4]);
                (tools.mButtonReset, tools.mButtonScreenshot) = (Reader.Part<UnityEngine.UI.Button>(tools.transform, "reset"), Reader.Part<UnityEngine.UI.Button>(tools.transform, "save"));
            });
            var yellow = new Color(1f, 0.8f, 0f, 1f);
            Assert.Equal((yellow, true), (colouring.mCurrentColor, tools.mButtonScreenshot.interactable)); // the book's one colour is chosen
            var pic = (ImageLayer)L("pic");
            // The mouse goes down and stays held over the picture, which starts the painting.
            Input.mousePosition = pic.transform.position;
            Input.ButtonsDown.Add(0);
            Input.ButtonsHeld.Add(0);
            Pump(() => colouring.IsInteracting());
            // At (2, 2) the painted texture has turned yellow, while TextureClone still holds the
            // white original.
            Assert.Equal((yellow, Color.white), (pic.Texture.GetPixel(2, 2), pic.TextureClone.GetPixel(2, 2)));
            Input.ButtonsHeld.Clear();
            // Releasing the button ends the painting.
            Input.ButtonsUp.Add(0);
            Pump(() => !colouring.IsInteracting());

            // The saved painting is expected under the app's persistent data path.
            string gallery = System.IO.Path.Combine(Application.persistentDataPath, "Gallery", "My Paintings");
            tools.OnTakeScreenshotClicked(); // a device without the permission: nothing is saved
            // Pumps until the frame count is a multiple of 10, up to ten frames, giving a refused
            // save time to show up before the folder check.
            Pump(() => UnityEngine.Time.frameCount % 10 == 0);
            Assert.False(System.IO.Directory.Exists(gallery));
            // Granted only for the second save, and set back to Denied in finally.
            NativeGallery.DevicePermission = NativeGallery.Permission.Granted;
            try
            {
                tools.OnTakeScreenshotClicked();
                // Exactly one Painting_*.jpg has been written.
                Pump(() => System.IO.Directory.Exists(gallery) && System.IO.Directory.GetFiles(gallery, "Painting_*.jpg").Length == 1);
            }
            finally { NativeGallery.DevicePermission = NativeGallery.Permission.Denied; }
            var result = LeaveAndAwaitResult<ColoringBookResult>(12);
            // The colouring book's result carries its type id, the book, and status true.
            Assert.Equal(("coloring_book", "b2", true), (result.mGameTypeId, result.mBookId, result.mStatus));
        }

        [Fact]
        public void FlashCardsSendTheRecordingAndTheOverlayShowsTheAnswer()
        {
            var cards = Open<FlashCards>(13);
            Pump(() => cards.mIsConnected); // the connection check reached the stand-in
            App.UI.FlashCardInfo window = null;
            Overlay(o =>
            {
                window = o.mWindowFlashCard = Reader.Part<App.UI.FlashCardInfo>(o.transform, "flash card window");
                window.mTextFailedReason = Reader.Part<UnityEngine.UI.Text>(window.transform, "reason");
                (window.mRootWorking, window.mRootResult, window.mRootFailed) = (new GameObject("working"), new GameObject("result"), new GameObject("failed"));
            });
            // Both locals are set by EventSpeechAnalyzed. Record clears analysed before each
            // attempt, so each wait sees only that attempt's answer.
            FlashCards.SpeachaceResponse shown = null;
            bool analysed = false;
            cards.EventSpeechAnalyzed += r => { shown = r; analysed = true; };
            Press(L("c1"));
            Pump(() => ((CardLayer)L("c1")).IsFrontVisible && L("v1").Active && L("v1").InteractionEnabled);
            Assert.True(cards.mTappedCardLeft);
            var e = new PointerEventData(EventSystem.current) { position = L("v1").transform.position };
            void Record()
            {
                analysed = false;
                // The pointer down on v1 starts recording the first card.
                ExecuteEvents.Execute(L("v1").gameObject, e, ExecuteEvents.pointerDownHandler);
                Assert.Equal(FlashCards.VoiceStatus.RecordingCard1, cards.mVoiceStatus);
                int until = UnityEngine.Time.frameCount + 30;
                Pump(() => UnityEngine.Time.frameCount >= until); // half a second of silence
                ExecuteEvents.Execute(L("v1").gameObject, e, ExecuteEvents.pointerUpHandler);
                // After the pointer up, the window shows its working state while the recording is
                // scored.
                Assert.True(window.mRootWorking.activeSelf);
                Pump(() => analysed);
                Assert.Equal(FlashCards.VoiceStatus.Idle, cards.mVoiceStatus);
            }
            Record(); // the stand-in refuses the placeholder key until the test lets it score
            Assert.Equal(("error", "error_key_invalid"), (shown.status, shown.short_message));
            // The refused request shows the failure root with the NoResponse text.
            Assert.Equal((true, App.UI.FlashCardInfo.errorStrings[App.UI.FlashCardInfo.ErrorType.NoResponse]), (window.mRootFailed.activeSelf, window.mTextFailedReason.text));
            StandInServer.SpeechScoringAccepts = true;
            Record();
            // mRecordedAudio is private, so it is read through reflection.
            var wav = (System.IO.MemoryStream)typeof(FlashCards).GetField("mRecordedAudio", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(cards);
            Assert.True(wav.Length > 44); // a WAV header and samples were sent, not an empty file
            Assert.Same(cards.mResponse, shown);
            Assert.Equal(("success", "star", 0), (shown.status, shown.text_score.text, shown.text_score.quality_score)); // silence scores 0
            Assert.Equal(new[] { ("star", 0) }, shown.text_score.word_score_list.Select(w => (w.word, w.quality_score)));
            // A score of 0 counts as a failure: the working root is hidden and the failure root
            // shows the NoSpeech text.
            Assert.Equal((true, false, App.UI.FlashCardInfo.errorStrings[App.UI.FlashCardInfo.ErrorType.NoSpeech]), (window.mRootFailed.activeSelf, window.mRootWorking.activeSelf, window.mTextFailedReason.text));
        }

        [Fact]
        public void FlashCardsWithoutTheSecondSoundButtonCountBothCards()
        {
            var cards = Open<FlashCards>(13);
            // With the second sound button removed, tapping both cards alone is expected to win
            // the game.
            cards.mButton2 = null;
            Press(L("c1"));
            Pump(() => cards.mTappedCardLeft);
            Press(L("c2"));
            Pump(() => cards.mTappedCardRight, 5);
            Assert.True(cards.WasVictorious);
        }
    }
}
