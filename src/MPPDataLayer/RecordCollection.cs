/*
 * Loads every record of one named storage into a sorted list. LoadRecords gets a template record
 * from RecordFactory, reads the FixedMeta index of offsets and sizes, and reads one record per
 * accepted span of FixedData. For payload types, it then merges in the variable fields that
 * ReadVarData groups by id from VarMeta and Var2Data. The list is finally sorted with the records'
 * own CompareTo and exposed through enumeration, Count and lookup by UniqueId.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Storage;

namespace MPPDataLayer
{
    public class RecordCollection : IEnumerable
    {
        /// <summary>
        /// Position and byte count of one record inside the FixedData stream, already clamped to
        /// the stream's end.
        /// </summary>
        class RecordSpan
        {
            private int spanOffset;
            private int spanLength;

            public RecordSpan(int offset, int size)
            {
                spanOffset = offset;
                spanLength = size;
            }
            public int Offset
            {
                get { return spanOffset; }
            }
            public int Length
            {
                get { return spanLength; }
            }

        }

        /// <summary>
        /// One variable field: its type code and its raw bytes from Var2Data, passed unchanged to
        /// SetFieldData.
        /// </summary>
        class FieldEntry
        {
            private int fieldType;

            public FieldEntry(int type, byte[] data)
            {
                fieldType = type;
                fieldData = data;
            }
            public int FieldType
            {
                get { return fieldType; }
            }
            public byte[] FieldData
            {
                get { return fieldData; }
            }

            private byte[] fieldData;

        }

        private string storageName;
        private ArrayList records;

        public RecordCollection(DataStorage storage)
        {
            records = new ArrayList();
            LoadRecords(storage);
        }

        private void LoadRecords(DataStorage storage)
        {
            storageName = storage.Name;
            IRecord r = RecordFactory.CreateRecord(storage.Name);
            // A null record means the storage name is not one RecordFactory knows; in that case or
            // with a zero r.RecordSize, the collection stays empty.
            if ((r == null) || (r.RecordSize == 0))
            {
                return;
            }
            Stream st1 = storage.OpenStream("FixedMeta");
            Stream st2 = storage.OpenStream("FixedData");
            BinaryReader reader = new BinaryReader(st1, Encoding.ASCII);
            // The FixedMeta header is four ints; only the third, the entry count, is used.
            reader.ReadInt32();
            reader.ReadInt32();
            int itemsCount = reader.ReadInt32();
            reader.ReadInt32();
            ArrayList fixedOffsets = new ArrayList();
            ArrayList fixedData = new ArrayList();
            int maxOffsetSize = (int)st2.Length;
            for (int index = 0; index < itemsCount; index++)
            {
                int size = reader.ReadInt32();
                int offset = reader.ReadInt32();
                // Each entry holds size and offset (8 bytes) plus r.RecordSize - 8 further bytes,
                // so every entry is r.RecordSize bytes long; they are read before a span is
                // skipped, so the next entry starts in step.
                byte[] entryData = reader.ReadBytes(r.RecordSize - 8);
                // An offset past the stream's end drops the entry, but its bytes were already
                // consumed, so later entries still line up. An offset equal to the stream length
                // is kept and yields a zero-length span.
                if ((offset < 0) || (offset > maxOffsetSize))
                {
                    continue;
                }
                // Oversized or negative sizes are cut to what remains. For example, a 1000-byte
                // stream with offset 900 and size 200 gives a span of 100.
                int available = maxOffsetSize - offset;
                if ((size < 0) || (size > available))
                {
                    size = available;
                }
                fixedOffsets.Add(new RecordSpan(offset, size));
                fixedData.Add(entryData);
            }

            // Index into fixedData, kept in step with fixedOffsets by advancing even for spans
            // that CanRead rejects.
            int dataIndex = 0;
            foreach (RecordSpan span in fixedOffsets)
            {
                // The span length decides whether the record has enough bytes to be read.
                if (r.CanRead(span.Length))
                {
                    // A fresh record per span; the first instance serves only as a template for
                    // r.RecordSize and r.HasPayload.
                    r = RecordFactory.CreateRecord(storage.Name);
                    st2.Seek(span.Offset, SeekOrigin.Begin);
                    r.ReadFrom(st2);
                    r.ReadFlags(new MemoryStream((byte[])fixedData[dataIndex]));
                    records.Add(r);
                }
                dataIndex++;
            }
            st1.Close();
            st2.Close();

            // r is either the template or the last record made, both built from the same storage
            // name, so its HasPayload speaks for the whole collection.
            if (r.HasPayload)
            {
                Hashtable varData = ReadVarData(storage);
                foreach (IRecord record in records)
                {
                    // A record whose id has no entry in varData has no variable fields stored.
                    foreach (FieldEntry entry in (ArrayList)varData[record.UniqueId] ?? new ArrayList())
                    {
                        record.SetFieldData(entry.FieldType, entry.FieldData);
                    }
                }
            }
            records.Sort();
        }

        private Hashtable ReadVarData(DataStorage storage)
        {
            const string VarMeta = "VarMeta";
            Stream st1 = storage.OpenStream(VarMeta);
            Stream st2 = storage.OpenStream("Var2Data");

            BinaryReader reader = new BinaryReader(st1, Encoding.ASCII);
            BinaryReader dataReader = new BinaryReader(st2, Encoding.ASCII);
            // The VarMeta header is six ints. The third is the entry count, and the sixth is a
            // capacity hint for the Hashtable, capped at one slot per 8 bytes of VarMeta.
            reader.ReadInt32();
            reader.ReadInt32();
            int itemsCount = reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            int hashSize = reader.ReadInt32();
            int maxItems = (int)Math.Min(st1.Length / 8, int.MaxValue);
            if ((hashSize < 0) || (hashSize > maxItems))
            {
                hashSize = maxItems;
            }
            long dataLength = st2.Length;
            int index = 0;
            Hashtable hashtable = new Hashtable(hashSize);
            while (index < itemsCount)
            {
                // Each 8-byte entry holds a 16-bit id, one skipped byte, the field type byte and a
                // 32-bit offset into Var2Data.
                int uniqueId = reader.ReadInt16();
                reader.ReadByte();
                int fieldType = reader.ReadByte();
                int offset = reader.ReadInt32();
                // At the offset, Var2Data holds a 4-byte length followed by the bytes; entries
                // whose length prefix would run past the end are skipped. For example, with 100
                // bytes of data, offset 90 and a stated length of 20, only 6 bytes remain, so 6
                // are read.
                if ((offset >= 0) && ((long)offset + 4 <= dataLength))
                {
                    st2.Seek(offset, SeekOrigin.Begin);
                    int length = dataReader.ReadInt32();
                    long available = dataLength - offset - 4;
                    if ((length < 0) || (length > available))
                    {
                        length = (int)Math.Min(available, int.MaxValue);
                    }
                    byte[] s = dataReader.ReadBytes(length);
                    // The id is boxed as an int, matching the int key that LoadRecords looks up.
                    // Entries for one id keep their file order.
                    ArrayList list = (ArrayList)hashtable[uniqueId];
                    if (list == null)
                    {
                        list = new ArrayList();
                        hashtable[uniqueId] = list;
                    }
                    list.Add(new FieldEntry(fieldType, s));
                }
                index++;
            }
            st1.Close();
            st2.Close();
            return hashtable;
        }

        public IEnumerator GetEnumerator()
        {
            return records.GetEnumerator();
        }

        /// <summary>
        /// Scans linearly and returns the first record with that UniqueId, or null when none
        /// matches.
        /// </summary>
        public IRecord this[int uniqueID]
        {
            get
            {
                foreach (IRecord record in records)
                {
                    if (record.UniqueId == uniqueID)
                        return record;
                }
                return null;
            }
        }

        public int Count
        {
            get { return records.Count; }
        }

        public string StorageName
        {
            get { return storageName; }
        }

    }
}
