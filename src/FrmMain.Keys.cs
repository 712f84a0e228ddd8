/*
 * Drives the key test screen of a keyboard test form: it maps key slots to on-screen buttons and
 * labels, colours them from key presses and sensor readings, and switches test modes. The keybtn
 * and keylab arrays share one index per key, so every painting routine colours a button and its
 * label together. Mode and model changes set the mode and tag fields, send reports through
 * SetOutData with short pauses, remove or reinstall the keyboard hook, and then call ModPass so
 * KeyMode can rebuild the layout and passKeyCount. One-shot timers chain a sensor check: timer5
 * judges the readings, timer6 restores the selected mode, and timer8 clears ischeckok.
 */
namespace GenericHid
{
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    public partial class FrmMain : Form
    {
                /// <summary>
                /// Two-state toggle driven by the button caption: the first click unlocks the VID
                /// and PID boxes and the second locks them again. Any other caption text makes a
                /// click do nothing, so both captions must stay exactly as written here.
                /// </summary>
                private void btnEdit_Click(object sender,System.EventArgs e)
                {
                    if (this.btnEdit.Text == "修改vidpid")
                    {
                        // In normal mode the hook is removed while the boxes are editable, so
                        // typing in them is not also caught by KeyboardHookProc.
                        if (this.ToolStripNormal.Checked)
                        {
                            _common.UnInsertHook();
                        }
                        this.btnEdit.Text = "确定";
                        this.txtVendorID.Enabled = true;
                        this.txtProductID.Enabled = true;
                    }
                    else if (this.btnEdit.Text == "确定")
                    {
                        // Removing the hook before installing it keeps a second hook from being
                        // added on top of one that may still be installed.
                        if (this.ToolStripNormal.Checked)
                        {
                            _common.UnInsertHook();
        
                            _common.InsertHook(new Common.HookProc(KeyboardHookProc));
                        }
                        
                        // The caption goes back to the edit prompt only after the hook is back, so
                        // the next click will unlock the boxes again.
                        this.btnEdit.Text = "修改vidpid";
                        this.txtVendorID.Enabled = false;
                        this.txtProductID.Enabled = false;
                    }
                }
        
                /// <summary>
                /// The hook is removed while UpNum and DownNum are edited, and installed again
                /// afterwards in normal test mode, as rbtnTest has it.
                /// </summary>
                private void btnApply_Click(object sender,System.EventArgs e)
                {
                    // The hook is removed on every click, even when the device checkbox is off, so
                    // the reinstall test further down decides whether a hook is active afterwards.
                    this._common.UnInsertHook();
                    // With the device checkbox off the caption never changes, so the click only
                    // removes and possibly reinstalls the hook.
                    if (ChkBoxDevice.Checked == true)
                    {
                        if (this.btnApply.Text == "修改参数")
                        {
                            this.btnApply.Text = "确定";
                            this.UpNum.Enabled = true;
                            this.DownNum.Enabled = true;
                        }
                        else if (this.btnApply.Text == "确定")
                        {
                            this.btnApply.Text = "修改参数";
                            this.UpNum.Enabled = false;
                            this.DownNum.Enabled = false;
                            // The numeric boxes are locked before SetConfig is sent, so the values
                            // sent cannot be edited while the report goes out.
                            SetOutData(SetConfig);
                        }
                    }
                    // Checking for the edit-prompt caption keeps the hook off while UpNum and
                    // DownNum are still editable. PCB and baseline modes never get a hook back
                    // from this handler.
                    if (this.btnApply.Text == "修改参数" && this.ToolStripNormal.Checked && this.rbtnTest.Checked)
                    {
                        this._common.InsertHook(new Common.HookProc(KeyboardHookProc));
                    }
        
                }
        
                /// <summary>
                /// Requests the device configuration. Nothing is sent unless a device has been
                /// detected and the device checkbox is ticked.
                /// </summary>
                private void btnGetSetup_Click(object sender,System.EventArgs e)
                {
                    if ((myDeviceDetected == true) && (ChkBoxDevice.Checked == true))
                    {
                        SetOutData(GetConfig);
                    }
                }
        
                /// <summary>
                /// Must run before InitKeysbtn and InitKeyslab, which overwrite only the slots of
                /// real keys. Every other slot keeps the placeholder control, so loops over all
                /// KeysNum slots never reach a null entry.
                /// </summary>
                public void InitKeyData()
                {
                    for (int i = 0; i < KeysNum; i++)
                    {
                        // Every unused slot points at the same placeholder button and label, so
                        // colouring any one of those slots colours the shared control for all of
                        // them.
                        keybtn[i] = btnnofunction;
                        PressKeyState[i] = 0;
                        keylab[i] = labnofunction;
                    }
                }
        
                /// <summary>
                /// Slot indices match the USB HID keyboard usage IDs, for example A at 4, Enter at
                /// 40, Esc at 41 and left Ctrl at 224. Index 231 is written, so keybtn must hold at
                /// least 232 entries.
                /// </summary>
                public void InitKeysbtn()
                {
                    keybtn[41] = btnEsc;
                    keybtn[58] = btnF1;
                    keybtn[59] = btnF2;
                    keybtn[60] = btnF3;
                    keybtn[61] = btnF4;
                    keybtn[62] = btnF5;
                    keybtn[63] = btnF6;
                    keybtn[64] = btnF7;
                    keybtn[65] = btnF8;
                    keybtn[66] = btnF9;
                    keybtn[67] = btnF10;
                    keybtn[68] = btnF11;
                    keybtn[69] = btnF12;
                    keybtn[70] = btnPrint;
                    keybtn[71] = btnScroll;
                    keybtn[72] = btnPause;
                    keybtn[53] = btnUpdot;
                    keybtn[30] = btn1;
                    keybtn[31] = btn2;
                    keybtn[32] = btn3;
                    keybtn[33] = btn4;
                    keybtn[34] = btn5;
                    keybtn[35] = btn6;
                    keybtn[36] = btn7;
                    keybtn[37] = btn8;
                    keybtn[38] = btn9;
                    keybtn[39] = btn0;
                    keybtn[45] = btnMinus;
                    keybtn[46] = btnAdd;
                    keybtn[42] = btnBack;
                    keybtn[73] = btnInsert;
                    keybtn[74] = btnHome;
                    keybtn[75] = btnPgUp;
        
                    keybtn[43] = btnTab;
                    keybtn[20] = btnQ;
                    keybtn[26] = btnW;
                    keybtn[8] = btnE;
                    keybtn[21] = btnR;
                    keybtn[23] = btnT;
                    keybtn[28] = btnY;
                    keybtn[24] = btnU;
                    keybtn[12] = btnI;
                    keybtn[18] = btnO;
                    keybtn[19] = btnP;
                    keybtn[47] = btnBracketL;
                    keybtn[48] = btnBracketR;
                    keybtn[40] = btnReturn;
                    keybtn[76] = btnDelete;
                    keybtn[77] = btnEnd;
                    keybtn[78] = btnPgDn;
        
                    keybtn[57] = btnCaps;
                    keybtn[4] = btnA;
                    keybtn[22] = btnS;
                    keybtn[7] = btnD;
                    keybtn[9] = btnF;
                    keybtn[10] = btnG;
                    keybtn[11] = btnH;
                    keybtn[13] = btnJ;
                    keybtn[14] = btnK;
                    keybtn[15] = btnL;
                    keybtn[51] = btnSemicolon;
                    keybtn[52] = btntopdot;
                    keybtn[49] = btnSlashR;
                    // Modifier keys sit in the 224 to 231 block, away from the letter and digit
                    // slots.
                    keybtn[225] = btnShiftL;
                    keybtn[29] = btnZ;
                    keybtn[27] = btnX;
                    keybtn[6] = btnC;
                    keybtn[25] = btnV;
                    keybtn[5] = btnB;
                    keybtn[17] = btnN;
                    keybtn[16] = btnM;
                    keybtn[54] = btnComma;
                    keybtn[55] = btndowndot;
                    keybtn[56] = btnSlashL;
                    keybtn[229] = btnShiftR;
                    keybtn[82] = btnUp;
        
                    keybtn[224] = btnCtrlL;
                    keybtn[227] = btnWinL;
                    keybtn[226] = btnAltL;
                    keybtn[44] = btnSpace;
                    keybtn[230] = btnAltR;
                    keybtn[231] = btnWL;
                    keybtn[101] = btnApp;
                    keybtn[228] = btnCtrlR;
                    keybtn[80] = btnLeft;
                    keybtn[81] = btnDown;
                    keybtn[79] = btnRight;
        
                    //numpad button
                    keybtn[83] = btnPadNum;
                    keybtn[84] = btnPadSlashL;
                    keybtn[85] = btnPadMultip;
                    keybtn[86] = btnPadMinus;
                    keybtn[95] = btnPad7;
                    keybtn[96] = btnPad8;
                    keybtn[97] = btnPad9;
                    keybtn[87] = btnPadAdd;
                    keybtn[92] = btnPad4;
                    keybtn[93] = btnPad5;
                    keybtn[94] = btnPad6;
                    keybtn[89] = btnPad1;
                    keybtn[90] = btnPad2;
                    keybtn[91] = btnPad3;
                    keybtn[88] = btnPadEnter;
                    keybtn[98] = btnPad0;
                    keybtn[99] = btnPaddot;
        
                    //multimedia button
                    keybtn[KEY_105_Data] = btnM1;
                    keybtn[KEY_106_Data] = btnM2;
                    keybtn[KEY_107_Data] = btnM3;
                    keybtn[KEY_108_Data] = btnM4;
        
                }
        
                /// <summary>
                /// Must use exactly the same indices as InitKeysbtn, because KeyStatusDisplay and Clearall
                /// colour keybtn[i] and keylab[i] as a pair.
                /// </summary>
                public void InitKeyslab()
                {
                    // Each index here pairs a label with the button that InitKeysbtn put in the
                    // same slot.
                    keylab[41] = labEsc;
                    keylab[58] = labF1;
                    keylab[59] = labF2;
                    keylab[60] = labF3;
                    keylab[61] = labF4;
                    keylab[62] = labF5;
                    keylab[63] = labF6;
                    keylab[64] = labF7;
                    keylab[65] = labF8;
                    keylab[66] = labF9;
                    keylab[67] = labF10;
                    keylab[68] = labF11;
                    keylab[69] = labF12;
                    keylab[70] = labPrint;
                    keylab[71] = labScroll;
                    keylab[72] = labPause;
                    keylab[53] = labUpdot;
                    keylab[30] = lab1;
                    keylab[31] = lab2;
                    keylab[32] = lab3;
                    keylab[33] = lab4;
                    keylab[34] = lab5;
                    keylab[35] = lab6;
                    keylab[36] = lab7;
                    keylab[37] = lab8;
                    keylab[38] = lab9;
                    keylab[39] = lab0;
                    keylab[45] = labMinus;
                    keylab[46] = labAdd;
                    keylab[42] = labBack;
                    keylab[73] = labInsert;
                    keylab[74] = labHome;
                    keylab[75] = labPgUp;
        
                    keylab[43] = labTab;
                    keylab[20] = labQ;
                    keylab[26] = labW;
                    keylab[8] = labE;
                    keylab[21] = labR;
                    keylab[23] = labT;
                    keylab[28] = labY;
                    keylab[24] = labU;
                    keylab[12] = labI;
                    keylab[18] = labO;
                    keylab[19] = labP;
                    keylab[47] = labBracketL;
                    keylab[48] = labBracketR;
                    keylab[40] = labReturn;
                    keylab[76] = labDelete;
                    keylab[77] = labEnd;
                    keylab[78] = labPgDn;
        
                    keylab[57] = labCaps;
                    keylab[4] = labA;
                    keylab[22] = labS;
                    keylab[7] = labD;
                    keylab[9] = labF;
                    keylab[10] = labG;
                    keylab[11] = labH;
                    keylab[13] = labJ;
                    keylab[14] = labK;
                    keylab[15] = labL;
                    keylab[51] = labSemicolon;
                    keylab[52] = labtopdot;
                    keylab[49] = labSlashR;
                    keylab[225] = labShiftL;
                    keylab[29] = labZ;
                    keylab[27] = labX;
                    keylab[6] = labC;
                    keylab[25] = labV;
                    keylab[5] = labB;
                    keylab[17] = labN;
                    keylab[16] = labM;
                    keylab[54] = labComma;
                    keylab[55] = labdowndot;
                    keylab[56] = labSlashL;
                    keylab[229] = labShiftR;
                    keylab[82] = labUp;
        
                    keylab[224] = labCtrlL;
                    keylab[227] = labWinL;
                    keylab[226] = labAltL;
                    keylab[44] = labSpace;
                    keylab[230] = labAltR;
                    keylab[231] = labWL;
                    keylab[101] = labApp;
                    keylab[228] = labCtrlR;
                    keylab[80] = labLeft;
                    keylab[81] = labDown;
                    keylab[79] = labRight;
        
                    //numpad button
                    keylab[83] = labPadNum;
                    keylab[84] = labPadSlashL;
                    keylab[85] = labPadMultip;
                    keylab[86] = labPadMinus;
                    keylab[95] = labPad7;
                    keylab[96] = labPad8;
                    keylab[97] = labPad9;
                    keylab[87] = labPadAdd;
                    keylab[92] = labPad4;
                    keylab[93] = labPad5;
                    keylab[94] = labPad6;
                    keylab[89] = labPad1;
                    keylab[90] = labPad2;
                    keylab[91] = labPad3;
                    keylab[88] = labPadEnter;
                    keylab[98] = labPad0;
                    keylab[99] = labPaddot;
        
                    //multimedia button
                    keylab[KEY_105_Data] = labM1;
                    keylab[KEY_106_Data] = labM2;
                    keylab[KEY_107_Data] = labM3;
                    keylab[KEY_108_Data] = labM4;
        
                }
        
                /// <summary>
                /// Paints one key slot from drawmode: 0 white, 1 red, 2 blue, 3 yellow. When
                /// isFillKey is false nothing happens at all, and isKeyUp is not updated either.
                /// </summary>
                private void KeyStatusDisplay(int keynum, int drawmode)
                {
                    //填充按键
                    if (isFillKey == true)
                    {
                        // A drawmode outside 0 to 3 matches no case and leaves the key and the
                        // flags unchanged.
                        switch (drawmode)
                        {
                            case 0:
                                if (keybtn[keynum].Visible == true)
                                {
                                    keybtn[keynum].BackColor =Color.White;
                                    keylab[keynum].BackColor =Color.White;
                                }
                
                                break;
                
                            case 1:
                                // isKeyUp is updated before the visibility test, so a press on a
                                // hidden key still changes it even though nothing is painted.
                                isKeyUp = true;
                                if (keybtn[keynum].Visible == true)
                                {
                                    keybtn[keynum].BackColor = Color.Red;
                                    keylab[keynum].BackColor =Color.Red;
                                }
                
                                break;
                
                            case 2:
                                isKeyUp = false;
                                if (keybtn[keynum].Visible == true)
                                {
                                    // DrawPass finds tested keys by comparing BackColor with this
                                    // exact ARGB value, so the two colours must stay identical or
                                    // no key will ever be counted.
                                    keybtn[keynum].BackColor = Color.FromArgb(0, 120, 200);
                                    keylab[keynum].BackColor = Color.FromArgb(0, 120, 200);
                                    // Pass is re-evaluated only when a visible key turns blue.
                                    // Turning a key white, red or yellow does not clear a Pass
                                    // already on screen.
                                    DrawPass();//填充按键
                                }
                
                                break;
                
                            case 3:
                                if (keybtn[keynum].Visible == true)
                                {
                                    keybtn[keynum].BackColor =Color.Yellow;
                                    keylab[keynum].BackColor = Color.Yellow;
                                }
                
                                break;
                        }
                    }
        
                }
        
                /// <summary>
                /// Resets the whole test: the result label, every slot's colour and label text, the
                /// press states, the okkey latches and max. Callers use it before and after mode
                /// changes so old results do not carry over.
                /// </summary>
                private void Clearall()
                {
                    
                    max = 0;
                    this.labResult.ForeColor = Color.Black;
                    this.labResult.Text = "";
                    // Works on every slot, hidden or not, unlike KeyStatusDisplay, so a key that
                    // was hidden while blue still goes back to white.
                    for (int i = 0; i < KeysNum; i++)
                    {
                        keybtn[i].BackColor =Color.White;
                        PressKeyState[i] = 0;
                        keylab[i].BackColor = Color.White;
                        // The key label captions are emptied here as well as recoloured.
                        keylab[i].Text = string.Empty;
                        okkey[i] = 0;
                    }
                }
        
                /// <summary>
                /// Pass is shown only when the number of blue keys equals passKeyCount exactly. If
                /// passKeyCount is 0, or extra keys turn blue, the result stays blank. For example,
                /// with the 16-key list in KeyMode, 16 blue keys show Pass and 15 or 17 do not.
                /// </summary>
                private void DrawPass()
                {
                    // With the device checkbox off the result label is left as it is.
                    if (ChkBoxDevice.Checked == true)
                    {
                        int num = 0;
                        // Counts by colour, not by visibility, over all KeysNum slots. A key
                        // hidden after turning blue still counts, and a blue placeholder counts
                        // once for every slot that shares it.
                        for (int i = 0; i < KeysNum; i++)
                        {
                            //统计填充了的按键数
                            if (keybtn[i].BackColor ==Color.FromArgb(0, 120, 200))
                            {
                                num++;
        
                            }
                        }
                        // The passKeyCount > 0 guard stops an unconfigured layout, where 0 keys are
                        // blue, from showing Pass immediately.
                        if ((num == passKeyCount) && (passKeyCount > 0))
                        {
                            labResult.ForeColor = Color.Red;
                            labResult.Text = "Pass";
                        }
                        else
                        {
                            labResult.ForeColor = Color.Black;
                            labResult.Text = "";
                        }
        
                    }
                }
        
                /// <summary>
                /// Switches between normal mode (Tag 1) and level test (Tag 2). Both paths clear
                /// the display, reinstall the hook, send the device reports in a fixed order, swap
                /// which menu item is checked and move the result group, and then the layout is
                /// rebuilt.
                /// </summary>
                private void ToolStripMode_Click(object sender,System.EventArgs e)
                {
                    Clearall();
                    ModeClick = true;
                    // rabtnZero is selected on every menu click, so a later switch to level test
                    // starts at level zero.
                    this.rabtnZero.Checked = true;
        
                    ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
                    // Convert.ToInt16 turns a null Tag into 0, which matches no case, and throws
                    // if the Tag text is not a number that fits in 16 bits.
                    int t = Convert.ToInt16(menuItem.Tag);
        
                    switch (t)
                    {
                        case 1://正常模式
                            mode = 0;
                            // Setting Checked from code raises CheckedChanged but not Click, so
                            // rbtnTest_Click does not run. Its steps are repeated in this case
                            // instead.
                            this.rbtnTest.Checked = true;
                            Clearall();
                            this.SetOutData(SetMode);
                            // Thread.Sleep blocks the UI thread for 20 ms between reports, so
                            // ProductTestMode is sent 20 ms after SetMode.
                            Thread.Sleep(20);
                            this.SetOutData(ProductTestMode);
                            // Removing the hook before installing it keeps only one hook in place
                            // after repeated clicks.
                            this._common.UnInsertHook();
                            this._common.InsertHook(new Common.HookProc(KeyboardHookProc));
                            this.ToolStripNormal.Checked = true;
                            this.ToolStripLevel.Checked = false;
        
                            this.ModeSelect.Visible = false;
                            this.ModeSelect.Enabled = false;
                            this.SaveFile.Visible = false;
                            this.SaveFile.Enabled = false;
                            
                            //判断是否要隐藏右边的按键“Mode”  group
                            this.labResult.Location = new Point(360, 33);
                            // The result label and test group move to the left side, with the
                            // label to the right of the group.
                            this.groupTest.Location = new Point(200, 33);
                            this.groupTest.Visible = true;
                            this.labResult.Visible = true;
                            // The chosen mode is written to the XML file as "1", and level test as
                            // "2", so the choice is stored in Date_BootTriger_Dir.
                            _xml.EditCurrentMode(Date_BootTriger_Dir, "1");
                            break;
        
                        case 2://水平测试
                            // Level test also runs with the hook installed, after removing any
                            // earlier one.
                            this._common.UnInsertHook();
                            this._common.InsertHook(new Common.HookProc(KeyboardHookProc));
        
                            this.Clearall();
                            // Order: leave product test mode, send CAPS_MODE, set mode to 0, then
                            // send SetMode, with 20 ms pauses between the first three reports.
                            this.SetOutData(ExitProductTestMode);
                            Thread.Sleep(20);
                            this.SetOutData(CAPS_MODE);
                            Thread.Sleep(20);
                            mode = 0;
                            this.SetOutData(SetMode);
                            this.Clearall();
        
                            this.rabtnZero.Enabled = true;
                            this.ToolStripNormal.Checked = false;
                            this.ToolStripLevel.Checked = true;
                            this.ModeSelect.Visible = true;
                            this.ModeSelect.Enabled = true;
                            this.SaveFile.Visible = true;
                            this.SaveFile.Enabled = true;
        
                            //判断是否要隐藏左边的按键“Mode”  group
                            this.labResult.Visible = false;
                            // In level test the test group and result label are hidden and parked
                            // on the right, while the level selector and file-saving items become
                            // usable.
                            this.groupTest.Visible = false;
                            this.groupTest.Location = new Point(625, 33);
                            this.labResult.Location = new Point(745, 33);
                            _xml.EditCurrentMode(Date_BootTriger_Dir, "2");
                            break;
                    }
                    // Runs after either case, and also when the Tag matched neither, so the layout
                    // always follows the current mode and tag fields.
                    ModPass(mode, tag);
                }
        
                /// <summary>
                /// Normal test mode, mode 0. The layout is rebuilt first, then the hook is
                /// reinstalled and SetMode followed by ProductTestMode is sent. The display and the
                /// success box are cleared last, so the new test starts empty.
                /// </summary>
                private void rbtnTest_Click(object sender,System.EventArgs e)
                {
                    mode = 0; //模式为0
                    ModPass(mode, tag);
                    this._common.UnInsertHook();
                    this._common.InsertHook(new Common.HookProc(KeyboardHookProc));
                    this.SetOutData(SetMode);
                    Thread.Sleep(20);
                    this.SetOutData(ProductTestMode);
                    this.Clearall();
                    chkSuccess.Checked = false;
                }
        
                /// <summary>
                /// PCB mode, mode 2. The hook is removed and not reinstalled, and SetMode is sent
                /// twice with a 20 ms pause, without ProductTestMode.
                /// </summary>
                private void rbtnPCB_Click(object sender,System.EventArgs e)
                {
                    mode = 2; //模式为2
                    ModPass(mode, tag);
                    this._common.UnInsertHook();
                    this.SetOutData(SetMode);
                    Thread.Sleep(20);
                    this.SetOutData(SetMode);
                    this.Clearall();
                }
        
                /// <summary>
                /// Selects model tag 0. KeyMode has no case for tags 0 and 1, so these models get
                /// only the reset from ModPass: every key shown and passKeyCount 0, which means
                /// Pass never appears.
                /// </summary>
                private void chkFL8080_Click(object sender,System.EventArgs e)
                {
                    tag = 0;
                    ModPass(mode, tag);
                    keyboard.Text = chkFL8080.Text;
                    // The model menu items act as one exclusive group, so each model handler
                    // unchecks the others and checks its own item.
                    this.chkFL8080.Checked = true;
                    this.chkFL8000.Checked = false;
                    this.kC370UToolStripMenuItem.Checked = false;
                    this.kC320UToolStripMenuItem.Checked = false;
                    this.kCXXXToolStripMenuItem.Checked = false;
                }
        
                /// <summary>
                /// Selects model tag 1. As with tag 0, only the reset from ModPass applies.
                /// </summary>
                private void chkFL8000_Click(object sender,System.EventArgs e)
                {
                    tag = 1;
                    ModPass(mode, tag);
                    this.chkFL8080.Checked = false;
                    this.kC370UToolStripMenuItem.Checked = false;
                    keyboard.Text = chkFL8000.Text;
                    this.kC320UToolStripMenuItem.Checked = false;
                    this.kCXXXToolStripMenuItem.Checked = false;
                    this.chkFL8000.Checked = true;
                }
        
                /// <summary>
                /// On close the device gets the same sequence as on entry to level test: leave
                /// product test mode, CAPS_MODE, then SetMode with mode 0. The close is not
                /// cancelled and the hook is not removed here.
                /// </summary>
                private void FrmMain_FormClosing(object sender,FormClosingEventArgs e)
                {
                    SetOutData(ExitProductTestMode);
                    Thread.Sleep(20);
                    SetOutData(CAPS_MODE);
                    Thread.Sleep(20);
                    mode = 0;
                    SetOutData(SetMode);
        
                }
        
                /// <summary>
                /// 使用说明
                /// </summary>
                private void chkAtention_Click(object sender,System.EventArgs e)
                {
                    // Shown modally, so the main form waits until the help dialog is closed.
                    AttentionForm form = new AttentionForm();
                    form.ShowDialog();
                }
        
                /// <summary>
                /// One-shot check of all sensor readings. A slot passes when its reading lies
                /// strictly between CurMinData and CurMaxData. Failing slots turn yellow and
                /// passing ones white, and the passes are counted against sensorcount.
                /// </summary>
                private void timer5_Tick(object sender,System.EventArgs e)
                {
                    // Disabling the timer first makes the check run once per start, even while the
                    // message box below is open.
                    timer5.Enabled = false;
                    int num = 0;
                    if (tag == 5)
                    {
                        // Listed slots are never marked as failing. They take the white branch and
                        // add to num whatever their reading, and tag 5 skips five more slots than
                        // the other models.
                        int[] skipKeys = new int[] { 1, 8, 16, 22, 32, 40, 62, 70, 78, 80, 87, 88, 95, 96, 103, 104, 111, 112, 119, 120, 127 };
                        for (int i = 0; i < KeysNum; i++)
                        {
                            // Example with CurMinData 100 and CurMaxData 900: a reading of 100 or
                            // 900 fails, while 101 and 899 pass. A skipped slot such as 16 passes
                            // even at 100.
                            if ((sensor[i] <= CurMinData || sensor[i] >= CurMaxData) && Array.IndexOf(skipKeys, i) < 0)//未通过,特殊键不检查
                            {
                                KeyStatusDisplay(i, 3);
                            }
                            else
                            {
                                KeyStatusDisplay(i, 0);
                                // num counts passing and skipped slots alike, including slots that
                                // are hidden or use the placeholder, since colouring depends on
                                // visibility but counting does not.
                                num++;
                            }
                        }
                    }
                    else
                    {
                        int[] skipKeys = new int[] { 16, 62, 70, 78, 80, 87, 88, 95, 96, 103, 104, 111, 112, 119, 120, 127 };
                        for (int i = 0; i < KeysNum; i++)
                        {
                            if ((sensor[i] <= CurMinData || sensor[i] >= CurMaxData) && Array.IndexOf(skipKeys, i) < 0)//未通过,特殊键不检查
                            {
                                KeyStatusDisplay(i, 3);
                            }
                            else
                            {
                                KeyStatusDisplay(i, 0);
                                num++;
                            }
                        }
                    }
        
                    //判断key是否全部亮了
                    if (num == sensorcount)
                    {
                        // Success needs num to equal sensorcount exactly, so one reading too many
                        // or too few in range also counts as failure.
                        this.chkSuccess.Checked = true;
                    }
        
                    else
                    {
                        // A modal message box reports the failure, and the chain continues only
                        // after it is closed.
                        MessageBox.Show("校验失败");
                    }
                    isautocheckclick = false;
                    // Hands over to timer6, which clears the screen and puts the device back into
                    // the selected mode.
                    timer6.Enabled = true;
                }
        
                /// <summary>
                /// One-shot step after the sensor check. It clears the screen, resends the reports
                /// for whichever mode radio is selected in the active menu mode, and then starts
                /// timer8.
                /// </summary>
                private void timer6_Tick(object sender,System.EventArgs e)
                {
                    timer6.Enabled = false;
                    this.Clearall();
                    if (ToolStripNormal.Checked == true)
                    {
                        // Only the normal test radio gets the hook and ProductTestMode again. PCB
                        // and baseline resend SetMode twice with the hook removed.
                        if (this.rbtnTest.Checked == true)
                        {
                            this.mode = 0;
                            this._common.UnInsertHook();
                            this._common.InsertHook(new Common.HookProc(KeyboardHookProc));
                            this.SetOutData(SetMode);
                            Thread.Sleep(20);
                            this.SetOutData(ProductTestMode);
                            this.Clearall();
                        }
                        else if (this.rbtnPCB.Checked == true)
                        {
                            this.mode = 2;
                            this._common.UnInsertHook();
                            this.SetOutData(SetMode);
                            Thread.Sleep(20);
                            this.SetOutData(SetMode);
                            this.Clearall();
                        }
                        else if (this.rbtnBASELINE.Checked == true)
                        {
                            this.mode = 3;
                            this._common.UnInsertHook();
                            this.SetOutData(SetMode);
                            Thread.Sleep(20);
                            this.SetOutData(SetMode);
                            this.Clearall();
                        }
                    }
                    else if (ToolStripLevel.Checked == true)
                    {
                        // Level test always leaves product test mode and sends CAPS_MODE first.
                        // Then the selected level, 0 to 3, becomes mode and SetMode is sent twice.
                        this._common.UnInsertHook();
                        this.Clearall();
                        this.SetOutData(ExitProductTestMode);
                        Thread.Sleep(20);
                        this.SetOutData(CAPS_MODE);
                        Thread.Sleep(20);
                        if (this.rabtnZero.Checked == true)
                        {
                            this.mode = 0;
                            this._common.UnInsertHook();
                            this.SetOutData(SetMode);
                            Thread.Sleep(20);
                            this.SetOutData(SetMode);
                            this.Clearall();
                        }
                        else if (this.rabtnOne.Checked == true)
                        {
                            this.mode = 1;
                            this._common.UnInsertHook();
                            this.SetOutData(SetMode);
                            Thread.Sleep(20);
                            this.SetOutData(SetMode);
                            this.Clearall();
                        }
                        else if (this.rabtnTwo.Checked == true)
                        {
                            this.mode = 2;
                            this._common.UnInsertHook();
                            this.SetOutData(SetMode);
                            Thread.Sleep(20);
                            this.SetOutData(SetMode);
                            this.Clearall();
                        }
                        else if (this.rabtnThree.Checked == true)
                        {
                            this.mode = 3;
                            this._common.UnInsertHook();
                            this.SetOutData(SetMode);
                            Thread.Sleep(20);
                            this.SetOutData(SetMode);
                            this.Clearall();
                        }
                    }
                    // timer8 starts even when no radio was selected and only the clear ran.
                    timer8.Enabled = true;
                }
        
                /// <summary>
                /// Reloads the range limits from the XML file, removes the hook and opens the range
                /// dialog modally with the current limits. The hook is not reinstalled when the
                /// dialog closes.
                /// </summary>
                private void chkAutoCheckData_Click(object sender,System.EventArgs e)
                {
                    Clearall();
                    _xml.ReadDataBase(Date_BootTriger_Dir);
                    // Convert.ToInt16 throws if a stored limit is not a number that fits in 16
                    // bits, so a bad file value stops the handler before the dialog opens.
                    CurMinData = Convert.ToInt16(_xml.Curmindata);
                    CurMaxData = Convert.ToInt16(_xml.Curmaxdata);
                    _common.UnInsertHook();
                    AutoCheckDataForm frm = new AutoCheckDataForm(CurMinData, CurMaxData);
                    frm.ShowDialog();
                }
        
                /// <summary>
                /// Paints every slot from its sensor reading with the same open range as timer5,
                /// but with no skipped slots and no counting.
                /// </summary>
                private void ShowPressKey()
                {
                    for (int i = 0; i < KeysNum; i++)
                    {
                        if (sensor[i] <= CurMinData || sensor[i] >= CurMaxData)
                        {
                            KeyStatusDisplay(i, 3);
                        }
                        else
                        {
                            KeyStatusDisplay(i, 0);
                        }
        
                        //“Pause”按键
                        if (sensor[72] <= CurMinData || sensor[72] >= CurMaxData)
                        {
                            KeyStatusDisplay(72, 3);
                        }
                        else
                        {
                            KeyStatusDisplay(72, 0);
                        }
                    }
                }
        /// <summary>
        /// Paints failing readings yellow and the rest white, but only in baseline mode (level
        /// three or the normal baseline radio) and only once isshowworngkey is true.
        /// </summary>
        private void ShowWrongKey()
        {
            // Both parts must hold: the baseline selection in either menu mode, and the flag that
            // timer7 sets after rbtnBASELINE_Click.
            if (
                   ((this.ToolStripLevel.Checked == true && rabtnThree.Checked == true) || (this.ToolStripNormal.Checked == true && rbtnBASELINE.Checked == true))
                   &&
                   isshowworngkey == true)
        
            {
                for (int i = 0; i < KeysNum; i++)
                {
                    if (sensor[i] <= CurMinData || sensor[i] >= CurMaxData)
                    {
                        KeyStatusDisplay(i, 3);
                    }
                    else
                    {
                        KeyStatusDisplay(i, 0);
                    }
        
                    //“Pause”按键
                    if (sensor[72] <= CurMinData || sensor[72] >= CurMaxData)
                    {
                        KeyStatusDisplay(72, 3);
                    }
                    else
                    {
                        KeyStatusDisplay(72, 0);
                    }
                }
            }
        }
        
                /// <summary>
                /// One-shot delay. Until it fires, ShowWrongKey paints nothing after a switch to
                /// baseline mode.
                /// </summary>
                private void timer7_Tick(object sender,System.EventArgs e)
                {
                    timer7.Enabled = false;
                    isshowworngkey = true;
                }
        
                /// <summary>
                /// Reloads CurMyData from the XML file, removes the hook and opens the data dialog
                /// modally. Convert.ToInt16 throws on a stored value that is not a 16-bit number.
                /// </summary>
                private void chkData_Click(object sender,System.EventArgs e)
                {
                    Clearall();
                    _xml.ReadDataBase(Date_BootTriger_Dir);
                    CurMyData = Convert.ToInt16(_xml.Curmydata);
                    _common.UnInsertHook();
        
                    MyDataForm frm = new MyDataForm(CurMyData);
                    frm.ShowDialog();
                }
        
                /// <summary>
                /// In PCB mode (normal PCB or level two), latches okkey to 1 for each slot whose
                /// sensor_R reading reaches CurMyData. A latched slot stays 1 until Clearall resets
                /// it.
                /// </summary>
                private void IsOKKey()
                {
                    if ((ToolStripNormal.Checked == true && rbtnPCB.Checked == true) || (ToolStripLevel.Checked == true && rabtnTwo.Checked == true))
                    {
                        for (int i = 0; i < KeysNum; i++)
                        {
                            // With CurMyData 50, a reading of 49 leaves the slot at 0 and a
                            // reading of 50 or more sets it to 1. Later lower readings do not
                            // clear it.
                            if (okkey[i] == 0 && sensor_R[i] >= CurMyData)
                            {
                                okkey[i] = 1;
                            }
        
                        }
                    }
                }
        
                /// <summary>
                /// Last one-shot step of the check chain, run after timer6 has restored the mode.
                /// </summary>
                private void timer8_Tick(object sender,System.EventArgs e)
                {
                    timer8.Enabled = false;
                    ischeckok = false;
                }
        
                /// <summary>
                /// Sends TMA3XX_RESET through SetOutData with no mode or hook change.
                /// </summary>
                private void btnTMA3XXRESET_Click(object sender,System.EventArgs e)
                {
                    SetOutData(TMA3XX_RESET);
                }
        
                /// <summary>
                /// Baseline mode, mode 3. The display is cleared before the layout is rebuilt, the
                /// hook is removed, and SetMode is sent twice.
                /// </summary>
                private void rbtnBASELINE_Click(object sender,System.EventArgs e)
                {
                    mode = 3;
                    Clearall();
                    ModPass(mode, tag);
                    this._common.UnInsertHook();
                    this.SetOutData(SetMode);
                    // The pause between the two SetMode reports is 100 ms here, against 20 ms in
                    // the other mode handlers.
                    Thread.Sleep(100);
                    this.SetOutData(SetMode);
                    // Starts the delay after which ShowWrongKey may paint results for baseline
                    // mode.
                    timer7.Enabled = true;
                    chkSuccess.Checked = false;
                }
        
                /// <summary>
                /// Selects model tag 3. KeyMode gives it the reduced 16-key layout only in PCB
                /// mode.
                /// </summary>
                private void kC320UToolStripMenuItem_Click(object sender,System.EventArgs e)
                {
                    tag = 3;
                    ModPass(mode, tag);
                    keyboard.Text = kC320UToolStripMenuItem.Text;
                    this.kCXXXToolStripMenuItem.Checked = false;
                    this.chkFL8080.Checked = false;
                    this.chkFL8000.Checked = false;
                    this.kC370UToolStripMenuItem.Checked = false;
                    this.kC320UToolStripMenuItem.Checked = true;
                }

        /// <summary>
        /// Shows every key again at its stored place, then applies the layout of the model.
        /// </summary>
        private void ModPass(int mode, int tag)
        {
            // passKeyCount is zeroed before the layout is chosen, so any model and mode that
            // KeyMode does not handle ends with 0 and cannot show Pass.
            passKeyCount = 0;
            KeyBoardVisble();
            // KeyMode runs after the reset so its hiding and repositioning are applied last.
            KeyMode(mode);
        }

        /// <summary>
        /// Chooses the layout from the tag field and the mode parameter. Tags 3 and 4 in mode 2
        /// with the PCB radio checked get a 16-key grid, and tag 5 gets the KCXXX layout in any
        /// mode. Every other combination leaves the reset layout unchanged.
        /// </summary>
        private void KeyMode(int mode)
        {
            // The switch reads the tag field, so tag must be set before ModPass is called.
            switch (tag)
            {
                case 3: //KC320U
                    switch (mode)
                    {
                        case 2:
                            // Mode alone is not enough: the PCB radio must also be checked, which
                            // matters when mode 2 comes from level two.
                            if (rbtnPCB.Checked == true)
                            {
                                // Only these indices stay visible, and passKeyCount is set to their
                                // count, so Pass requires every listed key and no others. Every
                                // index must be below KeysNum.
                                int[] referKey = new int[] { 58, 43, 41, 57, 94, 83, 29, 93, 91, 71, 227, 56, 35, 34, 55, 89 };

                                passKeyCount = referKey.Length;

                                // Every slot is hidden first, so only the listed keys can be
                                // coloured, because KeyStatusDisplay skips hidden controls.
                                for (int counter = 0; counter < KeysNum; counter++)
                                {
                                    keybtn[counter].Visible = false;
                                    keylab[counter].Visible = false;
                                }

                                // Showing the listed slots after hiding all of them keeps a
                                // duplicate index harmless, but passKeyCount would then be larger
                                // than the number of keys that can turn blue.
                                for (int counter = 0; counter < referKey.Length; counter++)
                                {
                                    int j = referKey[counter];
                                    keybtn[j].Visible = true;
                                    keylab[j].Visible = true;
                                }

                                int x0, y0;
                                // The grid is shifted 200 px right and 20 px up. For example btnF1
                                // lands at (275 + 200, 58 - 20) = (475, 38). Columns are 44 px
                                // apart and rows 39 px apart, and each label sits 2 px right and
                                // 19 px below its button.
                                x0 = 200;
                                y0 = 20;
                                //HelpKey
                                btnF1.Location = new System.Drawing.Point(275 + x0, 58 - y0);
                                labF1.Location = new System.Drawing.Point(277 + x0, 77 - y0);

                                btnTab.Location = new System.Drawing.Point(319 + x0, 58 - y0);
                                labTab.Location = new System.Drawing.Point(321 + x0, 77 - y0);

                                //第一行
                                btnEsc.Location = new System.Drawing.Point(275 + x0, 97 - y0);
                                labEsc.Location = new System.Drawing.Point(277 + x0, 116 - y0);

                                btnCaps.Location = new System.Drawing.Point(319 + x0, 97 - y0);
                                labCaps.Location = new System.Drawing.Point(321 + x0, 116 - y0);

                                btnPad6.Location = new System.Drawing.Point(363 + x0, 97 - y0);
                                labPad6.Location = new System.Drawing.Point(365 + x0, 116 - y0);

                                //第二行
                                btnPadNum.Location = new System.Drawing.Point(275 + x0, 136 - y0);
                                labPadNum.Location = new System.Drawing.Point(277 + x0, 155 - y0);

                                btnZ.Location = new System.Drawing.Point(319 + x0, 136 - y0);
                                labZ.Location = new System.Drawing.Point(321 + x0, 155 - y0);

                                btnPad5.Location = new System.Drawing.Point(363 + x0, 136 - y0);
                                labPad5.Location = new System.Drawing.Point(365 + x0, 155 - y0);

                                btnPad3.Location = new System.Drawing.Point(407 + x0, 136 - y0);
                                labPad3.Location = new System.Drawing.Point(409 + x0, 155 - y0);

                                //第三行
                                btnScroll.Location = new System.Drawing.Point(275 + x0, 175 - y0);
                                labScroll.Location = new System.Drawing.Point(277 + x0, 194 - y0);

                                btnWinL.Location = new System.Drawing.Point(319 + x0, 175 - y0);
                                labWinL.Location = new System.Drawing.Point(321 + x0, 194 - y0);

                                btnSlashL.Location = new System.Drawing.Point(363 + x0, 175 - y0);
                                labSlashL.Location = new System.Drawing.Point(365 + x0, 194 - y0);

                                //第四行
                                btn6.Location = new System.Drawing.Point(275 + x0, 214 - y0);
                                lab6.Location = new System.Drawing.Point(277 + x0, 233 - y0);

                                btn5.Location = new System.Drawing.Point(319 + x0, 214 - y0);
                                lab5.Location = new System.Drawing.Point(321 + x0, 233 - y0);

                                btndowndot.Location = new System.Drawing.Point(363 + x0, 214 - y0);
                                labdowndot.Location = new System.Drawing.Point(365 + x0, 233 - y0);
                                // btnM's height serves as the height of one grid key.
                                int keyHeight = btnM.Height;

                                // btnPad1 spans two rows, two key heights.
                                btnPad1.Height = keyHeight + keyHeight;
                                // btnPad1 starts on the third row at y 155 and, at double height,
                                // covers the fourth row too. That fills the fourth column, which
                                // btn6, btn5 and btndowndot leave empty.
                                btnPad1.Location = new System.Drawing.Point(407 + x0, 175 - y0);
                                labPad1.Location = new System.Drawing.Point(409 + x0, 194 - y0);
                            }

                            break;


                    }
                    break;
                // Tag 4 uses the same 16 keys and the same grid as tag 3.
                case 4:

                    // As for tag 3, only mode 2 with the PCB radio checked changes the layout.
                    switch (mode)
                    {
                        case 2:
                            if (rbtnPCB.Checked == true)
                            {
                                int[] referKey = new int[] { 58, 43, 41, 57, 94, 83, 29, 93, 91, 71, 227, 56, 35, 34, 55, 89 };

                                passKeyCount = referKey.Length;

                                for (int counter = 0; counter < KeysNum; counter++)
                                {
                                    keybtn[counter].Visible = false;
                                    keylab[counter].Visible = false;
                                }

                                for (int counter = 0; counter < referKey.Length; counter++)
                                {
                                    int j = referKey[counter];
                                    keybtn[j].Visible = true;
                                    keylab[j].Visible = true;
                                }

                                int x0, y0;
                                x0 = 200;
                                y0 = 20;
                                //HelpKey
                                btnF1.Location = new System.Drawing.Point(275 + x0, 58 - y0);
                                labF1.Location = new System.Drawing.Point(277 + x0, 77 - y0);

                                btnTab.Location = new System.Drawing.Point(319 + x0, 58 - y0);
                                labTab.Location = new System.Drawing.Point(321 + x0, 77 - y0);

                                //第一行
                                btnEsc.Location = new System.Drawing.Point(275 + x0, 97 - y0);
                                labEsc.Location = new System.Drawing.Point(277 + x0, 116 - y0);

                                btnCaps.Location = new System.Drawing.Point(319 + x0, 97 - y0);
                                labCaps.Location = new System.Drawing.Point(321 + x0, 116 - y0);

                                btnPad6.Location = new System.Drawing.Point(363 + x0, 97 - y0);
                                labPad6.Location = new System.Drawing.Point(365 + x0, 116 - y0);

                                //第二行
                                btnPadNum.Location = new System.Drawing.Point(275 + x0, 136 - y0);
                                labPadNum.Location = new System.Drawing.Point(277 + x0, 155 - y0);

                                btnZ.Location = new System.Drawing.Point(319 + x0, 136 - y0);
                                labZ.Location = new System.Drawing.Point(321 + x0, 155 - y0);

                                btnPad5.Location = new System.Drawing.Point(363 + x0, 136 - y0);
                                labPad5.Location = new System.Drawing.Point(365 + x0, 155 - y0);

                                btnPad3.Location = new System.Drawing.Point(407 + x0, 136 - y0);
                                labPad3.Location = new System.Drawing.Point(409 + x0, 155 - y0);

                                //第三行
                                btnScroll.Location = new System.Drawing.Point(275 + x0, 175 - y0);
                                labScroll.Location = new System.Drawing.Point(277 + x0, 194 - y0);

                                btnWinL.Location = new System.Drawing.Point(319 + x0, 175 - y0);
                                labWinL.Location = new System.Drawing.Point(321 + x0, 194 - y0);

                                btnSlashL.Location = new System.Drawing.Point(363 + x0, 175 - y0);
                                labSlashL.Location = new System.Drawing.Point(365 + x0, 194 - y0);

                                //第四行
                                btn6.Location = new System.Drawing.Point(275 + x0, 214 - y0);
                                lab6.Location = new System.Drawing.Point(277 + x0, 233 - y0);

                                btn5.Location = new System.Drawing.Point(319 + x0, 214 - y0);
                                lab5.Location = new System.Drawing.Point(321 + x0, 233 - y0);

                                btndowndot.Location = new System.Drawing.Point(363 + x0, 214 - y0);
                                labdowndot.Location = new System.Drawing.Point(365 + x0, 233 - y0);
                                int keyHeight = btnM.Height;

                                btnPad1.Height = keyHeight + keyHeight;
                                btnPad1.Location = new System.Drawing.Point(407 + x0, 175 - y0);
                                labPad1.Location = new System.Drawing.Point(409 + x0, 194 - y0);
                            }

                            break;


                    }
                    break;
                // Tag 5 takes the KCXXX layout in every mode, including the pass count it sets.
                case 5: //KCXXX
                    KCXXX();
                    break;

            }

        }

        /// <summary>
        /// passKeyCount = 250 for this layout, so Pass appears only when 250 visible keys are blue.
        /// </summary>
        private void KCXXX()
        {
            passKeyCount = 250;
            // Hides two media keys, the light keys and their labels, so KeyStatusDisplay does not
            // paint them.
            btnM2.Visible = false;
            labM2.Visible = false;
            btnM3.Visible = false;
            labM3.Visible = false;
            btnLightUp.Visible = false;
            btnLightDown.Visible = false;

            labLightDown.Visible = false;
            labLightUp.Visible = false;

            // The top row uses the same 44 px column spacing as the grid keys, at x 813, 857, 901
            // and 945 with y 58, and the labels sit 19 px lower.
            this.btnLightUp.Location = new System.Drawing.Point(813, 58);


            this.btnM4.Location = new System.Drawing.Point(857, 58);


            this.btnM1.Location = new System.Drawing.Point(901,58);
            this.btnMR.Location = new System.Drawing.Point(945,58);
        
            //文字

            this.labLightUp.Location = new System.Drawing.Point(815, 77);

            this.labM4.Location = new System.Drawing.Point(859, 77);


            this.labM1.Location = new System.Drawing.Point(903,77);
            this.labMR.Location = new System.Drawing.Point(948,77);

            //赋值

            this.btnLightUp.Text = "WLock";
            // The media buttons get new captions for this model. Only btnM4, btnM1 and btnMR stay
            // visible in this group.
            this.btnM4.Text = "Prev";

            this.btnM1.Text = "Pasuse";
            this.btnMR.Text = "Next";

            // btnWL is captioned and then hidden together with its label.
            this.btnWL.Text="Fn";
            this.btnWL.Visible=false;
            this.labWL.Visible=false;
        }
    }
//end
}
