using System;
using System.IO;
using OpenMcdf;

namespace Storage
{
    /// <summary>
    /// A storage of an OLE compound file: the file's root storage or one of its child storages.
    /// </summary>
    public class DataStorage : IDisposable
    {
        private RootStorage file;
        private OpenMcdf.Storage storage;

        public DataStorage(string fileName)
        {
            file = RootStorage.OpenRead(fileName, StorageModeFlags.None);
            storage = file;
        }

        private DataStorage(OpenMcdf.Storage child)
        {
            storage = child;
        }

        public DataStorage GetDataReader(string name)
        {
            return new DataStorage(storage.OpenStorage(name));
        }

        /// <summary>
        /// The storage's name, which tells RecordFactory the record type.
        /// </summary>
        public string Name
        {
            get { return storage.EntryInfo.Name; }
        }

        /// <summary>
        /// A seekable stream over the child stream of that name.
        /// </summary>
        public Stream OpenStream(string name)
        {
            return storage.OpenStream(name);
        }

        public void Dispose()
        {
            if (file != null)
            {
                file.Dispose();
                file = null;
            }
        }
    }
}
