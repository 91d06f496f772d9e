/*
 * Lets the user pick one sheet name. The caller fills st before showing the form. Form1_Load lists
 * those names with the first one preselected. The OK button, Enter, or a double-click on the list
 * stores the choice in retsel and closes the form.
 */
using System;
using System.Windows.Forms;

namespace BarCodeOneClick_PT980
{
    /// <summary>
    /// 选择工作表
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// 可选的工作表名称
        /// </summary>
        public string[] st;

        /// <summary>
        /// 选中的工作表名称，未选择时为空字符串
        /// </summary>
        public string retsel = "";

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            lstSheets.Items.AddRange(st);
            if (lstSheets.Items.Count > 0)
            {
                lstSheets.SelectedIndex = 0;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // With no selection, for example when st is empty, the click does nothing and retsel
            // stays "". Closing the window without choosing leaves it that way too.
            if (lstSheets.SelectedItem == null)
            {
                return;
            }
            retsel = lstSheets.SelectedItem.ToString();
            Close();
        }
    }
}
