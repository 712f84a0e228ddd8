/*
 * Positions and reveals the on-screen key buttons and their labels from stored "text:x,y" strings,
 * and handles menu picks that switch the keyboard model. Each model pick sets a tag, passes it
 * with the current mode to ModPass, shows the model name, and leaves only that model's check mark
 * set.
 */
using System;
using System.Windows.Forms;
using org.in2bits.MyXls;
using System.Drawing;
using Microsoft.Win32.SafeHandles;

namespace GenericHid
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Walks the first KeysNum entries. Each KeyLocation and LabLocation entry is split at the
        /// first colon, and the part after it at commas, so "A:10,20" gives the text "A" and the
        /// point (10,20). Convert.ToInt32 throws if a coordinate is not a number.
        /// </summary>
        public void KeyBoardVisble()
        {
            for (int i = 0; i < KeysNum; i++)
            {
                string tempbtn = KeyLocation[i].ToString();
                string[] btn;
                string[] lab;
                string templab = LabLocation[i].ToString();

                int j = tempbtn.IndexOf(':');
                string str = tempbtn.Substring(j + 1, tempbtn.Length - j - 1);
                btn = str.Split(',');
                int k = templab.IndexOf(':');
                string str1 = templab.Substring(k + 1, templab.Length - k - 1);
                lab = str1.Split(',');
                tempbtn = tempbtn.Substring(0, j);

                // Buttons and labels move only when the button already shows the parsed text.
                // Otherwise the text is replaced below, but the button keeps its old position.
                if (keybtn[i].Text == tempbtn)
                {
                    keybtn[i].Location = new Point(Convert.ToInt32(btn[0]), Convert.ToInt32(btn[1]));
                    keylab[i].Location = new Point(Convert.ToInt32(lab[0]), Convert.ToInt32(lab[1]));
                }

                keybtn[i].Text = tempbtn;

                keybtn[i].Visible = true;
                keylab[i].Visible = true;
                if (keybtn[i].Text == "1n")
                {
                    keybtn[i].Height = 40;
                }
            }
        }
        private void kC370UToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tag = 4;
            // The tag must be set before ModPass runs, because it is passed as the second
            // argument.
            ModPass(mode, tag);
            keyboard.Text = kC370UToolStripMenuItem.Text;
            chkFL8080.Checked = false;
            chkFL8000.Checked = false;
            kCXXXToolStripMenuItem.Checked = false;
            kC320UToolStripMenuItem.Checked = false;
            kC370UToolStripMenuItem.Checked = true;
        }

        private void kCXXXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tag = 5;
            ModPass(mode, tag);
            keyboard.Text = "CMK100机械电容键盘";
            chkFL8080.Checked = false;
            chkFL8000.Checked = false;
            kC320UToolStripMenuItem.Checked = false;
            kC370UToolStripMenuItem.Checked = false;
            kCXXXToolStripMenuItem.Checked = true;
        }
        private void 设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog once the modal ShowDialog call returns.
            using (RowdataFrom rowdata = new RowdataFrom())
            {
                rowdata.ShowDialog();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
