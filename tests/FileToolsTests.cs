/*
 * Checks FileTools. A saved configuration read into a new DataApplication must match part for part
 * and restore the account values in FormMain's static fields. A read of a file that is not a saved
 * configuration, or that has one bad value, must return false.
 */
using System.IO;
using CPS_NoneDisplay.Data;
using Xunit;

namespace CPS_NoneDisplay.Tests
{
    public class FileToolsTests
    {
        [Fact]
        public void SaveThenOpenBringsBackEveryValue()
        {
            string path = Path.GetTempFileName();
            DataApplication saved = TestData.Varied();
            FormMain.Platform = 0;
            FormMain.writeCode = "ACC-7";
            FormMain.loginFlg = true;
            FormMain.writePWD = "secret";
            using (FileStream stream = File.Create(path))
            {
                Assert.True(new FileTools().save(stream, saved));
            }
            // Cleared before the read, so the checks below prove the values came from the file.
            FormMain.writeCode = "";
            FormMain.loginFlg = false;
            FormMain.writePWD = "";

            DataApplication opened = new DataApplication();
            Assert.True(new FileTools().read(path, opened));

            TestData.AssertSameParts(saved, opened);
            Assert.Equal("ACC-7", FormMain.writeCode);
            Assert.True(FormMain.loginFlg);
            Assert.Equal("secret", FormMain.writePWD);
        }

        [Fact]
        public void OpenFailsOnAFileThatIsNotAConfiguration()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "not a configuration");
            DataApplication data = new DataApplication();
            Assert.False(new FileTools().read(path, data));

            // A bad value part-way leaves every setting as it was.
            path = Path.GetTempFileName();
            using (FileStream stream = File.Create(path))
            {
                new FileTools().save(stream, TestData.Varied());
            }
            // Turns the attribute 静噪 from 1 into a non-number.
            File.WriteAllText(path, File.ReadAllText(path).Replace("静噪=\"1\"", "静噪=\"x\""));
            Assert.False(new FileTools().read(path, data));
            // data was new before both failed reads, so it must still hold the defaults.
            TestData.AssertSame(new DataApplication().radioBasicSetInfo, data.radioBasicSetInfo);
        }
    }
}
