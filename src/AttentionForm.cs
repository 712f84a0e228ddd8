using System.Drawing;
using System.Windows.Forms;

namespace GenericHid
{
    /// <summary>
    /// 使用说明
    /// </summary>
    public class AttentionForm : Form
    {
        public AttentionForm()
        {
            Text = "使用说明";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 300);
            TextBox txtAttention = new TextBox();
            txtAttention.Multiline = true;
            txtAttention.ReadOnly = true;
            txtAttention.ScrollBars = ScrollBars.Vertical;
            txtAttention.Dock = DockStyle.Fill;
            txtAttention.Text = string.Join("\r\n", new string[] {
                "1. 插入键盘后程序按VID/PID自动连接,连接状态显示在下方。",
                "2. 模式菜单:正常测试用于按键测试,水平测试用于记录传感器数据。",
                "3. 型号菜单:选择键盘型号,按键布局随之改变。",
                "4. 正常测试:测试为按键测试,PCB只显示该型号的测试按键,全部松开后显示Pass;BASELINE标出超出范围的按键。",
                "5. 按键按下为红色,保持为黄色,松开为蓝色,按键记录显示在下方文本框。",
                "6. 水平测试:选择模式后按开始记录,每60次采样保存一个xls文件,停止记录保存已采集的数据;自动循环依次记录三种模式。",
                "7. 自动校验:所有按键在校验范围内时勾选成功,否则超出范围的按键显示黄色。",
                "8. 设置菜单:设置显示按键原始数据、自动校验范围和PCB水平。",
                "9. 修改vidpid:修改后按确定,断开当前键盘,下次查找时使用新的ID。",
                "10. 复位清除当前显示;退出关闭程序。" });
            Controls.Add(txtAttention);
        }
    }
}
