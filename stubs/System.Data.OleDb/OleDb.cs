// Stand-in for the Jet 4.0 OLE DB provider reading an Excel 8.0 (.xls) workbook. Mono does not
// implement System.Data.OleDb, so this file is compiled into the program and its types take the
// place of System.Data's (warning CS0436). It reads the workbook with NPOI and runs the query
// forms the program sends: select * from [sheet$], optionally with where COL<>'' order by COL.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    public class OleDbConnection : IDisposable
    {
        private readonly string dataSource;
        private readonly bool header;
        private HSSFWorkbook workbook;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            dataSource = (string)builder["Data Source"];
            header = true;
            object extended;
            if (builder.TryGetValue("Extended Properties", out extended))
            {
                foreach (string part in ((string)extended).Split(';'))
                {
                    string[] pair = part.Split('=');
                    if (pair.Length == 2 && pair[0].Trim().ToUpperInvariant() == "HDR")
                    {
                        header = pair[1].Trim().ToUpperInvariant() == "YES";
                    }
                }
            }
        }

        public void Open()
        {
            using (FileStream fs = new FileStream(dataSource, FileMode.Open, FileAccess.Read))
            {
                workbook = new HSSFWorkbook(fs);
            }
        }

        public void Close()
        {
            workbook = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// A TABLE_NAME row "Name$" for each sheet of the workbook.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            if (workbook == null)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            DataTable table = new DataTable("Tables");
            table.Columns.Add("TABLE_NAME", typeof(string));
            for (int i = 0; i < workbook.NumberOfSheets; i++)
            {
                table.Rows.Add(workbook.GetSheetName(i) + "$");
            }
            return table;
        }

        /// <summary>
        /// The sheet as a table of text, as displayed (IMEX=1). With HDR=Yes the first row names
        /// the columns, otherwise they are F1, F2, ...; an unnamed column is also Fn.
        /// </summary>
        internal DataTable ReadSheet(string tableName)
        {
            ISheet sheet = tableName.EndsWith("$") ? workbook.GetSheet(tableName.Substring(0, tableName.Length - 1)) : null;
            if (sheet == null)
            {
                throw new InvalidOperationException("The Microsoft Jet database engine could not find the object '" + tableName + "'.");
            }
            DataFormatter formatter = new DataFormatter();
            IFormulaEvaluator evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
            int columns = 0;
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row != null)
                {
                    columns = Math.Max(columns, row.LastCellNum);
                }
            }
            Func<IRow, int, string> text = (row, c) =>
                row == null || row.GetCell(c) == null ? "" : formatter.FormatCellValue(row.GetCell(c), evaluator);
            DataTable table = new DataTable("Table");
            int first = sheet.FirstRowNum;
            IRow headerRow = header ? sheet.GetRow(first) : null;
            for (int c = 0; c < columns; c++)
            {
                string name = text(headerRow, c);
                table.Columns.Add(name == "" ? "F" + (c + 1) : name, typeof(string));
            }
            for (int r = header ? first + 1 : first; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                DataRow dataRow = table.NewRow();
                for (int c = 0; c < columns; c++)
                {
                    string value = text(row, c);
                    dataRow[c] = value == "" ? (object)DBNull.Value : value;
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }
    }

    public class OleDbDataAdapter
    {
        private static readonly Regex Query = new Regex(
            @"^\s*select\s+\*\s+from\s+\[(?<table>[^\]]+)\](\s+where\s+(?<where>\S+?)\s*<>\s*''\s+order\s+by\s+(?<order>\S+))?\s*$",
            RegexOptions.IgnoreCase);

        private readonly string selectCommandText;
        private readonly string selectConnectionString;

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            this.selectCommandText = selectCommandText;
            this.selectConnectionString = selectConnectionString;
        }

        /// <summary>
        /// Keeps the rows whose WHERE column is not empty, ordered by the ORDER BY column as text (all
        /// rows in sheet order when there is no WHERE), and adds them to the data set as "Table".
        /// Returns the number of rows.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            Match match = Query.Match(selectCommandText);
            if (!match.Success)
            {
                throw new InvalidOperationException("Syntax error in query: " + selectCommandText);
            }
            DataTable sheet;
            using (OleDbConnection connection = new OleDbConnection(selectConnectionString))
            {
                connection.Open();
                sheet = connection.ReadSheet(match.Groups["table"].Value);
            }
            if (!match.Groups["where"].Success)
            {
                dataSet.Tables.Add(sheet);
                return sheet.Rows.Count;
            }
            string where = match.Groups["where"].Value;
            string order = match.Groups["order"].Value;
            if (!sheet.Columns.Contains(where) || !sheet.Columns.Contains(order))
            {
                throw new InvalidOperationException("No value given for one or more required parameters.");
            }
            DataTable result = sheet.Clone();
            foreach (DataRow row in sheet.Rows.Cast<DataRow>()
                .Where(r => r[where] != DBNull.Value)
                .OrderBy(r => r[order] as string, StringComparer.OrdinalIgnoreCase))
            {
                result.ImportRow(row);
            }
            dataSet.Tables.Add(result);
            return result.Rows.Count;
        }
    }
}
