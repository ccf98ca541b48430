/*
 * Holds one book's library entry: its name, file location and status flags, serialisable for
 * JsonDatabase's file. Identity is the book name alone, which lets the database's set treat
 * records for the same book as one.
 */
using System;

namespace Calrorio
{
    [Serializable]
    public class LibaryDatabaseRecord
    {
        public string mBookName;
        public bool mIsFavourite;
        public bool mIsAssigned;
        public bool mIsRecomended;
        public bool mIsReadLater;
        public bool mIsAvailableOffline;
        public string mFileLocation;
        public bool mIsCompleted;
        public bool mIsInProgress;

        public LibaryDatabaseRecord(string aBookName)
        {
            this.mBookName = aBookName;
        }

        public override int GetHashCode()
        {
            // Hashing and equality both depend only on mBookName; renaming a record while it is in
            // a hash set leaves it in the wrong bucket.
            return mBookName.GetHashCode();
        }

        public override bool Equals(System.Object aObjektum)
        {
            if (aObjektum is LibaryDatabaseRecord lRecord)
            {
                // Compares book names, so only records with the same name count as equal.
                return string.Equals(lRecord.mBookName, mBookName);
            }
            return false;
        }
    }
}
