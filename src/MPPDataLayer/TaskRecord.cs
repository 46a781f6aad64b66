/*
 * Builds one task record from binary input: ReadFrom decodes a fixed block field by field,
 * SetFieldData fills the name and notes from separately supplied variable-length blocks, and
 * ReadFlags sets a null marker from a single header byte. The getters expose the decoded values,
 * and IComparable lets records be sorted by their UniqueID. All state lives in private fields that
 * only these reads fill; only Name and Notes can be changed afterward.
 */
using System;
using System.IO;

namespace MPPDataLayer
{
/// <summary>
/// Instances can only be created inside this assembly because the constructor is internal, so
/// callers outside it get records from the reading code.
/// </summary>
public class TaskRecord : IRecord, IComparable
	// tsGhid - Task Record - TBkndTask.
	{
		// External fields.
		int l_ID;
		int l_UniqueID;
		string l_Name = "";
		string l_Notes = "";
		DateTime l_Start;
		DateTime l_Finish;
		DateTime l_EarlyStart;
		DateTime l_EarlyFinish;
		int l_Duration;
		int l_Milestone;
		int l_OutlineNumber;
		byte[] l_OutlineCode;
		short l_OutlineLevel;
		byte[] l_ResourceGroup;
		int l_HyperlinkResourceId;
		short l_PercentWorkComplete; 
		int l_Count;
		int l_Offset;
		int l_Length;
		short l_Mode;
		short l_Flag;
		byte[] l_psetRawUnused;
		DateTime l_BaselineStart;
		DateTime l_BaselineFinish;
		DateTime l_ActualStart;
		DateTime l_ActualFinish;
		DateTime l_StampTime;
		DateTime l_LateFinish;
		DateTime l_LateStart;
		DateTime l_ConstraintDate;
		short l_ConstraintType;
		short l_Stop;
		short l_Resume;
		short l_ResumeValid;
		byte[] l_psetRawUnused23A;
		DateTime l_Deadline;
		byte[] l_psetRawUnused23C;
		DateTime l_Hyperlink;
		DateTime l_HyperlinkAddress2;
		byte[] l_psetRawUnused23E;
		int l_RelationLists;
		DateTime l_CreateDate;
		double l_ActualCost;
		double l_ActualOverTimeCost;
		double l_ActualWork;
		double l_ACWP;
		double l_RegularWork;
		double l_RemainingCost;
		double l_RemainingOvertimeCost;
		double l_RemainingOvertimeWork;
		double l_RemainingWork;
		double l_EstimatedWork;
		double l_ACTUALOVERTIMEWORK;
		// Internal fields.
		bool l_IsNull = false;

		// Constructor.
		internal TaskRecord()
		{
		}

		// Read data from an MS Project file.
		public void ReadFrom(Stream istrm)
		{
			// Disposing this reader would also close istrm, so it is left undisposed and the
			// stream stays at the byte just after this record.
			BinaryReader reader = new BinaryReader(istrm);
			// Each read advances the stream, so the order below is the record layout: adding,
			// removing or reordering a line shifts every later field.
			l_ID = reader.ReadInt32();
			l_UniqueID = reader.ReadInt32();
			// Each date is built from two consecutive Int16 values, four bytes in all, passed to
			// MppDateHelper.ToDateTime in stream order.
			l_Start = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_Finish = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_EarlyStart = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_EarlyFinish = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_Duration = reader.ReadInt32();
			l_Milestone = reader.ReadInt32();
			l_OutlineNumber = reader.ReadInt32();
			// ReadBytes returns a shorter array instead of throwing when the stream ends early,
			// while the ReadInt16, ReadInt32 and ReadDouble calls throw EndOfStreamException.
			l_OutlineCode = reader.ReadBytes(4);
			l_OutlineLevel = reader.ReadInt16();
			l_ResourceGroup = reader.ReadBytes(18);
			l_HyperlinkResourceId = reader.ReadInt32();
			l_PercentWorkComplete = reader.ReadInt16();
			l_Count = reader.ReadInt32();
			l_Offset = reader.ReadInt32();
			l_Length = reader.ReadInt32();
			l_Mode = reader.ReadInt16();
			l_Flag = reader.ReadInt16();
			// The raw byte blocks here and below are kept only to step over their bytes and keep
			// later offsets aligned.
			l_psetRawUnused = reader.ReadBytes(6);
			l_BaselineStart = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_BaselineFinish = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_ActualStart = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_ActualFinish = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_StampTime = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_LateFinish = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_LateStart = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_ConstraintDate = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_ConstraintType = reader.ReadInt16();
			l_Stop = reader.ReadInt16();
			l_Resume = reader.ReadInt16();
			l_ResumeValid = reader.ReadInt16();
			l_psetRawUnused23A = reader.ReadBytes(2);
			l_Deadline = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_psetRawUnused23C = reader.ReadBytes(14);
			l_Hyperlink = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_HyperlinkAddress2 = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			l_psetRawUnused23E = reader.ReadBytes(4);
			l_RelationLists = reader.ReadInt32();
			l_CreateDate = MppDateHelper.ToDateTime(reader.ReadInt16(), reader.ReadInt16());
			// The eleven doubles take 88 bytes and end the block: 8 + 16 + 12 + 4 + 2 + 18 + 4 + 2
			// + 12 + 4 + 6 + 32 + 8 + 2 + 4 + 14 + 8 + 4 + 4 + 4 + 88 = 256 bytes consumed in
			// total.
			l_ActualCost = reader.ReadDouble();
			l_ActualOverTimeCost = reader.ReadDouble();
			l_ActualWork = reader.ReadDouble();
			l_ACWP = reader.ReadDouble();
			l_RegularWork = reader.ReadDouble();
			l_RemainingCost = reader.ReadDouble();
			l_RemainingOvertimeCost = reader.ReadDouble();
			l_RemainingOvertimeWork = reader.ReadDouble();
			l_RemainingWork = reader.ReadDouble();
			l_EstimatedWork = reader.ReadDouble();
			l_ACTUALOVERTIMEWORK = reader.ReadDouble();
			}

		public void ReadFlags(Stream istrm)
		{
			// ReadByte returns -1 at end of stream, and -1 has every bit set, so an exhausted
			// stream also marks the record null.
			int varDataType = istrm.ReadByte();
			// Only the 0x20 bit is tested; the flag is set but never cleared, so a later call with
			// the bit clear leaves an earlier true in place.
			if ((varDataType & 0x20) != 0)
				l_IsNull = true;
		}

		// Determine value of a String field from a VarData block.
		public void SetFieldData(int fieldType, byte[] data)
		{
			// Field types other than 11 and 144 are ignored, leaving Name and Notes at their
			// previous values, which start as empty strings.
			switch (fieldType)
			{
				// Type 11 is decoded as Unicode text and type 144 as ASCII text.
				case 11:
					l_Name = MppStringHelper.DecodeUnicode(data);
                    break;
				case 144:
					l_Notes = MppStringHelper.DecodeAscii(data);
                    break;
            }
		}

		/// <summary>
		/// The 256-byte threshold equals the number of bytes ReadFrom consumes, so a span passing
		/// this check holds at least one full fixed block.
		/// </summary>
		public bool CanRead(int spanLength)
		{
			// Spans of 256 bytes and above are read, so 255 is not and 256 is.
			return spanLength >= 256;
		}

		public int RecordSize
		{
			// The same FixedMeta entry size for every task record.
			get { return 47; }
		}

		public bool HasPayload
		{
			// Always true for task records.
			get { return true; }
		}

		// Get internal ID of the record.
		public int Id
		{
			get { return l_ID; }
		}

		/// <summary>
		/// The interface's UniqueId returns l_ID through Id, not l_UniqueID, so it can differ from
		/// the public UniqueID property used by CompareTo.
		/// </summary>
		int IRecord.UniqueId
		{
			get { return Id; }
		}

		/// <summary>
		/// Orders by UniqueID alone; for example UniqueID 5 compared with 9 returns a negative
		/// value, and two records with equal UniqueID compare as 0.
		/// </summary>
		public int CompareTo(Object obj)
		{
			// A null argument fails this type test too, so null throws ArgumentException rather
			// than sorting first.
			if (obj is TaskRecord)
			{
				return this.UniqueID.CompareTo(((TaskRecord)obj).UniqueID);
			}
            else
			throw new ArgumentException("object is not a TBkndTask");
		}

		// Implement properties.
		public string Name
		{
			// Name and Notes are the only writable properties; every other value is fixed once
			// ReadFrom has run.
			get { return l_Name; }
			set { l_Name = value; }
		}

		public string Notes
		{
			get { return l_Notes; }
			set { l_Notes = value; }
		}

		public int UniqueID
		{
			get { return l_UniqueID; }
		}

		public DateTime Start
		{
			get { return l_Start; }
		}

		public DateTime EarlyStart
		{
			get { return l_EarlyStart; }
		}

		public DateTime EarlyFinish
		{
			get { return l_EarlyFinish; }
		}

		public short OutlineLevel
		{
			get { return l_OutlineLevel; }
		}

		public int HyperlinkResourceId
		{
			get { return l_HyperlinkResourceId; }
		}

		public short PercentWorkComplete
		{
			get { return l_PercentWorkComplete; }
		}

		public int Count
		{
			get { return l_Count; }
		}

		public int Offset
		{
			get { return l_Offset; }
		}

		public int Length
		{
			get { return l_Length; }
		}

		public short Mode
		{
			get { return l_Mode; }
		}

		public short Flag
		{
			get { return l_Flag; }
		}

		public DateTime BaselineStart
		{
			get { return l_BaselineStart; }
		}

		public DateTime ActualFinish
		{
			get { return l_ActualFinish; }
		}

		public DateTime StampTime
		{
			get { return l_StampTime; }
		}

		public DateTime LateFinish
		{
			get { return l_LateFinish; }
		}

		public DateTime LateStart
		{
			get { return l_LateStart; }
		}

		public short ConstraintType
		{
			get { return l_ConstraintType; }
		}

		public short Stop
		{
			get { return l_Stop; }
		}

		public short Resume
		{
			get { return l_Resume; }
		}

		public short ResumeValid
		{
			get { return l_ResumeValid; }
		}

		public DateTime Deadline
		{
			get { return l_Deadline; }
		}

		public DateTime Hyperlink
		{
			get { return l_Hyperlink; }
		}

		public DateTime HyperlinkAddress2
		{
			get { return l_HyperlinkAddress2; }
		}

		public int RelationLists
		{
			get { return l_RelationLists; }
		}

		public double ActualCost
		{
			get { return l_ActualCost; }
		}

		public double ActualOverTimeCost
		{
			get { return l_ActualOverTimeCost; }
		}

		public double ActualWork
		{
			get { return l_ActualWork; }
		}

		public double ACWP
		{
			get { return l_ACWP; }
		}

		public double RegularWork
		{
			get { return l_RegularWork; }
		}

		public double RemainingCost
		{
			get { return l_RemainingCost; }
		}

		public double RemainingOvertimeCost
		{
			get { return l_RemainingOvertimeCost; }
		}

		public double RemainingOvertimeWork
		{
			get { return l_RemainingOvertimeWork; }
		}

		public double RemainingWork
		{
			get { return l_RemainingWork; }
		}

		public double EstimatedWork
		{
			get { return l_EstimatedWork; }
		}

		// Determine if a VarData Block was assigned null (bit flag)
		public bool IsNull
		{
			// Stays false unless ReadFlags has seen the 0x20 bit.
			get { return l_IsNull; }
		}
	}

}
