/*
 * Runs DoIt, or DoIt3 for the account code alone, on a background thread while a 200 ms timer
 * copies the session's progress into the bar. OnShown starts both. The thread builds the port and
 * WriFreq, stores the outcome in Result, disposes the port and posts Close to the UI thread, which
 * ends the caller's ShowDialog. The caller then reads Result and wriFreq.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using CPS_NoneDisplay.Data;

namespace CPS_NoneDisplay
{
    /// <summary>
    /// Runs one session with the radio off the UI thread, shows its progress and closes itself
    /// when the session ends, with the outcome in Result.
    /// </summary>
    class FormProgressBar : Form
    {
        /// <summary>
        /// 写频后同时写账号
        /// </summary>
        public static bool WriteCodeEn = false;

        /// <summary>
        /// Stays FAIL until the worker thread stores the session's outcome.
        /// </summary>
        public RESULT_STATE Result = RESULT_STATE.FAIL;
        public WriFreq wriFreq = null;
        private DataApplication data;
        private WRIFREQ_DIR dir;
        private bool codeOnly;
        private ProgressBar progressBar = new ProgressBar();
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        /// <param name="codeOnly">DoIt3, the account code alone, instead of DoIt</param>
        public FormProgressBar(DataApplication data, WRIFREQ_DIR dir, bool codeOnly)
        {
            this.data = data;
            this.dir = dir;
            this.codeOnly = codeOnly;
            Text = dir == WRIFREQ_DIR.DIR_READ ? "Read" : "Write";
            ClientSize = new Size(360, 40);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // With no control box the user cannot close the dialog; only the worker's Close ends
            // it.
            ControlBox = false;
            StartPosition = FormStartPosition.CenterParent;
            progressBar.Dock = DockStyle.Fill;
            Controls.Add(progressBar);
            timer.Interval = 200;
            timer.Tick += delegate
            {
                if (wriFreq == null) return;
                progressBar.Maximum = dir == WRIFREQ_DIR.DIR_READ ? wriFreq.readProgressMax : wriFreq.writeProgressMax;
                // Clamped because setting Value above Maximum throws: progress 130 against a
                // maximum of 120 shows 120.
                progressBar.Value = Math.Min(wriFreq.progress, progressBar.Maximum);
            };
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Started from OnShown so the window handle exists by the time the worker calls
            // BeginInvoke.
            timer.Start();
            Thread worker = new Thread(Run);
            worker.IsBackground = true;
            worker.Start();
        }

        private void Run()
        {
            MySerialPort sp = new MySerialPort();
            wriFreq = new WriFreq(sp, data, dir);
            Result = codeOnly ? wriFreq.DoIt3() : wriFreq.DoIt();
            sp.Dispose();
            BeginInvoke(new MethodInvoker(delegate
            {
                timer.Stop();
                Close();
            }));
        }
    }
}
