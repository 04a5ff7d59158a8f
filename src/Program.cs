using System;
using System.Globalization;
using System.Windows.Forms;
using CPS_NoneDisplay.Tools;

namespace CPS_NoneDisplay
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。The message table is picked from the user's UI culture before
        /// LoadSetting makes the culture invariant.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh")
                LanguageTools.MARKEDWORDS_TABLE = LanguageTools.CH_MARKEDWORDS_TABLE;
            else
                LanguageTools.MARKEDWORDS_TABLE = LanguageTools.EN_MARKEDWORDS_TABLE;
            LanguageTools.LoadSetting();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }
    }
}
