/*
 * Feeds hand-written scan files into a simulated device folder, runs UploadData into app.Root, and
 * reads back the .xls workbooks it produces. DeviceFile writes the device text files. Sheet turns
 * a result workbook into rows of cell texts for whole-table comparison and hands out the sheet for
 * style checks.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace BarCodeOneClick_PT980.Tests
{
    public class UploadTests
    {
        static void DeviceFile(App app, string name, params string[] lines)
        {
            // Every line, the last included, ends in CRLF, and the text is saved in
            // Encoding.Default.
            File.WriteAllText(app.DeviceFile(name), string.Concat(lines.Select(l => l + "\r\n")), Encoding.Default);
        }

        /// <summary>
        /// The first sheet of a written workbook, one array of cell texts a row.
        /// </summary>
        static string[][] Sheet(App app, string name, out ISheet sheet)
        {
            using (FileStream fs = File.OpenRead(Path.Combine(app.Root, name)))
            {
                sheet = new HSSFWorkbook(fs).GetSheetAt(0);
            }
            // Lambdas cannot capture an out parameter, so the sheet is copied into a local first.
            ISheet s = sheet;
            // Each row is read up to its own LastCellNum, so rows of different lengths keep their
            // own lengths and absent cells come back as empty strings.
            return Enumerable.Range(0, s.LastRowNum + 1)
                .Select(r => Enumerable.Range(0, s.GetRow(r).LastCellNum).Select(c => s.GetRow(r).GetCell(c) == null ? "" : s.GetRow(r).GetCell(c).StringCellValue).ToArray())
                .ToArray();
        }

        [Fact]
        public void ScanResultsBecomeFourWorkbooks()
        {
            using (App app = new App())
            {
                app.AttachDevice();
                // set.ini declares four columns. The in.txt values carry trailing padding and
                // blank status fields.
                DeviceFile(app, "set.ini", "[Columns]", "name=条码,名称,清查状态,损溢类型", "len=60,60,60,60");
                DeviceFile(app, "in.txt", "A1  \t电脑  \t \t ", "B2  \t打印机\t \t ", "C3  \t桌子  \t \t ");
                // Each outfind.txt line adds a count and a last field. That field is empty for A1
                // and names a column for C3.
                DeviceFile(app, "outfind.txt", "A1  \t电脑  \t \t \t1\t", "C3  \t桌子  \t \t \t1\tx,a:名称,y");
                DeviceFile(app, "out.txt", "D4  \t椅子  \t \t \t1");
                // Setting SelectedPath beforehand makes the workbooks land in app.Root, where
                // Sheet reads them.
                app.Field<FolderBrowserDialog>("FBD").SelectedPath = app.Root;

                Assert.Equal(new[] { "上传文件到电脑完毕！" }, app.Run(app.Form.UploadData));

                ISheet sheet;
                // Padding is trimmed, blank status cells become 无盈亏, and the last field decides
                // the 是/否 flag in the extra column.
                Assert.Equal(new[]
                {
                    new[] { "条码", "名称", "清查状态", "损溢类型", "数量", "是否修改" },
                    new[] { "A1", "电脑", "无盈亏", "无盈亏", "1", "否" },
                    new[] { "C3", "桌子", "无盈亏", "无盈亏", "1", "是" },
                }, Sheet(app, "在库.xls", out sheet));

                // Only C3 appears here, and its last field is kept as a sixth cell beyond the
                // five-column header.
                Assert.Equal(new[]
                {
                    new[] { "条码", "名称", "清查状态", "损溢类型", "数量" },
                    new[] { "C3", "桌子", "无盈亏", "无盈亏", "1", "x,a:名称,y" },
                }, Sheet(app, "改动.xls", out sheet));
                // The 名称 cell named in that field gets a solid fill, while the barcode cell does
                // not.
                Assert.Equal(FillPattern.SolidForeground, sheet.GetRow(1).GetCell(1).CellStyle.FillPattern);
                Assert.Equal(FillPattern.NoFill, sheet.GetRow(1).GetCell(0).CellStyle.FillPattern);

                Assert.Equal(new[]
                {
                    new[] { "条码", "名称", "清查状态", "损溢类型", "数量" },
                    new[] { "D4", "椅子", "盘盈", "盘盈", "1" },
                }, Sheet(app, "盘盈.xls", out sheet));

                // B2 is listed in in.txt but never scanned, and its row carries no count column.
                Assert.Equal(new[]
                {
                    new[] { "条码", "名称", "清查状态", "损溢类型" },
                    new[] { "B2", "打印机", "盘亏", "盘亏" },
                }, Sheet(app, "盘亏.xls", out sheet));
            }
        }

        [Fact]
        public void DeviceWithoutInStockFileSaysSo()
        {
            using (App app = new App())
            {
                app.AttachDevice();
                DeviceFile(app, "set.ini", "[Columns]", "name=条码", "len=60");
                DeviceFile(app, "in.txt", "A1");
                DeviceFile(app, "out.txt", "D4\t1");
                app.Field<FolderBrowserDialog>("FBD").SelectedPath = app.Root;

                // The missing outfind.txt is reported, but the run still ends with the completion
                // message and writes no 在库.xls.
                Assert.Equal(new[] { "PDA上没找到在库文件！", "上传文件到电脑完毕！" }, app.Run(app.Form.UploadData));
                Assert.False(File.Exists(Path.Combine(app.Root, "在库.xls")));
            }
        }
    }
}
