/*
 * Drives the real main window on the test thread, and a Python box script in a child process.
 * Window shows the form, pumps its messages while waiting, and answers dialogs through a UI timer
 * that finds new forms and posts the Answer callback to each, recording dialog texts in Dialogs.
 * Box starts the script, collects every console line it prints and writes lines to its input.
 * Tests are not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DualHVSupply.Tests
{
    /// <summary>
    /// The program's window, used as a person uses it: its menus, its grid cells and its dialogs,
    /// which are answered as they come up (on whatever thread shows them).
    /// </summary>
    public class Window : IDisposable
    {
        /// <summary>
        /// Reaches private as well as public instance members, for reading the form's fields and
        /// calling its methods.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        public readonly Form1 Form;
        public readonly List<string> Dialogs = new List<string>();
        /// <summary>
        /// By default each dialog is closed with OK; tests replace this to press buttons or cancel.
        /// </summary>
        public Func<Form, DialogResult> Answer = f => DialogResult.OK;
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread only while messages are pumped, so dialogs
        /// are answered inside Pump or a modal loop.
        /// </summary>
        readonly System.Windows.Forms.Timer Watch = new System.Windows.Forms.Timer() { Interval = 50 };
        /// <summary>
        /// Each dialog is answered once, even though the timer sees it on every tick while it stays
        /// open.
        /// </summary>
        readonly HashSet<Form> Answered = new HashSet<Form>();

        public Window()
        {
            Form = new Form1();
            Watch.Tick += (s, e) => AnswerDialogs();
            Watch.Start();
            Form.Show();
            // Lets the form finish loading and showing before a test touches it.
            Pump(300);
        }

        public T Get<T>(string field)
        {
            // A misspelt field name makes GetField give null, and so a NullReferenceException.
            return (T)typeof(Form1).GetField(field, Any).GetValue(Form);
        }

        public static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, Any).GetValue(o);
        }

        public object Call(string method, params object[] args)
        {
            return typeof(Form1).GetMethod(method, Any).Invoke(Form, args);
        }

        public SourceGrid.Grid Grid { get { return Get<SourceGrid.Grid>("grid1"); } }
        public MasterHV Controller { get { return Get<MasterHV>("Controller"); } }
        public ImmediateController Monitor(int i) { return Get<ImmediateController[]>("Monitors")[i]; }

        public void Click(string menuItem)
        {
            ToolStripMenuItem item = Get<ToolStripMenuItem>(menuItem);
            // Menu items follow connection and run state, so this waits up to 10 s for the item to
            // be enabled.
            Assert.True(WaitFor(() => item.Enabled));
            item.PerformClick();
            Pump(100);
        }

        public void Set(int row, int col, object value)
        {
            // The grid adds rows as cells fill, so the target row may need pumping before it
            // exists.
            Assert.True(WaitFor(() => row < Grid.RowsCount));
            Grid[row, col].Value = value;
            Pump(50);
        }

        // A right mouse button press on a row's Meter 1 cell
        public void RightClick(int row)
        {
            // y is row × 20 + 5, so row 2 is pressed at y 45.
            typeof(Control).GetMethod("OnMouseDown", Any).Invoke(Grid, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 80, row * 20 + 5, 0) });
        }

        // A row's cells from the Time column: "1.5|Set V|100|..." with empty cells left out.
        public string Row(int row)
        {
            // Missing cells give null and are skipped; an empty row gives an empty string.
            return string.Join("|", Enumerable.Range(0, Grid.ColumnsCount).Select(c => Grid[row, c] == null ? null : Grid[row, c].Value)
                .Where(v => v != null && v.ToString() != ""));
        }

        public void Online(Box box)
        {
            // Counts earlier disarms, so the wait below needs a new one from this connect.
            int disarms = box.Received.Count(c => c == "DISARM");
            Click("connectToolStripMenuItem");
            Assert.True(WaitFor(() => box.Received.Count(c => c == "DISARM") > disarms));   // arm after the reset
            box.Say("arm");
            // Online means the interlocks read OK and, for a box with a slave, that the controller
            // has found it.
            Assert.True(WaitFor(() => Controller.InterlocksOK && (!box.HasSlave || Controller.HasSlave)));
        }

        void AnswerDialogs()
        {
            // Copied to an array first, because answering closes forms and so changes OpenForms.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (f == Form || !f.Visible || !Answered.Add(f)) continue;
                // BeginInvoke runs the answer on the dialog's own thread inside its modal loop,
                // without blocking the timer.
                f.BeginInvoke((Action)(() =>
                {
                    // Dialogs may run on threads other than the test's, so the list is locked on
                    // both sides.
                    lock (Dialogs) Dialogs.Add(TextOf(f));
                    DialogResult r = Answer(f);
                    // None leaves the result alone, for callbacks that close the dialog by
                    // pressing a button themselves.
                    if (r != DialogResult.None) f.DialogResult = r;
                }));
            }
        }

        // Answers a file dialog as a person does: types the file's name, presses Open or Save.
        public static DialogResult TypeFileName(Form f, string file)
        {
            // The visible editable combo box is taken as the file name field, and the first button
            // labelled Open or Save confirms it.
            AllControls(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.Visible).Text = file;
            AllControls(f).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            return DialogResult.None;
        }

        public static IEnumerable<Control> AllControls(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(AllControls(x)));
        }

        static string TextOf(Form f)
        {
            // Forms with a msgbox_text field give that text alone; other forms give their title, a
            // colon and the text of every label.
            FieldInfo message = f.GetType().GetField("msgbox_text", Any);
            if (message != null) return (string)message.GetValue(f);
            return f.Text + ": " + string.Join(" ", AllControls(f).OfType<Label>().Select(l => l.Text));
        }

        public bool Saw(string text, int ms = 10000)
        {
            return WaitFor(() => { lock (Dialogs) return Dialogs.Any(d => d.Contains(text)); }, ms);
        }

        public static void Pump(int ms)
        {
            // Handles pending messages every 10 ms for the whole span, so timers, posted calls and
            // events on the UI thread get to run.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static bool WaitFor(Func<bool> done, int ms = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done())
            {
                // The condition is tested before the deadline, so one already true returns at
                // once, and one that never holds gives false after ms.
                if (DateTime.Now > end) return false;
                Pump(20);
            }
            return true;
        }

        public void Dispose()
        {
            Form.Dispose();
            Watch.Dispose();
        }
    }

    /// <summary>
    /// The ER230 stand-in (stubs/er230) on a port, with its console and what it was sent.
    /// </summary>
    public class Box : IDisposable
    {
        readonly Process P;
        /// <summary>
        /// Every line the script prints, in order; filled from a background thread, hence the
        /// locks.
        /// </summary>
        readonly List<string> Lines = new List<string>();
        public readonly bool HasSlave;

        public Box(string port = "/dev/ttyUSB0", bool slave = false)
        {
            HasSlave = slave;
            string script = Path.Combine(Root, "stubs", "er230", "er230.py");
            // Runs the script with the port name and, for a slave, --slave; stdin and stdout are
            // redirected for Say and Received.
            P = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" " + port + (slave ? " --slave" : ""))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            // A null Data marks the end of output and is not stored.
            P.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Lines) Lines.Add(e.Data); };
            P.BeginOutputReadLine();
            // The first printed line shows the script has started.
            Assert.True(Window.WaitFor(() => { lock (Lines) return Lines.Count > 0; }));
        }

        public static string Root
        {
            get
            {
                // Walks up from the test binaries' folder to the first folder holding a stubs
                // folder.
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        // What the box was sent, a line each
        public string[] Received
        {
            // Lines starting "< " are what the box received; "< DO" becomes "DO".
            get { lock (Lines) return Lines.Where(l => l.StartsWith("< ")).Select(l => l.Substring(2)).ToArray(); }
        }

        public bool Got(params string[] commands)
        {
            // Each command must appear at least once, in any order, anywhere in the history,
            // within 10 s.
            return Window.WaitFor(() => commands.All(c => Received.Contains(c)));
        }

        public void Say(string line)
        {
            P.StandardInput.WriteLine(line);
            P.StandardInput.Flush();
        }

        public void Signal(string name)
        {
            // Sends the named signal through the kill command and waits for kill to finish.
            Process.Start("kill", "-" + name + " " + P.Id).WaitForExit();
        }

        public void Dispose()
        {
            // CONT comes first, so a script stopped with STOP can still act on TERM.
            Signal("CONT");
            Signal("TERM");
            P.WaitForExit();
        }
    }
}
