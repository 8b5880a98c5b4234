using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using NPOI.XSSF.UserModel;

namespace Nova.Base.Helper
{
    /// <summary>
    /// Writes a table as an xlsx workbook (NPOI).
    /// </summary>
    public static class NpoiHelper
    {
        /// <summary>
        /// One sheet: the column names in the first row, then one row per table row (numbers as
        /// numbers, everything else as text).
        /// </summary>
        public static void Test(string path, DataTable table)
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet(string.IsNullOrEmpty(table.TableName) ? "Sheet1" : table.TableName);
            var header = sheet.CreateRow(0);
            for (int c = 0; c < table.Columns.Count; c++)
            {
                header.CreateCell(c).SetCellValue(table.Columns[c].ColumnName);
            }
            for (int r = 0; r < table.Rows.Count; r++)
            {
                var row = sheet.CreateRow(r + 1);
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    var value = table.Rows[r][c];
                    var cell = row.CreateCell(c);
                    if (value is double || value is int)
                        cell.SetCellValue(Convert.ToDouble(value));
                    else
                        cell.SetCellValue(value == DBNull.Value ? string.Empty : value?.ToString());
                }
            }
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(stream);
            }
        }
    }

    public static class DataTableExtensions
    {
        /// <summary>
        /// A table with one column per public property the item type declares itself, one row per
        /// item.
        /// </summary>
        public static DataTable ToDataTable<T>(this IEnumerable<T> items)
        {
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            var table = new DataTable(typeof(T).Name);
            foreach (var property in properties)
            {
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            }
            foreach (var item in items)
            {
                table.Rows.Add(properties.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());
            }
            return table;
        }
    }
}
