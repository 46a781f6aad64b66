using System.IO;

namespace MPPDataLayer
{
    /// <summary>
    /// One record of a table storage, as RecordCollection reads it.
    /// </summary>
    public interface IRecord
    {
        void ReadFrom(Stream fixedData);

        void ReadFlags(Stream entryData);

        void SetFieldData(int fieldType, byte[] fieldValue);

        bool CanRead(int spanLength);

        /// <summary>
        /// Bytes of one FixedMeta entry; 0 when the table is not read.
        /// </summary>
        int RecordSize { get; }

        /// <summary>
        /// True when the table has VarMeta and Var2Data fields.
        /// </summary>
        bool HasPayload { get; }

        /// <summary>
        /// Matched with the ids in VarMeta and by the collection's indexer.
        /// </summary>
        int UniqueId { get; }
    }
}
