/*
 * Decodes one fixed-layout assignment entry from a binary stream into read-only fields.
 * RecordCollection creates these through RecordFactory for the TBkndAssn storage. ReadFrom
 * consumes 142 bytes in a set order, and CanRead checks that length against the span before any
 * read. RecordSize tells the collection how long each FixedMeta entry is. The type has no variable
 * payload, so ReadFlags and SetFieldData take nothing into the record.
 */
using System;
using System.Xml;
using System.IO;

namespace MPPDataLayer
{
    /// <summary>
    /// Assignment
    /// </summary>
    public class AssignmentRecord : IRecord, IComparable
    {

        internal AssignmentRecord()
        {
        } // ctor

        /// <summary>
        /// Reads strictly in sequence from the stream's current position, which RecordCollection
        /// first sets to the span offset. Reordering any read shifts every later field. The
        /// reserved byte blocks are read only to keep the position aligned with the layout.
        /// </summary>
        public void ReadFrom(Stream fixedData)
        {
            BinaryReader fixedMetaReader;
            fixedMetaReader = new BinaryReader(fixedData);
            //FIXED DATA
            uniqueId = fixedMetaReader.ReadInt32();
            taskId = fixedMetaReader.ReadInt32();
            resourceId = fixedMetaReader.ReadInt32();
            startDate = MppDateHelper.ToDateTime(fixedMetaReader.ReadInt16(), fixedMetaReader.ReadInt16());/* start date+time */
            endDate = MppDateHelper.ToDateTime(fixedMetaReader.ReadInt16(), fixedMetaReader.ReadInt16());/* end date+time */
            reservedBytes1 = fixedMetaReader.ReadBytes(34);
            weight = fixedMetaReader.ReadDouble();
            factor = fixedMetaReader.ReadDouble();
            scale = fixedMetaReader.ReadDouble();
            reservedBytes2 = fixedMetaReader.ReadBytes(8);
            quantity = fixedMetaReader.ReadDouble();
            reservedBytes3 = fixedMetaReader.ReadBytes(8);
            tolerance = fixedMetaReader.ReadDouble();
            limit = fixedMetaReader.ReadDouble();
            reservedBytes4 = fixedMetaReader.ReadBytes(24);
        }

        public void ReadFlags(Stream entryData)
        {
        } // func

        public void SetFieldData(int fieldType, byte[] fieldValue)
        {
        }

        public bool CanRead(int spanLength)
        {
            // 142 is the total ReadFrom takes: three ints (12), two date pairs (8), 34 reserved,
            // three doubles (24), 8 reserved, one double (8), 8 reserved, two doubles (16) and 24
            // reserved.
            return spanLength >= 142;
        }

        #region IComparable Members

        public int RecordSize
        {
            // Each FixedMeta entry for this table is 34 bytes: 8 for size and offset, and the
            // other 26 are passed to ReadFlags.
            get { return 34; }
        }

        public bool HasPayload
        {
            get { return false; }
        }

        public int Ordinal
        {
            get { return uniqueId; }
        }

        /// <summary>
        /// Every comparison reports equality, so sorting the collection does not order assignments
        /// by any field.
        /// </summary>
        public int CompareTo(object obj)
        {
            return 0;
        }

        public int UniqueId
        {
            get { return uniqueId; }
        }

        public int TaskId
        {
            get { return taskId; }
        }

        public int ResourceId
        {
            get { return resourceId; }
        }

        public DateTime StartDate
        {
            get { return startDate; }
        }

        public DateTime EndDate
        {
            get { return endDate; }
        }

        public double Weight
        {
            get { return weight; }
        }

        public double Factor
        {
            get { return factor; }
        }

        public double Scale
        {
            get { return scale; }
        }

        public double Quantity
        {
            get { return quantity; }
        }

        public double Tolerance
        {
            get { return tolerance; }
        }

        public double Limit
        {
            get { return limit; }
        }

        #endregion

        private int uniqueId;
        private int taskId;
        private int resourceId;
        private DateTime startDate;
        private DateTime endDate;
        private byte[] reservedBytes1;
        private double weight;
        private double factor;
        private double scale;
        private byte[] reservedBytes2;
        private double quantity;
        private byte[] reservedBytes3;
        private double tolerance;
        private double limit;
        private byte[] reservedBytes4;
    }

}
