using System;
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;

namespace Calrorio.DataConnection.LocalDb
{
    /// <summary>
    /// What every local table shares: its state, and saving its data to a file and loading it
    /// back through FileLoaderProvider. The file is named by the item type, the table name and
    /// additionalName, so tables that share a name stay apart.
    /// </summary>
    public abstract class DatabaseTableBase<T> : IDatabaseTable
    {
        /// <summary>
        /// The saved part of a table; subclasses add their elements and copy them in CopyData.
        /// </summary>
        [Serializable]
        public class SavableDatabaseBase
        {
            public DateTime mUpdateTime = DateTime.MinValue;

            public virtual void CopyData(string json)
            {
                mUpdateTime = JsonConvert.DeserializeObject<SavableDatabaseBase>(json, settings).mUpdateTime;
            }
        }

        /// <summary>
        /// Type names are written only where a property asks for them (the user table's elements).
        /// </summary>
        protected static readonly JsonSerializerSettings settings = new JsonSerializerSettings();

        public readonly DatabaseState mState = new DatabaseState();
        protected readonly string name;
        public string additionalName = "";

        public event DatabaseStateChange OnLocalDataAvailable;
        public event DatabaseStateChange OnRemoteDataAvailable;
        public event DatabaseError OnErrorOccured;

        protected abstract SavableDatabaseBase mDatabase { get; }

        protected DatabaseTableBase(string name)
        {
            this.name = name;
            // New remote data is in once the state moves from a request to UpToDate.
            mState.UpdatedEvent += (newValue, oldValue) =>
            {
                if (newValue == DatabaseState.State.UpToDate && (oldValue == DatabaseState.State.UpdateRequested
                    || oldValue == DatabaseState.State.WaitingForDependency || oldValue == DatabaseState.State.DataNotSet))
                    OnRemoteDataAvailable?.Invoke();
            };
        }

        string FileName => typeof(T).Name + name + additionalName + ".json";

        public void LoadFromDisk()
        {
            string json = FileLoaderProvider.FileLoader.GetData(FileName);
            if (string.IsNullOrEmpty(json))
            {
                NoDataLoaded();
                return;
            }
            try
            {
                mDatabase.CopyData(json);
            }
            catch (Exception e)
            {
                DatabaseMessageHandler.LogWarning(FileName + " : " + e.Message);
                NoDataLoaded();
                return;
            }
            DatabaseLoaded();
        }

        public void SaveToDisk()
        {
            DatabaseSaving();
            FileLoaderProvider.FileLoader.SaveData(FileName, JsonConvert.SerializeObject(mDatabase, settings));
        }

        protected virtual void DatabaseLoaded()
        {
            mState.LocalDataLoaded(mDatabase.mUpdateTime);
            OnLocalDataAvailable?.Invoke();
        }

        protected virtual void NoDataLoaded()
        {
            mState.NoDataLoaded();
        }

        protected virtual void DatabaseSaving()
        {
            mDatabase.mUpdateTime = mState.LatestUpdate;
        }

        /// <summary>
        /// The endpoints' error callback (ErrorMessage): the state learns of the failure, listeners
        /// hear it, then the table's own handling.
        /// </summary>
        protected void OnErrorRecived(string message, ErrorCode errorCode)
        {
            mState.OnErrorRecived();
            OnErrorOccured?.Invoke(message, errorCode);
            OnErrorRecived(errorCode);
        }

        protected abstract void OnErrorRecived(ErrorCode errorCode);
    }

    /// <summary>
    /// Text files relative to Application.persistentDataPath; a missing file reads as no data.
    /// </summary>
    public class LocalFileLoader : IFileLoader
    {
        public string GetData(string lPath)
        {
            string path = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, lPath);
            return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : null;
        }

        public void SaveData(string lPath, string lFullString)
        {
            System.IO.File.WriteAllText(System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, lPath), lFullString);
        }
    }

    /// <summary>
    /// The badges table: its items, and the streak badges the statistics read.
    /// </summary>
    public interface IBadgeProvider : IDataProvider<Badge>, IStreakBadgeProvider
    {
    }
}
