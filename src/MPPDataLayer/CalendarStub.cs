/*
 * Stands in for the TBkndCal storage without holding data. Its zero RecordSize makes
 * RecordCollection stop before opening any stream, which leaves the collection empty. CanRead
 * returning false would reject every span anyway. UniqueId is fixed at -1, and every comparison
 * reports equality.
 */
using System;
using System.IO;

namespace MPPDataLayer
{
    /// <summary>
    /// TBkndCal - Project Calendars Table
    /// </summary>
    public class CalendarStub : IRecord, IComparable
    {

        internal CalendarStub()
        {
        } // ctor

        public void ReadFrom(Stream fixedData)
        {

        } // func ReadFrom

        public void ReadFlags(Stream entryData)
        {
        } // func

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
