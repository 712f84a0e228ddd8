using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace GenericHid.Tests
{
    public class FrmMainTests
    {
        private static readonly Color Blue = Color.FromArgb(0, 120, 200);
        private const int Esc = 41;
        private const int KeysNum = 232;

        private static string Database
        {
            get { return new Common().BootTrigerini + "BootTriger.xml"; }
        }

        private static string Status(App app)
        {
            return app.Get<Label>("labDeviceDisp").Text;
        }

        [Fact]
        public void Start_MapsEveryKeyAndStoresItsPlace()
        {
            File.Delete(Database);
            using (App app = new App(null))
            {
                Button[] keybtn = app.Get<Button[]>("keybtn");
                Label[] keylab = app.Get<Label[]>("keylab");
                Assert.Same(app.Get<Button>("btnEsc"), keybtn[Esc]);
                Assert.Same(app.Get<Label>("labWL"), keylab[231]);
                Assert.Equal(108, keybtn.Distinct().Count() - 1);
                Assert.Equal(108, keylab.Distinct().Count() - 1);
                Assert.Equal("Esc:21,58", app.Get<ArrayList>("KeyLocation")[Esc]);
                Assert.Equal("Esc:23,77", app.Get<ArrayList>("LabLocation")[Esc]);
                Assert.Contains("<PID>4021</PID>", File.ReadAllText(Database));
            }
        }

        [Fact]
        public void Start_FindsTheKeyboard()
        {
            using (App app = new App("41 150"))
            {
                Assert.Equal("连接", Status(app));
                Assert.False(app.Get<Timer>("timer2").Enabled);
            }
        }

        [Fact]
        public void Start_WithoutKeyboard_WaitsForIt()
        {
            using (App app = new App(null))
            {
                Assert.Equal("未连接", Status(app));
                Assert.True(app.Get<Timer>("timer2").Enabled);
            }
        }

        [Fact]
        public void Waiting_ClosesAfterFindHidCountTicks()
        {
            using (App app = new App(null))
            {
                app.Set("FindHidCount", 0);
                Assert.True(App.Pump(() => app.Form.IsDisposed, 3000));
            }
        }

        [Fact]
        public void Waiting_TriggersTheKeyboardOnceItIsThere_AndCloses()
        {
            string state = App.StateFile + ".boot";
            File.Delete(state);
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(FrmMain).Assembly.Location + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            start.EnvironmentVariables["GENERICHID_KEYBOARD"] = state;
            using (Process program = Process.Start(start))
            {
                System.Threading.Thread.Sleep(4000);
                Assert.False(program.HasExited);
                File.WriteAllText(state, "41 150");
                string log = program.StandardError.ReadToEnd();
                Assert.True(program.WaitForExit(10000));
                File.Delete(state);
                Assert.Contains("keyboard: command 1", log);
                Assert.Contains("keyboard: command 3", log);
            }
        }

        [Fact]
        public void Unplugging_AndPluggingAgain()
        {
            using (App app = new App("41 150"))
            {
                App.Keyboard(null);
                Assert.True(App.Pump(() => Status(app) == "未连接"));
                App.Keyboard("41 150");
                Assert.True(App.Pump(() => Status(app) == "连接"));
            }
        }

        [Fact]
        public void Identity_GoodSignSetsTheFlag()
        {
            using (App app = new App("41 150"))
            {
                Assert.Equal((byte)0, app.Get<byte>("mfg_sign_flag"));
                app.Call("WriteData", 1);
                Assert.True(App.Pump(() => app.Get<byte>("mfg_sign_flag") == 1));
            }
        }

        [Fact]
        public void Parameters_AreKeptByTheKeyboard_AndReadBack()
        {
            using (App app = new App("41 150"))
            {
                Button apply = app.Get<Button>("btnApply");
                NumericUpDown up = app.Get<NumericUpDown>("UpNum");
                NumericUpDown down = app.Get<NumericUpDown>("DownNum");
                FieldInfo hook = typeof(Common).GetField("hHook", BindingFlags.NonPublic | BindingFlags.Static);
                app.Get<ToolStripMenuItem>("ToolStripNormal").PerformClick();
                apply.PerformClick();
                Assert.Equal(IntPtr.Zero, (IntPtr)hook.GetValue(null));
                up.Value = 40;
                down.Value = 60;
                apply.PerformClick();
                Assert.NotEqual(IntPtr.Zero, (IntPtr)hook.GetValue(null));
                up.Value = 0;
                down.Value = 0;
                app.Get<Button>("btnGetSetup").PerformClick();
                Assert.True(App.Pump(() => up.Value == 40 && down.Value == 60));
            }
        }

        [Fact]
        public void SensorReport_ColoursTheKey_AndShowsItsValue()
        {
            using (App app = new App("41 10"))
            {
                Button esc = app.Key(Esc);
                Assert.True(App.Pump(() => esc.BackColor == Color.Red));
                App.Keyboard("41 70");
                Assert.True(App.Pump(() => esc.BackColor == Color.Yellow));
                App.Keyboard("41 200");
                Assert.True(App.Pump(() => esc.BackColor == Blue));
                Assert.StartsWith("Esc", app.Get<TextBox>("textBoxShowKey").Text);

                App.Modal(() => app.Call("设置ToolStripMenuItem_Click", null, EventArgs.Empty), dialog =>
                {
                    dialog.Controls.OfType<CheckBox>().Single().Checked = true;
                    ((Button)dialog.AcceptButton).PerformClick();
                });
                Assert.True(App.Pump(() => app.Get<Label>("labEsc").Text == "200"));
            }
        }

        [Fact]
        public void KC320U_InPCBMode_ShowsItsKeys_AndPassOnceAllAreReleased()
        {
            int[] keys = { 58, 43, 41, 57, 94, 83, 29, 93, 91, 71, 227, 56, 35, 34, 55, 89 };
            using (App app = new App(""))
            {
                app.Get<ToolStripMenuItem>("kC320UToolStripMenuItem").PerformClick();
                app.Get<RadioButton>("rbtnPCB").PerformClick();
                Button[] keybtn = app.Get<Button[]>("keybtn");
                Assert.Equal(keys.OrderBy(k => k), Enumerable.Range(0, KeysNum).Where(k => keybtn[k].Visible));

                App.Keyboard(string.Join("\n", keys.Select(k => k + " 10")));
                Assert.True(App.Pump(() => keys.All(k => keybtn[k].BackColor == Color.Red)));
                App.Keyboard(string.Join("\n", keys.Select(k => k + " 200")));
                Assert.True(App.Pump(() => app.Get<Label>("labResult").Text == "Pass"));
                Assert.Equal(1, app.Get<int[]>("okkey")[Esc]);
                Assert.Equal(0, app.Get<int[]>("okkey")[4]);
            }
        }

        [Fact]
        public void KCXXX_RelabelsItsKeys()
        {
            using (App app = new App(null))
            {
                app.Get<ToolStripMenuItem>("kCXXXToolStripMenuItem").PerformClick();
                Assert.Equal("CMK100机械电容键盘", app.Get<Label>("keyboard").Text);
                Assert.Equal("Fn", app.Get<Button>("btnWL").Text);
                Assert.False(app.Get<Button>("btnWL").Visible);
                Assert.Equal("Next", app.Get<Button>("btnMR").Text);
                Assert.Equal(new Point(857, 58), app.Get<Button>("btnM4").Location);
            }
        }

        [Fact]
        public void ModeMenus_ShowTheirPanels_AndSaveTheMode()
        {
            using (App app = new App(null))
            {
                app.Get<ToolStripMenuItem>("ToolStripLevel").PerformClick();
                Assert.True(app.Get<Panel>("ModeSelect").Visible);
                Assert.True(app.Get<Panel>("SaveFile").Visible);
                Assert.False(app.Get<Panel>("groupTest").Visible);
                Assert.Contains("<CurrentMode>2</CurrentMode>", File.ReadAllText(Database));

                app.Get<RadioButton>("rabtnTwo").Checked = true;
                Assert.Equal(2, app.Get<int>("mode"));

                app.Get<ToolStripMenuItem>("ToolStripNormal").PerformClick();
                Assert.False(app.Get<Panel>("ModeSelect").Visible);
                Assert.True(app.Get<Panel>("groupTest").Visible);
                Assert.Contains("<CurrentMode>1</CurrentMode>", File.ReadAllText(Database));
            }
        }

        private static IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            return parent.Controls.OfType<T>().Concat(parent.Controls.Cast<Control>().SelectMany(c => Find<T>(c)));
        }

        private static ISheet ReadXls(string name)
        {
            using (FileStream file = File.OpenRead(new Common().OutPutFile + name + ".xls"))
            {
                return new HSSFWorkbook(file).GetSheetAt(0);
            }
        }

        private static void AssertRecording(string name, int samples, int value)
        {
            ISheet sheet = ReadXls(name);
            Assert.Equal("记录时间", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("Key0", sheet.GetRow(0).GetCell(1).StringCellValue);
            Assert.Equal(1 + KeysNum, sheet.GetRow(0).LastCellNum);
            Assert.Equal(samples, sheet.LastRowNum);
            Assert.Equal(value, sheet.GetRow(samples).GetCell(1 + Esc).NumericCellValue);
        }

        [Fact]
        public void Recording_WritesBatchesAndTheStop_NumberedAcrossARestart()
        {
            int savecount;
            using (App app = new App("41 150"))
            {
                savecount = app.Get<int>("savecount");
                app.Get<ToolStripMenuItem>("ToolStripLevel").PerformClick();
                app.Get<RadioButton>("rabtnOne").Checked = true;
                Button btnStart = app.Get<Button>("btnStart");
                btnStart.PerformClick();
                Assert.True(App.Pump(() => app.Get<int>("savecount") == savecount + 1, 20000));
                AssertRecording("G10C_RAWDATA_" + (savecount + 1), 60, 150);

                Assert.True(App.Pump(() => app.Get<int>("inputcount") >= 3));
                string chosen = Path.Combine(Path.GetTempPath(), "GenericHid.Tests.chosen.xls");
                File.Delete(chosen);
                App.Modal(() => app.Get<Button>("btnSave").PerformClick(), dialog =>
                {
                    ComboBox name = Find<ComboBox>(dialog).First(c => c.Text == "");
                    name.Text = chosen;
                    Find<Button>(dialog).First(b => b.Text == "Save").PerformClick();
                });
                using (FileStream file = File.OpenRead(chosen))
                {
                    Assert.Equal(app.Get<int>("inputcount"), new HSSFWorkbook(file).GetSheetAt(0).LastRowNum);
                }
                btnStart.PerformClick();
                Assert.Equal("开始记录", btnStart.Text);
                ISheet stop = ReadXls("G10C_RAWDATA_Stop_" + (savecount + 2));
                Assert.InRange(stop.LastRowNum, 3, 5);
            }
            using (App app = new App(null))
            {
                Assert.Equal(savecount + 2, app.Get<int>("savecount"));
            }
        }

        [Fact]
        public void AutoCycle_WritesItsThreeFiles()
        {
            using (App app = new App("41 150"))
            {
                app.Get<ToolStripMenuItem>("ToolStripLevel").PerformClick();
                app.Get<Button>("btnStart").PerformClick();
                app.Get<CheckBox>("chkAutoCircle").Checked = true;
                int saveautocount = app.Get<int>("saveautocount");
                Assert.True(App.Pump(() => app.Get<int>("saveautocount") == saveautocount + 1, 40000));
                foreach (string name in new string[] { "RAWDATA", "DIFFCOUNT", "BASELINE" })
                {
                    AssertRecording("G10C_Auto_" + name + "_" + (saveautocount + 1), 60, 150);
                }

                Assert.True(App.Pump(() => app.Get<int>("inputcircle") % 3 == 1 && app.Get<int>("inputcircle") > 3));
                int samples = app.Get<int>("inputcircle") / 3;
                App.Modal(() => app.Get<Button>("btnStart").PerformClick());
                foreach (string name in new string[] { "RAWDATA", "DIFFCOUNT", "BASELINE" })
                {
                    AssertRecording("G10C_" + name + "_Stop_" + app.Get<int>("savecount"), samples, 150);
                }
            }
        }

        private static string AllKeys(int esc)
        {
            return string.Join("\n", Enumerable.Range(0, KeysNum).Select(k => k + " " + (k == Esc ? esc : 150)));
        }

        [Fact]
        public void AutoCheck_AllWithinLimits_TicksSuccess()
        {
            using (App app = new App(AllKeys(150)))
            {
                app.Get<Button>("btnAutoCheck").PerformClick();
                Assert.True(App.Pump(() => app.Get<CheckBox>("chkSuccess").Checked));
            }
        }

        [Fact]
        public void AutoCheck_OneOutOfLimits_MarksItAndFails()
        {
            using (App app = new App(AllKeys(240)))
            {
                string message = null;
                Color esc = Color.Empty, a = Color.Empty;
                App.Modal(() =>
                {
                    app.Get<Button>("btnAutoCheck").PerformClick();
                    App.Pump(() => message != null);
                }, box =>
                {
                    message = App.MessageText(box);
                    esc = app.Key(Esc).BackColor;
                    a = app.Key(4).BackColor;
                    box.Close();
                });
                Assert.Equal("校验失败", message);
                Assert.Equal(Color.Yellow, esc);
                Assert.Equal(Color.White, a);
                Assert.False(app.Get<CheckBox>("chkSuccess").Checked);
            }
        }

        [Fact]
        public void Baseline_MarksTheKeysOutOfLimits()
        {
            using (App app = new App("41 240\n4 150"))
            {
                app.Get<RadioButton>("rbtnBASELINE").PerformClick();
                Assert.True(App.Pump(() => app.Key(Esc).BackColor == Color.Yellow));
                Assert.Equal(Color.White, app.Key(4).BackColor);
            }
        }

        private static void EditNumbers(App app, string menu, params string[] values)
        {
            App.Modal(() => app.Get<ToolStripMenuItem>(menu).PerformClick(), dialog =>
            {
                TextBox[] boxes = dialog.Controls.OfType<TextBox>().ToArray();
                for (int i = 0; i < values.Length; i++)
                {
                    boxes[i].Text = values[i];
                }
                ((Button)dialog.AcceptButton).PerformClick();
            });
        }

        [Fact]
        public void LimitDialogs_SaveTheirValues()
        {
            using (App app = new App(null))
            {
                EditNumbers(app, "chkAutoCheckData", "30", "220");
                Assert.Equal((short)30, app.Get<short>("CurMinData"));
                Assert.Equal((short)220, app.Get<short>("CurMaxData"));
                EditNumbers(app, "chkData", "120");
                Assert.Equal((short)120, app.Get<short>("CurMyData"));
                string database = File.ReadAllText(Database);
                Assert.Contains("<MinData>30</MinData>", database);
                Assert.Contains("<MyData>120</MyData>", database);
                EditNumbers(app, "chkAutoCheckData", "20", "230");
                EditNumbers(app, "chkData", "100");
            }
        }

        [Fact]
        public void LimitDialog_RefusesTextThatIsNotANumber()
        {
            using (App app = new App(null))
            {
                string message = null;
                App.Modal(() => app.Get<ToolStripMenuItem>("chkAutoCheckData").PerformClick(), dialog =>
                {
                    dialog.Controls.OfType<TextBox>().First().Text = "abc";
                    ((Button)dialog.AcceptButton).PerformClick();
                    Assert.True(dialog.Visible);
                    dialog.Close();
                }, box =>
                {
                    message = App.MessageText(box);
                    box.Close();
                });
                Assert.Equal("请输入数字", message);
                Assert.Contains("<MinData>20</MinData>", File.ReadAllText(Database));
            }
        }

        [Fact]
        public void NewPID_DropsTheConnection_AndTheNextSearchUsesIt()
        {
            using (App app = new App("41 150"))
            {
                Button btnEdit = app.Get<Button>("btnEdit");
                btnEdit.PerformClick();
                app.Get<TextBox>("txtProductID").Text = "4022";
                btnEdit.PerformClick();
                Assert.True(app.Get<bool>("endthread"));
                Assert.Equal(false, app.Call("FindTheHid"));
                Assert.Equal("未连接", Status(app));
                app.Get<TextBox>("txtProductID").Text = "4021";
                Assert.Equal(true, app.Call("FindTheHid"));
            }
        }
    }
}
