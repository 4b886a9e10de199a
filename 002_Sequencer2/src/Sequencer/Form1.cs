/*
 * Runs timed sequences for a high-voltage controller and an optional slave unit over a serial
 * port, editing them in a grid where each row is a step. The grid has a time column plus eleven
 * columns per device. GridLine and ProgramFromGrid turn rows into an HVProgram for running or
 * saving, and FillGridFrom does the reverse when a file is loaded. Start hands the program to a
 * BackgroundWorker, which waits for each step's time, sends the step's settings and then triggers
 * them; Pausing, Running and DoingProgramStep are shared with the UI thread. Two timers keep the
 * screen and the controller polled, and the receive handler splits incoming serial text into lines
 * for the controller.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using DevAge.ComponentModel.Validator;
using SourceGrid;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells;
using DevAge.Drawing;
using SourceGrid.Cells.Views;
using SourceGrid.Cells.Controllers;
using SourceGrid.Selection;

using DualHVSupply;

namespace DualHVSupply
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Set between the prepare half and the trigger half of Execute. While it is true,
        /// timer1_Tick skips polling the controller, so that polling traffic does not mix with a
        /// step being sent.
        /// </summary>
        bool DoingProgramStep;

        /// <summary>
        /// True from Start until the worker finishes or Stop is called. ValueChangedEvent reads it
        /// to block cell edits, and RightClickOnCell reads it to suppress the popup menu.
        /// </summary>
        public bool Running;
        /// <summary>
        /// Written on the UI thread and polled by the worker loop, which holds the current step's
        /// clock while it is true. Start clears it to resume the run.
        /// </summary>
        bool Pausing = false;

        /// <summary>
        /// Columns per device: TM1, TM2, HV1 and its parameter, HV2 and its parameter, four DOs and
        /// one special. The grid is therefore 1 + 2 * 11 = 23 columns wide, and the slave block
        /// starts at column 12.
        /// </summary>
        static int ColsPerDevice = 11;

        HVOptions TheOptions;
        bool Dirty;
        /// <summary>
        /// Characters received so far on the current serial line. It is cleared each time a CRLF
        /// completes the line.
        /// </summary>
        string SerialLine;

        MasterHV Controller;
        /// <summary>
        /// Index 0 shows the master and index 1 the slave. Both are built in the constructor before
        /// timer1 starts reading them.
        /// </summary>
        ImmediateController[] Monitors;

        /// <summary>
        /// Last slave-visibility state applied to the grid. Null makes the tick apply the state.
        /// </summary>
        static bool? LastHas = null;
        /// <summary>
        /// Time column header that carries the TimeComparer. TimeChangedEvent sorts the grid
        /// through it whenever a time changes.
        /// </summary>
        SourceGrid.Cells.ColumnHeader SortHeader;


        /// <summary>
        /// The order of steps matters. The controls must exist before MasterHV is given
        /// serialPort1, and the grid, monitors and options must be set up before timer1 starts
        /// reading them.
        /// </summary>
        public Form1()
        {
            // Falls back to default options when reading the settings file yields null.
            TheOptions = HVOptions.CreateFromFile(HVOptions.SettingsFile()) ?? new HVOptions();
            SerialLine = "";
            RunThread = null;
            Monitors = null;
            
            // Kept as a field so the serial receive handler can pass GoSafe to the UI thread
            // through BeginInvoke.
            GoSafeDel += GoSafe;
           InitializeComponent();
           this.Icon = DualHVSupply.Properties.Resources.app;
           Controller = new MasterHV(this.serialPort1);
           // Type.GetType returns non-null here only when the Mono runtime's marker type is
           // present.
           if (Type.GetType("Mono.Runtime") != null)
           {
               // Mono's SerialPort never raises DataReceived: hand on what arrives, as Windows does from its own thread
               new Thread(() => { while (true) { if (serialPort1.IsOpen && serialPort1.BytesToRead > 0) serialPort1_DataReceived(serialPort1, null); Thread.Sleep(5); } }) { IsBackground = true }.Start();
           }
           // serialTx ticks every 5 ms and gives the controller its transmit turn through
           // TimerTask.
           serialTx.Start();

            // Only the two monitors are placed, in the first two of tblDevices' four columns.
            tblDevices.Controls.Clear();
            Monitors = new ImmediateController[2];
            Monitors[0] = new ImmediateController(this.Controller);
            // The slave monitor starts with no device. timer1_Tick sets its Who to
            // Controller.Slave once a slave is reported.
            Monitors[1] = new ImmediateController(null);
            Monitors[0].SetName("ER230 HV Sequencer");
            Monitors[1].SetName("Slave");
            tblDevices.SuspendLayout();
            tblDevices.Controls.Add(Monitors[0], 0, 0);
            tblDevices.Controls.Add(Monitors[1], 1, 0);
            // Both monitors stay disabled until Online succeeds in connectToolStripMenuItem_Click.
            Monitors[0].Enabled = false;
            Monitors[1].Enabled = false;
            tblDevices.ResumeLayout();
            SetupGrid();

            timer1.Start();

            // Applies the saved port name, TTL setting and lights setting, then sets the title.
            SetupFromOptions();
            SetDirty(false);
            SetTitle();
        }

        /// <summary>
        /// Stops any run, then tells the controller to go safe. Disarm, Dispose and rejected serial
        /// lines all use this.
        /// </summary>
        void GoSafe()
        {
            Stop();
            Controller.GoSafe(true);
        }

        delegate void GoSafeDelType();
        GoSafeDelType GoSafeDel;

        /// <summary>
        /// Every change of the flag also refreshes the title.
        /// </summary>
        public void SetDirty(bool yes)
        {
            Dirty = yes;
            SetTitle();
        }

        /// <summary>
        /// Index of the first selected grid row, or -1 when nothing is selected. Multi-selection is
        /// turned off in SetupGrid.
        /// </summary>
        int SelectedRow
        {
            get
            {
                int[] rows = grid1.Selection.GetSelectionRegion().GetRowsIndex();
                if (rows.Length <= 0)
                {
                    return -1;
                }
                return rows[0];
            }
        }

        /// <summary>
        /// Builds a title such as "Sequencer vMajor.Minor.Build - COM3 - name.hvseq (unsaved)". The
        /// dash after the port appears only when there is a file name or there are unsaved changes.
        /// </summary>
        public void SetTitle()
        {
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            String sVersion = v.Major + "." + v.Minor + "." + v.Build;


            String s = "Sequencer v" + sVersion + " - " + TheOptions.SerialPortToUse;
            if (Dirty || !String.IsNullOrEmpty(saveFileDialog1.FileName))
            {
                s += " -";
            }
            if (!String.IsNullOrEmpty(saveFileDialog1.FileName))
            {
                s += " " + saveFileDialog1.FileName;
            }
            if (Dirty)
            {
                s += " (unsaved)";
            }
            this.Text = s;
        }

        /// <summary>
        /// Called every 250 ms from timer1 as well as after state changes. During a run, Run is
        /// enabled only while paused and is relabelled Resume, and Pause is enabled only while not
        /// paused.
        /// </summary>
        public void EnableDisableButtons()
        {
            connectToolStripMenuItem.Enabled = !Controller.Connected;
            disconnectToolStripMenuItem.Enabled = Controller.Connected;
            
            if (Running || Pausing)
            {
                runToolStripMenuItem.Enabled = Pausing;
                stopToolStripMenuItem.Enabled = true;
                pauseToolStripMenuItem.Enabled = !Pausing;
            }
            else
            {
                // When idle, Run needs a connection, good interlocks and a worker that has fully
                // finished.
                runToolStripMenuItem.Enabled = OKToRun() && !RunThread.IsBusy;
                stopToolStripMenuItem.Enabled = false;
                pauseToolStripMenuItem.Enabled = false;
            }
            runToolStripMenuItem.Text = Pausing ? "&Resume" : "&Run";
        }

        /// <summary>
        /// The worker checks this before every wait cycle, so a dropped connection or a failed
        /// interlock ends the run.
        /// </summary>
        public bool OKToRun()
        {
            if (!Controller.Connected || !Controller.InterlocksOK)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Either resumes a paused run, or validates the grid and launches a new run on the worker.
        /// </summary>
        public void Start()
        {
            if (!OKToRun())
            {
                return;
            }

            // The worker is still alive and polling Pausing, so clearing the flag is enough to
            // resume.
            if (Pausing)
            {
                Pausing = false;
                EnableDisableButtons();
                return;
            }

            // AllOK rejects steps that GridLine flagged, such as a missing time or a missing HV
            // parameter.
            HVProgram prog = ProgramFromGrid();
            if (!prog.AllOK())
            {
                MessageBox.Show("Error in program, e.g. missing time or voltage values",
                    "Sequencer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (prog.NeedSlave() && !Controller.HasSlave)
            {
                MessageBox.Show("Program has steps for slave unit, but no slave attached.",
                    "Sequencer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Running = true;
            EnableDisableButtons();
            if (Monitors.Length > 0)
            {
                Monitors[0].ShowRunTime(true);
                Monitors[0].RunTime = 0;
            }
            // The worker gets the program built here as its argument, so it runs the values the
            // grid held at this moment.
            RunThread.RunWorkerAsync(prog);
        }

        /// <summary>
        /// Updates the UI at once through Stopped and asks the worker to cancel. The worker checks
        /// CancellationPending between sleeps and before each step.
        /// </summary>
        public void Stop()
        {
            Pausing = false;
            Stopped();
            if (RunThread != null && !RunThread.CancellationPending && RunThread.IsBusy)
            {
                RunThread.CancelAsync();
            }
        }
        /// <summary>
        /// Runs both from Stop and when the worker completes. It only resets Running and refreshes
        /// the buttons and the run-time display.
        /// </summary>
        public void Stopped()
        {
            Running = false;
            EnableDisableButtons();
            if (Monitors.Length > 0)
            {
                Monitors[0].ShowRunTime(false);
            }
        }

        /// <summary>
        /// Returns a new editor for a grid column. Column 0 is the time, stored as a nullable
        /// double. Other columns are mapped into 1..11 so both devices share one layout; for
        /// example, column 12 gives 1 + 11 % 11 = 1 and column 22 gives 1 + 21 % 11 = 11.
        /// </summary>
        SourceGrid.Cells.Editors.EditorBase EditorFor(int col)
        {
            if (col == 0)
            {
                SourceGrid.Cells.Editors.EditorBase doubleEditor;
                doubleEditor = SourceGrid.Cells.Editors.Factory.Create(typeof(double));
                // Null is allowed so a new row starts with an empty time, which GridLine detects
                // as missing.
                doubleEditor.AllowNull = true;
                doubleEditor.DefaultValue = null;
                doubleEditor.EditableMode = EditableMode.Any;
                return doubleEditor;
            }

            col = 1 + (col - 1) % ColsPerDevice;

            if (col == 1)
            {
                SourceGrid.Cells.Editors.ComboBox c1 = new
                    SourceGrid.Cells.Editors.ComboBox(typeof(String), Types.TMFuncNames(true), true);
                c1.EditableMode = EditableMode.Any;
                return c1;
            }
            if (col == 2)
            {
                SourceGrid.Cells.Editors.ComboBox c1 = new
                    SourceGrid.Cells.Editors.ComboBox(typeof(String), Types.TMFuncNames(true), true);
                c1.EditableMode = EditableMode.Any;
                return c1;
            }
            if (col == 3)
            {
                SourceGrid.Cells.Editors.ComboBox c1 = new
                    SourceGrid.Cells.Editors.ComboBox(typeof(String), Types.HVFuncNames(true), true);
                c1.EditableMode = EditableMode.Any;
                return c1;
            }

            // Parameter column for HV1. GridLine reads it with an int cast.
            if (col == 4)
            {
                SourceGrid.Cells.Editors.EditorBase intEditor;
                intEditor = SourceGrid.Cells.Editors.Factory.Create(typeof(Int32));
                intEditor.EditableMode = EditableMode.Any;
                intEditor.AllowNull = true;
                intEditor.DefaultValue = null;
                return intEditor;
            }
            if (col == 5)
            {
                SourceGrid.Cells.Editors.ComboBox c1 = new
                    SourceGrid.Cells.Editors.ComboBox(typeof(String), Types.HVFuncNames(true), true);
                c1.EditableMode = EditableMode.Any;
                return c1;
            }

            if (col == 6)
            {
                SourceGrid.Cells.Editors.EditorBase intEditor;
                intEditor = SourceGrid.Cells.Editors.Factory.Create(typeof(Int32));
                intEditor.AllowNull = true;
                intEditor.EditableMode = EditableMode.Any;
                intEditor.DefaultValue = null;
                return intEditor;
            }

            // The four digital outputs share one editor type.
            if (col >= 7 && col <= 10)
            {
                SourceGrid.Cells.Editors.ComboBox c1 = new
                    SourceGrid.Cells.Editors.ComboBox(typeof(String), Types.DOFuncNames(true), true);
                c1.EditableMode = EditableMode.Any;
                return c1;
            }

            if (col == 11)
            {
                SourceGrid.Cells.Editors.ComboBox c1 = new
                    SourceGrid.Cells.Editors.ComboBox(typeof(String), Types.SpecialFuncNames(true), true);
                c1.EditableMode = EditableMode.Any;
                return c1;
            }

            // Any column of 1 or more maps into 1..11, so this line is reached only for negative
            // columns.
            return null;
        }

        /// <summary>
        /// Builds the 23-column grid with one header row, then adds the first blank step row.
        /// </summary>
        void SetupGrid()
        {
            SourceGrid.Cells.Views.Cell header = new SourceGrid.Cells.Views.Cell();
            header.BackColor = Color.DarkBlue;
            header.ForeColor = Color.White;
            header.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;

            grid1.Selection.ResetSelection(true);
            grid1.Selection.SelectRow(0, true);
            grid1.Selection.EnableMultiSelection = false;

            // One row, which becomes the header, and 1 + 11 * 2 columns. Row 0 and column 0 are
            // fixed.
            grid1.Redim(1, 1 + ColsPerDevice * 2);
            grid1.FixedRows = 1;
            grid1.FixedColumns = 1;

            grid1.Columns[0].AutoSizeMode = SourceGrid.AutoSizeMode.None;
            grid1.Columns[0].Width = 70;
            int c = 1;
            // For each device, ten 70-pixel columns followed by a 100-pixel special column.
            for (int i = 0; i < 2; i++)
            {
                grid1.Columns[c++].Width = 70;
                grid1.Columns[c++].Width = 70;
                grid1.Columns[c++].Width = 70;
                grid1.Columns[c++].Width = 70;
                grid1.Columns[c++].Width = 70;
                grid1.Columns[c++].Width = 70;
                grid1.Columns[c++].Width = 70;
                grid1.Columns[c++].Width = 70;
                grid1.Columns[c++].Width = 70;
                grid1.Columns[c++].Width = 70;
                grid1.Columns[c++].Width = 100;
            }

            //Row headers
            SourceGrid.Cells.ColumnHeader cell;
            int r = 0;
            c = 0;
            cell = new SourceGrid.Cells.ColumnHeader("Time");
            cell.View = header;
            grid1[r, c] = cell;
            SortHeader = cell;
            SortHeader.SortComparer = new TimeComparer();
            c++;
            // The header cells for each device span 1, 1, 2, 2, 4 and 1 columns, covering its
            // eleven columns. Only the time header sorts.
            for (int i = 0; i < 2; i++)
            {
                String prefix = i == 0 ? "" : "Slave ";
                int j = 0;
                cell = new SourceGrid.Cells.ColumnHeader(prefix + Types.PortName[j++]);
                cell.AutomaticSortEnabled = false;
                cell.View = header;
                grid1[r, c] = cell;
                c++;
                cell = new SourceGrid.Cells.ColumnHeader(prefix + Types.PortName[j++]);
                cell.AutomaticSortEnabled = false;
                cell.View = header;
                grid1[r, c] = cell;
                c++;
                cell = new SourceGrid.Cells.ColumnHeader(prefix + Types.PortName[j++]);
                cell.AutomaticSortEnabled = false;
                cell.View = header;
                grid1[r, c] = cell;
                grid1[r, c].ColumnSpan = 2;
                c++; c++;
                cell = new SourceGrid.Cells.ColumnHeader(prefix + Types.PortName[j++]);
                cell.AutomaticSortEnabled = false;
                cell.View = header;
                grid1[r, c] = cell;
                grid1[r, c].ColumnSpan = 2;
                c++; c++;
                cell = new SourceGrid.Cells.ColumnHeader(prefix + Types.PortName[j++]);
                cell.AutomaticSortEnabled = false;
                cell.View = header;
                grid1[r, c] = cell;
                grid1[r, c].ColumnSpan = 4;                
                c++; c++; c++; c++;
                cell = new SourceGrid.Cells.ColumnHeader(prefix + Types.PortName[j++]);
                cell.AutomaticSortEnabled = false;
                cell.View = header;
                grid1[r, c] = cell;
                c++;
            }

            r++;

            // Row 1 becomes the first editable step and is selected.
            int newrow = AddNewRow();
            grid1.Selection.SelectCell(new Position(newrow, 0), true);
        }
        /// <summary>
        /// Appends a row of empty cells with their editors and controllers and returns its index.
        /// Every cell gets the dirty-marking and right-click controllers. The time cell also
        /// re-sorts the grid, and the HV function cells enable or disable their parameter cells.
        /// </summary>
        int AddNewRow()
        {
            HVValueChangedEvent hvValueChangedEvent = new HVValueChangedEvent(grid1);
            TimeChangedEvent timeChangedEvent = new TimeChangedEvent(SortHeader);
            ValueChangedEvent changeEvent = new ValueChangedEvent(this);
            RightClickMenu rightClickMenu = new RightClickMenu(this);

            // RowsCount includes the header row, so the new row's index equals the old count.
            int row = grid1.RowsCount;
            grid1.RowsCount = row + 1;
            for (int col = 0; col < grid1.ColumnsCount; col++)
            {
                SourceGrid.Cells.Editors.EditorBase e = EditorFor(col);

                grid1.SetCell(row, col, new SourceGrid.Cells.Cell(e.DefaultValue, e));
                grid1[row, col].AddController(changeEvent);
                grid1[row, col].AddController(rightClickMenu);
            }
            //default version for time is dt from last two
            grid1[row, 0].AddController(timeChangedEvent);

            // HV1 and HV2 function columns: 1 + 2 and 1 + 4 for the master, 12 + 2 and 12 + 4 for
            // the slave.
            int[] hvFuncColumns = { 3, 5, 14, 16 };
            foreach(int i in hvFuncColumns)
            {
                grid1[row, i].AddController(hvValueChangedEvent);
            }
            {
                // Prefills the time by repeating the gap between the two rows above. This needs
                // both of those rows to have times and at least two data rows above the new one.
                // For example, times 1.0 and 2.5 give 2.5 + 2.5 - 1.0 = 4.0.
                if (row >= 3 && grid1[row - 2, 0].Value != null && grid1[row - 1, 0].Value != null)
                {
                    double d2 = (double)grid1[row - 2, 0].Value;
                    double d1 = (double)grid1[row - 1, 0].Value;
                    double nextTime = d1 + d1 - d2;
                    grid1[row, 0].Value = Math.Round(nextTime, 1);
                }
            }
            return row;
        }

        private void bnRun_Click(object sender, EventArgs e)
        {
            Start();
        }

        /// <summary>
        /// Runs on the worker thread. Step times are seconds from the run start exp, pushed later
        /// by the total paused time and by whatever SpecialDo returns. For each step it sleeps in
        /// 100 ms slices until no more than 500 ms remain, sends the step's settings early, then
        /// waits for the exact time and triggers them.
        /// </summary>
        private void RunThread_DoWork(object sender, DoWorkEventArgs e)
        {
            // Selects row 1 before the first wait.
            RunThread.ReportProgress(0);

            HVProgram theProgram = e.Argument as HVProgram;
            int count = 0;
            DateTime exp = DateTime.Now;
            double secondsPaused = 0;
            
            foreach (ProgramStep ps in theProgram)
            {
                // For example, a step at 10 s after 3 s of pausing is due at exp + 13 s, and its
                // settings go out at about exp + 12.5 s.
                DateTime t0 = exp.AddSeconds(ps.Time.Value + secondsPaused);                
                DateTime? wasPausing = null;
                // Leaves the wait on cancellation or on loss of connection or interlocks. The
                // check after the loop then ends the run.
                while (OKToRun() && !RunThread.CancellationPending)
                {
                    // While paused, the step's due time is not moved. The length of the pause is
                    // added only on resume.
                    if (Pausing)
                    {
                        if (wasPausing == null)
                        {
                            wasPausing = DateTime.Now;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                    else
                    {
                        if (wasPausing != null)
                        {
                            //only add on the pause time after we stop pausing
                            //in case they pause and then stop - otherwise would be weird run time
                            secondsPaused += DateTime.Now.Subtract(wasPausing.Value).TotalSeconds;
                            wasPausing = null;
                        }

                        if (Monitors.Length > 0)
                        {
                            // Elapsed seconds minus paused seconds, rounded to the nearest whole
                            // second by adding 0.5 before truncation.
                            Monitors[0].RunTime = (int)(0.5 + (DateTime.Now.Subtract(exp)).TotalSeconds - secondsPaused);
                        }

                        TimeSpan delay = t0.Subtract(DateTime.Now);
                        double ms = delay.TotalMilliseconds;
                        // With more than half a second left it keeps sleeping. Otherwise it leaves
                        // the loop to prepare the step.
                        if (ms > 500)
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                        else break;
                    }
                }
                if (RunThread.CancellationPending || !OKToRun()) return;

                // The progress value is the step index, and the UI selects grid row 1 + index.
                RunThread.ReportProgress(count++);
                // Sends the step's settings to the master and the slave without triggering them.
                Execute(ps, true);

                // Spins without sleeping until the due time, so the trigger lands as close to it
                // as the clock allows. If the time has already passed, it exits at once.
                TimeSpan time; do { time = t0.Subtract(DateTime.Now); }
                while (time.TotalMilliseconds > 0);

                // Triggers the prepared settings and lets controller polling resume.
                Execute(ps, false);
                // Seconds returned by SpecialDo are added to the offset, so every later step moves
                // by that amount.
                secondsPaused += Controller.SpecialDo(ps.Master.Special);
                if (Controller.HasSlave)
                {
                    secondsPaused += Controller.Slave.SpecialDo(ps.Slave.Special);
                }
            }
        }
        /// <summary>
        /// Executes a step in two phases. With prepare true it sends HV1, HV2, TM1, TM2 and the
        /// four DOs for each device, skipping the slave when its step is null or no slave is
        /// attached. With prepare false it calls Controller.Do to trigger them. The worker and
        /// DoNow both call the true phase and then the false phase.
        /// </summary>
        void Execute(ProgramStep ps, bool prepare)
        {
            if (prepare)
            {
                // Held true until the trigger half runs, so timer1_Tick does not poll the
                // controller in between.
                DoingProgramStep = true;
                for (int i = 0; i < 2; i++)
                {
                    DeviceProgramStep ds = (i == 0) ? ps.Master : ps.Slave;
                    if (ds == null) continue;

                    HV hv;
                    if (i == 0)
                    {
                        hv = this.Controller;
                    }
                    else
                    {
                        if (!Controller.HasSlave) continue;
                        hv = Controller.Slave;
                    }
                    if (hv == null)
                    {
                        continue;
                    }
                    
                    hv.HV1Do(ds.HV1, ds.HV1Param);
                    hv.HV2Do(ds.HV2, ds.HV2Param);
                    hv.TM1Do(ds.TM1);
                    hv.TM2Do(ds.TM2);
                    for (int k = 0; k < 4; k++)
                    {
                        hv.DODo(ds.DO[k], k);
                    }
                }
                return;
            }

            Controller.Do();
            DoingProgramStep = false;
        }


        /// <summary>
        /// Runs on the UI thread after DoWork returns for any reason: finished, cancelled, or ended
        /// by a failed OKToRun.
        /// </summary>
        private void RunThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            grid1.Selection.ResetSelection(true);
            Stopped();
        }

        /// <summary>
        /// Runs on the UI thread. Progress 0 selects row 1, and progress k selects row 1 + k.
        /// </summary>
        private void RunThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int rowToBeginHV = 1;
            int c = rowToBeginHV + e.ProgressPercentage;
            grid1.Selection.ResetSelection(true);
            if (c >= 1)
            {
                grid1.Selection.SelectRow(c, true);
            }
        }

        /// <summary>
        /// Runs every 250 ms on the UI thread. The timer is stopped for the body and restarted at
        /// the end, so ticks do not pile up behind slow controller updates.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Stop();
            //update the screen
            executeNowToolStripMenuItem.Enabled = Controller.Connected && Controller.InterlocksOK;
            // Keeps a blank row at the bottom: if the last row has anything in columns 1 and up,
            // another row is added. The time column is ignored because AddNewRow may prefill it,
            // which would otherwise add a row on every tick.
            int row = grid1.Rows.Count-1;
            for (int col = 1; col < grid1.Columns.Count; col++)
            {
                Object value = grid1[row, col].Value;
                if (value != null && !String.IsNullOrEmpty(value.ToString()))
                {
                    AddNewRow();
                    break;
                }
            }
            EnableDisableButtons();
            // Polling is skipped while a step is being sent.
            if (! DoingProgramStep)
            {
                Controller.Update();

                // The slave columns and monitor are shown when a slave is attached or Always Show
                // Slave is checked.
                bool has = Controller.HasSlave || alwaysShowSlaveToolStripMenuItem.Checked;
                Monitors[1].Who = Controller.HasSlave ? Controller.Slave : null;
                if (LastHas == null || LastHas.Value != has)
                {
                    Monitors[1].Visible = has;
                    // The slave block is columns 12 to 22.
                    int c = 1 + ColsPerDevice;
                    for (int i = c; i < c + ColsPerDevice; i++)
                    {
                        grid1.Columns[i].Visible = has;
                    }
                }
                Monitors[0].UpdateStuff();
                Monitors[1].UpdateStuff();
            }
            timer1.Start();
        }

        /// <summary>
        /// Ends any cell edit first, so the dirty flag reflects the last typed value before the
        /// unsaved-changes prompt.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FinishAnyEditing();
            if (!ProceedIfDirty()) return;
            Close();
        }

        private void runToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FinishAnyEditing();
            Start();
        }

        private void stopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FinishAnyEditing();
            Stop();
        }

        /// <summary>
        /// The dialog edits TheOptions in place and is told whether the port is closed. On OK the
        /// options are written to the settings file and applied.
        /// </summary>
        private void preferencesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FinishAnyEditing();
            using (Options opts = new Options(TheOptions, !serialPort1.IsOpen))
            {
                if (opts.ShowDialog() != DialogResult.OK) return;
            }
            TheOptions.SaveToFile(HVOptions.SettingsFile());
            SetupFromOptions();
        }

        private void disarmToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GoSafe();
        }

        /// <summary>
        /// Moving focus off the grid ends any cell edit, so its value is committed before the grid
        /// is read.
        /// </summary>
        void FinishAnyEditing()
        {
            tblDevices.Focus();
        }

        /// <summary>
        /// A failed Connect is followed by Disconnect. On success the controller is initialised,
        /// the controls are enabled, and the options are saved so the port that worked is kept.
        /// </summary>
        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FinishAnyEditing();
            bool success = Controller.Connect();
            if (!success)
            {
                Controller.Disconnect();
                return;
            }
            Controller.Init();
            this.disarmToolStripMenuItem.Enabled = true;
            foreach (ImmediateController con in Monitors)
            {
                con.Enabled = true;
            }
            TheOptions.SaveToFile(HVOptions.SettingsFile());
            SetupFromOptions();
        }

        /// <summary>
        /// Disables Disarm and both monitors to match the offline state.
        /// </summary>
        private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FinishAnyEditing();
            Controller.Disconnect();
            this.disarmToolStripMenuItem.Enabled = false;
            foreach (ImmediateController con in Monitors)
            {
                con.Enabled = false;
            }
        }

        /// <summary>
        /// The port name is changed only while the port is closed, because SerialPort does not
        /// allow renaming an open port. The slave gets the same TTL and lights settings only if one
        /// is attached at this moment.
        /// </summary>
        void SetupFromOptions()
        {
            if (!serialPort1.IsOpen)
            {
                serialPort1.PortName = TheOptions.SerialPortToUse;
            }
            Controller.DOPullup = TheOptions.TTL;
            Controller.LightsOn = TheOptions.Lights;
            if(Controller.HasSlave)
            {
                Controller.Slave.DOPullup = TheOptions.TTL;
                Controller.Slave.LightsOn = TheOptions.Lights;
            }
            SetTitle();
        }


        /// <summary>
        /// Runs off the UI thread, either from SerialPort or from the Mono polling thread. Bytes
        /// are added one at a time so the controller can check the partial line for a prompt. A
        /// completed line such as "OK\r\n" is passed on as "OK", and a bare CRLF is dropped.
        /// </summary>
        private void serialPort1_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            while (serialPort1.IsOpen && serialPort1.BytesToRead > 0)
            {
                SerialLine += Convert.ToChar(serialPort1.ReadChar());
                Controller.CheckForPrompt(SerialLine);
                if (SerialLine.EndsWith("\r\n"))
                {
                    int n = SerialLine.Length;
                    if (n > 2)
                    {
                        string sActual = SerialLine.Substring(0, SerialLine.Length - 2);
                        bool ok = Controller.Process(sActual);
                        if (!ok)
                        {
                            // A line the controller rejects sends GoSafe to the UI thread and
                            // shows that line as an error.
                            BeginInvoke(GoSafeDel);
                            MessageBox.Show(sActual, "Sequencer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    SerialLine = "";
                }
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DoSave(false);
        }

        /// <summary>
        /// Prompts for a file name when forced by Save As or when none is set yet; cancelling
        /// leaves the grid dirty. The chosen name stays in saveFileDialog1 and drives later saves
        /// and the title.
        /// </summary>
        void DoSave(bool forceSaveDialog)
        {
            FinishAnyEditing();

            if (forceSaveDialog ||
                String.IsNullOrEmpty(saveFileDialog1.FileName))
            {
                if (saveFileDialog1.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
            }

            HVProgram prog = ProgramFromGrid();
            prog.SaveToFile(saveFileDialog1.FileName);
            SetDirty(false);
        }


        /// <summary>
        /// The opened name is copied to the save dialog so that Save writes back to the same file.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FinishAnyEditing();
            if (!ProceedIfDirty()) return;
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            saveFileDialog1.FileName = openFileDialog1.FileName;
            FillGridFrom(HVProgram.CreateFromFile(openFileDialog1.FileName));
            SetDirty(false);
        }

        /// <summary>
        /// Replaces every data row with the program's steps while keeping header row 0. HV
        /// parameters are written only for functions that take one, matching how GridLine reads
        /// them.
        /// </summary>
        void FillGridFrom(HVProgram prog)
        {
            grid1.SuspendLayout();
            grid1.Rows.SuspendLayout();

            grid1.RowsCount = 1;
            foreach (ProgramStep ps in prog)
            {
                int row = AddNewRow();
                grid1[row, 0].Value = ps.Time;
                for (int i = 0; i < 2; i++)
                {
                    int col = 1 + i * ColsPerDevice;
                    DeviceProgramStep ds = (i == 0) ? ps.Master : ps.Slave;
                    // The offsets match the editor layout: +0 TM1, +1 TM2, +2 HV1, +3 its
                    // parameter, +4 HV2, +5 its parameter, +6 to +9 the DOs, +10 the special.
                    grid1[row, col + 2].Value = Types.ToString(ds.HV1);
                    if (Types.HVFuncParamCount[(int)ds.HV1] > 0)
                    {
                        grid1[row, col + 3].Value = ds.HV1Param;
                    }
                    grid1[row, col + 4].Value = Types.ToString(ds.HV2);
                    if (Types.HVFuncParamCount[(int)ds.HV2] > 0)
                    {
                        grid1[row, col + 5].Value = ds.HV2Param;
                    }
                    grid1[row, col + 0].Value = Types.ToString(ds.TM1);
                    grid1[row, col + 1].Value = Types.ToString(ds.TM2);
                    for (int j = 0; j < 4; j++)
                    {
                        grid1[row, col + 6 + j].Value = Types.ToString(ds.DO[j]);
                    }
                    grid1[row, col + 10].Value = Types.ToString(ds.Special);
                }
            }
            grid1.Rows.ResumeLayout();
            grid1.ResumeLayout();
        }

        /// <summary>
        /// Rows with no values are skipped. After that, steps at the end whose DoesAnything is
        /// false are removed, so a program never ends in no-op steps.
        /// </summary>
        HVProgram ProgramFromGrid()
        {
            HVProgram prog = new HVProgram();
            for (int i = 1; i < grid1.Rows.Count; i++)
            {
                ProgramStep ps = GridLine(i);
                if (ps != null)
                {
                    prog.Add(ps);
                }
            }
            while (prog.Count > 0 && !prog[prog.Count - 1].DoesAnything)
            {
                prog.RemoveAt(prog.Count - 1);
            }
            return prog;
        }

        /// <summary>
        /// Returns null for a row with no values. Otherwise it builds a step for both devices and
        /// sets OK false when the time is missing or an HV function that needs a parameter has
        /// none. Such rows are still returned so that AllOK can reject them.
        /// </summary>
        ProgramStep GridLine(int row)
        {
            ProgramStep ps = new ProgramStep();
            bool skip = true;
            for (int col = 0; col < grid1.ColumnsCount; col++)
            {
                Object o = grid1[row, col].Value;
                if (o != null && !String.IsNullOrEmpty(o.ToString()))
                {
                    skip = false;
                    break;
                }
            }
            if (skip)
            {
                return null;
            }

            Double? time = null;
            if (grid1[row, 0].Value == null)
            {
                ps.OK = false;
            }
            else
            {
                // The time editor stores doubles, so this cast matches what the cell holds.
                time = (double)grid1[row, 0].Value;
            }
            ps.Time = time;

            for (int i = 0; i < 2; i++)
            {
                DeviceProgramStep dc = new DeviceProgramStep();
                int col = 1 + i * ColsPerDevice;

                HVFunc hvf1, hvf2;
                hvf1 = Types.StringToHVFunc((String)grid1[row, col + 2].Value);
                int hvf1Param = 0;
                // HVFuncParamCount gives how many parameters each HV function takes. Only
                // functions that take one read the next column.
                if (Types.HVFuncParamCount[(int)hvf1] > 0)
                {
                    if (grid1[row, col + 3].Value == null)
                    {
                        ps.OK = false;
                        hvf1Param = 0;
                    }
                    else
                    {
                        hvf1Param = (int)grid1[row, col + 3].Value;
                    }
                }
                hvf2 = Types.StringToHVFunc((String)grid1[row, col + 4].Value);
                int hvf2Param = 0;
                if (Types.HVFuncParamCount[(int)hvf2] > 0)
                {
                    if(grid1[row, col + 5].Value == null)
                    {
                        ps.OK = false;
                        hvf2Param = 0;
                    }
                    else
                    {
                        hvf2Param = (int)grid1[row, col + 5].Value;
                    }
                }
                TMFunc tmf1 = Types.StringToTMFunc((String)grid1[row, col + 0].Value);
                TMFunc tmf2 = Types.StringToTMFunc((String)grid1[row, col + 1].Value);
                DOFunc dof1 = Types.StringToDOFunc((String)grid1[row, col + 6].Value);
                DOFunc dof2 = Types.StringToDOFunc((String)grid1[row, col + 7].Value);
                DOFunc dof3 = Types.StringToDOFunc((String)grid1[row, col + 8].Value);
                DOFunc dof4 = Types.StringToDOFunc((String)grid1[row, col + 9].Value);
                SpecialFunc specialf = Types.StringToSpecialFunc((String)grid1[row, col + 10].Value);

                dc.HV1 = hvf1; dc.HV2 = hvf2;
                dc.HV1Param = hvf1Param; dc.HV2Param = hvf2Param;
                dc.TM1 = tmf1; dc.TM2 = tmf2;
                dc.DO[0] = dof1; dc.DO[1] = dof2; dc.DO[2] = dof3; dc.DO[3] = dof4;
                dc.Special = specialf;

                if (i == 0)
                {
                    ps.Master = dc;
                }
                else
                {
                    ps.Slave = dc;
                }
            }
            return ps;
        }

        /// <summary>
        /// Returns true when nothing is unsaved or when the user confirms with OK.
        /// </summary>
        bool ProceedIfDirty()
        {
            if (!this.Dirty)
            {
                return true;
            }
            DialogResult res = MessageBox.Show("The data entered has not been saved yet.  Do you wish to continue?",
                "Sequencer", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            return res == DialogResult.OK;
        }

        /// <summary>
        /// Clearing the file name makes the next Save prompt for one. The grid is left with its
        /// header plus one new blank row.
        /// </summary>
        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FinishAnyEditing();
            if (!ProceedIfDirty()) return;
            this.saveFileDialog1.FileName = "";
            grid1.SuspendLayout();
            grid1.Rows.SuspendLayout();
            grid1.RowsCount = 1;
            this.AddNewRow();
            grid1.Rows.ResumeLayout();
            grid1.ResumeLayout();
            SetDirty(false);
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DoSave(true);
        }

        /// <summary>
        /// Only sets the flag. The worker notices it on its next 100 ms cycle.
        /// </summary>
        private void pauseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Pausing = true;
            EnableDisableButtons();
        }

        /// <summary>
        /// Right-clicks are ignored during a run. Otherwise the clicked row is selected and the
        /// popup opens at the mouse position converted to screen coordinates.
        /// </summary>
        void RightClickOnCell(int row, int col, MouseEventArgs e)
        {
            if (Running)
            {
                return;
            }
            grid1.Selection.ResetSelection(true);
            grid1.Selection.SelectRow(row, true);
            int r = SelectedRow;
            if (r == -1) return;
            doNowToolStripMenuItem.Enabled = Controller.Connected && Controller.InterlocksOK;
            Point loc = grid1.PointToScreen(new Point(e.X, e.Y));
            popupMenu.Show(loc.X, loc.Y);
        }

        private void deleteRowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteRow();
        }

        /// <summary>
        /// Removes the selected row and marks the data unsaved.
        /// </summary>
        void DeleteRow()
        {
            int r = SelectedRow;
            if (r == -1) return;
            grid1.Rows.Remove(r);
            SetDirty(true);
        }

        private void duplicateRowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DuplicateRow();
        }

        /// <summary>
        /// Copies columns 1 and up of the selected row into the bottom row, first adding a new row
        /// unless the bottom row is blank. The time is not copied, so the target keeps any time
        /// AddNewRow prefilled.
        /// </summary>
        void DuplicateRow()
        {
            int r = SelectedRow;
            if (r == -1) return;

            bool skip = true;
            int newrow = grid1.RowsCount - 1;
            for (int col = 1; col < grid1.ColumnsCount; col++)
            {
                string v = (string)grid1[newrow, col].Value;
                if (!String.IsNullOrEmpty(v))
                {
                    skip = false;
                    break;
                }
            }
            if(!skip)
            {
                newrow = AddNewRow();
            }

            for (int col = 1; col < grid1.ColumnsCount; col++)
            {
                grid1[newrow, col].Value = grid1[r, col].Value;
            }
        }

        private void doNowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DoNow();
        }

        /// <summary>
        /// Runs one row immediately, with both phases back to back. It does so only when no run is
        /// active and the controller is connected with good interlocks.
        /// </summary>
        void DoNow()
        {
            int r = SelectedRow;
            if (r == -1 || RunThread.IsBusy || !Controller.Connected || !Controller.InterlocksOK) return;
            ProgramStep ps = GridLine(r);
            if (ps != null)
            {
                Execute(ps, true);
                Execute(ps, false);
            }
        }

        /// <summary>
        /// The timer is stopped during TimerTask so that ticks do not queue behind a slow call.
        /// </summary>
        private void serialTx_Tick(object sender, EventArgs e)
        {
            serialTx.Stop();
            Controller.TimerTask();
            serialTx.Start();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (About about = new About())
            {
                about.ShowDialog();
            }
        }

        private void deleteRowToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            DeleteRow();
        }

        private void duplicateRowToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            DuplicateRow();
        }

        private void executeNowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DoNow();
        }

        /// <summary>
        /// Added to every cell. It passes right mouse presses to RightClickOnCell with the cell's
        /// row.
        /// </summary>
        class RightClickMenu : SourceGrid.Cells.Controllers.ControllerBase
        {
            Form1 Parent;
            public RightClickMenu(Form1 p)
            {
                Parent = p;
            }

            public override void OnMouseDown(CellContext sender, MouseEventArgs e)
            {
                base.OnMouseDown(sender, e);

                if (e.Button == MouseButtons.Right)
                {
                    Parent.RightClickOnCell(sender.CellRange.Start.Row, sender.CellRange.Start.Column, e);
                }
            }
        }

        /// <summary>
        /// Added to the HV function cells only. The parameter cell to the right is editable only
        /// for HVGoControlV; any other choice locks that cell and clears it.
        /// </summary>
        class HVValueChangedEvent : SourceGrid.Cells.Controllers.ControllerBase
        {
            Grid TheGrid;
            public HVValueChangedEvent(Grid g)
            {
                TheGrid = g;
            }

            //For HV: if HV Voltage is HV Control Voltage, need to type in control voltage
            //otherwise, don't

            public override void OnValueChanged(CellContext sender, EventArgs e)
            {
                base.OnValueChanged(sender, e);
                int r = sender.Position.Row;
                int c = sender.Position.Column;
                HVFunc newvalue = Types.StringToHVFunc((String)TheGrid[r, c].Value);
                bool enable = (newvalue == HVFunc.HVGoControlV);
                TheGrid[r, c + 1].Editor.EnableEdit = enable;
                if (!enable)
                {
                    TheGrid[r, c + 1].Value = "";
                }
            }
        }

        /// <summary>
        /// Added to every cell. It blocks editing during a run and marks the data unsaved on any
        /// change.
        /// </summary>
        class ValueChangedEvent : SourceGrid.Cells.Controllers.ControllerBase
        {
            Form1 Parent;
            public ValueChangedEvent(Form1 p)
            {
                Parent = p;
            }

            public override void OnEditStarting(CellContext sender, CancelEventArgs e)
            {
                base.OnEditStarting(sender, e);
                if (Parent.Running)
                {
                    e.Cancel = true;
                }
            }

            public override void OnValueChanged(CellContext sender, EventArgs e)
            {
                base.OnValueChanged(sender, e);
                Parent.SetDirty(true);
            }
        }

        /// <summary>
        /// Added to the time cell. It re-sorts the grid in ascending order through the header's
        /// TimeComparer whenever a time changes.
        /// </summary>
        class TimeChangedEvent : SourceGrid.Cells.Controllers.ControllerBase
        {
            SourceGrid.Cells.ColumnHeader Header;
            public TimeChangedEvent(SourceGrid.Cells.ColumnHeader h)
            {
                Header = h;
            }
            public override void OnValueChanged(CellContext sender, EventArgs e)
            {
                base.OnValueChanged(sender, e);
                Header.Sort(true);
            }
        }
    }
}
