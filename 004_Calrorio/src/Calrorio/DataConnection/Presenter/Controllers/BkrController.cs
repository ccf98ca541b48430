using System;
using System.IO;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter.Controllers
{
    /// <summary>
    /// The book details' download and play: Download fetches the book's .bkr through BkrHandler
    /// (BkrEndpoint) into persistentDataPath/books/, reporting progress; Play unpacks it with 002's
    /// TellarioCompresser into BkrHandler.BkrFolderName, shows the reader and has Book.Instance
    /// load it. The book is the one bookIdPresenter shows, or bookId when there is no presenter.
    /// </summary>
    public class BkrController : MonoBehaviour
    {
        public StringPresenter bookIdPresenter;
        public string bookId;
        /// <summary>The reader's root (the scene's Book and its controls), shown by Play.</summary>
        public GameObject reader;

        public event Action<float> EventProgress;
        public event Action<string> EventDownloaded;
        public event Action<string, ErrorCode> EventError;

        public float Progress { get; private set; }

        public string BookId { get { return bookIdPresenter != null ? bookIdPresenter.GetPropertyValue<string>() : bookId; } }

        /// <summary>The book's bkr version from the catalogue; "" for a book the table lacks.</summary>
        public string Version
        {
            get { return DatabaseTables.bookTable?.GetById(BookId)?.bkrVersion ?? ""; }
        }

        public void Download()
        {
            string id = BookId;
            if (string.IsNullOrEmpty(id) || BkrHandler.IsDownloading(id))
                return;
            Progress = 0;
            BkrHandler.DownloadAndSubscribe(id, Version,
                p => { Progress = p; EventProgress?.Invoke(p); },
                file => EventDownloaded?.Invoke(file),
                (message, code) => EventError?.Invoke(message, code));
        }

        /// <summary>
        /// A book not yet downloaded is downloaded first; a book already unpacked is not unpacked
        /// again.
        /// </summary>
        public void Play()
        {
            string id = BookId;
            if (string.IsNullOrEmpty(id))
                return;
            string version = Version;
            if (!BkrHandler.HasDownloaded(id, version))
            {
                Action<string> play = null;
                play = file => { EventDownloaded -= play; Play(); };
                EventDownloaded += play;
                Download();
                return;
            }
            string folder = BkrHandler.BkrFolderName(id, version);
            if (!File.Exists(Path.Combine(folder, "book.xml")))
                TellarioCompresser.DecompressToDirectory(BkrHandler.BkrFileName(id, version), folder, null, null);
            if (reader != null)
                reader.SetActive(true);
            Calrorio.Book.Instance.Load(folder, id);
        }
    }
}
