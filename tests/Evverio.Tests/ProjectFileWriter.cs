/*
 * Builds compound-document project files in code so the readers can be tested without real project
 * files. Each Table gathers three things: records appended to a FixedData buffer, one FixedMeta
 * entry per record (size, offset, flags), and variable fields keyed by id and type. WriteTo then
 * lays these out as four streams inside a storage named after the table. The writer owns four
 * tables and has helpers that place task, resource, assignment and link values at fixed byte
 * offsets. Save writes every table under a single "   19" storage in a new temporary .mpp file and
 * returns its path; the caller must delete it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using OpenMcdf;

namespace Evverio.Tests
{
	/// <summary>
	/// Writes small project files, in code, in the layout that MPPDataLayer's readers read.
	/// </summary>
	public class ProjectFileWriter
	{
		public class Table
		{
			public readonly string Name;
			/// <summary>
			/// Each entry is this long, and only bytes 0–8 are ever set, so the rest stay zero. A
			/// size below 9 makes AddEntry throw.
			/// </summary>
			private readonly int entrySize;
			private readonly MemoryStream data = new MemoryStream();
			private readonly List<byte[]> entries = new List<byte[]>();
			private readonly List<KeyValuePair<byte[], byte[]>> fields = new List<KeyValuePair<byte[], byte[]>>();

			public Table(string name, int entrySize)
			{
				Name = name;
				this.entrySize = entrySize;
			}

			public long DataLength { get { return data.Length; } }

			/// <summary>A FixedMeta entry as given; flags is the entry's first byte after size and offset.</summary>
			public void AddEntry(int size, int offset, byte flags)
			{
				// Bytes 0–3 hold the size, 4–7 the offset and 8 the flags. BitConverter writes
				// them in the machine's byte order.
				byte[] entry = new byte[entrySize];
				BitConverter.GetBytes(size).CopyTo(entry, 0);
				BitConverter.GetBytes(offset).CopyTo(entry, 4);
				entry[8] = flags;
				entries.Add(entry);
			}

			/// <summary>Appends a record to FixedData with an entry that spans it.</summary>
			public void AddRecord(byte[] record, byte flags)
			{
				// The offset is taken before writing so the entry points at the record's first
				// byte. After one 196-byte resource record, for example, the next entry gets
				// offset 196.
				AddEntry(record.Length, (int)data.Length, flags);
				data.Write(record, 0, record.Length);
			}

			public void AddField(int id, int type, byte[] value)
			{
				// Bytes 0–1 hold the id as a short, so ids above 32767 wrap. Byte 2 stays zero,
				// byte 3 holds the type, and bytes 4–7 receive the Var2Data offset in WriteTo.
				byte[] meta = new byte[8];
				BitConverter.GetBytes((short)id).CopyTo(meta, 0);
				meta[3] = (byte)type;
				fields.Add(new KeyValuePair<byte[], byte[]>(meta, value));
			}

			public void WriteTo(OpenMcdf.Storage parent)
			{
				OpenMcdf.Storage storage = parent.CreateStorage(Name);
				MemoryStream meta = new MemoryStream();
				// A four-int header precedes the entries, with the entry count as the third int.
				WriteInts(meta, 0, 0, entries.Count, 0);
				foreach (byte[] entry in entries)
					meta.Write(entry, 0, entry.Length);
				Write(storage, "FixedMeta", meta);
				Write(storage, "FixedData", data);
				MemoryStream varMeta = new MemoryStream();
				MemoryStream varData = new MemoryStream();
				// The VarMeta header is six ints, with the field count at the third and sixth
				// positions.
				WriteInts(varMeta, 0, 0, fields.Count, 0, 0, fields.Count);
				foreach (KeyValuePair<byte[], byte[]> field in fields)
				{
					// Var2Data's current length is the offset of this field's length prefix. For
					// example, "Bob\0" in UTF-16 takes 4 + 8 = 12 bytes, so the next field starts
					// at 12.
					BitConverter.GetBytes((int)varData.Length).CopyTo(field.Key, 4);
					varMeta.Write(field.Key, 0, 8);
					// Each value is preceded by its byte length as an int.
					WriteInts(varData, field.Value.Length);
					varData.Write(field.Value, 0, field.Value.Length);
				}
				Write(storage, "VarMeta", varMeta);
				Write(storage, "Var2Data", varData);
			}

			private static void WriteInts(Stream stream, params int[] values)
			{
				foreach (int value in values)
					stream.Write(BitConverter.GetBytes(value), 0, 4);
			}

			private static void Write(OpenMcdf.Storage storage, string name, MemoryStream content)
			{
				using (CfbStream stream = storage.CreateStream(name))
					stream.Write(content.ToArray(), 0, (int)content.Length);
			}
		}

		/// <summary>
		/// The names are the storage names the readers open, and the numbers are the FixedMeta
		/// entry sizes.
		/// </summary>
		public readonly Table Tasks = new Table("TBkndTask", 47);
		public readonly Table Resources = new Table("TBkndRsc", 37);
		public readonly Table Assignments = new Table("TBkndAssn", 34);
		public readonly Table Links = new Table("TBkndCons", 10);

		private static byte[] Date(DateTime date)
		{
			byte[] bytes = new byte[4];
			// The first short stores the time in tenths of a minute (08:00 gives 4800). The second
			// stores days since 1983-12-31 (2026-03-02 gives 15402). Seconds are truncated, and
			// dates past about 2073 overflow the short.
			BitConverter.GetBytes((short)(date.TimeOfDay.TotalMinutes * 10)).CopyTo(bytes, 0);
			BitConverter.GetBytes((short)(date.Date - new DateTime(1983, 12, 31)).TotalDays).CopyTo(bytes, 2);
			return bytes;
		}

		/// <summary>
		/// A task record: uid is the unique id the grid shows, level the outline level. The chart
		/// reads its start from the baseline start and its finish from the start field.
		/// </summary>
		public static byte[] TaskRecord(int id, int uid, int level, DateTime start, DateTime finish, int percent)
		{
			// Id goes at offset 0, uid at 4, the finish date at 8, the level as a short at 40, the
			// start date at 88 and the percentage as a short at 122. Everything else is zero.
			byte[] record = new byte[256];
			BitConverter.GetBytes(id).CopyTo(record, 0);
			BitConverter.GetBytes(uid).CopyTo(record, 4);
			Date(finish).CopyTo(record, 8);
			BitConverter.GetBytes((short)level).CopyTo(record, 40);
			Date(start).CopyTo(record, 88);
			BitConverter.GetBytes((short)percent).CopyTo(record, 122);
			return record;
		}

		public void AddTask(int id, int uid, int level, DateTime start, DateTime finish, int percent, string name, string notes, bool milestone)
		{
			// Flag 0x20 in the entry marks the task as a milestone.
			Tasks.AddRecord(TaskRecord(id, uid, level, start, finish, percent), milestone ? (byte)0x20 : (byte)0);
			// Fields are keyed by the task id, not the uid. The name (type 11) is UTF-16 and the
			// notes (type 144) are ASCII, both null-terminated.
			Tasks.AddField(id, 11, Encoding.Unicode.GetBytes(name + "\0"));
			if (notes != null)
				Tasks.AddField(id, 144, Encoding.ASCII.GetBytes(notes + "\0"));
		}

		public static byte[] ResourceRecord(int id, int sortKey)
		{
			byte[] record = new byte[196];
			BitConverter.GetBytes(id).CopyTo(record, 0);
			// The second int is the value the collection orders records by. AddResource passes the
			// id for both.
			BitConverter.GetBytes(sortKey).CopyTo(record, 4);
			return record;
		}

		public void AddResource(int id, string name)
		{
			Resources.AddRecord(ResourceRecord(id, id), 0);
			Resources.AddField(id, 1, Encoding.Unicode.GetBytes(name + "\0"));
		}

		public void AddAssignment(int id, int taskId, int resourceId)
		{
			byte[] record = new byte[142];
			BitConverter.GetBytes(id).CopyTo(record, 0);
			BitConverter.GetBytes(taskId).CopyTo(record, 4);
			BitConverter.GetBytes(resourceId).CopyTo(record, 8);
			Assignments.AddRecord(record, 0);
		}

		public void AddLink(int id, int predecessor, int successor, int kind)
		{
			byte[] record = new byte[20];
			BitConverter.GetBytes(id).CopyTo(record, 0);
			BitConverter.GetBytes(predecessor).CopyTo(record, 4);
			BitConverter.GetBytes(successor).CopyTo(record, 8);
			// The kind is a short at offset 12. In the model tests, 1 loads as FinishToStart and 0
			// as FinishToFinish.
			BitConverter.GetBytes((short)kind).CopyTo(record, 12);
			Links.AddRecord(record, 0);
		}

		public string Save()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mpp");
			using (RootStorage root = RootStorage.Create(path, OpenMcdf.Version.V3, StorageModeFlags.None))
			{
				// The name, leading spaces included, must match the "   19" the readers open.
				OpenMcdf.Storage project = root.CreateStorage("   19");
				foreach (Table table in new Table[] { Tasks, Resources, Assignments, Links })
					table.WriteTo(project);
			}
			return path;
		}

		/// <summary>
		/// A plan starting on Monday 2026-03-02: summary 1 "Build" with a task carrying notes and a
		/// finished milestone, then a task under no summary; two resources on the notes task, a
		/// finish-to-start link from it to the milestone and a finish-to-finish link on to the last
		/// task.
		/// </summary>
		public static string Sample()
		{
			// Task ids are 10–13 and uids 1–4. The rows show the uids, while assignments and links
			// refer to the ids (11, 12, 13).
			DateTime monday = new DateTime(2026, 3, 2, 8, 0, 0);
			ProjectFileWriter writer = new ProjectFileWriter();
			writer.AddTask(10, 1, 1, monday, monday.AddDays(9), 0, "Build", null, false);
			writer.AddTask(11, 2, 2, monday, monday.AddDays(4), 50, "Foundations", @"{\rtf1\ansi Pour on a dry day.}", false);
			writer.AddTask(12, 3, 2, monday.AddDays(9), monday.AddDays(9), 100, "Walls up", null, true);
			writer.AddTask(13, 4, 1, monday.AddDays(10), monday.AddDays(14), 0, "Hand over", null, false);
			writer.AddResource(1, "Alice");
			writer.AddResource(2, "Bob");
			writer.AddAssignment(1, 11, 1);
			writer.AddAssignment(2, 11, 2);
			writer.AddLink(1, 11, 12, 1);
			writer.AddLink(2, 12, 13, 0);
			return writer.Save();
		}
	}
}
