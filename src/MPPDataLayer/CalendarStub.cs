using System;
using System.IO;

namespace MPPDataLayer
{
    /// <summary>
    /// TBkndCal - Project Calendars Table
    /// </summary>
    public class CalendarStub : IRecord, IComparable
    {

        /// <summary>
        /// Calendar table placeholder: reads no bytes and keeps no fields.
        /// </summary>
        internal CalendarStub()
        {
        } // ctor

        public void ReadFrom(Stream fixedMetaProperties)
        {

        } // func ReadFrom

        public void WriteTo(Stream fixed2MetaProperties)
        {
        } // func

        public void SetFieldData(int fieldType, byte[] fieldValue)
        {
        }

        public bool CanReadVersion(int fileVersion)
        {
            // Always false, so the collection never creates or stores a calendar record from a
            // span.
            return false;
        }

        #region IComparable Members

        public int Id
        {
            get { return 0; }
        }

        public bool IsEnd
        {
            get { return true; }
        }

        public int Index
        {
            get { return -1; }
        }

        int IRecord.RecordSize
        {
            get { return Id; }
        }

        bool IRecord.HasPayload
        {
            get { return IsEnd; }
        }

        int IRecord.UniqueId
        {
            get { return Index; }
        }

        public int CompareTo(object obj)
        {
            return 0;
        }

        #endregion
    }

}
