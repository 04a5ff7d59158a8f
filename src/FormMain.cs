/*
 * Lets the user edit one DataApplication in five property grids and a channel table, save or open
 * it as XML through FileTools, and read or write a radio through FormProgressBar. The input boxes
 * mirror the static fields: ShowInputs copies fields into boxes, and TakeInputs copies them back
 * before every file or radio action, so those helpers see what was typed. Afterwards ShowData and
 * ShowInputs redraw whatever the action may have changed, and Tell reports the outcome by message
 * index.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using CPS_NoneDisplay.Data;
using CPS_NoneDisplay.Tools;

namespace CPS_NoneDisplay
{
    /// <summary>
    /// The main window over one DataApplication. Its static members are the session inputs and
    /// the values the radio reports, which WriFreq and FileTools read and write directly.
    /// </summary>
    public class FormMain : Form
    {
        public static string portName = "";
        public static string Password = "";
        public static string NewPassword = "";
        public static bool WriteNewPwdFlg = false;
        /// <summary>
        /// 平台 0:BND 1:ZZD 2:SL
        /// </summary>
        public static int Platform = 0;
        /// <summary>
        /// TakeInputs never writes this back, so the label shows the value the field held when
        /// ShowInputs last ran.
        /// </summary>
        public static string Version = "";
        /// <summary>
        /// Cast to and from writeTypeBox's index, so the items NET, ANA, ALL must follow the enum's
        /// numbering or the wrong type is used.
        /// </summary>
        public static WRITETYPE WriteType = WRITETYPE.WRITETYPE_ALL;
        /// <summary>
        /// 账号 never null: WriFreq pads it when it is created.
        /// </summary>
        public static string writeCode = "";
        public static bool loginFlg = false;
        public static string writePWD = "";

        /// <summary>
        /// Replaced by a new object after a successful full read, so a reference taken earlier
        /// still points at the old configuration.
        /// </summary>
        internal DataApplication data;
        /// <summary>
        /// Grid i sits on tab i, and ShowData binds grid i to one part of data, so the titles and
        /// that binding order must match.
        /// </summary>
        internal PropertyGrid[] grids = new PropertyGrid[5];
        internal DataGridView channelGrid = new DataGridView();
        private ComboBox portBox = new ComboBox();
        private TextBox passwordBox = new TextBox();
        private TextBox newPasswordBox = new TextBox();
        private CheckBox newPasswordCheck = new CheckBox();
        private ComboBox writeTypeBox = new ComboBox();
        private ComboBox platformBox = new ComboBox();
        private TextBox codeBox = new TextBox();
        private CheckBox loginCheck = new CheckBox();
        private TextBox accountPasswordBox = new TextBox();
        private CheckBox writeCodeCheck = new CheckBox();
        private Label versionLabel = new Label();

        public FormMain()
        {
            // InitializeComponent must fill the combo boxes before ShowInputs sets their
            // SelectedIndex, which throws on an index past the items.
            data = new DataApplication();
            InitializeComponent();
            ShowData();
            ShowInputs();
        }

        /// <summary>
        /// Docking is laid out from the last added control, so commands lands at the very top,
        /// inputs below it, and the Fill tabs take the rest. The Channels tab gets index
        /// grids.Length, after the five grid tabs.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "CPS";
            ClientSize = new Size(980, 640);

            FlowLayoutPanel commands = new FlowLayoutPanel();
            commands.Dock = DockStyle.Top;
            commands.AutoSize = true;
            AddButton(commands, "Open...", OpenFile);
            AddButton(commands, "Save...", SaveFile);
            AddButton(commands, "Read", delegate { RunSession(WRIFREQ_DIR.DIR_READ, false); });
            AddButton(commands, "Write", delegate { RunSession(WRIFREQ_DIR.DIR_WRITE, false); });
            AddButton(commands, "Read code", delegate { RunSession(WRIFREQ_DIR.DIR_READ, true); });
            AddButton(commands, "Write code", delegate { RunSession(WRIFREQ_DIR.DIR_WRITE, true); });

            FlowLayoutPanel inputs = new FlowLayoutPanel();
            inputs.Dock = DockStyle.Top;
            inputs.AutoSize = true;
            // A typed path must also work, since not every port is listed.
            portBox.Items.AddRange(SerialPort.GetPortNames());
            AddInput(inputs, "Port", portBox);
            AddInput(inputs, "Password", passwordBox);
            AddInput(inputs, "New password", newPasswordBox);
            AddInput(inputs, "Write new password", newPasswordCheck);
            writeTypeBox.DropDownStyle = ComboBoxStyle.DropDownList;
            writeTypeBox.Items.AddRange(new object[] { "NET", "ANA", "ALL" });
            AddInput(inputs, "Write type", writeTypeBox);
            platformBox.DropDownStyle = ComboBoxStyle.DropDownList;
            platformBox.Items.AddRange(new object[] { "BND", "ZZD", "SL" });
            AddInput(inputs, "Platform", platformBox);
            AddInput(inputs, "Account code", codeBox);
            AddInput(inputs, "Login", loginCheck);
            AddInput(inputs, "Account password", accountPasswordBox);
            AddInput(inputs, "Also write the account code", writeCodeCheck);
            AddInput(inputs, "Version", versionLabel);

            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            string[] titles = { "Intercom", "Analog", "Radio basic", "Radio function", "VFO" };
            for (int i = 0; i < grids.Length; i++)
            {
                grids[i] = new PropertyGrid();
                grids[i].Dock = DockStyle.Fill;
                tabs.TabPages.Add(titles[i], titles[i]);
                tabs.TabPages[i].Controls.Add(grids[i]);
            }
            channelGrid.Dock = DockStyle.Fill;
            channelGrid.AllowUserToAddRows = false;
            channelGrid.AllowUserToDeleteRows = false;
            tabs.TabPages.Add("Channels", "Channels");
            tabs.TabPages[grids.Length].Controls.Add(channelGrid);

            Controls.Add(tabs);
            Controls.Add(inputs);
            Controls.Add(commands);
        }

        private void AddButton(Control panel, string text, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.AutoSize = true;
            button.Click += click;
            panel.Controls.Add(button);
        }

        private void AddInput(Control panel, string text, Control input)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Margin = new Padding(3, 8, 0, 0);
            panel.Controls.Add(label);
            panel.Controls.Add(input);
        }

        /// <summary>
        /// Shows every part of data; ChannelInfo raises no change events, so the grids are bound
        /// anew.
        /// </summary>
        private void ShowData()
        {
            grids[0].SelectedObject = data.intercomBasicInfo;
            grids[1].SelectedObject = data.anaBasicInfo;
            grids[2].SelectedObject = data.radioBasicSetInfo;
            grids[3].SelectedObject = data.radioFuncSetInfo;
            grids[4].SelectedObject = data.vfoChannelInfo;
            // The list wraps the array itself, so grid edits change the ChannelInfo objects in
            // data. It keeps the array's fixed size, which is why the grid allows no added or
            // deleted rows.
            channelGrid.DataSource = null;
            // A BindingList over the array, as Mono binds a bare array read-only.
            channelGrid.DataSource = new BindingList<ChannelInfo>(data.channelInfo);
        }

        /// <summary>
        /// Shows the static members, which a session or an opened file may have set.
        /// </summary>
        private void ShowInputs()
        {
            // Platform indexes BND, ZZD, SL, so 1 selects ZZD; a value outside 0 to 2 makes the
            // SelectedIndex setter throw.
            portBox.Text = portName;
            passwordBox.Text = Password;
            newPasswordBox.Text = NewPassword;
            newPasswordCheck.Checked = WriteNewPwdFlg;
            writeTypeBox.SelectedIndex = (int)WriteType;
            platformBox.SelectedIndex = Platform;
            codeBox.Text = writeCode;
            loginCheck.Checked = loginFlg;
            accountPasswordBox.Text = writePWD;
            writeCodeCheck.Checked = FormProgressBar.WriteCodeEn;
            versionLabel.Text = Version;
        }

        private void TakeInputs()
        {
            portName = portBox.Text;
            Password = passwordBox.Text;
            NewPassword = newPasswordBox.Text;
            WriteNewPwdFlg = newPasswordCheck.Checked;
            WriteType = (WRITETYPE)writeTypeBox.SelectedIndex;
            Platform = platformBox.SelectedIndex;
            writeCode = codeBox.Text;
            loginFlg = loginCheck.Checked;
            writePWD = accountPasswordBox.Text;
            FormProgressBar.WriteCodeEn = writeCodeCheck.Checked;
        }

        private void Tell(int message)
        {
            // The caption of every message is entry 18 of the table, which Program picks by
            // culture.
            MessageBox.Show(this, LanguageTools.MARKEDWORDS_TABLE[message], LanguageTools.MARKEDWORDS_TABLE[18]);
        }

        private void OpenFile(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "XML|*.xml|*.*|*.*";
            if (dialog.ShowDialog(this) != DialogResult.OK) return;
            // Taken first because the read may set static fields; ShowInputs then shows those, and
            // the typed values for the rest.
            TakeInputs();
            if (new FileTools().read(dialog.FileName, data))
            {
                ShowData();
                ShowInputs();
                Tell(15);
            }
            else
            {
                Tell(14);
            }
        }

        private void SaveFile(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "XML|*.xml";
            if (dialog.ShowDialog(this) != DialogResult.OK) return;
            // Any exception from creating or saving counts the same as save returning false.
            TakeInputs();
            bool ok;
            try
            {
                using (FileStream stream = File.Create(dialog.FileName))
                {
                    ok = new FileTools().save(stream, data);
                }
            }
            catch
            {
                ok = false;
            }
            Tell(ok ? 7 : 6);
        }

        /// <summary>
        /// Runs one session through FormProgressBar; a successful read shows what was read.
        /// </summary>
        private void RunSession(WRIFREQ_DIR dir, bool codeOnly)
        {
            TakeInputs();
            FormProgressBar bar = new FormProgressBar(data, dir, codeOnly);
            // Blocks until the bar closes itself after its worker ends, so Result and wriFreq are
            // final here.
            bar.ShowDialog(this);
            RESULT_STATE result = bar.Result;
            // Only a full read replaces data. A code read ends with READCODESUCCESS and changes
            // only static fields, which ShowInputs redraws after every outcome.
            if (result == RESULT_STATE.SUCCESS && dir == WRIFREQ_DIR.DIR_READ)
            {
                data = bar.wriFreq.bufForData;
                ShowData();
            }
            bar.Dispose();
            ShowInputs();
            // A successful full read shows no message, since the grids show it. Any result not
            // listed, FAIL included, gives message 17.
            switch (result)
            {
                case RESULT_STATE.SUCCESS:
                    if (dir == WRIFREQ_DIR.DIR_WRITE) Tell(10);
                    break;
                case RESULT_STATE.WRITECODESUCCESS: Tell(0); break;
                case RESULT_STATE.READCODESUCCESS: Tell(16); break;
                case RESULT_STATE.ILLEAGE_PWD: Tell(2); break;
                case RESULT_STATE.ILLEAGE_HANDSHAKE: Tell(3); break;
                case RESULT_STATE.ILLEAGE_MODEL: Tell(21); break;
                case RESULT_STATE.ILLEAGE_PORT: Tell(19); break;
                case RESULT_STATE.ILLEGAL_DATA: Tell(1); break;
                default: Tell(17); break;
            }
        }
    }
}
