namespace GenericHid
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    partial class FrmMain
    {
        private System.ComponentModel.IContainer components = null;

        public FrmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Key buttons are 44 px apart, rows 39 px apart from y = 58; each label sits 2 px right of
        /// and 19 px below its button.
        /// </summary>
        private Button AddKey(string text, int column, int row, out Label lab)
        {
            Button btn = Add(this, new Button(), text, 21 + 44 * column, 58 + 39 * row, 42);
            btn.Height = 19;
            btn.FlatStyle = FlatStyle.Flat;
            btn.BackColor = Color.White;
            btn.Font = new Font(Font.FontFamily, 8F);
            btn.Click += new EventHandler(btnCommon_Click);
            lab = Add(this, new Label(), "", btn.Left + 2, btn.Top + 19, 40);
            lab.Height = 17;
            lab.BackColor = Color.White;
            return btn;
        }

        private T Add<T>(Control parent, T control, string text, int x, int y, int width) where T : Control
        {
            control.Text = text;
            control.Location = new Point(x, y);
            control.Size = new Size(width, 23);
            parent.Controls.Add(control);
            return control;
        }

        private ToolStripMenuItem AddMenu(ToolStripItemCollection parent, string text, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            if (click != null)
            {
                item.Click += click;
            }
            parent.Add(item);
            return item;
        }

        private Timer AddTimer(int interval, EventHandler tick)
        {
            Timer timer = new Timer(components);
            timer.Interval = interval;
            timer.Tick += tick;
            return timer;
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            SuspendLayout();
            Text = "GenericHid";
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(1050, 400);

            //菜单
            menuStrip1 = new MenuStrip();
            ToolStripMenuItem menuMode = AddMenu(menuStrip1.Items, "模式", null);
            ToolStripNormal = AddMenu(menuMode.DropDownItems, "正常测试", new EventHandler(ToolStripMode_Click));
            ToolStripNormal.Tag = 1;
            ToolStripNormal.Checked = true;
            ToolStripLevel = AddMenu(menuMode.DropDownItems, "水平测试", new EventHandler(ToolStripMode_Click));
            ToolStripLevel.Tag = 2;
            ToolStripMenuItem menuModel = AddMenu(menuStrip1.Items, "型号", null);
            chkFL8080 = AddMenu(menuModel.DropDownItems, "FL8080", new EventHandler(chkFL8080_Click));
            chkFL8080.Checked = true;
            chkFL8000 = AddMenu(menuModel.DropDownItems, "FL8000", new EventHandler(chkFL8000_Click));
            kC320UToolStripMenuItem = AddMenu(menuModel.DropDownItems, "KC320U", new EventHandler(kC320UToolStripMenuItem_Click));
            kC370UToolStripMenuItem = AddMenu(menuModel.DropDownItems, "KC370U", new EventHandler(kC370UToolStripMenuItem_Click));
            kCXXXToolStripMenuItem = AddMenu(menuModel.DropDownItems, "KCXXX", new EventHandler(kCXXXToolStripMenuItem_Click));
            ToolStripMenuItem menuSetup = AddMenu(menuStrip1.Items, "设置", null);
            设置ToolStripMenuItem = AddMenu(menuSetup.DropDownItems, "设置", new EventHandler(设置ToolStripMenuItem_Click));
            chkAutoCheckData = AddMenu(menuSetup.DropDownItems, "自动校验范围", new EventHandler(chkAutoCheckData_Click));
            chkData = AddMenu(menuSetup.DropDownItems, "PCB水平", new EventHandler(chkData_Click));
            ToolStripMenuItem menuHelp = AddMenu(menuStrip1.Items, "帮助", null);
            chkAtention = AddMenu(menuHelp.DropDownItems, "使用说明", new EventHandler(chkAtention_Click));
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;

            //键盘上方
            keyboard = Add(this, new Label(), "FL8080", 21, 33, 170);
            groupTest = Add(this, new Panel(), "", 200, 33, 160);
            groupTest.Font = new Font(Font.FontFamily, 7F);
            rbtnTest = Add(groupTest, new RadioButton(), "测试", 0, 0, 48);
            rbtnTest.Checked = true;
            rbtnTest.Click += new EventHandler(rbtnTest_Click);
            rbtnPCB = Add(groupTest, new RadioButton(), "PCB", 48, 0, 42);
            rbtnPCB.Click += new EventHandler(rbtnPCB_Click);
            rbtnBASELINE = Add(groupTest, new RadioButton(), "BASELINE", 90, 0, 70);
            rbtnBASELINE.Click += new EventHandler(rbtnBASELINE_Click);
            labResult = Add(this, new Label(), "", 360, 33, 100);
            labResult.Font = new Font(Font, FontStyle.Bold);

            ModeSelect = Add(this, new Panel(), "", 200, 33, 320);
            rabtnZero = Add(ModeSelect, new RadioButton(), "正常", 0, 0, 60);
            rabtnZero.CheckedChanged += new EventHandler(rabtnZero_CheckedChanged);
            rabtnOne = Add(ModeSelect, new RadioButton(), "RAWDATA", 60, 0, 80);
            rabtnOne.CheckedChanged += new EventHandler(rabtnOne_CheckedChanged);
            rabtnTwo = Add(ModeSelect, new RadioButton(), "DIFFCOUNT", 140, 0, 90);
            rabtnTwo.CheckedChanged += new EventHandler(rabtnTwo_CheckedChanged);
            rabtnThree = Add(ModeSelect, new RadioButton(), "BASELINE", 230, 0, 90);
            rabtnThree.CheckedChanged += new EventHandler(rabtnThree_CheckedChanged);
            foreach (Control rabtn in ModeSelect.Controls)
            {
                rabtn.MouseDown += new MouseEventHandler(rabtnCommon_MouseDown);
            }
            ModeSelect.Visible = false;
            ModeSelect.Enabled = false;
            SaveFile = Add(this, new Panel(), "", 530, 33, 250);
            btnStart = Add(SaveFile, new Button(), "开始记录", 0, 0, 80);
            btnStart.Click += new EventHandler(btnStart_Click);
            btnSave = Add(SaveFile, new Button(), "保存", 85, 0, 60);
            btnSave.Click += new EventHandler(btnSave_Click);
            chkAutoCircle = Add(SaveFile, new CheckBox(), "自动循环", 150, 0, 100);
            chkAutoCircle.Enabled = false;
            chkAutoCircle.CheckedChanged += new EventHandler(chkAutoCircle_CheckedChanged);
            SaveFile.Visible = false;
            SaveFile.Enabled = false;

            //键盘
            btnEsc = AddKey("Esc", 0, 0, out labEsc);
            btnF1 = AddKey("F1", 1, 0, out labF1);
            btnF2 = AddKey("F2", 2, 0, out labF2);
            btnF3 = AddKey("F3", 3, 0, out labF3);
            btnF4 = AddKey("F4", 4, 0, out labF4);
            btnF5 = AddKey("F5", 5, 0, out labF5);
            btnF6 = AddKey("F6", 6, 0, out labF6);
            btnF7 = AddKey("F7", 7, 0, out labF7);
            btnF8 = AddKey("F8", 8, 0, out labF8);
            btnF9 = AddKey("F9", 9, 0, out labF9);
            btnF10 = AddKey("F10", 10, 0, out labF10);
            btnF11 = AddKey("F11", 11, 0, out labF11);
            btnF12 = AddKey("F12", 12, 0, out labF12);
            btnPrint = AddKey("Print", 13, 0, out labPrint);
            btnScroll = AddKey("Scroll", 14, 0, out labScroll);
            btnPause = AddKey("Pause", 15, 0, out labPause);
            btnM1 = AddKey("Play", 16, 0, out labM1);
            btnM2 = AddKey("Vol-", 17, 0, out labM2);
            btnM3 = AddKey("Vol+", 18, 0, out labM3);
            btnM4 = AddKey("Mute", 19, 0, out labM4);
            btnMR = AddKey("Stop", 20, 0, out labMR);
            btnLightUp = AddKey("Lt+", 21, 0, out labLightUp);
            btnLightDown = AddKey("Lt-", 22, 0, out labLightDown);
            btnUpdot = AddKey("`", 0, 1, out labUpdot);
            btn1 = AddKey("1", 1, 1, out lab1);
            btn2 = AddKey("2", 2, 1, out lab2);
            btn3 = AddKey("3", 3, 1, out lab3);
            btn4 = AddKey("4", 4, 1, out lab4);
            btn5 = AddKey("5", 5, 1, out lab5);
            btn6 = AddKey("6", 6, 1, out lab6);
            btn7 = AddKey("7", 7, 1, out lab7);
            btn8 = AddKey("8", 8, 1, out lab8);
            btn9 = AddKey("9", 9, 1, out lab9);
            btn0 = AddKey("0", 10, 1, out lab0);
            btnMinus = AddKey("-", 11, 1, out labMinus);
            btnAdd = AddKey("=", 12, 1, out labAdd);
            btnBack = AddKey("Back", 13, 1, out labBack);
            btnInsert = AddKey("Insert", 14, 1, out labInsert);
            btnHome = AddKey("Home", 15, 1, out labHome);
            btnPgUp = AddKey("PgUp", 16, 1, out labPgUp);
            btnPadNum = AddKey("Num", 18, 1, out labPadNum);
            btnPadSlashL = AddKey("/", 19, 1, out labPadSlashL);
            btnPadMultip = AddKey("*", 20, 1, out labPadMultip);
            btnPadMinus = AddKey("-", 21, 1, out labPadMinus);
            btnTab = AddKey("Tab", 0, 2, out labTab);
            btnQ = AddKey("Q", 1, 2, out labQ);
            btnW = AddKey("W", 2, 2, out labW);
            btnE = AddKey("E", 3, 2, out labE);
            btnR = AddKey("R", 4, 2, out labR);
            btnT = AddKey("T", 5, 2, out labT);
            btnY = AddKey("Y", 6, 2, out labY);
            btnU = AddKey("U", 7, 2, out labU);
            btnI = AddKey("I", 8, 2, out labI);
            btnO = AddKey("O", 9, 2, out labO);
            btnP = AddKey("P", 10, 2, out labP);
            btnBracketL = AddKey("[", 11, 2, out labBracketL);
            btnBracketR = AddKey("]", 12, 2, out labBracketR);
            btnReturn = AddKey("Enter", 13, 2, out labReturn);
            btnDelete = AddKey("Delete", 14, 2, out labDelete);
            btnEnd = AddKey("End", 15, 2, out labEnd);
            btnPgDn = AddKey("PgDn", 16, 2, out labPgDn);
            btnPad7 = AddKey("7", 18, 2, out labPad7);
            btnPad8 = AddKey("8", 19, 2, out labPad8);
            btnPad9 = AddKey("9", 20, 2, out labPad9);
            btnPadAdd = AddKey("+", 21, 2, out labPadAdd);
            btnCaps = AddKey("Caps", 0, 3, out labCaps);
            btnA = AddKey("A", 1, 3, out labA);
            btnS = AddKey("S", 2, 3, out labS);
            btnD = AddKey("D", 3, 3, out labD);
            btnF = AddKey("F", 4, 3, out labF);
            btnG = AddKey("G", 5, 3, out labG);
            btnH = AddKey("H", 6, 3, out labH);
            btnJ = AddKey("J", 7, 3, out labJ);
            btnK = AddKey("K", 8, 3, out labK);
            btnL = AddKey("L", 9, 3, out labL);
            btnSemicolon = AddKey(";", 10, 3, out labSemicolon);
            btntopdot = AddKey("'", 11, 3, out labtopdot);
            btnSlashR = AddKey("\\", 12, 3, out labSlashR);
            btnPad4 = AddKey("4", 18, 3, out labPad4);
            btnPad5 = AddKey("5", 19, 3, out labPad5);
            btnPad6 = AddKey("6", 20, 3, out labPad6);
            btnShiftL = AddKey("Shift", 0, 4, out labShiftL);
            btnZ = AddKey("Z", 1, 4, out labZ);
            btnX = AddKey("X", 2, 4, out labX);
            btnC = AddKey("C", 3, 4, out labC);
            btnV = AddKey("V", 4, 4, out labV);
            btnB = AddKey("B", 5, 4, out labB);
            btnN = AddKey("N", 6, 4, out labN);
            btnM = AddKey("M", 7, 4, out labM);
            btnComma = AddKey(",", 8, 4, out labComma);
            btndowndot = AddKey(".", 9, 4, out labdowndot);
            btnSlashL = AddKey("/", 10, 4, out labSlashL);
            btnShiftR = AddKey("Shift", 11, 4, out labShiftR);
            btnUp = AddKey("Up", 15, 4, out labUp);
            btnPad1 = AddKey("1", 18, 4, out labPad1);
            btnPad2 = AddKey("2", 19, 4, out labPad2);
            btnPad3 = AddKey("3", 20, 4, out labPad3);
            btnPadEnter = AddKey("Enter", 21, 4, out labPadEnter);
            btnCtrlL = AddKey("Ctrl", 0, 5, out labCtrlL);
            btnWinL = AddKey("Win", 1, 5, out labWinL);
            btnAltL = AddKey("Alt", 2, 5, out labAltL);
            btnSpace = AddKey("Space", 3, 5, out labSpace);
            btnAltR = AddKey("Alt", 9, 5, out labAltR);
            btnWL = AddKey("Win", 10, 5, out labWL);
            btnApp = AddKey("App", 11, 5, out labApp);
            btnCtrlR = AddKey("Ctrl", 12, 5, out labCtrlR);
            btnLeft = AddKey("Left", 14, 5, out labLeft);
            btnDown = AddKey("Down", 15, 5, out labDown);
            btnRight = AddKey("Right", 16, 5, out labRight);
            btnPad0 = AddKey("0", 18, 5, out labPad0);
            btnPaddot = AddKey(".", 20, 5, out labPaddot);
            btnSpace.Width = 42 + 44 * 5;
            //空位:未映射的按键都指向它
            btnnofunction = AddKey("", 0, 0, out labnofunction);
            btnnofunction.Size = Size.Empty;
            labnofunction.Size = Size.Empty;

            //键盘下方
            Add(this, new Label(), "VID", 21, 300, 30);
            txtVendorID = Add(this, new TextBox(), "", 51, 298, 50);
            txtVendorID.Enabled = false;
            Add(this, new Label(), "PID", 111, 300, 30);
            txtProductID = Add(this, new TextBox(), "", 141, 298, 50);
            txtProductID.Enabled = false;
            txtProductID.TextChanged += new EventHandler(txtProductID_TextChanged);
            btnEdit = Add(this, new Button(), "修改vidpid", 201, 297, 90);
            btnEdit.Click += new EventHandler(btnEdit_Click);
            ChkBoxDevice = Add(this, new CheckBox(), "设备", 311, 298, 55);
            ChkBoxDevice.Enabled = false;
            ChkBoxDevice.CheckedChanged += new EventHandler(ChkBoxDevice_CheckedChanged);
            labDeviceDisp = Add(this, new Label(), "未连接", 366, 302, 60);
            chkSuccess = Add(this, new CheckBox(), "校验成功", 441, 298, 90);
            btnAutoCheck = Add(this, new Button(), "自动校验", 541, 297, 80);
            btnAutoCheck.Click += new EventHandler(btnAutoCheck_Click);
            btnReSet = Add(this, new Button(), "复位", 631, 297, 80);
            btnReSet.Click += new EventHandler(btnReSet_Click);
            btnExit = Add(this, new Button(), "退出", 721, 297, 80);
            btnExit.Click += new EventHandler(btnExit_Click);
            btnApply = Add(this, new Button(), "修改参数", 21, 335, 80);
            btnApply.Click += new EventHandler(btnApply_Click);
            UpNum = Add(this, new NumericUpDown(), "", 111, 336, 60);
            UpNum.Maximum = 255;
            UpNum.Enabled = false;
            DownNum = Add(this, new NumericUpDown(), "", 181, 336, 60);
            DownNum.Maximum = 255;
            DownNum.Enabled = false;
            btnGetSetup = Add(this, new Button(), "读取参数", 251, 335, 80);
            btnGetSetup.Click += new EventHandler(btnGetSetup_Click);
            btnTMA3XXRESET = Add(this, new Button(), "TMA3XX复位", 341, 335, 100);
            btnTMA3XXRESET.Click += new EventHandler(btnTMA3XXRESET_Click);
            textBoxShowKey = Add(this, new TextBox(), "", 21, 370, 1010);
            textBoxShowKey.ReadOnly = true;

            timer1 = AddTimer(1000, new EventHandler(timer1_Tick));
            timer2 = AddTimer(1000, new EventHandler(timer2_Tick));
            timer3 = AddTimer(100, new EventHandler(timer3_Tick));
            timer4 = AddTimer(100, new EventHandler(timer4_Tick));
            timer5 = AddTimer(1000, new EventHandler(timer5_Tick));
            timer6 = AddTimer(1000, new EventHandler(timer6_Tick));
            timer7 = AddTimer(1000, new EventHandler(timer7_Tick));
            timer8 = AddTimer(1000, new EventHandler(timer8_Tick));

            Load += new EventHandler(frmMain_Load);
            FormClosing += new FormClosingEventHandler(FrmMain_FormClosing);
            FormClosed += new FormClosedEventHandler(frmMain_Closed);
            MouseDown += new MouseEventHandler(FrmMain_MouseDown);
            ResumeLayout(false);
            PerformLayout();
        }

        private MenuStrip menuStrip1;
        private ToolStripMenuItem ToolStripNormal, ToolStripLevel, chkFL8080, chkFL8000, kC320UToolStripMenuItem,
            kC370UToolStripMenuItem, kCXXXToolStripMenuItem, 设置ToolStripMenuItem, chkAutoCheckData, chkData, chkAtention;
        private Label keyboard, labResult, labDeviceDisp;
        private Panel groupTest, ModeSelect, SaveFile;
        private RadioButton rbtnTest, rbtnPCB, rbtnBASELINE, rabtnZero, rabtnOne, rabtnTwo, rabtnThree;
        private Button btnStart, btnSave, btnEdit, btnAutoCheck, btnReSet, btnExit, btnApply, btnGetSetup, btnTMA3XXRESET;
        private CheckBox chkAutoCircle, ChkBoxDevice, chkSuccess;
        private TextBox txtVendorID, txtProductID, textBoxShowKey;
        private NumericUpDown UpNum, DownNum;
        private Timer timer1, timer2, timer3, timer4, timer5, timer6, timer7, timer8;
        private Button btnEsc, btnF1, btnF2, btnF3, btnF4, btnF5, btnF6, btnF7, btnF8, btnF9, btnF10, btnF11,
            btnF12, btnPrint, btnScroll, btnPause, btnM1, btnM2, btnM3, btnM4, btnMR, btnLightUp,
            btnLightDown, btnUpdot, btn1, btn2, btn3, btn4, btn5, btn6, btn7, btn8, btn9, btn0, btnMinus,
            btnAdd, btnBack, btnInsert, btnHome, btnPgUp, btnPadNum, btnPadSlashL, btnPadMultip, btnPadMinus,
            btnTab, btnQ, btnW, btnE, btnR, btnT, btnY, btnU, btnI, btnO, btnP, btnBracketL, btnBracketR,
            btnReturn, btnDelete, btnEnd, btnPgDn, btnPad7, btnPad8, btnPad9, btnPadAdd, btnCaps, btnA, btnS,
            btnD, btnF, btnG, btnH, btnJ, btnK, btnL, btnSemicolon, btntopdot, btnSlashR, btnPad4, btnPad5,
            btnPad6, btnShiftL, btnZ, btnX, btnC, btnV, btnB, btnN, btnM, btnComma, btndowndot, btnSlashL,
            btnShiftR, btnUp, btnPad1, btnPad2, btnPad3, btnPadEnter, btnCtrlL, btnWinL, btnAltL, btnSpace,
            btnAltR, btnWL, btnApp, btnCtrlR, btnLeft, btnDown, btnRight, btnPad0, btnPaddot, btnnofunction;
        private Label labEsc, labF1, labF2, labF3, labF4, labF5, labF6, labF7, labF8, labF9, labF10, labF11,
            labF12, labPrint, labScroll, labPause, labM1, labM2, labM3, labM4, labMR, labLightUp,
            labLightDown, labUpdot, lab1, lab2, lab3, lab4, lab5, lab6, lab7, lab8, lab9, lab0, labMinus,
            labAdd, labBack, labInsert, labHome, labPgUp, labPadNum, labPadSlashL, labPadMultip, labPadMinus,
            labTab, labQ, labW, labE, labR, labT, labY, labU, labI, labO, labP, labBracketL, labBracketR,
            labReturn, labDelete, labEnd, labPgDn, labPad7, labPad8, labPad9, labPadAdd, labCaps, labA, labS,
            labD, labF, labG, labH, labJ, labK, labL, labSemicolon, labtopdot, labSlashR, labPad4, labPad5,
            labPad6, labShiftL, labZ, labX, labC, labV, labB, labN, labM, labComma, labdowndot, labSlashL,
            labShiftR, labUp, labPad1, labPad2, labPad3, labPadEnter, labCtrlL, labWinL, labAltL, labSpace,
            labAltR, labWL, labApp, labCtrlR, labLeft, labDown, labRight, labPad0, labPaddot, labnofunction;
    }
}
