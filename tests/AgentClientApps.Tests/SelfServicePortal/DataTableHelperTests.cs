using System;
using System.Data;
using System.Linq;
using selfserviceportal;
using Xunit;

namespace AgentClientApps.Tests.SelfServicePortalTests
{
    public class DataTableHelperTests
    {
        /// <summary>
        /// Builds a table of string columns and adds each row through SyncAdd, as the program does.
        /// </summary>
        private static sspdatatable Table(string[] columns, params string[][] rows)
        {
            sspdatatable table = new sspdatatable();
            foreach (string column in columns)
            {
                table.Columns.Add(column, typeof(string));
            }
            foreach (string[] row in rows)
            {
                table.SyncAdd(row);
            }
            return table;
        }

        [Fact]
        public void TheCatalogHasOneRowPerPackageWithItsInstallResultOverItsRequestState()
        {
            // As loadSWcatalogdata joins them: history merged with the filtered approvals, then the catalog list left-joined to that.
            sspdatatable catalog = Table(new[] { "AppName", "CollID", "PackID_ConfigType", "Approval_req" },
                new[] { "7-Zip", "3000000000", "11_1", "1" }, new[] { "Firefox", "12", "12_1", "2" }, new[] { "VLC", "13", "13_2", "2" });
            sspdatatable history = Table(new[] { "PackID_ConfigType", "Status_int", "Status", "lastOperation" },
                new[] { "11_1", "0", "Install - Success", "0" }, new[] { "12_1", "1", "Install - Failure", "0" });
            sspdatatable approvals = Table(new[] { "PackID_ConfigType", "Status_int", "Status" },
                new[] { "12_1", "4", "Approved" }, new[] { "13_2", "20", "Requesting" });
            // A blank approval row with every cell DBNull; the merge must not turn it into a
            // package row.
            approvals.Rows.Add(approvals.NewRow());

            sspdatatable merged = (sspdatatable)DataTableHelper.JoinTwoDataTablesOnOneColumn(history, approvals, "PackID_ConfigType", DataTableHelper.JoinType.Merge);
            sspdatatable joined = (sspdatatable)DataTableHelper.JoinTwoDataTablesOnOneColumn(catalog, merged, "PackID_ConfigType", DataTableHelper.JoinType.Left);

            // Three rows: 11_1, 12_1 (in both tables, counted once) and 13_2. The blank row adds
            // none.
            Assert.Equal(3, merged.Rows.Count);
            Assert.Equal(3, joined.Rows.Count);
            // 12_1 has history status 1 and approval status 4; the merge keeps the history value.
            Assert.Equal("1", joined.Select("PackID_ConfigType = '12_1'")[0]["Status_int"]);
            Assert.Equal("Requesting", joined.Select("AppName LIKE '%VLC%'")[0]["Status"]);
            // 13_2 exists only in approvals, which has no lastOperation column, so the cell stays
            // DBNull.
            Assert.Equal(DBNull.Value, joined.Select("PackID_ConfigType = '13_2'")[0]["lastOperation"]);
            // This value is above the Int32 range and must come through as unchanged text.
            Assert.Equal("3000000000", joined.Select("AppName = '7-Zip'")[0]["CollID"]);
            // The left table's columns come first, then the right table's non-key columns; the key
            // is not repeated.
            Assert.Equal(new[] { "AppName", "CollID", "PackID_ConfigType", "Approval_req", "Status_int", "Status", "lastOperation" },
                         joined.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The join must not reorder its input tables' columns.
            Assert.Equal("PackID_ConfigType", history.Columns[0].ColumnName);
        }
    }
}
