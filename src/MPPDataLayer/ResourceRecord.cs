/*
 * Decodes one resource entry. ReadFrom fills the fixed fields from a 196-byte span of FixedData,
 * and SetFieldData later fills Label and Description from variable fields. Because HasPayload is
 * true, RecordCollection runs ReadVarData for this table and routes each field to the record whose
 * IRecord id, here ResourceId, equals the field's id. Records in a collection are then ordered by
 * SortKey rather than by that id.
 */
using System;
using System.IO;

namespace MPPDataLayer
{
    public class ResourceRecord : IRecord, IComparable
    {

        internal ResourceRecord()
        {
        } // ctor

        /// <summary>
        /// Reads strictly in layout order from the current stream position. Every reserved block
        /// and reservedValue is read only so that the fields after it land at the right offsets.
        /// </summary>
        public void ReadFrom(Stream fixedData)
        {
            BinaryReader reader;
            reader = new BinaryReader(fixedData);
            //FIXED DATA
            resourceId = reader.ReadInt32();
            sortKey = reader.ReadInt32();
            flags = reader.ReadInt16();
            mode = reader.ReadInt16();
            level = reader.ReadInt16();

            reservedBytes = reader.ReadBytes(6);
            // Each date is built from two consecutive 16-bit values, passed to MppDateHelper in
            // the order they are read.
            createdDate = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
            modifiedDate = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
            length = reader.ReadDouble();
            reservedValue = reader.ReadDouble();
            width = reader.ReadDouble();
            depth = reader.ReadDouble();
            pitch = reader.ReadDouble();
            rise = reader.ReadDouble();
            run = reader.ReadDouble();
            span = reader.ReadDouble();
            ratio = reader.ReadDouble();
            offset = reader.ReadDouble();
            reservedBlock = reader.ReadBytes(16);
            angle = reader.ReadDouble();
            rotation = reader.ReadDouble();
            scale = reader.ReadDouble();
            skew = reader.ReadDouble();
            opacity = reader.ReadDouble();
            brightness = reader.ReadDouble();
            contrast = reader.ReadDouble();
            gamma = reader.ReadDouble();
        }

        public void ReadFlags(Stream entryData)
        {
        }

        /// <summary>
        /// Type 0x01 decodes to Label and 0x02 to Description; other types are ignored. A later
        /// field of the same type overwrites an earlier one, since fields arrive in file order.
        /// </summary>
        public void SetFieldData(int fieldType, byte[] fieldValue)
        {
            switch (fieldType)
            {
                case 0x01:
                    {
                        label = MppStringHelper.DecodeUnicode(fieldValue);
                        break;
                    }
                case 0x02:
                    {
                        description = MppStringHelper.DecodeUnicode(fieldValue);
                        break;
                    }
                default:
                    break;
            }
        } // func SetFieldData

        public bool CanRead(int spanLength)
        {
            // Layout total: 4+4+2+2+2+6+8+8 = 36 bytes, then 10 doubles (80), 16 reserved and 8
            // doubles (64), giving 196.
            return spanLength >= 196;

        } // func

        #region IComparable Members

        public int RecordSize
        {
            // Each FixedMeta entry for this table is 37 bytes: 8 for size and offset, and 29
            // handed to ReadFlags, which reads none of them.
            get { return 37; }
        }

        public bool HasPayload
        {
            get { return true; }
        }

        public int ResourceId
        {
            get { return resourceId; }
        }

        /// <summary>
        /// Keys both the variable-field merge and the collection's indexer on ResourceId.
        /// </summary>
        int IRecord.UniqueId
        {
            get { return ResourceId; }
        }

        /// <summary>
        /// Orders by SortKey, ascending. A non-ResourceRecord argument throws ArgumentException,
        /// though a collection only holds records of one type.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ResourceRecord)
            {
                return SortKey.CompareTo(((ResourceRecord)obj).SortKey);
            }
            throw new System.ArgumentException("object is not a TBkndRsc");
        }

        /// <summary>
        /// Starts as an empty string, so a resource without a type 0x01 field reads as empty rather
        /// than null. Callers may also overwrite it.
        /// </summary>
        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public int SortKey
        {
            get { return sortKey; }
        }

        public short Flags
        {
            get { return flags; }
        }

        public short Mode
        {
            get { return mode; }
        }

        public short Level
        {
            get { return level; }
        }

        public DateTime CreatedDate
        {
            get { return createdDate; }
        }

        public DateTime ModifiedDate
        {
            get { return modifiedDate; }
        }

        public double Length
        {
            get { return length; }
        }

        public double Width
        {
            get { return width; }
        }

        public double Depth
        {
            get { return depth; }
        }

        public double Pitch
        {
            get { return pitch; }
        }

        public double Rise
        {
            get { return rise; }
        }

        public double Run
        {
            get { return run; }
        }

        public double Span
        {
            get { return span; }
        }

        public double Ratio
        {
            get { return ratio; }
        }

        public double Offset
        {
            get { return offset; }
        }

        public double Angle
        {
            get { return angle; }
        }

        public double Rotation
        {
            get { return rotation; }
        }

        public double Scale
        {
            get { return scale; }
        }

        public double Skew
        {
            get { return skew; }
        }

        public double Opacity
        {
            get { return opacity; }
        }

        public double Brightness
        {
            get { return brightness; }
        }

        public double Contrast
        {
            get { return contrast; }
        }

        public double Gamma
        {
            get { return gamma; }
        }

        #endregion

        /// <summary>
        /// These fields follow ReadFrom's read order, except label and description, which come from
        /// variable data.
        /// </summary>
        private int resourceId;
        private int sortKey;
        private short flags;
        private short mode;
        private string label = "";
        private string description = "";
        private short level;
        private byte[] reservedBytes;
        private DateTime createdDate;
        private DateTime modifiedDate;
        private double length;
        /// <summary>
        /// Read from the stream between length and width, but no property returns it.
        /// </summary>
        private double reservedValue;
        private double width;
        private double depth;
        private double pitch;
        private double rise;
        private double run;
        private double span;
        private double ratio;
        private double offset;
        private byte[] reservedBlock;
        private double angle;
        private double rotation;
        private double scale;
        private double skew;
        private double opacity;
        private double brightness;
        private double contrast;
        private double gamma;
    }
}
