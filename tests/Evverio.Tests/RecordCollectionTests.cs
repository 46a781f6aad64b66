/*
 * Reads the resource table of written files directly through DataStorage and RecordCollection,
 * without the project model. The tests check how bad FixedMeta entries are handled, how variable
 * fields are matched to records, and the order and lookup of records. ReadResources opens the
 * file, then the "   19" storage, then the table. It enumerates the records, disposes the storages
 * and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MPPDataLayer;
using Storage;
using Xunit;

namespace Evverio.Tests
{
	/// <summary>
	/// The rules that RecordCollection reads a table by, over project files written in code.
	/// </summary>
	public class RecordCollectionTests
	{
		private static List<ResourceRecord> ReadResources(ProjectFileWriter writer)
		{
			string path = writer.Save();
			List<ResourceRecord> records = new List<ResourceRecord>();
			// The nested usings dispose table, project and file in that order.
			using (DataStorage file = new DataStorage(path))
			using (DataStorage project = file.GetDataReader("   19"))
			using (DataStorage table = project.GetDataReader("TBkndRsc"))
			{
				RecordCollection collection = new RecordCollection(table);
				Assert.Equal("TBkndRsc", collection.StorageName);
				foreach (ResourceRecord record in collection)
					records.Add(record);
			}
			File.Delete(path);
			return records;
		}

		private static byte[] Unicode(string text)
		{
			return Encoding.Unicode.GetBytes(text + "\0");
		}

		[Fact]
		public void AnEntryStartingOutsideFixedDataIsSkippedAndTheNextEntriesAreReadInStep()
		{
			ProjectFileWriter writer = new ProjectFileWriter();
			// FixedData is still empty here, so offset 100000 lies outside it. This bad entry
			// comes first, and the two good entries after it must still pair with their own
			// records.
			writer.Resources.AddEntry(196, 100000, 0);
			writer.AddResource(1, "Alice");
			writer.AddResource(2, "Bob");

			List<ResourceRecord> records = ReadResources(writer);

			Assert.Equal(new[] { "Alice", "Bob" }, records.ConvertAll(r => r.Label));
		}

		[Fact]
		public void ASpanPastTheEndIsClampedAndASpanShorterThanTheRecordIsNotRead()
		{
			ProjectFileWriter writer = new ProjectFileWriter();
			writer.Resources.AddRecord(ProjectFileWriter.ResourceRecord(1, 1), 0);
			// These three entries give three cases. The first spans the 196-byte record. This one
			// is 188 bytes, shorter than a resource record, and is skipped. The next one runs past
			// the end and is clamped to the 196 available bytes, giving a second copy of resource
			// 1.
			writer.Resources.AddEntry(188, 0, 0);
			writer.Resources.AddEntry(100000, 0, 0);
			writer.Resources.AddField(1, 1, Unicode("Alice"));

			List<ResourceRecord> records = ReadResources(writer);

			Assert.Equal(2, records.Count);
			Assert.All(records, r => Assert.Equal(1, r.ResourceId));
		}

		[Fact]
		public void VariableFieldsGoToTheRecordWithTheirUniqueId()
		{
			ProjectFileWriter writer = new ProjectFileWriter();
			writer.Resources.AddRecord(ProjectFileWriter.ResourceRecord(1, 1), 0);
			writer.Resources.AddRecord(ProjectFileWriter.ResourceRecord(2, 2), 0);
			// Resource 3 has no variable fields stored at all.
			writer.Resources.AddRecord(ProjectFileWriter.ResourceRecord(3, 3), 0);
			// Fields are added out of record order, so matching must go by id, not position. Type
			// 1 lands in Label and type 2 in Description.
			writer.Resources.AddField(2, 1, Unicode("Bob"));
			writer.Resources.AddField(1, 1, Unicode("Alice"));
			writer.Resources.AddField(2, 2, Unicode("Bricklayer"));

			List<ResourceRecord> records = ReadResources(writer);

			Assert.Equal("Alice", records[0].Label);
			// A field that was never stored reads as an empty string, not null.
			Assert.Equal("", records[0].Description);
			Assert.Equal("Bob", records[1].Label);
			Assert.Equal("Bricklayer", records[1].Description);
			Assert.Equal(3, records[2].ResourceId);
			Assert.Equal("", records[2].Label);
		}

		[Fact]
		public void RecordsAreSortedAndFoundByUniqueId()
		{
			ProjectFileWriter writer = new ProjectFileWriter();
			// The second ints are 3, 1 and 2, so enumeration gives 8, 9, 7, following those values
			// rather than the order added or the id.
			writer.Resources.AddRecord(ProjectFileWriter.ResourceRecord(7, 3), 0);
			writer.Resources.AddRecord(ProjectFileWriter.ResourceRecord(8, 1), 0);
			writer.Resources.AddRecord(ProjectFileWriter.ResourceRecord(9, 2), 0);
			foreach (int id in new[] { 7, 8, 9 })
				writer.Resources.AddField(id, 1, Unicode("R" + id));
			string path = writer.Save();

			using (DataStorage file = new DataStorage(path))
			{
				RecordCollection collection = new RecordCollection(file.GetDataReader("   19").GetDataReader("TBkndRsc"));
				List<int> order = new List<int>();
				foreach (ResourceRecord record in collection)
					order.Add(record.ResourceId);
				Assert.Equal(new[] { 8, 9, 7 }, order);
				// The indexer finds a record by its ResourceId.
				Assert.Equal("R9", ((ResourceRecord)collection[9]).Label);
				// An id with no record returns null instead of throwing.
				Assert.Null(collection[5]);
			}
			File.Delete(path);
		}
	}
}
