/*
 * Static helpers for a barcode-printing desktop tool that works with a handheld device: two ways
 * of counting characters in a string, reading an Excel sheet into a DataTable through the Jet OLE
 * DB provider, and fixed paths for files exchanged with the device. ExcelToDataTable opens the
 * workbook, lists its tables and, when there is more than one, shows a picker form on the owner's
 * UI thread before querying the chosen sheet.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.OleDb;
using System.Data;
using System.Windows.Forms;

namespace BarCodeOneClick_PT980
{
    public static class Tools
    {
        /// <summary>
        /// Counts only wide characters, not the total length: ASCII letters add nothing, so "AB中，"
        /// gives 2.
        /// </summary>
        public static int GetStringLength(String str)
        {
            // Matches one character whose code is above 0xff. Some listed symbols, such as "·",
            // "°", "×", "±" and "÷", fall inside 0x00-0xff, so the explicit checks below are what
            // count them.
            Regex reg = new Regex(@"^[^\x00-\xff]$");

            int strBytes = 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (reg.IsMatch(str[i].ToString())
                    || str[i].ToString() == "·"
                    || str[i].ToString() == "："
                    || str[i].ToString() == "°"
                    || str[i].ToString() == "、"
                    || str[i].ToString() == "，"
                    || str[i].ToString() == "。"
                    || str[i].ToString() == "；"
                    || str[i].ToString() == "‘"
                    || str[i].ToString() == "’"
                    || str[i].ToString() == "“"
                    || str[i].ToString() == "”"
                    || str[i].ToString() == "【"
                    || str[i].ToString() == "】"
                    || str[i].ToString() == "×"
                    || str[i].ToString() == "±"
                    || str[i].ToString() == "÷")
                    strBytes++;
            }
            return strBytes;
        }

        /// <summary>
        /// Encodes with the system ANSI code page, counts every even-indexed byte, and counts
        /// odd-indexed bytes only when they are nonzero. For the bytes 0x41, 0x42 the result is 2.
        /// </summary>
        public static int GetCurrentStringLengh(String str)
        {

            byte[] byteStr = Encoding.Default.GetBytes(str);


            int strBytes = 0;
            for (int i = 0; i < byteStr.GetLongLength(0); i++)
            {
                if (i % 2 == 0)
                {
                    strBytes++;
                }
                else
                {
                    if (byteStr[i] > 0)
                        strBytes++;
                }
            }
            return strBytes;
        }

        public static int Cell_Length = 60;

        #region 读取Excel，并返回一个DataTable


        /// <summary>
        /// 读取Excel，并返回一个DataTable，以打印条码
        /// </summary>
        /// <param name="fileName">Excel文件路径</param>
        /// <param name="isTitleOrDataOfFirstRow">指定第一行内容是用来当字段名还是数据</param>
        public static DataTable ExcelToDataTable(String fileName, Boolean isTitleOrDataOfFirstRow,Form WinOwner)
        {
            //是否返回Datatable第一行就是标题 
            String strHdr = String.Empty;
            if (isTitleOrDataOfFirstRow)
            {
                strHdr = "Yes";//第一行不为数据，而为标题，在返回的datatable中会当字段名来使用
            }
            else
            {
                strHdr = "No";//第一行为数据，而非标题，在返回的datatable中会产生Col1,Col2...之类的字段名
            }
            // HDR comes from the flag above. IMEX=1 makes the Jet driver read mixed-type columns
            // as text.
            String strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source="
             + fileName + ";Extended Properties='Excel 8.0;HDR=" + strHdr + ";IMEX=1';";

            DataSet myDataset = new DataSet();

            using (OleDbConnection objConn = new OleDbConnection(strConn))
            {
                try
                {
                    objConn.Open();
                    // Restricting the schema query to the table type "Table" returns sheet names
                    // such as "Sheet1$", which are used in the FROM clause in brackets.
                    System.Data.DataTable objTable = objConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });
                    String[] excelSheets = new String[objTable.Rows.Count];
                    //通常Worksheet名称为Sheet1,Sheet2,...
                    for (int i = 0; i < objTable.Rows.Count; i++)
                    {
                        excelSheets[i] = objTable.Rows[i]["TABLE_NAME"].ToString();                        
                        
                        
                    }
                    String strCom;
                    // The filter and sort need a column named 条码, which only HDR=Yes gives. With
                    // HDR=No the columns get generic names, so the whole sheet is read as it is.
                    String strWhere = isTitleOrDataOfFirstRow ? " where 条码<>'' order by 条码" : "";
                    // With exactly one table, the query runs without asking the user which sheet
                    // to read.
                    if (objTable.Rows.Count == 1)
                    {
                        strCom = "select * from [" + excelSheets[0] + "]" + strWhere;
                    }
                    else
                    {
                        Form1 fm=new Form1();
                        fm.st=excelSheets;
                        // Invoke runs ShowDialog on the owner's thread and blocks until the dialog
                        // closes, so retsel is only read after the user has chosen.
                        WinOwner.Invoke(new MainForm.InvokeControl(() =>
                        {
                          fm.ShowDialog(WinOwner);
                        }));
                        // An empty selection means the user picked no sheet, and the method
                        // returns null without querying.
                        if (fm.retsel == "")
                        {
                            return null;
                        }
                        strCom = "select * from [" + fm.retsel + "]" + strWhere;
                    }
                    // The adapter opens its own connection from the same connection string instead
                    // of reusing objConn.
                    OleDbDataAdapter myCommand = new OleDbDataAdapter(strCom, strConn);

                    myCommand.Fill(myDataset);
                }
                catch
                {
                    // Every exception, from a bad path to a missing 条码 column, ends here. Callers
                    // therefore get null both for a cancelled pick and for a failure.
                    return null;
                }
                finally
                {
                    objConn.Close();
                    objConn.Dispose();
                }
            }
            // The adapter fills a single result table, so index 0 holds the rows of the query.
            return myDataset.Tables[0];
        }

        #endregion

        #region 以下文件用于打印条码

        /// <summary>
        /// 主要用于存储手持机条码打印的配置信息
        /// </summary>
        public static String SetFileName = @"\Flash Disk\set.ini";

        /// <summary>
        /// 主要用于存储手持机需要连接的文件地址
        /// </summary>
        public static String InFileName = @"\Flash Disk\in.txt";


        /// <summary>
        /// 主要用于从手持机输出文件地址
        /// </summary>
        public static String outFindFileName = @"\Flash Disk\outfind.txt";

        /// <summary>
        /// 主要用于从手持机输出文件地址
        /// </summary>
        public static String outFileName = @"\Flash Disk\out.txt";


        /// <summary>
        /// 下载至PDA对象存储路径(无结尾斜杠)涉及到文件包括:
        /// in.txt;
        /// set.ini;
        /// getSetIni.txt;
        /// </summary>
        public static String downloadDirectory = Application.StartupPath + @"\DownloadData";

        /// <summary>
        /// 从PDA上传至客户端文件存储路径(无结尾斜杠)涉及到文件包括
        /// outfind.txt;
        /// out.txt;
        /// </summary>
        public static String uploadDirectory = Application.StartupPath + @"\UploadData";
        #endregion

    }
}
