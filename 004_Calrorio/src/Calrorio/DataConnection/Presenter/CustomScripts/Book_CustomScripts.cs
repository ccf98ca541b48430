/*
 * Handles book actions in the UI: going back from a book's details, toggling a child's per-book
 * favourite and read-later flags, opening external learning links, and showing or deleting a
 * downloaded book file. BookDetailsBack gives the navigator its accepted screens, the name
 * "Library" and a comparer that treats two screens as the same when their BookDetails bookId
 * values match. The toggle methods find the book in the current language, then load or create the
 * active child's BookUserData record and save it with one flag flipped. BookFileItem is filled by
 * SetFile, shows a title and size, and raises OnFileDeleted after deleting its file.
 */
using System.Collections.Generic;
using Calrorio.DataConnection.Model;
using System;
using System.IO;
using Calrorio.App.UI;
using Calrorio.DataConnection.LocalDb;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter.CustomScripts {
    using Book = Calrorio.DataConnection.Model.Book; // a bare Book here would be the reader (Calrorio.Book)
    public class BookDetailsBack : MonoBehaviour {
        /// <summary>
        /// Screen names that the back button is allowed to return to, as passed to the navigator.
        /// </summary>
        private static List<string> acceptedScreens = new List<string>()
        {
                "Library",
                "BookDetails",
                "Dashboard",
                "Search"
            };

        public void OnBackButtonClick() {
            // The arguments are the accepted screen names, the screen name "Library", and a
            // comparer for two screens.
            PresenterNavigator._OpenBackScreen(acceptedScreens, "Library", (screen1, screen2) => {
                // Check if any of the screens or queryParams are null
                if (screen1 == null || screen2 == null ||
                    screen1.queryParams == null || screen2.queryParams == null) {
                    return false;
                }
                // Two screens are equal only when both have a non-null BookDetails bookId and the
                // ids match as strings. For example, "b7" and "b7" give true, while "b7" and null
                // give false.
                var bookId1 = screen1.queryParams.GetParam("BookDetails", "bookId");
                var bookId2 = screen2.queryParams.GetParam("BookDetails", "bookId");
                // If either of the bookId is null, return false
                if (bookId1 == null || bookId2 == null) {
                    return false;
                }
                Debug.Log("OPENBACKSCREEN: A: " + (string)screen1.queryParams.GetParam("BookDetails", "bookId") + " B: " + (string)screen2.queryParams.GetParam("BookDetails", "bookId"));
                return string.Equals((string)screen1.queryParams.GetParam("BookDetails", "bookId"), (string)screen2.queryParams.GetParam("BookDetails", "bookId"));
            });
        }
    }

    public class BookDetails : MonoBehaviour, IMobileRefreshEvent {
        public ScrollRect infoScrollRect;

        void OnEnable() {
        }

        /// <summary>
        /// Rebuilds the content layout and flushes the canvas before scrolling, so the content size
        /// is current when the position is set. A value of 1 is the top in Unity's normalized
        /// scroll range, and the second flush applies the new position.
        /// </summary>
        public void OnMobileRefresh() {
            if (infoScrollRect != null) {
                // Force canvas update
                LayoutRebuilder.ForceRebuildLayoutImmediate(infoScrollRect.content);
                Canvas.ForceUpdateCanvases();
                infoScrollRect.verticalNormalizedPosition = 1;
                infoScrollRect.verticalScrollbar.value = 1;
                Canvas.ForceUpdateCanvases();
            }
        }

        /// <summary>
        /// Opens the link only when it parses as an absolute http or https URI. Empty strings,
        /// relative paths and other schemes such as mailto are ignored.
        /// </summary>
        public void OpenLearningMaterialLink(StringPresenter linkPresenter) {
            if (linkPresenter == null) {
                return;
            }
            string link = linkPresenter.GetPropertyValue<string>();
            if (link == null || link == "") {
                return;
            }
            Uri uriResult;
            if (!Uri.TryCreate(link, UriKind.Absolute, out uriResult) || !(uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps)) {
                return;
            }
            Application.OpenURL(link);
            Debug.Log("Opened link: " + link);
        }

        /// <summary>
        /// Acts only when the book is found in the current language and the active user is a Child;
        /// for any other user nothing is saved.
        /// </summary>
        public void SwapFavourite(StringPresenter bookIdPresenter) {
            if (bookIdPresenter == null) {
                return;
            }
            string bookId = bookIdPresenter.GetPropertyValue<string>();
            if (bookId == null || bookId == "") {
                return;
            }

            Book book = DatabaseTables.bookTable.GetById(bookId, TranslationManager.GetLang());
            if (book == null) {
                return;
            }

            User user = DatabaseTables.userProvider.GetActiveUser();
            if (user is Child child) {
                // The record must match both the book id and the child id, so each child has its
                // own flags for each book.
                BookUserData data = DatabaseTables.bookUserDataTable.SelectItem<int>(
                     d => (d.bookId == book.id && d.userId == child.id));
                // When no record exists, a new one is built for this book and user; otherwise the
                // method changes and saves the record's Copy(). The nullable flag then toggles:
                // unset becomes true, and true and false swap.
                if (data == null) {
                    // Save new data
                    data = new BookUserData();
                    data.bookId = book.id;
                    data.userId = user.id;
                }
                else {
                    data = data.Copy();
                }
                // Swap state
                data.favourite = data.favourite == null ? true : !data.favourite;
                // Saved with the current language, the same one used to look up the book.
                DatabaseTables.bookUserDataTable.Save(data, TranslationManager.GetLang());
            }
        }

        /// <summary>
        /// Follows the same steps as SwapFavourite, but toggles the readLater flag.
        /// </summary>
        public void SwapReadLater(StringPresenter bookIdPresenter) {
            if (bookIdPresenter == null) {
                return;
            }
            string bookId = bookIdPresenter.GetPropertyValue<string>();
            if (bookId == null || bookId == "") {
                return;
            }

            Book book = DatabaseTables.bookTable.GetById(bookId, TranslationManager.GetLang());
            if (book == null) {
                return;
            }

            User user = DatabaseTables.userProvider.GetActiveUser();
            if (user is Child child) {
                BookUserData data = DatabaseTables.bookUserDataTable.SelectItem<int>(
                     d => (d.bookId == book.id && d.userId == child.id));
                if (data == null) {
                    // Save new data
                    data = new BookUserData();
                    data.bookId = book.id;
                    data.userId = user.id;
                }
                else {
                    data = data.Copy();
                }
                // Swap state
                data.readLater = data.readLater == null ? true : !data.readLater;
                DatabaseTables.bookUserDataTable.Save(data, TranslationManager.GetLang());
            }
        }
    }

    public class BookFileItem : MonoBehaviour {
        private BookFileHandle bkrFile;
        public Text bookTitle;
        public Text fileSize;

        /// <summary>
        /// Must run before Delete, which uses the handle stored here.
        /// </summary>
        public void SetFile(BookFileHandle bkrFile) {
            this.bkrFile = bkrFile;

            Book book = DatabaseTables.bookTable.GetById(bkrFile.bookId);
            // A file counts as current only when its book still exists and its name equals
            // BkrHandler.BkrFileName for that book's id and bkrVersion. Otherwise the title reads
            // "obsolete book id: " followed by the file's book id.
            bool bookIsValidbkr = book != null && bkrFile.fileName == BkrHandler.BkrFileName(book.id, book.bkrVersion);

            if (this.bookTitle != null) {
                this.bookTitle.text = bookIsValidbkr ? book.title : "obsolete book id: " + bkrFile.bookId;
            }

            // Converts bytes to megabytes by dividing by 1048576 (1024 × 1024). For example,
            // 2,831,155 bytes is about 2.7, which Mathf.Round shows as "3 mb".
            float mb = ((float)bkrFile.size) / 1048576;
            if (this.fileSize != null) {
                this.fileSize.text = Mathf.Round(mb) + " mb";
            }
        }

        public void Delete() {
            // Deletes the file by its stored fileName and then notifies listeners; if File.Delete
            // throws, the event is not raised.
            File.Delete(this.bkrFile.fileName);
            OnFileDeleted?.Invoke();
        }

        /// <summary>
        /// Raised only from Delete, after the file has been removed.
        /// </summary>
        public event Action OnFileDeleted;
    }
}
