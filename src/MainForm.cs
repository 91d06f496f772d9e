/*
 * Moves barcode inventory data between the PC and a handheld device over RAPI. The download path
 * reads a chosen .xls into a DataTable, writes a tab-separated fixed-width data file and a column
 * config file, and copies both to the device. The upload path copies the device's in-stock,
 * overage and inventory files back into Tools.uploadDirectory and turns them into .xls workbooks
 * through Excel automation. Both paths run on a worker thread started by a button, and all control
 * updates go through Invoke or BeginInvoke. The shortage export reads the in-stock file downloaded
 * earlier, so the in-stock stage must run before it.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

//添加组件
using OpenNETCF.Desktop.Communication;
using BarCodeOneClick_PT980.Properties;

using Application = System.Windows.Forms.Application;
using DataTable = System.Data.DataTable;
using Label = System.Windows.Forms.Label;

namespace BarCodeOneClick_PT980
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// The one RAPI instance, created in Init. Its ActiveSync events drive the status bar, and
        /// each transfer method calls Connect before its copies and Disconnect after them.
        /// </summary>
        private RAPI m_rapi;
        /// <summary>
        /// Holds the worker most recently started by a button. It is assigned and started, never
        /// joined. A new click simply replaces the reference.
        /// </summary>
        private Thread thread;

        //设备文件访问常量
        private const uint GENERIC_READ = 0x80000000;
        /// <summary>
        /// The access and creation values below are the Win32 CreateFile values passed to
        /// RAPI.CeCreateFile. GENERIC_WRITE is used when copying to the device and GENERIC_READ
        /// when copying from it.
        /// </summary>
        private const uint GENERIC_WRITE = 0x40000000;
        /// <summary>
        /// CREATE_NEW makes the device open fail when the file already exists. CREATE_ALWAYS
        /// creates the file or truncates an existing one. CopyFileToDevice chooses between them
        /// with its Overwrite flag.
        /// </summary>
        private const int CREATE_NEW = 1;
        private const int CREATE_ALWAYS = 2;
        /// <summary>
        /// OPEN_EXISTING makes CopyFileFromDevice fail, with a RAPIException, when the named file
        /// is not on the device.
        /// </summary>
        private const int OPEN_EXISTING = 3;
        private const int FILE_ATTRIBUTE_NORMAL = 0x80;
        /// <summary>
        /// Size of the buffer each copy loop moves per call. For example, a 10000-byte file goes
        /// across in blocks of 4096, 4096 and 1808 bytes, with one progress update per block.
        /// </summary>
        private const int BLOCK_SIZE = 4096;
        /// <summary>
        /// Compared against the handle returned by CeCreateFile after casting it to int, which
        /// marks a failed open.
        /// </summary>
        private const int INVALID_HANDLE_VALUE = -1;

        /// <summary>
        /// InitializeComponent runs before Init, so the status labels that the RAPI event handlers
        /// update already exist when the handlers are attached.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Attaches four ActiveSync events. Each handler maps to one PDAConnectionState and posts
        /// it to UpdatePDAState.
        /// </summary>
        private void Init()
        {
            //初始化RAPI OpenNETCF.Desktop.Communication
            m_rapi = new RAPI();
            // Active is shown as Connected, Disconnect and Listen as UnConnected, and Answer as
            // Connecting.
            m_rapi.ActiveSync.Active += new ActiveHandler(ActiveSync_Active);
            m_rapi.ActiveSync.Disconnect += new DisconnectHandler(ActiveSync_Disconnect);
            m_rapi.ActiveSync.Listen += new ListenHandler(ActiveSync_Listen);
            m_rapi.ActiveSync.Answer += new AnswerHandler(ActiveSync_Answer);
        }

        #region  OpenNETCF.Desktop.Communication
        /// <summary>
        /// 异步激活委托
        /// </summary>
        delegate void InvokePDAState(PDAConnectionState pcs);

        /// <summary>
        /// PDA已激活
        /// </summary>
        private void ActiveSync_Active()
        {
            // BeginInvoke queues UpdatePDAState on the thread that owns the form and returns at
            // once, so the event source does not wait for the status bar to redraw.
            InvokePDAState ips = new InvokePDAState(UpdatePDAState);
            BeginInvoke(ips, PDAConnectionState.Connected);
        }

        /// <summary>
        /// PDA已断开连接
        /// </summary>
        private void ActiveSync_Disconnect()
        {
            InvokePDAState ips = new InvokePDAState(UpdatePDAState);
            // Same posting pattern as ActiveSync_Active, with the not-connected state.
            BeginInvoke(ips, PDAConnectionState.UnConnected);
        }

        /// <summary>
        /// PDA 监听方法
        /// </summary>
        private void ActiveSync_Listen()
        {
            // Listening for a device is shown the same way as a closed connection, because no
            // device is attached yet.
            InvokePDAState ips = new InvokePDAState(UpdatePDAState);
            BeginInvoke(ips, PDAConnectionState.UnConnected);
        }

        /// <summary>
        /// PDA正在连接
        /// </summary>
        private void ActiveSync_Answer()
        {
            // Answer is the only event mapped to the intermediate Connecting icon.
            InvokePDAState ips = new InvokePDAState(UpdatePDAState);
            BeginInvoke(ips, PDAConnectionState.Connecting);
        }

        /// <summary>
        /// 改变PDA的状态
        /// </summary>
        /// <param name="pcs"></param>
        public void UpdatePDAState(PDAConnectionState pcs)
        {
            // UpdatePDAState uses three separate checks, so any other state value leaves the icon
            // and text unchanged. It touches controls directly and must run on the UI thread,
            // which the BeginInvoke calls above ensure.
            if ( pcs == PDAConnectionState.Connected)
            {
                lblLoading.Image = Resources.connected;
                lblInfo.Text = "设备已连接";
            }

            if (pcs == PDAConnectionState.Connecting)
            {
                lblLoading.Image = Resources.connecting;
                lblInfo.Text = "设备正在连接";
            }

            if (pcs == PDAConnectionState.UnConnected)
            {
                lblLoading.Image = Resources.unconnected;
                lblInfo.Text = "设备未连接或连接已关闭";
            }
        }
        #endregion

        /// <summary>
        /// 检查扫描的条码是否已经存在的方法
        /// </summary>
        /// <param name="barcode">条码</param>
        /// <returns>存在返回True，不存在返回False</returns>
        private bool FindBarcode(string barcode)
        {
            // Reads the in-stock file that TransferOutFindData copied from the device. If that
            // file is absent, for example because that stage failed after deleting the old copy,
            // every barcode counts as not found.
            string FilePath = Tools.uploadDirectory + Tools.outFindFileName;           
            if (!File.Exists(FilePath))
            {
                return false;
            }
            using (FileStream fs = new FileStream(FilePath, FileMode.Open))
            {
                // Lines are compared until the first empty line or the end of the file, so any
                // lines after a blank line are never checked.
                StreamReader sr = new StreamReader(fs, Encoding.Default);
                string curLine = sr.ReadLine();

                while (!string.IsNullOrEmpty(curLine))
                {
                    // Only the first tab-separated field is compared, with both sides trimmed. For
                    // example, the line "A001\tChair" matches the barcode " A001 ". An early
                    // return leaves by the using block, which still disposes the stream.
                    if (curLine.Split('\t')[0].Trim() == barcode.Trim())
                    {
                        return true;
                    }

                    curLine = sr.ReadLine();
                }
                sr.Close();
            }
            return false;
        }

        /// <summary>
        /// 将txt文件转化为Excel
        /// </summary>
        /// <param name="txtFileName">txt文件名</param>
        /// <param name="fileName">Excel文件名</param>
        /// <param name="type">0：上传时的在库转换，1：在库 2：盘盈 4：改动</param>
        private void ConvertData(string txtFileName, string fileName, string type)
        {
            //记录需要处理的列
            //清查状态
            int tblansta = -1;
            //清查日期
            int tbliventime = -1;
            //清查使用状况
            int tblyun = -1;
            //产权是否清晰
            int tblProperty = -1;
            //损溢类型
            int tblType = -1;

            // Any earlier output is removed first, so the workbook saved below starts from an
            // empty file name.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            // Starts a hidden Excel instance through COM. The finally block below quits it and
            // releases its wrappers on every path out of the try.
            Microsoft.Office.Interop.Excel.ApplicationClass app = new Microsoft.Office.Interop.Excel.ApplicationClass();
            Workbook book = app.Workbooks.Add(Missing.Value);

            //删除Sheet2和Sheet3
            try
            {
                ((Worksheet)book.Sheets["Sheet3"]).Delete();
                ((Worksheet)book.Sheets["Sheet2"]).Delete();
            }
            catch { }

            // The sheet is kept only so the finally block can release it. All writes go through
            // app.Cells, which targets this active sheet.
            Worksheet sheet = (Worksheet)book.ActiveSheet;
            app.Visible = false;

            try
            {
                // i is the Excel row and j the column. The header row uses j from 1. Data rows
                // reset j to 0 and write with (j += 1), so the test before each write compares the
                // 0-based field index with the 0-based positions recorded from the header.
                int i = 1;
                int j = 1;
                
                //查询转化的数量
                long Total = 0;
                //实际已完成数量
                long Completed = 0;

                // All progress updates here go to the upload bar, because ConvertData is only
                // called from the upload stages.
                InvokeCount callback = new InvokeCount(UpdateCount);
                using (FileStream fs = new FileStream(txtFileName, FileMode.Open))
                {
                    StreamReader sr = new StreamReader(fs, Encoding.Default);                    
                    // A first full read counts the non-empty CRLF lines so progress can show
                    // Completed against Total. The data loop below stops at the first empty line,
                    // so both numbers can differ when a blank line sits in the middle.
                    Total = sr.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Length;
                    sr.Close();
                }

                using (FileStream fs = new FileStream(txtFileName, FileMode.Open))
                {
                    StreamReader sr = new StreamReader(fs, Encoding.Default);                    
                    string curLine = sr.ReadLine();

                    //写入列名称
                    string[] columnName;
                    // Column names come from the copied config file. Its first line is "[Columns]"
                    // and its second is the "name=" line written by WriteFile.
                    using (FileStream fsSet = new FileStream(Tools.uploadDirectory + Tools.SetFileName, FileMode.Open))
                    {
                        StreamReader srSet = new StreamReader(fsSet, Encoding.Default);
                        string[] curLineSet = srSet.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        srSet.Close();
                        // Substring(5) drops "name=". For example, "name=条码,名称,清查状态" gives three
                        // names, and empty entries between commas are removed.
                        columnName = curLineSet[1].Substring(5).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        //列名赋值并初始化需要处理的列所对应的位置
                        for (int p = 0; p < columnName.Length; p++)
                        {
                            app.Cells[i, j] = columnName[p];
                            // Each special column's 0-based position is recorded. If a name
                            // repeats, the last position wins. A column that is not present keeps
                            // -1 and never matches a field index.
                            switch (columnName[p])
                            {
                                case "清查状态":
                                    tblansta = p; break;
                                case "清查日期":
                                    tbliventime = p; break;
                                case "清查使用状况":
                                    tblyun = p; break;
                                case "产权是否清晰":
                                    tblProperty = p; break;
                                case "损溢类型":
                                    tblType = p; break;
                                default:
                                    break;
                            }

                            // After the last name the header gains "数量". For type "1" it also
                            // gains "是否修改", so three names give columns 1 to 3 for the names, 4
                            // for 数量 and 5 for 是否修改.
                            j += 1;
                            //初始导入时需要添加“数量”、“是否修改”两列
                            if (p == columnName.Length - 1)
                            {
                                app.Cells[i, j] = "数量";
                                j += 1;
                                //初始导入需要
                                if (type == "1")
                                {
                                    app.Cells[i, j] = "是否修改";
                                    j += 1;
                                }
                            }
                        }
                    }

                    // Data starts on row 2. j goes back to 0 for the pre-increment writes.
                    i += 1;
                    j = 0;

                    while (!string.IsNullOrEmpty(curLine))
                    {
                        string[] values = curLine.Split('\t');
                        //当上传转化时判断数量是否为1
                        if (type == "4")
                        {
                            //尝试将最后一个字符串转化为数字检查是否是数量
                            int iTryParse = 0;
                            // For the changes export, a row is written only when its last field is
                            // non-blank and not an integer. A row ending in "5" or in nothing is
                            // skipped and does not advance i. Completed still counts it.
                            if (values[(values.Length - 1)].Trim() != "" && !int.TryParse(values[(values.Length - 1)], out iTryParse))
                            {
                                #region 数据准备
                                //将一条记录的每一个字段依次加入Excel中
                                foreach (string value in values)
                                {
                                    //针对需要转化的列进行操作
                                    if (tblansta == j)
                                    {
                                        // The special columns are overwritten with fixed values
                                        // whatever the device sent. The leading apostrophe makes
                                        // Excel store the value as text, so it is not
                                        // reinterpreted as a number or a date.
                                        app.Cells[i, (j += 1)] = "'无盈亏";
                                    }
                                    else if (tblType == j)
                                    {
                                        app.Cells[i, (j += 1)] = "'无盈亏";
                                    }
                                    else if (tbliventime == j)
                                    {
                                        app.Cells[i, (j += 1)] = "'" + DateTime.Now.ToString("yyyy-MM-dd");
                                    }
                                    else if (tblyun == j)
                                    {
                                        app.Cells[i, (j += 1)] = "'在用";
                                    }
                                    else if (tblProperty == j)
                                    {
                                        app.Cells[i, (j += 1)] = "'是";
                                    }
                                    else
                                    {
                                        string iter = value.Trim();
                                        // A blank field leaves the cell empty instead of holding a
                                        // lone apostrophe.
                                        app.Cells[i, (j += 1)] = iter == "" ? null : "'" + iter;
                                    }
                                }

                                //根据导入时记录的已修改单元格，高亮标记对应单元格
                                string temp = values[(values.Length - 1)].Trim();
                                // The last field is taken as a comma list of change records. Each
                                // change named in it marks the matching column of this row.
                                if (temp != "")
                                {
                                    string[] changes = temp.Split(',');
                                    // Only elements 1, 4, 7, … are read, and the text after the
                                    // first colon of each is treated as a column name. For
                                    // example, in "a,k:名称,b,c,k:清查状态" elements 1 and 4 name 名称 and
                                    // 清查状态.
                                    for (int chg = 1; chg < changes.Length; chg += 3)
                                    {
                                        string[] change = changes[chg].Split(':');
                                        for (int col = 0; col < columnName.Length; col++)
                                        {
                                            // col + 1 converts the 0-based name index to Excel's
                                            // 1-based column, and the matching cell gets a fixed
                                            // fill colour.
                                            if (change[1].Trim() == columnName[col].Trim())
                                            {
                                                (app.get_Range(app.Cells[i, col + 1], app.Cells[i, col + 1])).Interior.Color = 0x90C0FA;
                                            }
                                        }
                                    }
                                }

                                //行计算
                                i += 1;
                                #endregion
                            }
                        }
                        else
                        {
                            #region 数据准备
                            //导入上传的类型
                            string[] ProcInfo;
                            // Type "1" fills in-stock values. Any other type reaching this branch,
                            // which here is "2", fills overage values. Index 0 serves both the
                            // status column and the gain/loss type column.
                            if (type == "1")
                            { ProcInfo = new string[] { "'无盈亏", "'在用", "'是" }; }
                            else { ProcInfo = new string[] { "'盘盈", "'其他", "'是" }; }

                            //将一条记录的每一个字段依次加入Excel中
                            foreach (string value in values)
                            {
                                //针对需要转化的列进行操作
                                if (tblansta == j)
                                {
                                    app.Cells[i, (j += 1)] = ProcInfo[0];
                                }
                                else if (tblType == j)
                                {
                                    app.Cells[i, (j += 1)] = ProcInfo[0];
                                }
                                else if (tbliventime == j)
                                {
                                    // The inventory date is always the day of conversion,
                                    // formatted yyyy-MM-dd and stored as text.
                                    app.Cells[i, (j += 1)] = "'" + DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else if (tblyun == j)
                                {
                                    app.Cells[i, (j += 1)] = ProcInfo[1];
                                }
                                else if (tblProperty == j)
                                {
                                    app.Cells[i, (j += 1)] = ProcInfo[2];
                                }
                                else
                                {
                                    string iter = value.Trim();
                                    app.Cells[i, (j += 1)] = iter == "" ? null : "'" + iter;
                                }
                            }

                            //当导入时需检查数量是否为1
                            if (type == "1")
                            {
                                int iTryParse = 0;
                                // Same last-field test as the changes export: a non-blank,
                                // non-integer last field writes "是", anything else writes "否". The
                                // cell is column j, which after the loop is the column of the last
                                // field written.
                                if (values[(values.Length - 1)].Trim() != "" && !int.TryParse(values[(values.Length - 1)], out iTryParse))
                                {
                                    app.Cells[i, j] = "是";
                                }
                                else
                                {
                                    app.Cells[i, j] = "否";
                                }
                            }

                            //行计算
                            i += 1;
                            #endregion
                        }

                        // An empty line, like the end of the file, ends the loop.
                        curLine = sr.ReadLine();

                        //列计算
                        j = 0;

                        //刷新进度
                        Completed += 1;
                        // Invoke is synchronous, so the worker waits for each row's progress
                        // update to be drawn before reading the next line.
                        Invoke(callback, Completed, Total, pbupload, lblUpCount);
                    }
                    sr.Close();

                    // One more update after the loop so the label shows the final Completed count.
                    Invoke(callback, Completed, Total, pbupload, lblUpCount);
                }

                // Stops Excel from showing prompts during SaveAs on this hidden instance.
                app.DisplayAlerts = false;
                // xlWorkbookNormal writes the binary .xls format that matches the .xls file names
                // the callers pass.
                book.SaveAs(fileName,
                    XlFileFormat.xlWorkbookNormal, //xls保存格式
                    Missing.Value,
                    Missing.Value,
                    Missing.Value,
                    Missing.Value,
                    XlSaveAsAccessMode.xlNoChange,
                    Missing.Value,
                    Missing.Value, Missing.Value, Missing.Value);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // On a COM failure the workbook is closed without saving, so no output file is
                // left. The message is shown for every error code except the one checked here.
                // Other exception types are not caught: finally still releases Excel, and the
                // exception continues to the caller.
                book.Close(false, Missing.Value, Missing.Value);
                if (e.ErrorCode != -2146827284)
                { MessageBox.Show(e.Message); }
                return;
            }
            finally
            {
                // Releases the sheet, then the workbook, then quits Excel before releasing the
                // application wrapper. Setting the locals to null lets the GC.Collect in
                // ConvertExcel reclaim any remaining wrappers.
                if (sheet != null && Marshal.IsComObject(sheet))
                {
                    Marshal.ReleaseComObject(sheet);
                }
                if (book != null && Marshal.IsComObject(book))
                {
                    Marshal.ReleaseComObject(book);
                }
                if (app != null)
                {
                    app.Quit();
                    if (Marshal.IsComObject(app))
                        Marshal.ReleaseComObject(app);
                }

                sheet = null;
                book = null;
                app = null;
            }
        }

        /// <summary>
        /// 转化Excel
        /// </summary>
        /// <param name="txtFileName">转化的txt文件</param>
        /// <param name="fileName">导出的Excel文件</param>
        /// <param name="type">0：上传时的在库转换，1：在库 2：盘盈 4：改动</param>
        private void ConvertExcel(string txtFileName, string fileName, string type)
        {
            // ConvertExcel forces a collection after each conversion so that leftover COM wrappers
            // are finalized and the Excel process started inside can end.
            ConvertData(txtFileName, fileName, type);
            GC.Collect();
        }

        /// <summary>
        /// 按长度截取字符串的方法（此处不用常规String.SubString是因为此项目根据数据库字段长度进行截取）
        /// </summary>
        /// <param name="data">字符串</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public static string GetLengthString(string data, int length)
        {
            // Drops (measured length − length) characters from the end, using
            // GetCurrentStringLengh as the measure. For example, "ABCDE" with length 3 measures 5
            // and gives Substring(0, 3) = "ABC". A length above the measured value asks for more
            // than data.Length characters, and Substring throws ArgumentOutOfRangeException.
            return data.Substring(0, data.Length - (GetCurrentStringLengh(data) - length));
        }

        /// <summary>
        /// 设置字符串占位的方法
        /// </summary>
        /// <param name="cellLength">字符串长度</param>
        /// <param name="cell_data">字符串</param>
        /// <returns></returns>
        public static string FormatCellData(int cellLength, string cell_data)
        {
            // Padding to twice the width ensures the GB2312 bytes hold at least cellLength bytes,
            // because each character takes one or two bytes. Longer input is not padded but is
            // still long enough.
            string padCell =cell_data.PadRight(cellLength * 2, ' ');
            byte[] unicodebytes = Encoding.GetEncoding("gb2312").GetBytes(padCell);
            byte[] tt = new Byte[cellLength];
            // The first cellLength bytes are kept and decoded back, so every field has the same
            // byte width. For example, width 4 turns "AB" into "AB  ", while "A中文" keeps A, both
            // bytes of 中 and only the first byte of 文.
            for (int i = 0; i < cellLength; i++)
            {
                tt[i] = unicodebytes[i];
            }
            return Encoding.GetEncoding("gb2312").GetString(tt);
        }

        /// <summary>
        /// 按字符串中文的个数返回字符串的长度
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int GetStringLength(string str)
        {
            // The pattern matches one character outside the range 0x00 to 0xFF, which covers CJK
            // text and full-width marks. Characters below that range, including ASCII, add nothing
            // to the count.
            Regex r = new Regex("^[^\x00-\xff]$");
            int tempLen = 0;
            for (int i = 0; i < str.Length; i++)
            {
                // ·, °, ×, ± and ÷ have code points below 0x100 and are missed by the pattern, so
                // the explicit checks count them. The full-width marks in the list already match
                // the pattern. For example, "A中·" gives 2.
                if (r.IsMatch(Convert.ToString(str[i])))
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "·")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "：")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "°")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "、")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "，")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "。")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "；")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "‘")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "’")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "“")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "”")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "【")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "】")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "×")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "±")
                    tempLen = tempLen + 1;
                else if (Convert.ToString(str[i]) == "÷")
                    tempLen = tempLen + 1;
            }
            return tempLen;
        }

        /// <summary>
        /// 按字符串实际长度进行截取的方法（此处不用常规String.SubString是因为此项目根据数据库字段长度进行截取）
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static int GetCurrentStringLengh(string str)
        {
            // Measures with Encoding.Default. Every byte at an even index counts, and a byte at an
            // odd index counts only when it is non-zero. For example, ASCII "abc" gives 3, and the
            // bytes 41 00 42 give 2.
            byte[] byteArr = Encoding.Default.GetBytes(str);
            int length = 0;
            for (int i = 0; i < byteArr.GetLength(0); i++)
            {
                if (i % 2 == 0)
                    length++;
                else
                {
                    if (byteArr[i] > 0)
                    {
                        length = length + 1;
                    }
                }
            }
            return length;
        }

        #region 进度跟踪 Invoke方法
        /// <summary>
        /// 异步方法:进度跟踪
        /// </summary>
        /// <param name="processed">已经处理的量</param>
        /// <param name="total">要处理的总量</param>
        /// <param name="pb">进度条控件</param>
        /// <param name="lblinfo">信息显示label</param>
        private delegate void InvokeCount(long processed, long total, ProgressBar pb, Label lblinfo);

        /// <summary>
        /// 异步方法:进度跟踪
        /// </summary>
        /// <param name="processed">已经处理的量</param>
        /// <param name="total">要处理的总量</param>
        /// <param name="pb">进度条控件</param>
        /// <param name="lblinfo">信息显示label</param>
        public void UpdateCount(long processed, long total, ProgressBar pb, Label lblinfo)
        {
            // The label shows processed/total. The bar assumes its default Maximum of 100, since
            // the designer does not change it.
            lblinfo.Text = processed.ToString() + "/" + total.ToString();
            if (processed == 0)
            {
                pb.Value = 0;
            }
            // Any count at or above a non-zero total pins the bar at 100. This also absorbs
            // callers whose running byte count exceeds the total they passed. With 0/0 the bar
            // stays at 0.
            if (processed != 0 && processed >= total)
            {
                pb.Value = 100;
            }
            else if (total != 0)
            {
                // Decimal division keeps the fraction before the int cast truncates it. For
                // example, 3 of 8 gives 37.
                pb.Value = (int)((decimal)processed / total * 100);
            }
            // Update repaints the bar at once, because the calling worker may keep the UI busy
            // with the next Invoke straight away.
            pb.Update();
        }

        /// <summary>
        /// 异步方法:显示当前进度完成的时刻
        /// </summary>
        /// <param name="lbinfo">显示当前任务执行时刻的label</param>
        /// <param name="text">任务完成时显示的文字</param>
        private delegate void InvokeMomentLabel(Label lbinfo, string text);

        /// <summary>
        /// 异步方法:显示当前进度完成的时刻
        /// </summary>
        /// <param name="lbinfo">显示当前任务执行时刻的label</param>
        /// <param name="text">任务完成时显示的文字</param>
        public void UpdateMoment(Label lbinfo, string text)
        {
            // Called through Invoke from the workers to show the current stage text, such as
            // "开始写入数据(2/4)".
            lbinfo.Text = text;
        }
        
        #endregion

        #region 下载程序
        /// <summary>
        /// 按钮方法：下载文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btndownload_Click(object sender, EventArgs e)
        {
            // Only .xls files are offered. The worker reads OFD.FileName after the dialog has
            // closed.
            OFD.Filter = "EXCEL数据表(*.xls)|*.xls";
            OFD.FilterIndex = 1;
            OFD.Title = "打开";

            if (DialogResult.OK == OFD.ShowDialog())
            {
                // The whole download runs on a below-normal worker so the form keeps repainting
                // while Excel and RAPI calls block.
                thread = new Thread(new ThreadStart(DownloadData));
                thread.Priority = ThreadPriority.BelowNormal;
                thread.Start();
            }
        }

        public delegate void InvokeControl();

        /// <summary>
        /// 下载程序，执行打开Excel文件并生成数据文件
        /// </summary>
        public void DownloadData()
        {
            // Both buttons are disabled synchronously at the start, so upload and download cannot
            // be started from the UI while this runs. They are re-enabled at the end on each path
            // through the method.
            Invoke (new InvokeControl (() =>
            {
                btndownload.Enabled = false;
                btnUpload.Enabled = false;
            }));

            // The device is checked before any file work, so nothing is written locally when no
            // device is attached. MessageBox is called from the worker thread and shows without an
            // owner window.
            if (!m_rapi.DevicePresent)
            {
                MessageBox.Show("PDA未连接", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                InvokeMomentLabel callback = new InvokeMomentLabel(UpdateMoment);
                Invoke(callback, lblMoment, "开始准备数据(1/4)");
                DataTable dt = Tools.ExcelToDataTable(OFD.FileName,true,this);
                // A null or empty table resets the stage label and stops before any file is
                // written.
                if (dt == null || dt.Rows.Count == 0)
                {
                    Invoke(callback, lblMoment, "未开始");
                    MessageBox.Show("打开文件失败，请检查是否有条码数据！", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    Invoke(callback, lblMoment, "开始写入数据(2/4)");
                    // WriteFile must finish before TransferData, because TransferData copies the
                    // two files it produces.
                    WriteFile(dt);
                     
                    Invoke(callback, lblMoment, "开始传输数据(3/4)"); 
                    // When TransferData returns false, the label stays at step 3/4 and no
                    // completion message appears. Some of those false returns show their own
                    // message.
                    if (TransferData())
                    {
                        Invoke(callback, lblMoment, "全部操作已完成(4/4)");
                        MessageBox.Show("下载文件到扫描枪完毕。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }

            Invoke(new InvokeControl(() =>
            {
                btndownload.Enabled = true;
                btnUpload.Enabled = true;
            }));
        }


        /// <summary>
        /// 根据组装好的dataTable生成数据文件
        /// </summary>
        /// <param name="dt"></param>
        public void WriteFile(DataTable dt)
        {
            // Makes sure a "Flash Disk" folder exists under the download directory before the
            // local files are created.
            if (!Directory.Exists(Tools.downloadDirectory + "\\Flash Disk"))
            {
                Directory.CreateDirectory(Tools.downloadDirectory + "\\Flash Disk");
            }

            // The old data and config files are deleted because both are created below with
            // FileMode.CreateNew, which throws if the file already exists.
            if (File.Exists(Tools.downloadDirectory + Tools.InFileName))
            {
                File.Delete(Tools.downloadDirectory + Tools.InFileName);
            }

            if (File.Exists(Tools.downloadDirectory + Tools.SetFileName))
            {
                File.Delete(Tools.downloadDirectory + Tools.SetFileName);
            }

            int processed = 0;
            int total = dt.Rows.Count;

            // DownloadData calls this only with a non-null table that has rows.
            if (dt == null)
            {
                MessageBox.Show("没有需要下载的数据！");
                return;
            }

            InvokeCount callback = new InvokeCount(UpdateCount);
            //目的下载文件的配置文件
            using (FileStream fs = new FileStream(Tools.downloadDirectory + Tools.SetFileName, FileMode.CreateNew))
            {
                StreamWriter sw = new StreamWriter(fs, Encoding.Default);                
                // CRLF line endings match the "\r\n" splits that ConvertData and GetLessData use
                // when reading the config file back.
                sw.NewLine = "\r\n";

                // The config file has three lines: "[Columns]", a "name=" list of the column
                // names, and a "len=" list with Tools.Cell_Length for every column. For example,
                // three columns with a length of 20 give "len=20,20,20".
                string names = "name=";
                string lens = "len=";

                //写文件头 
                sw.WriteLine("[Columns]");
                //写列表名
                for (int i = 0; i < dt.Columns.Count; i++)
                {                        
                    // The last column gets no trailing comma, so splitting on commas yields
                    // exactly one entry per column.
                    if (i == dt.Columns.Count - 1)
                    {
                        names += dt.Columns[i].ColumnName;
                        lens += Tools.Cell_Length.ToString();
                    }
                    else
                    {
                        names = names + dt.Columns[i].ColumnName + ",";
                        lens = lens + Tools.Cell_Length.ToString() + ",";
                    }                        
                }

                sw.WriteLine(names);
                sw.WriteLine(lens);
                sw.Close();
            }

            //目的下载文件
            using (FileStream fs = new FileStream(Tools.downloadDirectory + Tools.InFileName, FileMode.CreateNew))
            {
                // Each row becomes one CRLF-terminated line of fixed-width fields separated by
                // tabs, each field padded or cut to Tools.Cell_Length bytes by FormatCellData.
                StreamWriter sw = new StreamWriter(fs, Encoding.Default);
                foreach (DataRow item in dt.Rows)
                {
                    // Progress is reported before each row, so it shows the rows already done. The
                    // call after the loop sets total/total.
                    Invoke(callback, processed, total, pddownload, lblcount); 

                    string temp = "";
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        if (i == dt.Columns.Count - 1)
                        {
                            temp = temp + FormatCellData(Tools.Cell_Length, item[i].ToString()) + "\r\n";
                        }
                        else
                        {
                            temp = temp + FormatCellData(Tools.Cell_Length, item[i].ToString()) + "\t";
                        }                        
                    }

                    processed += 1;
                    sw.Write(temp);
                }
                sw.Close();
            }

            Invoke(callback, total, total, pddownload, lblcount); 
        }

        /// <summary>
        /// 传输数据到扫描枪
        /// </summary>
        private bool TransferData()
        {

            InvokeCount callback = new InvokeCount(UpdateCount);
            // Resets the download bar and label to 0/1 before the byte-based copy progress starts.
            Invoke(callback, 0, 1, pddownload, lblcount); 

            //已确认设备是否连接
            if (!m_rapi.DevicePresent)
            {
                MessageBox.Show("PDA未连接", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            long TotalCount = 0;
            // Shared by reference across both CopyFileToDevice calls, so the bar runs once over
            // the combined size of the two files.
            long readBytesCount = 0;

            //连接设备
            m_rapi.Connect();

            //清除设备上数据
            if (m_rapi.DeviceFileExists(Tools.outFindFileName) || m_rapi.DeviceFileExists(Tools.outFileName))
            {
                // If either scan-result file is already on the device, the user must confirm.
                // Answering No disconnects and ends the transfer without copying.
                if (MessageBox.Show("条码枪中已存在扫描过的数据是否继续？如继续将清除已扫描的数据。", "提醒", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    m_rapi.Disconnect();
                    return false;
                }

                // Each delete is tried separately and any error is ignored, so a result file that
                // is absent does not stop the other delete or the copy.
                try
                {
                    m_rapi.DeleteDeviceFile(Tools.outFindFileName);
                }
                catch 
                { }
                try
                {
                    m_rapi.DeleteDeviceFile(Tools.outFileName);
                }
                catch 
                { }
            }

            try
            {
                //下载原始数据到目的路径
                string readFilename = Tools.downloadDirectory + Tools.InFileName;
                string readFilenameSet = Tools.downloadDirectory + Tools.SetFileName;
                // The local files are checked inside the try, so this return still passes through
                // the finally that disconnects. No message is shown for this case.
                if (!File.Exists(readFilename) || !File.Exists(readFilenameSet))
                {
                    return false;
                }

                // The total is the sum of both local file sizes. For example, 9000 and 100 bytes
                // show about 98% after the data file and 100% after the config file.
                TotalCount =  new FileInfo(readFilename).Length  + new FileInfo(readFilenameSet).Length;
                  
                // The data file is copied first and the config file second, both under their local
                // names. Overwrite replaces any copies already on the device.
                CopyFileToDevice(m_rapi, readFilename, Tools.InFileName, true, ref readBytesCount, TotalCount);
                CopyFileToDevice(m_rapi, readFilenameSet, Tools.SetFileName, true, ref readBytesCount, TotalCount);
            }
            catch (Exception err)
            {
                // Any copy failure, including a RAPIException from CopyFileToDevice, is shown as a
                // message and returns false. The finally still disconnects.
                MessageBox.Show(err.Message);
                return false;
            }
            finally
            {
                m_rapi.Disconnect();
            }

            // Sets the bar to completion after the connection has closed.
            Invoke(callback, TotalCount, TotalCount, pddownload, lblcount);
            return true;
        }

        /// <summary>
        /// 复制文件到设备(带进度条)
        /// </summary>
        /// <param name="my_api"></param>
        /// <param name="LocalFileName"></param>
        /// <param name="RemoteFileName"></param>
        /// <param name="Overwrite"></param>
        /// <param name="writeBytes"></param>
        /// <param name="totalSize">总的字节数(所有要复制的文件长度之和)</param>
        public void CopyFileToDevice(RAPI my_api, string LocalFileName, string RemoteFileName, bool Overwrite, ref long writeBytes, long totalSize)
        {
            InvokeCount callback = new InvokeCount(UpdateCount);

            // CheckConnection runs before the device file is opened.
            my_api.CheckConnection();

            FileStream localFile;
            //文件句柄
            IntPtr hDevFile = IntPtr.Zero;
            int bytesRead = 0;
            int bytesWritten = 0;
            int readBytes = 0;
            // open the files, using a true copy
            int flags = Overwrite ? CREATE_ALWAYS : CREATE_NEW;
            byte[] fileData = new byte[BLOCK_SIZE];

            // Opens the device file for writing with no sharing. CREATE_ALWAYS truncates an
            // existing file and CREATE_NEW fails on one.
            hDevFile = RAPI.CeCreateFile(RemoteFileName, GENERIC_WRITE, 0, 0, flags, FILE_ATTRIBUTE_NORMAL, 0);
            if ((int)hDevFile == INVALID_HANDLE_VALUE)
                throw new RAPIException("无法打开远程文件");

            localFile = new FileStream(LocalFileName, FileMode.Open);

            // The first read starts at offset 0 of the buffer, since readBytes is still 0 here.
            // Later reads also fill from offset 0.
            bytesRead = localFile.Read(fileData, readBytes, fileData.Length);
            while (bytesRead > 0)
            {
                readBytes += bytesRead;
                // CeWriteFile returns non-zero on success. On failure the handle and the local file
                // are closed before throwing, since the code after the loop is not reached.
                if (!Convert.ToBoolean(RAPI.CeWriteFile(hDevFile, fileData, bytesRead, ref bytesWritten, 0)))
                {
                    RAPI.CeCloseHandle(hDevFile);
                    localFile.Close();
                    throw new RAPIException("Could not write to remote file");
                }
                // A local read error is treated as the end of the file: the loop ends and the
                // blocks already written stay on the device.
                try
                {
                    bytesRead = localFile.Read(fileData, 0, fileData.Length);
                }
                catch (Exception)
                {
                    bytesRead = 0;
                }

                // The running total adds the byte count the device reports as written, so progress
                // follows actual writes.
                writeBytes += bytesWritten;
                Invoke(callback, writeBytes, totalSize, pddownload, lblcount); 
            }

            localFile.Close();
            RAPI.CeCloseHandle(hDevFile);

            // set the same times for source and destination files
            my_api.SetDeviceFileTime(RemoteFileName, RAPI.RAPIFileTime.CreationTime, System.IO.File.GetCreationTime(LocalFileName));
            // Creation time and last-write time are copied from the local file, and last-access
            // time is set to the moment of the copy.
            my_api.SetDeviceFileTime(RemoteFileName, RAPI.RAPIFileTime.LastAccessTime, DateTime.Now);
            my_api.SetDeviceFileTime(RemoteFileName, RAPI.RAPIFileTime.LastWriteTime, System.IO.File.GetLastWriteTime(LocalFileName));
        }

        /// <summary>
        /// 复制文件到本地(带进度条)
        /// </summary>
        /// <param name="my_api"></param>
        /// <param name="LocalFileName"></param>
        /// <param name="RemoteFileName"></param>
        /// <param name="Overwrite"></param>
        /// <param name="readBytes"></param>
        /// <param name="totalSize">总的字节数(所有要复制的文件长度之和)</param>
        public void CopyFileFromDevice(RAPI my_api, string LocalFileName, string RemoteFileName, bool Overwrite, ref long readBytes, long totalSize)
        {
            InvokeCount callback = new InvokeCount(UpdateCount);

            my_api.CheckConnection();

            FileStream localFile;
            IntPtr hDevFile = IntPtr.Zero;
            int bytesRead = 0;
            byte[] fileData = new byte[BLOCK_SIZE];
            // The device file must already exist. A failed open throws before any local file is
            // created.
            hDevFile = RAPI.CeCreateFile(RemoteFileName, GENERIC_READ, 0, 0, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, 0);
            if ((int)hDevFile == INVALID_HANDLE_VALUE)
                throw new RAPIException("无法打开远程文件");

            // With Overwrite, FileMode.Create truncates an existing local file. Without it,
            // FileMode.CreateNew throws if the file is already there.
            localFile = new FileStream(LocalFileName, Overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write);
            RAPI.CeReadFile(hDevFile, fileData, BLOCK_SIZE, ref bytesRead, 0);
            while (bytesRead > 0)
            {
                localFile.Write(fileData, 0, bytesRead);
                // A successful read of 0 bytes at the end of the file sets bytesRead to 0 and ends
                // the loop. A failed read closes both files and throws.
                if (!Convert.ToBoolean(RAPI.CeReadFile(hDevFile, fileData, BLOCK_SIZE, ref bytesRead, 0)))
                {
                    RAPI.CeCloseHandle(hDevFile);
                    localFile.Close();
                    throw new RAPIException("Failed to read device data");
                }

                // The running count is shown against totalSize. Callers pass only the data file's
                // size while the config copy adds to the same count, and UpdateCount pins the bar
                // at 100 once the count passes the total.
                readBytes += bytesRead;
                Invoke(callback, readBytes, totalSize, pbupload, lblUpCount); 
            }

            RAPI.CeCloseHandle(hDevFile);
            // Flush pushes any buffered bytes to disk before the file is closed.
            localFile.Flush();
            localFile.Close();
        }

        #endregion

        #region 上传程序

        /// <summary>
        /// 按钮方法：上传文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpload_Click(object sender, EventArgs e)
        {
            // The chosen folder receives the four .xls exports, whose paths are built from
            // FBD.SelectedPath on the worker thread.
            if (DialogResult.OK == FBD.ShowDialog())
            {
                thread = new Thread(new ThreadStart(UploadData));
                thread.Priority = ThreadPriority.BelowNormal;
                thread.Start();
            }
        }

        /// <summary>
        /// 执行上传Excel文件文件
        /// </summary>
        public void UploadData()
        {
            Invoke(new InvokeControl(() =>
            {
                btndownload.Enabled = false;
                btnUpload.Enabled = false;
            }));


            // Makes sure a "Flash Disk" folder exists under the upload directory before any device
            // file is copied there.
            if (!Directory.Exists(Tools.uploadDirectory + "\\Flash Disk"))
            {
                Directory.CreateDirectory(Tools.uploadDirectory + "\\Flash Disk");
            }


            if (!m_rapi.DevicePresent)
            {
                MessageBox.Show("PDA未连接", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                InvokeMomentLabel callback = new InvokeMomentLabel(UpdateMoment);
                Invoke(callback, lblUpMoment, "开始准备在库数据(1/14)");

                // The three stages run in this order whatever each one returns, so a failed stage
                // shows its own message and the next stage still runs. The step numbers 1/14 to
                // 14/14 are spread across the three stage methods.
                UploadOutfindData();

                Invoke(callback, lblUpMoment, "开始准备盘盈数据(6/14)");
                UploadOutData();

                Invoke(callback, lblUpMoment, "开始准备盘亏数据(10/14)");
                // Must follow UploadOutfindData, because FindBarcode reads the in-stock file that
                // stage copied. The overage and shortage transfers delete only their own data file
                // and the config file.
                GetLessData();
                GC.Collect();
                
                Invoke(callback, lblUpMoment, "全部操作已完成(14/14)");
                // The completion message is shown after all three stages, whatever they returned.
                MessageBox.Show("上传文件到电脑完毕！", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            Invoke(new InvokeControl(() =>
            {
                btndownload.Enabled = true;
                btnUpload.Enabled = true;
            }));

        }


        public bool UploadOutfindData()
        {
            InvokeMomentLabel callback = new InvokeMomentLabel(UpdateMoment);

            Invoke(callback, lblUpMoment, "开始传输在库数据(2/14)");
            // A false result means the files were missing on the device. The method then stops
            // before any workbook is built.
            bool bTransferData = TransferOutFindData();
            if (!bTransferData)
            {
                return false;
            }

            Invoke(callback, lblUpMoment, "开始导出在库数据(3/14)");
            /*将上传的txt文件转化为xls*/
            ConvertExcel(Tools.uploadDirectory + Tools.outFindFileName, FBD.SelectedPath + "\\在库.xls", "1");

            Invoke(callback, lblUpMoment, "开始导出改动数据(4/14)");
            /*将上传的txt改动文件记录转化为xls*/
            ConvertExcel(Tools.uploadDirectory + Tools.outFindFileName, FBD.SelectedPath + "\\改动.xls", "4");

            // bTransferData is always true here, because the false case returned above.
            if (bTransferData)
            {
                Invoke(callback, lblUpMoment, "导出在库数据完成(5/14)");
            }

            return true;
        }

        /// <summary>
        /// 将在库文件传输回本地
        /// </summary>
        private bool TransferOutFindData()
        {

            // The local copies are deleted first, so a missing device file cannot leave data from
            // an earlier run for ConvertExcel or FindBarcode to read.
            if (File.Exists(Tools.uploadDirectory + Tools.outFindFileName))
            {
                File.Delete(Tools.uploadDirectory + Tools.outFindFileName);
            }

            if (File.Exists(Tools.uploadDirectory + Tools.SetFileName))
            {
                File.Delete(Tools.uploadDirectory + Tools.SetFileName);
            }

            //连接设备
            m_rapi.Connect();
            // Each missing-file case disconnects before showing its message and returning false.
            if (!m_rapi.DeviceFileExists(Tools.outFindFileName))
            {
                m_rapi.Disconnect();
                MessageBox.Show("PDA上没找到在库文件！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            if (!m_rapi.DeviceFileExists(Tools.SetFileName))
            {
                m_rapi.Disconnect();
                MessageBox.Show("PDA上没找到配置文件！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            // Progress total is the data file's size only. The config file copied second adds to
            // the same count, and the bar pins at 100.
            long TotalCount = m_rapi.GetDeviceFileSize(Tools.outFindFileName);

            long readBytesCount = 0;

            InvokeCount callback = new InvokeCount(UpdateCount);
            Invoke(callback, 0, TotalCount, pbupload, lblUpCount);

            //下载原始数据到目的路径
            string readFilename = Tools.uploadDirectory + Tools.outFindFileName;
            string readFilenameSet = Tools.uploadDirectory + Tools.SetFileName;

            // Both device files are copied into Tools.uploadDirectory under the same names they
            // have on the device, replacing local copies.
            CopyFileFromDevice(m_rapi, readFilename, Tools.outFindFileName, true, ref readBytesCount, TotalCount);
            CopyFileFromDevice(m_rapi, readFilenameSet, Tools.SetFileName, true, ref readBytesCount, TotalCount);

            m_rapi.Disconnect();
            Invoke(callback, TotalCount, TotalCount, pbupload, lblUpCount);
            return true;
        }

        public bool UploadOutData()
        {
            InvokeMomentLabel callback = new InvokeMomentLabel(UpdateMoment);
            Invoke(callback, lblUpMoment, "开始传输盘盈数据(7/14)");
            // Same sequence as the in-stock stage, applied to the overage file with a single type
            // "2" export.
            bool bTransferData = TransferOutData();
            if(!bTransferData)
            {
                return false;
            }

            Invoke(callback, lblUpMoment, "开始导出盘盈数据(8/14)");
            /*将上传的txt文件转化为xls*/
            ConvertExcel(Tools.uploadDirectory + Tools.outFileName, FBD.SelectedPath + "\\盘盈.xls", "2");

            // Always true here, because the false case returned above.
            if (bTransferData)
            {
                Invoke(callback, lblUpMoment, "导出盘盈数据完成(9/14)");
            }

            return true;
        }

        /// <summary>
        /// 将盘盈文件传输回本地
        /// </summary>
        private bool TransferOutData()
        {

            // Deletes the local overage file and the config file. The config file is copied again
            // below, so each stage converts with the config file from its own transfer.
            if (File.Exists(Tools.uploadDirectory + Tools.outFileName))
            {
                File.Delete(Tools.uploadDirectory + Tools.outFileName);
            }

            if (File.Exists(Tools.uploadDirectory + Tools.SetFileName))
            {
                File.Delete(Tools.uploadDirectory + Tools.SetFileName);
            }

            //连接设备
            m_rapi.Connect();
            // A missing overage file or config file disconnects, shows a message and returns
            // false. The later shortage stage still runs.
            if (!m_rapi.DeviceFileExists(Tools.outFileName))
            {
                m_rapi.Disconnect();
                MessageBox.Show("PDA上没找到盘盈文件！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            if (!m_rapi.DeviceFileExists(Tools.SetFileName))
            {
                m_rapi.Disconnect();
                MessageBox.Show("PDA上没找到配置文件！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            long TotalCount = m_rapi.GetDeviceFileSize(Tools.outFileName);

            long readBytesCount = 0;

            InvokeCount callback = new InvokeCount(UpdateCount);
            Invoke(callback, 0, TotalCount, pbupload, lblUpCount);

            //下载原始数据到目的路径
            string readFilename = Tools.uploadDirectory + Tools.outFileName;
            string readFilenameSet = Tools.uploadDirectory + Tools.SetFileName;

            CopyFileFromDevice(m_rapi, readFilename, Tools.outFileName, true, ref readBytesCount, TotalCount);
            CopyFileFromDevice(m_rapi, readFilenameSet, Tools.SetFileName, true, ref readBytesCount, TotalCount);
          
            m_rapi.Disconnect();

            Invoke(callback, TotalCount, TotalCount, pbupload, lblUpCount);

            return true;
        }

        /// <summary>
        /// 生成盘亏Excel文件
        /// </summary>
        public bool GetLessData()
        {
            //清查状态
            int tblansta = -1;
            //清查日期
            int tbliventime = -1;
            //清查使用状况
            int tblyun = -1;
            //产权是否清晰
            int tblProperty = -1;
            //损溢类型
            int tblType = -1;

            // The shortage workbook goes into the folder chosen in the upload dialog.
            string INVFileName = FBD.SelectedPath + "\\盘亏.xls";

            // The Excel references start as null so that catch and finally can tell which objects
            // were created. An early return before Excel starts leaves all three null, and finally
            // then releases nothing.
            Microsoft.Office.Interop.Excel.ApplicationClass app = null;
            Workbook book = null;
            Worksheet sheet = null;

            try
            {
                InvokeMomentLabel callback = new InvokeMomentLabel(UpdateMoment);

                Invoke(callback, lblUpMoment, "开始传输盘亏数据(11/14)");

                // Copies the inventory list, the file TransferData originally sent to the device,
                // back into the upload directory together with the config file.
                bool isTransferIn = TransferInData();
                if (!isTransferIn)
                {
                    return false;
                }

                Invoke(callback, lblUpMoment, "开始导出盘亏数据(12/14)");

                app = new ApplicationClass();
                book = app.Workbooks.Add(Missing.Value);
                
                //删除Sheet2和Sheet3
                try
                {
                    ((Worksheet)book.Sheets["Sheet3"]).Delete();
                    ((Worksheet)book.Sheets["Sheet2"]).Delete();
                }
                catch { }
                
                sheet = (Worksheet)book.ActiveSheet;
                app.Visible = false;

                // Unlike ConvertData, j stays 1-based for data rows and is compared as j - 1 with
                // the 0-based column positions.
                int i = 1;
                int j = 1;

                //查询转化的数量
                long Total = 0;
                //实际已完成数量
                long Completed = 0;

                InvokeCount callback2 = new InvokeCount(UpdateCount);
                using (FileStream fs = new FileStream(Tools.uploadDirectory + Tools.InFileName, FileMode.Open))
                {
                    StreamReader sr = new StreamReader(fs, Encoding.Default);
                    // Total counts every non-empty line of the inventory list, while Completed
                    // counts only rows written as shortages. The bar therefore stays below 100
                    // until the update after the loop sets Total/Total.
                    Total = sr.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Length;
                    sr.Close();
                }

                using (FileStream fs = new FileStream(Tools.uploadDirectory + Tools.InFileName, FileMode.Open))
                {
                    StreamReader sr = new StreamReader(fs, Encoding.Default);
                    string curLine = sr.ReadLine();

                    //写入列名称
                    string[] columnName;
                    using (FileStream fsSet = new FileStream(Tools.uploadDirectory + Tools.SetFileName, FileMode.Open))
                    {
                        StreamReader srSet = new StreamReader(fsSet, Encoding.Default);
                        string[] curLineSet = srSet.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        srSet.Close();
                        // Same header parsing as ConvertData, but no 数量 or 是否修改 column is added.
                        columnName = curLineSet[1].Substring(5).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int p = 0; p < columnName.Length; p++)
                        {
                            app.Cells[i, j] = columnName[p];
                            switch (columnName[p])
                            {
                                case "清查状态":
                                    tblansta = p; break;
                                case "清查日期":
                                    tbliventime = p; break;
                                case "清查使用状况":
                                    tblyun = p; break;
                                case "产权是否清晰":
                                    tblProperty = p; break;
                                case "损溢类型":
                                    tblType = p; break;
                                default:
                                    break;
                            }

                            j += 1;
                            //上传不需要添加“数量”、“是否修改”两列
                        }

                    }

                    i += 1;
                    j = 1;
                    
                    while (!string.IsNullOrEmpty(curLine))
                    {
                        string[] values = curLine.Split('\t');
                        // A row is written only when its barcode, the first field, is absent from
                        // the in-stock file. For example, a list holding A, B and C against an
                        // in-stock file holding A and C writes only B. FindBarcode reopens and
                        // scans the in-stock file once for each row.
                        if (!FindBarcode(values[0].Trim()))
                        {
                            #region 数据准备
                            //将一条记录的每一个字段依次加入Excel中
                            foreach (string value in values)
                            {
                                //针对需要转化的列进行操作
                                if (tblansta == j - 1)
                                {
                                    // Shortage rows get fixed text in the special columns: 盘亏 for
                                    // status and type, 其他 for usage, 是 for clear ownership, and
                                    // today's date.
                                    app.Cells[i, j] = "'盘亏";
                                }
                                else if (tblType == j - 1)
                                {
                                    app.Cells[i, j] = "'盘亏";
                                }
                                else if (tbliventime == j - 1)
                                {
                                    app.Cells[i, j] = "'" + DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else if (tblyun == j - 1)
                                {
                                    app.Cells[i, j] = "'其他";
                                }
                                else if (tblProperty == j - 1)
                                {
                                    app.Cells[i, j] = "'是";
                                }
                                else
                                {
                                    string iter = value.Trim();
                                    app.Cells[i, j] = iter == "" ? null : "'" + iter;
                                }
                                // j advances after every field, including special ones, so each
                                // field keeps its own column.
                                j += 1;
                            }

                            //行计算
                            i += 1;
                            #endregion 

                            //计算列数
                            j = 1;

                            Completed += 1;
                            // Progress updates only for written rows, which is why Completed can
                            // stay below Total.
                            Invoke(callback2, Completed, Total, pbupload, lblUpCount);
                        }
                        // As in ConvertData, an empty line ends the scan of the list.
                        curLine = sr.ReadLine();
                    }
                    sr.Close();

                    // Forces the bar to full once the whole list has been scanned.
                    Invoke(callback2, Total, Total, pbupload, lblUpCount);

                }

                // Suppresses Excel's prompts for the hidden SaveAs.
                app.DisplayAlerts = false;
                //将盘亏结果保存到指定目录          
                book.SaveAs(INVFileName,
                    XlFileFormat.xlWorkbookNormal, //xls保存格式
                    Missing.Value,
                    Missing.Value,
                    Missing.Value,
                    Missing.Value,
                    XlSaveAsAccessMode.xlNoChange,
                    Missing.Value,
                    Missing.Value, Missing.Value, Missing.Value);
                // Step 13 is reported only after the save succeeds. Step 14 is reported by
                // UploadData.
                Invoke(callback, lblUpMoment, "导出盘亏数据完成(13/14)");

            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // The workbook may still be null if the failure came before Workbooks.Add. It is
                // closed without saving, and the error message is shown for every code except the
                // one checked.
                if (book != null)
                    book.Close(false, Missing.Value, Missing.Value);
                if (e.ErrorCode != -2146827284)
                {
                    MessageBox.Show(e.Message);
                }
                // A COM failure returns true, the same value as success. UploadData does not
                // inspect the result.
                return true;
            }
            finally
            {
                // Same release order as ConvertData: sheet, workbook, then Quit and release of the
                // application.
                if (sheet != null && Marshal.IsComObject(sheet))
                {
                    Marshal.ReleaseComObject(sheet);
                }
                if (book != null && Marshal.IsComObject(book))
                {
                    Marshal.ReleaseComObject(book);
                }
                if (app != null)
                {
                    app.Quit();
                    if (Marshal.IsComObject(app))
                        Marshal.ReleaseComObject(app);
                }

                sheet = null;
                book = null;
                app = null;
                
            }
            return true;
        }

        /// <summary>
        /// 将盘点文件传输回本地
        /// </summary>
        private bool TransferInData()
        {
            // Deletes the local inventory list and the config file, so the shortage export never
            // reads an earlier run's copy.
            if (File.Exists(Tools.uploadDirectory + Tools.InFileName))
            {
                File.Delete(Tools.uploadDirectory + Tools.InFileName);
            }

            if (File.Exists(Tools.uploadDirectory + Tools.SetFileName))
            {
                File.Delete(Tools.uploadDirectory + Tools.SetFileName);
            }

            //连接设备
            m_rapi.Connect();
            // A missing inventory list or config file disconnects, shows a message and returns
            // false, so GetLessData returns before starting Excel.
            if (!m_rapi.DeviceFileExists(Tools.InFileName))
            {
                m_rapi.Disconnect();
                MessageBox.Show("PDA上没找到盘点文件！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            if (!m_rapi.DeviceFileExists(Tools.SetFileName))
            {
                m_rapi.Disconnect();
                MessageBox.Show("PDA上没找到配置文件！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            // Progress total is the list file's size. The config file copied after it adds to the
            // same count, and UpdateCount pins the bar at 100.
            long TotalCount = m_rapi.GetDeviceFileSize(Tools.InFileName);

            long readBytesCount = 0;

            InvokeCount callback = new InvokeCount(UpdateCount);
            Invoke(callback, 0, TotalCount, pbupload, lblUpCount);

            //下载原始数据到目的路径
            string readFilename = Tools.uploadDirectory + Tools.InFileName;
            string readFilenameSet = Tools.uploadDirectory + Tools.SetFileName;

            // The list is copied first and the config file second, into the same names under
            // Tools.uploadDirectory.
            CopyFileFromDevice(m_rapi, readFilename, Tools.InFileName, true, ref readBytesCount, TotalCount);
            CopyFileFromDevice(m_rapi, readFilenameSet, Tools.SetFileName, true, ref readBytesCount, TotalCount);

            m_rapi.Disconnect();
            Invoke(callback, TotalCount, TotalCount, pbupload, lblUpCount);

            return true;
        }

        #endregion

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The form's designer title gets the assembly's product version appended, so the
            // version shows in the title bar.
            this.Text = this.Text + "    版本：" + Application.ProductVersion;
        }
    }
}
