/*
 * Drives the app's book reader end to end against the server started by ServerTest. Each test logs
 * Mia in by access token, waits for book b1 to appear in the local book table, and builds a
 * Reader: its Bkr handler downloads and unpacks the book, and its Book plays the pages. Open
 * starts playback and pumps frames until a page plays, so the page-turn, reward and resume tests
 * all take that one path. BookSettings flags and Scenes.MoreScreens are static, shared state that
 * the constructor sets and Dispose clears. Two tests call TellarioCompresser directly on archives
 * built under DataPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.Start;
using Calrorio.Tests.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStub;
using Xunit;

namespace Calrorio.Tests
{
    /// <summary>J23–J26: download, read and resume the server's book b1 as the child Mia, in the app's reader; a finished book opens its rewards.</summary>
    public class ReaderTests : ServerTest
    {
        /// <summary>
        /// A new Reader is built for each test, so handlers added to its events in one test do not
        /// reach the next.
        /// </summary>
        readonly Reader reader;

        public ReaderTests()
        {
            // The login's answer is not asserted; the test only goes on once b1 is in the book
            // table.
            Answer<LoginState>(cb => Users.LoginWithAccessToken(cb, "CLASS-MIA"));
            Pump(() => DatabaseTables.bookTable.GetById("b1") != null);
            // Library.Screens is hooked in so that the BookRewards screen checked by
            // Library.Active is built with the scenes.
            Scenes.MoreScreens = Library.Screens;
            reader = new Reader(extended: true);
            // These settings are static, so each test starts from turn-page on and resume off,
            // whatever the previous test left.
            BookSettings.TurnPage = true;
            BookSettings.ResumeReading = false;
        }

        /// <summary>
        /// MoreScreens is cleared before base.Dispose restarts the process, so later scenes are not
        /// built with this hook unless a test sets it again.
        /// </summary>
        public override void Dispose() { Scenes.MoreScreens = null; base.Dispose(); }

        /// <summary>
        /// expectedPage is the page playback must begin on: 0, unless resume reading brings back
        /// the last visited page.
        /// </summary>
        Page Open(int expectedPage = 0)
        {
            bool downloaded = false;
            // A handler is added on every call; when Open runs several times on the same Bkr, the
            // earlier handlers stay attached but only set their own local flags.
            reader.Bkr.EventDownloaded += f => downloaded = true;
            reader.Bkr.Play();
            // The first wait ends on the download event, or at once if a page already plays
            // because the book was unpacked by an earlier Open; the second wait then needs
            // playback in both cases.
            Pump(() => downloaded || reader.Book.CurrentPage?.IsPlaying == true);
            Pump(() => reader.Book.CurrentPage?.IsPlaying == true);
            Assert.Equal(expectedPage, reader.Book.mPageIndex);
            return reader.Book.CurrentPage;
        }

        [Fact]
        public void DownloadReportsProgressAndSavesTheBkr()
        {
            var progress = new List<float>();
            string saved = null;
            // Every reported value is kept, and the last one must be 1f for a complete download.
            reader.Bkr.EventProgress += progress.Add;
            reader.Bkr.EventDownloaded += f => saved = f;
            reader.Bkr.Download();
            Pump(() => saved != null);
            // The file is saved under the name BkrHandler builds from the book id b1 and "1".
            Assert.Equal(BkrHandler.BkrFileName("b1", "1"), saved);
            Assert.True(new FileInfo(saved).Length > 0);
            Assert.Equal(1f, progress.Last());
        }

        [Fact]
        public void PlayUnpacksAndReadsPageOneWithNarrationHighlightAndAButton()
        {
            Page page = Open();
            // Open downloads and unpacks the book, so book.xml must sit in the folder
            // BkrFolderName gives.
            Assert.True(File.Exists(Path.Combine(BkrHandler.BkrFolderName("b1", "1"), "book.xml")));
            Assert.Equal(3, reader.Book.GetPageCount());
            Assert.Equal(new[] { typeof(ImageLayer), typeof(TextLayer), typeof(ButtonLayer) }, page.GetLayers().Select(l => l.GetType()));
            Assert.True(page.IsNarrationPlaying());
            // One strip entry per page, three in all.
            Assert.Equal(3, reader.Controls.mPageListItemRoot.childCount); // the page strip of the first book opened

            var text = (TextLayer)page.GetLayers()[1];
            Assert.Equal("The owl is awake.", text.TextComponent.text); // a text in the older plain form
            var starts = new List<int>();
            // Records each new highlight start while narration runs, in order of first appearance,
            // and stops once the page has played past 1.6 seconds.
            Pump(() => { if (!starts.Contains(text.mHighlightStart)) starts.Add(text.mHighlightStart); return page.Time > 1.6f; });
            // These are the word offsets in "The owl is awake.": "The" at 0, "owl" at 4, "is" at
            // 8, "awake." at 11.
            Assert.Equal(new[] { 0, 4, 8, 11 }, starts);

            var button = page.GetLayers()[2];
            var click = new PointerEventData(EventSystem.current) { position = button.transform.position };
            // A pointer down and then up at the same position make the click the button layer
            // reacts to; layer 0 is the image.
            ExecuteEvents.Execute(button.gameObject, click, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(button.gameObject, click, ExecuteEvents.pointerUpHandler);
            Assert.True(page.GetLayers()[0].Active == false, "the click hides the picture");
        }

        [Fact]
        public void PageTurnsAtItsEndOnlyWhenTurnPageIsOn()
        {
            BookSettings.TurnPage = false;
            Page page = Open();
            // With TurnPage off, the page stops playing, and 30 more frames show that it does not
            // turn.
            Pump(() => !page.IsPlaying);
            Host.RunFrames(30);
            Assert.Equal(0, reader.Book.mPageIndex);

            BookSettings.TurnPage = true;
            // The turn to page 1 is manual; the wait on page 2 shows that, with TurnPage back on,
            // page 1's end turns on its own.
            reader.Book.ShowNextPage();
            Pump(() => reader.Book.mPageIndex == 1 && reader.Book.CurrentPage.IsPlaying);
            Pump(() => reader.Book.mPageIndex == 2);
        }

        [Fact]
        public void AFinishedReadingSendsOneSessionOpensTheRewardsAndTheNextOpenResumes()
        {
            // Baseline read time, with a missing child or missing statistics counted as 0.
            float before = (Users.GetActiveUser() as Child)?.statistics?.totalReadTime ?? 0;
            int sessions = 0;
            // ReadingDataSent is static, so this counts every session sent while the test runs.
            BookStatistics.ReadingDataSent += data => sessions++;
            bool ended = false;
            reader.Book.EventBookEnded += finished => ended = finished;
            Open();
            Pump(() => ended, 60);
            Assert.True(Library.Active("BookRewards"));
            Assert.Equal("Animal friend", Library.Data("BookRewards").GetPropertyValue<string>("badgeTitle"));
            Pump(() => ((Users.GetActiveUser() as Child)?.statistics?.totalReadTime ?? 0) > before);
            // Frames are counted from seconds, for example a delay of 2 s at a 0.1 s step gives (2
            // + 1) / 0.1 = 30 frames.
            Host.RunFrames((int)((reader.Book.mRewardScreenDelay + 1) / Host.FrameStep)); // the last page plays on past the reward delay
            reader.Book.BookEnd(false); // and back
            // Finishing the book and then leaving it add up to exactly one session.
            Assert.Equal(1, sessions);

            BookSettings.TurnPage = false;
            Open();
            // With TurnPage off, the jump to page 1 is what makes 1 the last page visited before
            // leaving.
            reader.Book.JumpToPage(1);
            Pump(() => reader.Book.CurrentPage.IsPlaying && reader.Book.mPageIndex == 1);
            reader.Book.BookEnd(false);
            // Leaving before the end still saves the page reached, and the count below shows it
            // sends a second session.
            Pump(() => DatabaseTables.bookUserDataTable.GetAciveUserDataByBookId("b1")?.lastPageVisited == 1);
            Assert.Equal(2, sessions);
            BookSettings.ResumeReading = true;
            // With ResumeReading on, the next Open must begin on the saved page 1.
            Open(expectedPage: 1);
        }

        [Fact]
        public void ReadOnAnUnknownBookDoesNothing()
        {
            // With no book id, Play must load nothing, even after two frames.
            reader.Bkr.bookId = null;
            reader.Bkr.Play();
            Host.RunFrames(2);
            Assert.False(reader.Book.mDataLoaded);
        }

        [Fact]
        public void UnpackerRefusesAnEscapingPath()
        {
            // Resolved against dir (DataPath/books/bad), "../../escaped.txt" points at
            // DataPath/escaped.txt, the file the last assert looks for.
            string bkr = Path.Combine(DataPath, "bad.bkr"), dir = Path.Combine(DataPath, "books", "bad");
            Directory.CreateDirectory(DataPath);
            using (var gz = new GZipStream(File.Create(bkr), CompressionMode.Compress))
                foreach (var name in new[] { "../../escaped.txt", "book.xml" })
                {
                    // The archive is built entry by entry: a 4-byte name length in characters, the
                    // name in UTF-16, a 4-byte data length, then the data, all gzipped.
                    gz.Write(BitConverter.GetBytes(name.Length));
                    gz.Write(Encoding.Unicode.GetBytes(name));
                    gz.Write(BitConverter.GetBytes(2));
                    gz.Write(new byte[] { 1, 2 });
                }
            TellarioCompresser.DecompressToDirectory(bkr, dir, null, null);
            // The later good entry is still written, so refusing the escaping entry does not end
            // the unpacking.
            Assert.True(File.Exists(Path.Combine(dir, "book.xml")));
            Assert.False(File.Exists(Path.Combine(DataPath, "escaped.txt")));
        }

        [Fact]
        public void UnpackerKeepsEveryEntryWhenTheArchiveArrivesInShortReads()
        {
            string src = Path.Combine(DataPath, "src"), bkr = Path.Combine(DataPath, "short.bkr"), dir = Path.Combine(DataPath, "books", "short");
            Directory.CreateDirectory(Path.Combine(src, "img"));
            File.WriteAllText(Path.Combine(src, "book.xml"), "<book/>");
            // The bytes run 0 to 255 over and over, as (byte)i wraps, so a misplaced chunk would
            // change the content.
            File.WriteAllBytes(Path.Combine(src, "img", "p1.png"), Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray());
            TellarioCompresser.CompressDirectory(src, bkr, null, null);
            using (var gz = new GZipStream(new OneByteAtATime(File.ReadAllBytes(bkr)), CompressionMode.Decompress))
                while (TellarioCompresser.DecompressFile(dir, gz, null)) { }
            Assert.Equal("<book/>", File.ReadAllText(Path.Combine(dir, "book.xml")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(src, "img", "p1.png")), File.ReadAllBytes(Path.Combine(dir, "img", "p1.png")));
        }

        /// <summary>A stream that hands out one byte a read, as a slow source may.</summary>
        class OneByteAtATime(byte[] data) : MemoryStream(data)
        {
            /// <summary>
            /// Both Read overloads are capped, since the GZipStream may read through either one.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));
            public override int Read(Span<byte> buffer) => base.Read(buffer[..Math.Min(buffer.Length, 1)]);
        }

        [Fact]
        public void CardsAndButtonsWithMoreImagesThanTheyShowFinishLoading()
        {
            Page page = Open();
            foreach (var (type, guid) in new[] { ((int)Layer.LayerType.Card, "card"), ((int)Layer.LayerType.Button, "button") })
            {
                var data = new Xml.Layer { guid = guid, type = type };
                // Four resources of the same name are more than a card or button shows, and
                // loading must still finish.
                data.resources.AddRange(new[] { "img", "img", "img", "img" });
                var layer = page.CreateLayer(data);
                Pump(() => layer.IsLoaded, 2);
            }
        }
    }
}
