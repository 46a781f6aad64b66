/*
 * Stands in for the TBkndOutlCode storage without reading anything. A RecordSize of 0 makes
 * RecordCollection return an empty collection before opening any stream, and CanRead rejects every
 * span regardless. UniqueId is always -1, and CompareTo always returns 0.
 */
using System;
using System.IO;

namespace MPPDataLayer
{
    /// <summary>
    /// TBkndOutlCode table record
    /// </summary>
    public class OutlineStub : IRecord, IComparable
    {
        internal OutlineStub()
        {

        } // ctor

        public void ReadFrom(Stream fixedData)
        {
        }

        public void ReadFlags(Stream entryData)
        {
        }

        public void SetFieldData(int fieldType, byte[] fieldValue)
        {
        }

        public bool CanRead(int spanLength)
        {
            return false;
        }

        #region IComparable Members

        public int RecordSize
        {
            get { return 0; }
        }

        public bool HasPayload
        {
            get { return true; }
        }

        public int UniqueId
        {
            get { return -1; }
        }

        public int CompareTo(object obj)
        {
            return 0;
        }

        #endregion
    }
}
