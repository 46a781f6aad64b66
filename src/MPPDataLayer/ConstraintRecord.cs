/*
 * Decodes one 20-byte constraint entry from the TBkndCons fixed data into read-only fields, with
 * ReadFrom and CanRead agreeing on that length. The collection's indexer looks records up by the
 * IRecord id, which here is OwnerId. Sorting instead goes through CompareTo by ConstraintId.
 * HasPayload is false, so no variable data is ever merged in.
 */
using System;
using System.IO;
using Storage;

namespace MPPDataLayer
{
    /// <summary>
    /// TBkndCons table record
    /// </summary>
    public class ConstraintRecord : IRecord, IComparable
    {

        internal ConstraintRecord()
        {
        } // ctor

        /// <summary>
        /// Reads three ints (12 bytes), two shorts (4) and one int (4), in that order. The stream
        /// must already be positioned at the record start.
        /// </summary>
        public void ReadFrom(Stream fixedData)
        {
            BinaryReader fixedMetaReader;
            fixedMetaReader = new BinaryReader(fixedData);
            //FIXED DATA
            ownerId = fixedMetaReader.ReadInt32();
            constraintId = fixedMetaReader.ReadInt32();
            secondaryId = fixedMetaReader.ReadInt32();
            kind = fixedMetaReader.ReadInt16();
            subKind = fixedMetaReader.ReadInt16();
            extraValue = fixedMetaReader.ReadInt32();
        }

        public void ReadFlags(Stream entryData)
        {
        } // func

        public void SetFieldData(int fieldType, byte[] fieldValue)
        {
        }

        /// <summary>
        /// True when the span holds the 20 bytes that ReadFrom reads.
        /// </summary>
        public bool CanRead(int spanLength)
        {
            return spanLength >= 20;
        }

        #region IComparable Members

        public int RecordSize
        {
            // FixedMeta entries for this table are 10 bytes: 8 for size and offset, and 2 more
            // that are handed to ReadFlags.
            get { return 10; }
        }

        public bool HasPayload
        {
            get { return false; }
        }

        public int OwnerId
        {
            get { return ownerId; }
        }

        int IRecord.UniqueId
        {
            get { return OwnerId; }
        }

        public int CompareTo(object obj)
        {
            // Orders by ConstraintId, ascending. A non-ConstraintRecord argument throws, but one
            // collection only holds records built from a single storage name.
            if (obj is ConstraintRecord)
            {
                return ConstraintId.CompareTo(((ConstraintRecord)obj).ConstraintId);
            }
            throw new System.ArgumentException("object is not a TBkndCons");
        }

        public int ConstraintId
        {
            get { return constraintId; }
        }

        public int SecondaryId
        {
            get { return secondaryId; }
        }

        public short Kind
        {
            get { return kind; }
        }

        public short SubKind
        {
            get { return subKind; }
        }

        public int ExtraValue
        {
            get { return extraValue; }
        }

        #endregion

        private int ownerId;
        private int constraintId;
        private int secondaryId;
        private short kind;
        private short subKind;
        private int extraValue;



    }
}
