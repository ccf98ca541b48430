/*
 * Keeps library records in memory as a set and saves them to a JSON file under
 * Application.persistentDataPath. Initialize loads that file, or writes an empty one when it is
 * missing. InsertData adds records, and SaveAll writes the whole set back under a lock. OnChanged
 * fires after load, clear and insert, but not after a save. Instance is a public static field that
 * this class never assigns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Calrorio
{
    internal class JsonDatabase
    {
        public delegate void ChangedEvent();
        public event ChangedEvent OnChanged;

        public static JsonDatabase Instance;

        /// <summary>
        /// Membership uses LibaryDatabaseRecord's Equals and GetHashCode, so two records with the
        /// same book name count as one.
        /// </summary>
        private HashSet<LibaryDatabaseRecord> mRecords = new HashSet<LibaryDatabaseRecord>();

        private static readonly string mFileName = "/libary.json";
        private static readonly System.Object mLockKey = new System.Object();

        public static bool IsChanged = false;

        public void Initialize()
        {
            string path = Application.persistentDataPath + mFileName;

            if (System.IO.File.Exists(path))
            {
                using (StreamReader streamReader = File.OpenText(path))
                {
                    try
                    {
                        string json = streamReader.ReadToEnd();

                        // An ArgumentException from parsing leaves an empty set, while any other
                        // exception is only logged and the previous records are kept.
                        SavableDatabase database = JsonUtility.FromJson<SavableDatabase>(json);

                        mRecords = new HashSet<LibaryDatabaseRecord>();

                        foreach (LibaryDatabaseRecord record in database.mRecords)
                        {
                            mRecords.Add(record);
                        }
                    }

                    catch (System.ArgumentException)
                    {
                        mRecords = new HashSet<LibaryDatabaseRecord>();
                    }
                    catch(System.Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                   
                }
            }
            else
            {
                mRecords = new HashSet<LibaryDatabaseRecord>();

                SavableDatabase database = new SavableDatabase();

                string json = JsonUtility.ToJson(database);

                // A missing file is replaced by an empty database, so the next Initialize finds
                // one to read.
                File.WriteAllText(path, json);
            }

            // Raised on every path, including after a caught exception.
            OnChanged?.Invoke();
        }

        internal void Clear()
        {
            mRecords.Clear();
            OnChanged?.Invoke();
        }

        public void SaveAll()
        {
            // The lock only keeps SaveAll calls from overlapping each other; the other methods do
            // not take it.
            lock (mLockKey)
            {
                string path = Application.persistentDataPath + mFileName;

                SavableDatabase database = new SavableDatabase();
                database.mRecords = mRecords.ToArray();

                string json = JsonUtility.ToJson(database);

                File.WriteAllText(path, json);

                IsChanged = false;

                Log.Instance.AddEntry("Data was Saved", "");
            }
        }

        public LibaryDatabaseRecord InsertData(LibaryDatabaseRecord lLibaryDatabaseRecord)
        {
            if (!mRecords.Contains(lLibaryDatabaseRecord))
            {
                mRecords.Add(lLibaryDatabaseRecord);
                OnChanged?.Invoke();
                return lLibaryDatabaseRecord;
            }

            // When an equal record is already stored, the stored one is returned with its own
            // flags, the argument is discarded and no event fires.
            return mRecords.First(value => value.Equals(lLibaryDatabaseRecord));
        }

        public IEnumerable<LibaryDatabaseRecord> GetLibaryItems()
        {
            return mRecords;
        }

        [Serializable]
        public class SavableDatabase
        {
            public LibaryDatabaseRecord[] mRecords;
        }
    }
}
