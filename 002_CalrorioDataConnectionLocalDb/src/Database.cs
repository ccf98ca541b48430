/*
 * Declares the contracts of the local data layer. It defines a file record, a loader that reads
 * and writes one whole string per path, callbacks for errors and state changes, and interfaces for
 * tables that load from and save to disk. Those tables refresh from a remote source, report a
 * TableState to a callback, and hand out items by id, by language, or by a filter with ordering.
 * The book user data and config tables extend the generic provider with per-user saving and
 * sending, active-user lookups and typed reads by key. Only IDataProvider carries code, in its
 * forwarding default methods.
 */
using System;

namespace Calrorio.DataConnection.LocalDb
{
    public struct BookFileHandle
    {
        public string bookId;
        public float size;
        public string fileName;
    }

    /// <summary>
    /// GetData returns the full stored string for a path and SaveData writes a full string back, so
    /// callers serialise and parse whole contents at once.
    /// </summary>
    public interface IFileLoader
    {
        string GetData(string lPath);
        void SaveData(string lPath, string lFullString);
    }


    public delegate void DatabaseError(string errorMessage, Model.ErrorCode errorCode);

    public delegate void DatabaseStateChange();

    /// <summary>
    /// Deleted is pinned to 0, so an unset or default DeleteState value reads as Deleted.
    /// </summary>
    public enum DeleteState
    {
        Deleted = 0,
        Error
    }

    #region Local

    #region Interfaces

    /// <summary>
    /// GetNotSent returns items still held locally; StatisticProvider folds these unsent reading
    /// sessions into the stored statistics each time it computes them.
    /// </summary>
    public interface IDataSender<T>
    {
        void SendData(T data);
        void SendData(T data, bool requireSend);
        T[] GetNotSent();
    }

    internal interface IDatabaseManagable
    {
        void ForceRefresh();
        DatabaseState GetState();
    }

    public interface IDatabaseRemote
    {
        void RefreshTable(Action<TableState> callback, bool forced);
        void RefreshTable(Action<TableState> callback);
    }

    internal interface IDatabaseTable
    {
        void LoadFromDisk();
        void SaveToDisk();
        event DatabaseStateChange OnLocalDataAvailable;
        event DatabaseStateChange OnRemoteDataAvailable;
        event DatabaseError OnErrorOccured;
    }

    #endregion

    public interface IDataProviderGet<T> : IDatabaseRemote
    {
        T[] GetAll();
        T GetById(string id);
        
        T[] GetAll(Translations.Lang language);
        T GetById(string id, Translations.Lang language);
    }

    public interface IDataProviderSimple<T> : IDatabaseRemote
    {
        T[] GetItems();
        DatabaseState GetState();
    }

    public interface IDataProvider<T> : IDataProviderGet<T>, IDatabaseRemote
    {
        DatabaseState GetState();
        T SelectItem<TKey>(Func<T, bool> predictate, Func<T, TKey> orderPredictate , Translations.Lang language);
        T SelectItem<TKey>(Func<T, bool> predictate, Func<T, TKey> orderPredictate);
        T[] SelectItems<TKey>(Func<T, bool> predictate, Func<T, TKey> orderPredictate , Translations.Lang language);
        T[] SelectItems<TKey>(Func<T, bool> predictate, Func<T, TKey> orderPredictate);
        // The shorter forms the app calls: no ordering, or the ordering and language by name.
        T SelectItem<TKey>(Func<T, bool> predictate) => SelectItem<TKey>(predictate, null);
        /// <summary>
        /// These defaults forward to the language overloads with default(Lang) even when no
        /// language is given, so the implementation decides what that default value means; a null
        /// sortBy passes through as a null ordering.
        /// </summary>
        T SelectItem(Func<T, bool> predictate, Func<T, object> sortBy = null, Translations.Lang lang = default) => SelectItem<object>(predictate, sortBy, lang);
        T[] SelectItems(Func<T, bool> predictate, Func<T, object> sortBy = null, Translations.Lang lang = default) => SelectItems<object>(predictate, sortBy, lang);
        void UsedOnlyForAOTCodeGeneration();
    }

    public interface IAppSettingsDatabase
    {
        BookFileHandle[] BkrFiles();

        bool AutoNarration { get; set; }

        bool TextHighlighting { get; set; }
        
        bool TextHighlightingOriginalValue { get; set; }
        
        bool ResumeReading { get; set; }

        bool TurnPage { get; set; }
        
        bool TurnPageOriginalValue { get; set; }
        
        bool WifiDownloadOnly {get; set;}
        
        bool UiSounds {get; set;} 
    }


    public interface IBookUserDataTable : IDataProvider<Model.BookUserData> , IDataProviderGet<Model.BookUserData>, IDatabaseRemote
    {
        void Save(Model.BookUserData savableItem, Translations.Lang language);
        
        void SendIfNeeded();
        Model.BookUserData[] GetAllActiveUserData();
        
        Model.BookUserData[] GetAllActiveUserData(Translations.Lang language);
        Model.BookUserData GetAciveUserDataByBookId(string bookId);
        Model.BookUserData[] SelectActiveUserItems(Func<Model.BookUserData, bool> predictate,
            Func<Model.BookUserData, int> orderPredictate);
        Model.BookUserData[] SelectActiveUserItems(Func<Model.BookUserData, bool> predictate,
            Func<Model.BookUserData, int> orderPredictate, Translations.Lang language);
    }

    /// <summary>
    /// StatisticProvider reads the key "streak_bonus_steps" through GetStringArray as entries of
    /// the form "day:tokens".
    /// </summary>
    public interface IConfigDataProvider : IDataProvider<Model.ConfigData>, IDataProviderGet<Model.ConfigData>,
        IDatabaseRemote
    {
        string GetString(string key);
        int GetInt(string key);
        string[] GetStringArray(string key);
        int[] GetIntArray(string key);
    }

    #endregion
}
