using System;
using System.Collections.Generic;
using System.Data;

namespace selfserviceportal
{
    /// <summary>
    /// Joins the catalog's tables on their key column. The result is a clone of the left table
    /// (an sspdatatable stays one) with the right table's other columns added; where both tables
    /// hold a value for a row, the left one's wins.
    /// </summary>
    internal static class DataTableHelper
    {
        public enum JoinType
        {
            /// <summary>One row per key of either table (right rows with no key are dropped).</summary>
            Merge,
            /// <summary>One row per left row, with the right values of its key where there are any.</summary>
            Left
        }

        public static DataTable JoinTwoDataTablesOnOneColumn(DataTable left, DataTable right, string column, JoinType joinType)
        {
            DataTable result = left.Clone();
            foreach (DataColumn rightColumn in right.Columns)
            {
                if (!result.Columns.Contains(rightColumn.ColumnName))
                {
                    result.Columns.Add(rightColumn.ColumnName, rightColumn.DataType);
                }
            }

            Dictionary<string, DataRow> rightRows = new Dictionary<string, DataRow>();
            foreach (DataRow rightRow in right.Rows)
            {
                if (rightRow.RowState != DataRowState.Deleted && !(rightRow[column] is DBNull) && !rightRows.ContainsKey(rightRow[column].ToString()))
                {
                    rightRows.Add(rightRow[column].ToString(), rightRow);
                }
            }

            HashSet<string> leftKeys = new HashSet<string>();
            foreach (DataRow leftRow in left.Rows)
            {
                if (leftRow.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                DataRow row = result.NewRow();
                DataRow rightRow;
                if (rightRows.TryGetValue(leftRow[column].ToString(), out rightRow))
                {
                    CopyValues(rightRow, row);
                }
                CopyValues(leftRow, row);
                leftKeys.Add(leftRow[column].ToString());
                result.Rows.Add(row);
            }

            if (joinType == JoinType.Merge)
            {
                foreach (KeyValuePair<string, DataRow> rightRow in rightRows)
                {
                    if (!leftKeys.Contains(rightRow.Key))
                    {
                        DataRow row = result.NewRow();
                        CopyValues(rightRow.Value, row);
                        result.Rows.Add(row);
                    }
                }
            }
            return result;
        }

        private static void CopyValues(DataRow from, DataRow to)
        {
            foreach (DataColumn fromColumn in from.Table.Columns)
            {
                to[fromColumn.ColumnName] = from[fromColumn];
            }
        }
    }
}
