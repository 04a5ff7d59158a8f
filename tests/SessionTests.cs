/*
 * Runs whole sessions against a radio process that stubs/radio.sh starts on a pseudo-terminal,
 * then checks what a later read brings back. Each test opens a Radio, which starts the process on
 * a fresh port path and image file and resets the static inputs. Run drives FormProgressBar as the
 * window does and keeps bufForData in lastRead. Because settings live in static fields, each test
 * sets them before every session and clears the ones a read should restore.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CPS_NoneDisplay.Data;
using Xunit;

namespace CPS_NoneDisplay.Tests
{
    /// <summary>
    /// Sessions through FormProgressBar, as the window runs them, against the radio stand-in
    /// started with stubs/radio.sh; the test run needs stubs/ptyioctl.so preloaded (README).
    /// </summary>
    public class SessionTests
    {
        /// <summary>
        /// Values the radio does not keep: NetworkSet is always written as 1, and the others have
        /// no place in its memory.
        /// </summary>
        static readonly string[] notKept = { "EarphoneVolume", "SpkVolume", "NetworkSet", "DoubleToneGroup", "SB1Select", "SB2Select" };

        sealed class Radio : IDisposable
        {
            static readonly string script = FindScript();
            /// <summary>
            /// Unique per Radio, this is the port path and, with .img, the image file, so no test
            /// sees memory or an account left by another.
            /// </summary>
            readonly string path = Path.Combine(Path.GetTempPath(), "cps-test-" + Guid.NewGuid().ToString("N"));

            public Radio(string options)
            {
                // Resets static inputs too, since an earlier test may have left a password, a
                // new-password flag or a write type that would change this session.
                Script("start " + path + " --image " + path + ".img " + options);
                FormMain.portName = path;
                FormMain.Password = "";
                FormMain.WriteNewPwdFlg = false;
                FormMain.WriteType = WRITETYPE.WRITETYPE_ALL;
                FormProgressBar.WriteCodeEn = false;
            }

            public void Dispose()
            {
                Script("stop " + path);
            }

            void Script(string arguments)
            {
                Process process = Process.Start(new ProcessStartInfo("bash", script + " " + arguments) { UseShellExecute = false });
                // Waits for the script itself to finish before the test goes on.
                process.WaitForExit();
            }

            static string FindScript()
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "stubs", "radio.sh"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                return Path.Combine(dir, "stubs", "radio.sh");
            }
        }

        static RESULT_STATE Run(DataApplication data, WRIFREQ_DIR dir, bool codeOnly = false)
        {
            using (FormProgressBar bar = new FormProgressBar(data, dir, codeOnly))
            {
                bar.ShowDialog();
                // Kept after writes as well; Read uses it after a full read.
                lastRead = bar.wriFreq.bufForData;
                return bar.Result;
            }
        }

        static DataApplication lastRead;

        static DataApplication Read()
        {
            Assert.Equal(RESULT_STATE.SUCCESS, Run(new DataApplication(), WRIFREQ_DIR.DIR_READ));
            return lastRead;
        }

        static void AssertSame(DataApplication expected, DataApplication actual, params Func<DataApplication, object>[] parts)
        {
            foreach (Func<DataApplication, object> part in parts)
                TestData.AssertSame(part(expected), part(actual), notKept);
        }

        [Fact]
        public void WriteAllThenReadBringsBackSettingsChannelsVfoAndAccount()
        {
            using (new Radio("--platform ZZD --version V2.07"))
            {
                DataApplication written = TestData.Varied();
                // 1 selects ZZD, the platform the radio was started with.
                FormMain.Platform = 1;
                FormMain.writeCode = "ACC-0042";
                FormMain.loginFlg = true;
                FormMain.writePWD = "pw9";
                FormProgressBar.WriteCodeEn = true;
                Assert.Equal(RESULT_STATE.SUCCESS, Run(written, WRIFREQ_DIR.DIR_WRITE));

                // Cleared before the read, so the later checks prove the read set Platform and the
                // account values from the radio; Version comes from its --version option.
                FormMain.Platform = 0;
                FormMain.writeCode = "";
                FormMain.writePWD = "";
                DataApplication read = Read();
                TestData.AssertSameParts(written, read, notKept);
                Assert.Equal(0, read.radioBasicSetInfo.LanguageMenu);
                Assert.Equal(1, FormMain.Platform);
                Assert.Equal("V2.07", FormMain.Version);
                Assert.Equal("ACC-0042", FormMain.writeCode);
                Assert.True(FormMain.loginFlg);
                Assert.Equal("pw9", FormMain.writePWD);
            }
        }

        [Fact]
        public void NetAndAnaWritesChangeOnlyTheirParts()
        {
            using (new Radio("--platform BND"))
            {
                FormMain.Platform = 0;
                DataApplication all = TestData.Varied(), defaults = new DataApplication();
                // A full write first, so every part differs from the defaults before the partial
                // writes.
                Assert.Equal(RESULT_STATE.SUCCESS, Run(all, WRIFREQ_DIR.DIR_WRITE));

                FormMain.WriteType = WRITETYPE.WRITETYPE_NET;
                // A NET write of defaults must replace only the intercom part, leaving the analog,
                // basic, VFO and first channel from the full write.
                Assert.Equal(RESULT_STATE.SUCCESS, Run(defaults, WRIFREQ_DIR.DIR_WRITE));
                DataApplication read = Read();
                AssertSame(defaults, read, d => d.intercomBasicInfo);
                AssertSame(all, read, d => d.anaBasicInfo, d => d.radioBasicSetInfo, d => d.vfoChannelInfo, d => d.channelInfo[0]);

                FormMain.WriteType = WRITETYPE.WRITETYPE_ANA;
                // An ANA write replaces the analog, VFO and channel parts, while the radio basic
                // and function settings keep the full write's values; intercom is still the
                // default from the NET write.
                Assert.Equal(RESULT_STATE.SUCCESS, Run(defaults, WRIFREQ_DIR.DIR_WRITE));
                read = Read();
                AssertSame(defaults, read, d => d.intercomBasicInfo, d => d.anaBasicInfo, d => d.vfoChannelInfo, d => d.channelInfo[0]);
                AssertSame(all, read, d => d.radioBasicSetInfo, d => d.radioFuncSetInfo);
            }
        }

        [Fact]
        public void WriteCodeThenReadCodeBringsBackCodeLoginAndAccountPassword()
        {
            using (new Radio("--platform SL"))
            {
                FormMain.Platform = 2;
                foreach (bool login in new[] { true, false })
                {
                    FormMain.writeCode = "ACC-0042";
                    FormMain.loginFlg = login;
                    FormMain.writePWD = "pw9";
                    Assert.Equal(RESULT_STATE.WRITECODESUCCESS, Run(new DataApplication(), WRIFREQ_DIR.DIR_WRITE, true));
                    FormMain.writeCode = "";
                    // Set to the opposite before the code read, so the read has to restore each
                    // value; both login values are tried.
                    FormMain.loginFlg = !login;
                    FormMain.writePWD = "";
                    Assert.Equal(RESULT_STATE.READCODESUCCESS, Run(new DataApplication(), WRIFREQ_DIR.DIR_READ, true));
                    Assert.Equal("ACC-0042", FormMain.writeCode);
                    Assert.Equal(login, FormMain.loginFlg);
                    Assert.Equal("pw9", FormMain.writePWD);
                }
            }
        }

        [Fact]
        public void NewPasswordIsThenRequiredAndAWrongOneIsRefused()
        {
            using (new Radio("--platform BND"))
            {
                FormMain.Platform = 0;
                FormMain.WriteType = WRITETYPE.WRITETYPE_NET;
                FormMain.WriteNewPwdFlg = true;
                FormMain.NewPassword = "1234";
                // Writes the new password 1234 while Password is still empty, then clears the flag
                // so later sessions do not write it again.
                Assert.Equal(RESULT_STATE.SUCCESS, Run(new DataApplication(), WRIFREQ_DIR.DIR_WRITE));
                FormMain.WriteNewPwdFlg = false;
                // The old empty password is now refused, and 1234 is accepted.
                Assert.Equal(RESULT_STATE.ILLEAGE_PWD, Run(new DataApplication(), WRIFREQ_DIR.DIR_READ));
                FormMain.Password = "1234";
                Assert.Equal(RESULT_STATE.SUCCESS, Run(new DataApplication(), WRIFREQ_DIR.DIR_WRITE));
            }
        }

        [Fact]
        public async Task SessionRunsAfterTheRetryTimerHasRunOut()
        {
            using (new Radio("--platform BND"))
            {
                FormMain.Platform = 0;
                WriFreq wriFreq = new WriFreq(new MySerialPort(), new DataApplication(), WRIFREQ_DIR.DIR_READ);
                // WriFreq is built directly and DoIt called 2.5 s later on a task that must end
                // within 30 s; WhenAny returns the delay instead if the session hangs.
                Thread.Sleep(2500);
                Task<RESULT_STATE> session = Task.Run(() => wriFreq.DoIt());
                Assert.Same(session, await Task.WhenAny(session, Task.Delay(30000)));
                Assert.Equal(RESULT_STATE.SUCCESS, await session);
            }
        }

        [Fact]
        public void WriteToARadioOfAnotherPlatformIsRefused()
        {
            using (new Radio("--platform ZZD"))
            {
                FormMain.Platform = 0;
                // Platform 0 selects BND while the radio reports ZZD, so the write must end with
                // ILLEAGE_MODEL.
                Assert.Equal(RESULT_STATE.ILLEAGE_MODEL, Run(new DataApplication(), WRIFREQ_DIR.DIR_WRITE));
            }
        }
    }
}
