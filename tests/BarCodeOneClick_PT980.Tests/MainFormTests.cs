/*
 * Checks the main form's start-up state and how its status label follows the device folder,
 * reading every control through app.OnUi.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace BarCodeOneClick_PT980.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void StartShowsTitleWithVersionAndNoDevice()
        {
            using (App app = new App())
            {
                Assert.Equal("一键上传下载PT980    版本：1.0.0.0", app.OnUi(() => app.Form.Text));
                Assert.Equal("设备未连接或连接已关闭", app.OnUi(() => app.Field<ToolStripStatusLabel>("lblInfo").Text));
                Assert.True(app.OnUi(() => app.Field<Button>("btndownload").Visible && app.Field<Button>("btnUpload").Visible));
            }
        }

        [Fact]
        public void DeviceFolderAppearingAndGoingChangesTheStatus()
        {
            using (App app = new App())
            {
                // Reads the label through OnUi on each call, so every poll below sees the current
                // text.
                Func<string> status = () => app.OnUi(() => app.Field<ToolStripStatusLabel>("lblInfo").Text);
                Directory.CreateDirectory(app.Device);
                // The lambda yields a non-null value only once the label matches, so WaitFor keeps
                // polling while the form notices the folder change.
                App.WaitFor(() => status() == "设备已连接" ? "" : null);
                Directory.Delete(app.Device);
                App.WaitFor(() => status() == "设备未连接或连接已关闭" ? "" : null);
            }
        }
    }
}
