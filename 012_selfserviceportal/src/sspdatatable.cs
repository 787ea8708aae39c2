/*
 * DataTable whose SyncAdd overloads add rows under one private lock, so calls from different
 * threads append one at a time; other table members take no lock here.
 */
using System;
using System.Data;

namespace selfserviceportal
{
    internal class sspdatatable : DataTable
    {
        private Object writeLock = new Object();
        public DataRow SyncAdd(params object[] values)
        {
            lock (writeLock)
            {
                return this.Rows.Add(values);
            }
        }
        public void SyncAdd(DataRow row)
        {
            lock (writeLock)
            {
                this.Rows.Add(row);
            }

        }
    }
}
