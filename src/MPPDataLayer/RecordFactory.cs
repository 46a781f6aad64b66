/*
 * Maps a storage name to a new, empty record of the matching type. Any other name returns null,
 * which LoadRecords treats as an empty collection.
 */
namespace MPPDataLayer
{
    internal class RecordFactory
    {
        #region methods

        /// <summary>
        /// The private constructor leaves the static CreateRecord as the only way in.
        /// </summary>
        private RecordFactory()
        {
        } // ctor

        /// <summary>
        /// Names must match exactly, including case. Each call builds a fresh instance, which
        /// LoadRecords relies on to get one object per span.
        /// </summary>
        public static IRecord CreateRecord(string storageName)
        {
            IRecord t = null;

            switch (storageName)
            {
                case "TBkndCal":
                    {
                        t = new CalendarStub();

                        break;
                    }
                case "TBkndRsc":
                    {
                        t = new ResourceRecord();

                        break;
                    }
                case "TBkndAssn":
                    {
                        t = new AssignmentRecord();

                        break;
                    }
                case "TBkndCons":
                    {
                        t = new ConstraintRecord();

                        break;
                    }
                case "TBkndTask":
                    {
                        t = new TaskRecord();
                        break;
                    }
                case "TBkndOutlCode":
                    {
                        t = new OutlineStub();
                        break;
                    }
                default:
                    {
                        break;
                    }

            }
            return t;
        }
        #endregion methods
    }
}
