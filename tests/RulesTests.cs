/*
 * Unit tests that reach the form's private fields and methods through App's Get and Call helpers,
 * checking XOR packet masking, the manufacturer sign check and how sensor reports set key states.
 * Each test builds its own App in a using block, so no state carries between tests.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace GenericHid.Tests
{
    public class RulesTests
    {
        [Fact]
        public void Masking_CoversBytes1To63_AndUnmaskingUndoesIt()
        {
            using (App app = new App(null))
            {
                byte[] output = app.Get<byte[]>("hidOutputReport");
                byte[] input = app.Get<byte[]>("GlobalItputBuffer");
                byte[] key = app.Get<byte[]>("key");
                output[0] = 4;
                output[1] = 3;
                output[9] = 0x5A;
                // After masking, byte 0 keeps the value written to it, while bytes 1 and 9 are
                // XORed with the key byte at the same index.
                app.Call("encrypt_packet", (byte)10);
                Assert.Equal(4, output[0]);
                Assert.Equal(3 ^ key[1], output[1]);
                Assert.Equal(0x5A ^ key[9], output[9]);
                // Copying the masked bytes into the input buffer and unmasking them restores the
                // original values.
                output.CopyTo(input, 0);
                app.Call("unencrypt_packet");
                Assert.Equal(new byte[] { 4, 3 }, new byte[] { input[0], input[1] });
                Assert.Equal(0x5A, input[9]);
                // After the copy and the unmasking, byte 64 still equals the output byte.
                Assert.Equal(output[64], input[64]);
            }
        }

        [Fact]
        public void MfgSign_IsThe8BitSumOfTheID()
        {
            using (App app = new App(null))
            {
                byte[] id = app.Get<byte[]>("Keyboard_ID");
                byte[] input = app.Get<byte[]>("GlobalItputBuffer");
                // Eight bytes of 0x40 sum to 0x200, whose low byte is 0, so the check returns 1
                // only when input[10] holds 0.
                for (int i = 0; i < 8; i++)
                {
                    id[i] = 0x40;
                }
                input[10] = 0;
                Assert.Equal((byte)1, app.Call("check_mfg_sign"));
                input[10] = 0x40;
                Assert.Equal((byte)0, app.Call("check_mfg_sign"));
            }
        }

        /// <summary>
        /// Sets byte 1 to 3, puts the usage in bytes 2 to 17 and the value in bytes 18 to 33, then
        /// runs GetSensor.
        /// </summary>
        private static void Report(App app, byte usage, byte value)
        {
            byte[] input = app.Get<byte[]>("GlobalItputBuffer");
            input[1] = 3;
            for (int i = 2; i < 18; i++)
            {
                input[i] = usage;
                input[i + 16] = value;
            }
            app.Call("GetSensor");
        }

        [Fact]
        public void GetSensor_Thresholds()
        {
            using (App app = new App(null))
            {
                int[] state = app.Get<int[]>("PressKeyState");
                // For usage 41, a value of 50 gives state 0 and a white key, 49 and 100 give state
                // 1, and 101 gives state 3.
                Report(app, 41, 50);
                Assert.Equal(0, state[41]);
                Assert.Equal(Color.White, app.Key(41).BackColor);
                Report(app, 41, 49);
                Assert.Equal(1, state[41]);
                Report(app, 41, 100);
                Assert.Equal(1, state[41]);
                Report(app, 41, 101);
                Assert.Equal(3, state[41]);
                // Usage 4 stays at state 0 even at a value of 101, yet sensor still stores the raw
                // value.
                Report(app, 4, 101);
                Assert.Equal(0, state[4]);
                Assert.Equal(101, app.Get<int[]>("sensor")[4]);
            }
        }
    }
}
