using System;
using System.IO;

namespace MPPDataLayer
{
    /// <summary>
    /// TBkndOutlCode table record
    /// </summary>
    public class OutlineStub : IRecord, IComparable
    {
        /// <summary>
        /// Outline code placeholder: reads no bytes and holds no fields.
        /// </summary>
        internal OutlineStub()
        {

        } // ctor

        public void ReadFrom(Stream fixedMetaProperties)
        {
        }

        public void WriteTo(Stream fixed2MetaProperties)
        {
        }

        public void SetFieldData(int fieldType, byte[] fieldValue)
        {
        }

        public bool CanReadVersion(int fileVersion)
        {
            // Always false, so no outline code records are ever added to a collection.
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

        /// <summary>
        /// Always 0, so sorted order among these records is undefined.
        /// </summary>
        public int CompareTo(object obj)
        {
            return 0;
        }

        #endregion
    }
}
