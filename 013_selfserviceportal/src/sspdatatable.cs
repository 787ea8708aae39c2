using System;
using System.Data;

namespace selfserviceportal
{
    /// <summary>
    /// Serializes only row additions made through SyncAdd; reads and other Rows edits by the
    /// application go through the base table without this lock.
    /// </summary>
    class sspdatatable : DataTable
    {
        private Object writeLock = new Object();


        //we cannot modify the normal table rows read/access etc, because these are accessed by application as well because
        //of this we will be having sync add method
        public DataRow SyncAdd(params Object[] values)
        {
            DataRow rowData;
            lock (writeLock)
            {
                rowData = Rows.Add(values);
            }
            return rowData;
        }



        /// <summary>
        /// Adds an existing row, which must come from this table's NewRow, under the same lock as
        /// the values overload.
        /// </summary>
        public void SyncAdd(DataRow row)
        {
            lock (writeLock)
            {
                Rows.Add(row);
            }
        }
        //end of sync add
    }
}
