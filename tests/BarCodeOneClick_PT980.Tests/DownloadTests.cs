/*
 * Drives the form's download step end to end against a temporary app root and a simulated device
 * folder. Each test writes an .xls, points the form's OpenFileDialog at it, runs DownloadData,
 * then checks the returned messages and the files left on the device. The expected in.txt lines
 * are built with Field, which reproduces the fixed 60-byte column width that the set.ini written
 * for the device declares.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace BarCodeOneClick_PT980.Tests
{
    public class DownloadTests
    {
        /// <summary>
        /// Writes an .xls whose sheets hold the given rows, the first row being the header.
        /// </summary>
        static string Workbook(App app, params string[][][] sheets)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            for (int s = 0; s < sheets.Length; s++)
            {
                ISheet sheet = book.CreateSheet("Sheet" + (s + 1));
                for (int r = 0; r < sheets[s].Length; r++)
                {
                    IRow row = sheet.CreateRow(r);
                    for (int c = 0; c < sheets[s][r].Length; c++)
                    {
                        // A null entry leaves the cell uncreated, which is how these tests model a
                        // row with an empty barcode.
                        if (sheets[s][r][c] != null)
                            row.CreateCell(c).SetCellValue(sheets[s][r][c]);
                    }
                }
            }
            // Every call writes the same assets.xls, so a later call replaces the workbook an
            // earlier one set up.
            string path = Path.Combine(app.Root, "assets.xls");
            using (FileStream fs = File.Create(path))
            {
                book.Write(fs);
            }
            // Setting the dialog's FileName in advance lets DownloadData pick up this file without
            // user input.
            app.Field<OpenFileDialog>("OFD").FileName = path;
            return path;
        }

        static string Field(string text)
        {
            // Pads to 60 gb2312 bytes, not 60 characters. "A1" is 2 bytes in 2 chars, so it is
            // padded to 60 chars. "电脑" is 4 bytes in 2 chars, so the target is 60 - 4 + 2 = 58
            // chars: 56 spaces, still 60 bytes.
            return text.PadRight(60 - Encoding.GetEncoding("gb2312").GetByteCount(text) + text.Length);
        }

        [Fact]
        public void ChosenSheetRowsWithBarcodeArriveOnDeviceInBarcodeOrder()
        {
            using (App app = new App())
            {
                // Sheet1 holds a row that must not reach the device. Sheet2 lists B2 before A1,
                // with a barcode-less row between them.
                Workbook(app,
                    new[] { new[] { "条码", "名称" }, new[] { "9", "其他" } },
                    new[] { new[] { "条码", "名称" }, new[] { "B2", "打印机" }, new[] { null, "无条码" }, new[] { "A1", "电脑" } });
                app.AttachDevice();

                // "Sheet2$" chooses the second sheet. The expected in.txt shows the empty-barcode
                // row dropped and A1 sorted ahead of B2.
                Assert.Equal(new[] { "下载文件到扫描枪完毕。" }, app.Run(app.Form.DownloadData, "Sheet2$"));

                Assert.Equal("[Columns]\r\nname=条码,名称\r\nlen=60,60\r\n",
                    File.ReadAllText(app.DeviceFile("set.ini"), Encoding.Default));
                Assert.Equal(Field("A1") + "\t" + Field("电脑") + "\r\n" + Field("B2") + "\t" + Field("打印机") + "\r\n",
                    File.ReadAllText(app.DeviceFile("in.txt"), Encoding.Default));

                // A copy that fails on the device is not reported as completed.
                File.Delete(app.DeviceFile("in.txt"));
                // A directory under the in.txt name makes writing that file fail, so the run
                // should report only the open error and no completion.
                Directory.CreateDirectory(app.DeviceFile("in.txt"));
                Assert.Equal(new[] { "无法打开远程文件" }, app.Run(app.Form.DownloadData, "Sheet2$"));

                // With the first row as data, the whole sheet is read under generic column names.
                string path = Workbook(app, new[] { new[] { "条码", "名称" }, new[] { null, "无条码" } });
                // Passing false reads the header row as ordinary data, so row 0 carries the header
                // texts and the barcode-less row is kept.
                Assert.Equal(new object[] { "条码", "名称" }, Tools.ExcelToDataTable(path, false, app.Form).Rows[0].ItemArray);
            }
        }

        [Fact]
        public void WithoutDeviceEndsInPdaNotConnectedAndWritesNothing()
        {
            using (App app = new App())
            {
                Workbook(app, new[] { new[] { "条码" }, new[] { "A1" } });

                // No AttachDevice call here, so the device folder is absent when the run starts.
                Assert.Equal(new[] { "PDA未连接" }, app.Run(app.Form.DownloadData));

                // Neither the local download folder nor the device folder may be created when the
                // run stops early.
                Assert.False(Directory.Exists(Tools.downloadDirectory));
                Assert.False(Directory.Exists(app.Device));
            }
        }
    
        [Fact]
        public void NoBarcodeRowsOrNoChosenSheetEndsInOpenFailed()
        {
            using (App app = new App())
            {
                app.AttachDevice();
                Workbook(app, new[] { new[] { "条码", "名称" }, new[] { null, "电脑" } });
                // The only data row has no barcode, so nothing remains to download.
                Assert.Equal(new[] { "打开文件失败，请检查是否有条码数据！" }, app.Run(app.Form.DownloadData));

                Workbook(app, new[] { new[] { "条码" }, new[] { "A1" } }, new[] { new[] { "条码" }, new[] { "B2" } });
                // With two sheets and no sheet chosen, the run fails the same way. The
                // single-sheet workbook in the scanned-data test succeeds with null.
                Assert.Equal(new[] { "打开文件失败，请检查是否有条码数据！" }, app.Run(app.Form.DownloadData, null));

                // Neither failed run may leave an in.txt on the device.
                Assert.False(File.Exists(app.DeviceFile("in.txt")));
            }
        }

        [Fact]
        public void ScannedDataOnDeviceIsClearedOnlyWhenTheUserAgrees()
        {
            using (App app = new App())
            {
                app.AttachDevice();
                File.WriteAllText(app.DeviceFile("outfind.txt"), "A1\t1\r\n");
                File.WriteAllText(app.DeviceFile("out.txt"), "D4\t1\r\n");
                Workbook(app, new[] { new[] { "条码" }, new[] { "A1" } });
                string question = "条码枪中已存在扫描过的数据是否继续？如继续将清除已扫描的数据。";

                // Answering No must stop the run right after the question, leaving the scanned
                // files in place and writing no in.txt.
                Assert.Equal(new[] { question }, app.Run(app.Form.DownloadData, null, text => DialogResult.No));
                Assert.True(File.Exists(app.DeviceFile("outfind.txt")));
                Assert.False(File.Exists(app.DeviceFile("in.txt")));

                // Answering Yes removes both scan files before in.txt is written with the single
                // padded barcode column.
                Assert.Equal(new[] { question, "下载文件到扫描枪完毕。" }, app.Run(app.Form.DownloadData, null, text => DialogResult.Yes));
                Assert.False(File.Exists(app.DeviceFile("outfind.txt")) || File.Exists(app.DeviceFile("out.txt")));
                Assert.Equal(Field("A1") + "\r\n", File.ReadAllText(app.DeviceFile("in.txt"), Encoding.Default));
            }
        }
    }
}
