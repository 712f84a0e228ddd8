namespace GenericHid
{
    using System.Collections;
    using System.Linq;
    using System.Windows.Forms;

    public partial class FrmMain
    {
        //按键数:下标为HID键码,最大231
        internal const int KeysNum = 232;
        private const int MaxpressKeylength = 30;
        private const int KEY_105_Data = 105;
        private const int KEY_106_Data = 106;
        private const int KEY_107_Data = 107;
        private const int KEY_108_Data = 108;
        //低于按下,高于松开
        private const byte TH_SIGN_DOWN_Data = 50;
        private const byte TH_SIGN_UP_Data = 100;
        //命令4的字节10..12:命令及其参数
        private const byte CAP_TEST_START = 13;
        private const byte CAP_TEST_SETTING_GET = 10;

        private const string SetMode = "SetMode";
        private const string ProductTestMode = "ProductTestMode";
        private const string ExitProductTestMode = "ExitProductTestMode";
        private const string CAPS_MODE = "CAPS_MODE";
        private const string AutoCheck = "AutoCheck";
        private const string SetConfig = "SetConfig";
        private const string GetConfig = "GetConfig";
        private const string TMA3XX_RESET = "TMA3XX_RESET";
        //命令4的命令号,从1起
        private static readonly string[] OutCommands = { SetMode, ProductTestMode, ExitProductTestMode, CAPS_MODE, AutoCheck, SetConfig, TMA3XX_RESET };

        internal static FrmMain FrmMy;
        private static FrmMain transDefaultFormFrmMain;

        private Common _common = new Common();
        internal XmlDataBase _xml = new XmlDataBase();
        internal string Date_BootTriger_Dir;

        private Button[] keybtn = new Button[KeysNum];
        private Label[] keylab = new Label[KeysNum];
        private int[] sensor = new int[KeysNum];
        private int[] sensor_R = new int[KeysNum];
        private int[] sensor_B = new int[KeysNum];
        private int[] sensor_D = new int[KeysNum];
        private int[] okkey = new int[KeysNum];
        private int[] PressKeyState = new int[KeysNum];
        private int sensorcount = KeysNum;

        private byte[] GlobalItputBuffer = new byte[65];
        private byte[] hidOutputReport = new byte[65];
        private byte[] Keyboard_ID = new byte[8];
        private byte mfg_sign_flag;

        private string[] TextShowKey = Enumerable.Repeat(string.Empty, MaxpressKeylength).ToArray();
        private string TextKeyOld = string.Empty;

        private ArrayList KeyLocation = new ArrayList();
        private ArrayList LabLocation = new ArrayList();
        private ArrayList IndexList = new ArrayList();
        private ArrayList IntVidPid = new ArrayList();
        private ArrayList CurrentIndexList = new ArrayList();
        private ArrayList CurrentValueList = new ArrayList();
        private ArrayList RDIndexList = new ArrayList();
        private ArrayList RDValueList = new ArrayList();
        private ArrayList DCIndexList = new ArrayList();
        private ArrayList DCValueList = new ArrayList();
        private ArrayList BLIndexList = new ArrayList();
        private ArrayList BLValueList = new ArrayList();

        internal short CurMinData;
        internal short CurMaxData;
        internal short CurMyData;
        internal int PCBA_Data;
        internal int PasswordFlag;

        private int mode;
        private int tag;
        private int passKeyCount;
        private int max;
        private int isdisplay;
        private int preIndex;
        private int preValue;
        private int buttonTag = -1;
        private int TimeCount;
        private int FindHidCount = 30;
        private int inputcount;
        private int inputcircle;
        private int savecount;
        private int saveautocount;
        private string XlsFilename;

        private bool isFillKey = true;
        private bool isKeyUp;
        private bool isStartSave;
        private bool isClose;
        private bool timer3_ture;
        private bool timer4_ture;
        private bool ModeClick;
        private bool isautocheckclick;
        private bool ischeckok;
        private bool isshowworngkey;
    }
}
