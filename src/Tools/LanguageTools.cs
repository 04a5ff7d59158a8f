/*
 * Sets the process-wide default culture through reflection and holds two parallel message tables,
 * Chinese and English, indexed by the same message number. LoadSetting applies the invariant
 * culture. MARKEDWORDS_TABLE starts null and holds no table until one is assigned to it.
 */
using System;
using System.Globalization;

namespace CPS_NoneDisplay.Tools
{
    public static class LanguageTools
    {
        /// <summary>
        /// 加载系统设置
        /// </summary>
        public static void LoadSetting()
        { 
            SetDefaultCulture(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// 设置系统编码
        /// </summary>
        /// <param name="culture"></param>
        public static void SetDefaultCulture(CultureInfo culture)
        {
            // InvokeMember with SetField, NonPublic and Static writes private static fields of
            // CultureInfo by name.
            System.Type type = typeof(CultureInfo);
            // If a field of that name does not exist, InvokeMember throws and the empty catch
            // discards the exception, so this method never fails. A failure on the second name
            // leaves the first one already set.
            try
            {
                type.InvokeMember("s_userDefaultCulture",
                    System.Reflection.BindingFlags.SetField |
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Static, null, culture,
                    new object[] {culture});
                type.InvokeMember("s_userDefaultUICulture",
                     System.Reflection.BindingFlags.SetField |
                     System.Reflection.BindingFlags.NonPublic |
                     System.Reflection.BindingFlags.Static, null, culture,
                    new object[] { culture });
            }
            catch
            { }
            // A separate attempt with a second pair of field names. Both blocks always run, so
            // whichever names exist get set, and a failure in one block does not stop the other.
            try {
                type.InvokeMember("m_userDefaultCulture",
                   System.Reflection.BindingFlags.SetField |
                   System.Reflection.BindingFlags.NonPublic |
                   System.Reflection.BindingFlags.Static, null, culture,
                   new object[] {culture});
                type.InvokeMember("m_userDefaultUICulture",
                      System.Reflection.BindingFlags.SetField |
                      System.Reflection.BindingFlags.NonPublic |
                      System.Reflection.BindingFlags.Static, null, culture,
                     new object[] { culture });
            }
            catch { }
        }

        /// <summary>
        /// Message number N means the same message in both tables. Both hold 22 entries in the same
        /// order, with numbers 16 to 21 unlabelled, and entries 5 and 13 carry the same text.
        /// </summary>
        public static string[] CH_MARKEDWORDS_TABLE = new string[] {
            "写号成功",//0
            "失败!",//1
            "编程密码错误",//2
            "握手失败!",//3
            "    超出频率范围!",//4
            "请输入正确的频率!",//5
            "保存失败!",//6
            "保存成功!",//7
            "请至少保留1组信道的内容信息!",//8
            "信道1的数据不可删除!",//9
            "写入成功!",//10
            "数据不能为空",//11
            "错误",//12
            "请输入正确的频率!",//13
            "读取文件失败",//14
            "读取文件成功",//15
            "读号成功",        
            "通讯失败",
            "提示",
            "端口不存在!",
            "非法设备!",
            "平台不匹配!"
        };
        public static string[] EN_MARKEDWORDS_TABLE = new string[] {
            "Code successfully written",//0
            "Failure!",//1
            "Programming password error",//2
            "Handshake failed!",//3
            "    Beyond the frequency range!",//4
            "Please enter the correct frequency!",//5
            "Save failed!",//6
            "Saved successfully!",//7
            "Please retain at least one set of channel content information!",//8
            "The data of channel 1 cannot be deleted!",//9
            "Write successful!",//10
            "Data cannot be empty",//11
            "Error",//12
            "Please enter the correct frequency!",//13
            "Fail to read file",//14
            "Read file successfully",//15
            "Code reading successful",
            "Communication failure",
            "Tips",
            "The Port is invalid!",
            "Illegal model!", 
            "Platform mismatch!"
        };
        /// <summary>
        /// Indexing this before a table is assigned throws NullReferenceException.
        /// </summary>
        public static string[] MARKEDWORDS_TABLE = null;
    }
}
