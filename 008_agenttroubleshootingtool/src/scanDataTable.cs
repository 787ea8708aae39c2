using System.Data;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// A scan result table that the scan workers fill from several threads: rows are added under a
    /// lock on the table.
    /// </summary>
    class scanDataTable : DataTable
    {
        public void SyncAdd(params object[] values)
        {
            lock (this)
            {
                Rows.Add(values);
            }
        }
    }
}
