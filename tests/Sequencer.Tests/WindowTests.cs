/*
 * Drives the main window with no box online, apart from the first test, checking the grid's layout
 * and editing rules, the program built from the grid, saving and opening program files, the
 * unsaved-changes prompts, row editing, the slave view and the About dialog. The file tests write
 * to random temporary names and delete them afterwards. Form methods such as ProgramFromGrid are
 * reached through the harness by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DualHVSupply.Tests
{
    // The window's own jobs: its grid, its files and its menus, with no box online.
    public class WindowTests
    {
        /// <summary>
        /// A random name in the temporary folder with the .hvseq extension, so no two tests share a
        /// file.
        /// </summary>
        static string TempFile()
        {
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".hvseq");
        }

        [Fact]
        public void StartOpensTheWindowOnTheER230PortFoundInTheRegistry()
        {
            using (new Box())
            using (Window w = new Window())
            {
                // The title carries the port chosen from the registry's device list.
                Assert.Equal("Sequencer v2.0.0 - /dev/ttyUSB0", w.Form.Text);
                Assert.True(w.Form.Visible);
                // The first row holds the column headings and the second is the empty row to fill.
                Assert.Equal(23, w.Grid.ColumnsCount);
                Assert.StartsWith("Time|Meter 1|Meter 2|Output 1|Output 2|Digital Out|Special|Slave Meter 1|", w.Row(0));
                Assert.Equal(2, w.Grid.RowsCount);
                Assert.True(w.Monitor(0).Visible);
                Assert.NotNull(w.Monitor(1));
            }

            // A registry without the device list still gives a port to use
            string empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // The registry path variable is saved, pointed at an empty folder, and restored in
            // finally.
            string registry = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", empty);
            // The lookup runs in a separate AppDomain, and its result comes back through SetData
            // and GetData since the domains share no static state.
            AppDomain noDevices = AppDomain.CreateDomain("NoDevices", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                noDevices.DoCallBack(ChoosePort);
                Assert.False(string.IsNullOrEmpty((string)noDevices.GetData("port")));
            }
            finally
            {
                AppDomain.Unload(noDevices);
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
                Directory.Delete(empty, true);
            }
        }

        static void ChoosePort()
        {
            // Runs in the other domain: builds fresh options and stores the port they pick.
            AppDomain.CurrentDomain.SetData("port", new HVOptions().SerialPortToUse);
        }

        [Fact]
        public void EditingAProgramConvertsSortsAndExtendsTheGrid()
        {
            using (Window w = new Window())
            {
                // Filling row 1 adds a third row for the next step.
                w.Set(1, 0, "3");
                w.Set(1, 3, "Set V");
                w.Set(1, 4, "100");
                Assert.True(Window.WaitFor(() => w.Grid.RowsCount == 3));
                // Row 2 at time 1 sorts ahead of row 1 at time 3, so the next value set on row 1
                // lands in the time-1 row.
                w.Set(2, 0, "1");
                w.Set(1, 1, "Read I");
                Assert.Equal("1|Read I", w.Row(1));
                Assert.Equal("3|Set V|100", w.Row(2));
                // The fourth row, added after the time-3 step, starts with time 5.0.
                Assert.True(Window.WaitFor(() => w.Grid.RowsCount == 4));
                Assert.Equal(5.0, w.Grid[3, 0].Value);

                // Switching Output 1 from Set V to Read V clears its 100 V and locks the volts
                // cell.
                w.Set(2, 3, "Read V");
                Assert.Equal("3|Read V", w.Row(2));
                Assert.False(w.Grid[2, 4].Editor.EnableEdit);
                Assert.EndsWith("(unsaved)", w.Form.Text);
            }
        }

        [Fact]
        public void AProgramRunsOnlyWithTimesAndVoltsAndDropsTrailingEmptySteps()
        {
            using (Window w = new Window())
            {
                w.Set(1, 0, "1");
                w.Set(1, 5, "Read V");
                w.Set(2, 0, "2");
                w.Set(2, 3, "Set V");
                HVProgram prog = (HVProgram)w.Call("ProgramFromGrid");
                // Both steps are kept, but the missing volts fail the check.
                Assert.Equal(2, prog.Count);
                Assert.False(prog.AllOK());

                w.Set(2, 4, "10");
                // Row 3 has a time and nothing else, so it is dropped as a trailing empty step and
                // the count stays 2.
                w.Set(3, 0, "4");
                prog = (HVProgram)w.Call("ProgramFromGrid");
                Assert.Equal(2, prog.Count);
                Assert.True(prog.AllOK());

                // Clearing a filled step's time fails the check as well.
                w.Set(1, 0, "");
                Assert.False(((HVProgram)w.Call("ProgramFromGrid")).AllOK());
            }
        }

        [Fact]
        public void SaveWritesTheGridAsAnHvseqFileAndOpenReadsItBack()
        {
            string file = TempFile();
            using (Window w = new Window())
            {
                w.Set(1, 0, "1.5");
                w.Set(1, 3, "Set V");
                w.Set(1, 4, "100");
                w.Set(1, 18, "High/Closed");
                // The save dialog already carries the temp file name when Save is clicked.
                w.Get<SaveFileDialog>("saveFileDialog1").FileName = file;
                w.Click("saveToolStripMenuItem");

                HVProgram prog = HVProgram.CreateFromFile(file);
                Assert.Equal(1.5, prog.Single().Time);
                // Output 1's Set V is stored as HV1 with its volts as the parameter, and column 18
                // becomes the slave's first digital output.
                Assert.Equal(HVFunc.HVGoControlV, prog[0].Master.HV1);
                Assert.Equal(100, prog[0].Master.HV1Param);
                Assert.Equal(DOFunc.DOGoHigh, prog[0].Slave.DO[0]);
                Assert.EndsWith("- " + file, w.Form.Text);
            }
            using (Window w = new Window())
            {
                w.Answer = f => Window.TypeFileName(f, file);
                w.Click("openToolStripMenuItem");
                // Opening fills row 1 back from the file.
                Assert.True(Window.WaitFor(() => w.Row(1) == "1.5|Set V|100|High/Closed"));
                Assert.EndsWith("- " + file, w.Form.Text);
            }
            File.Delete(file);
        }

        [Fact]
        public void SaveAsAsksForTheFile()
        {
            string file = TempFile();
            using (Window w = new Window())
            {
                w.Set(1, 0, "2");
                w.Set(1, 1, "Read V");
                w.Answer = f => Window.TypeFileName(f, file);
                w.Click("saveAsToolStripMenuItem");
                Assert.True(Window.WaitFor(() => File.Exists(file)));
                // Meter 1's Read V is stored as TM1 in TMGoOpen.
                Assert.Equal(TMFunc.TMGoOpen, HVProgram.CreateFromFile(file).Single().Master.TM1);
            }
            File.Delete(file);
        }

        [Fact]
        public void NewAndExitAskFirstWhenUnsaved()
        {
            using (Window w = new Window())
            {
                w.Set(1, 0, "1");
                w.Set(1, 1, "Read V");
                // Cancel on the prompt keeps the program.
                w.Answer = f => DialogResult.Cancel;
                w.Click("newToolStripMenuItem");
                Assert.True(w.Saw("not been saved"));
                Assert.Equal("1|Read V", w.Row(1));

                w.Answer = f => DialogResult.OK;
                // OK discards it and leaves the heading row and one empty row, no longer marked
                // unsaved.
                w.Click("newToolStripMenuItem");
                Assert.Equal(2, w.Grid.RowsCount);
                Assert.Equal("", w.Row(1));
                Assert.DoesNotContain("(unsaved)", w.Form.Text);

                w.Set(1, 1, "Read I");
                w.Answer = f => DialogResult.Cancel;
                // Exit asks the same way: Cancel keeps the window open, OK closes it.
                w.Click("exitToolStripMenuItem");
                Assert.True(w.Form.Visible);
                w.Answer = f => DialogResult.OK;
                w.Click("exitToolStripMenuItem");
                Assert.False(w.Form.Visible);
            }
        }

        [Fact]
        public void DeleteAndDuplicateRowFromTheEditMenuAndTheRightClickMenu()
        {
            using (Window w = new Window())
            {
                w.Set(1, 0, "1");
                w.Set(1, 1, "Read V");
                w.Set(2, 0, "2");
                w.Set(2, 2, "Read I");
                Assert.True(Window.WaitFor(() => w.Grid.RowsCount == 4));

                w.Grid.Selection.SelectRow(1, true);
                // The Edit menu's duplicate of row 1 appears as row 3 with time 3.
                w.Click("duplicateRowToolStripMenuItem1");
                Assert.Equal("3|Read V", w.Row(3));
                // Delete removes the still-selected row 1, moving the time-2 row up.
                w.Click("deleteRowToolStripMenuItem1");
                Assert.Equal("2|Read I", w.Row(1));

                // The right-click opens the popup over row 2, the duplicate, and its Delete
                // removes it, leaving only the time-2 row filled.
                w.RightClick(2);
                Assert.True(w.Get<ContextMenuStrip>("popupMenu").Visible);
                w.Click("deleteRowToolStripMenuItem");
                Assert.Equal(new[] { "2|Read I" }, Enumerable.Range(1, w.Grid.RowsCount - 1).Select(w.Row).Where(r => r != "").ToArray());
            }
        }

        [Fact]
        public void AlwaysShowSlaveShowsTheSlaveMonitorAndColumns()
        {
            using (Window w = new Window())
            {
                // Slave columns such as 12 and 22, and the slave monitor, stay hidden until the
                // option is turned on.
                Assert.False(w.Grid.Columns[12].Visible);
                Assert.False(w.Monitor(1).Visible);
                w.Click("alwaysShowSlaveToolStripMenuItem");
                Assert.True(Window.WaitFor(() => w.Grid.Columns[12].Visible && w.Grid.Columns[22].Visible));
                Assert.True(w.Monitor(1).Visible);
            }
        }

        [Fact]
        public void AboutShowsTheProgramsNameAndVersion()
        {
            using (Window w = new Window())
            {
                w.Click("aboutToolStripMenuItem");
                // The dialog's text is recorded as its title plus its labels, which include the
                // name and the version line.
                Assert.True(w.Saw("ER230 HV Sequencer Version 2.0.0"));
            }
        }
    }
}
