/*
 * Drives the main window against a Python box script on a serial port and checks both sides: the
 * command lines the script logs as received, and the state the window and its controller show.
 * Each test starts a fresh script and window, goes online through the harness's connect-then-arm
 * sequence, then works the menus, grid cells or monitor controls. Dialogs are answered by the
 * window's Answer callback and their texts are collected for checks. Tests wait on conditions with
 * time limits, and pump for a fixed span only where they check that nothing was sent.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DualHVSupply.Tests
{
    // The jobs that talk to the ER230 stand-in over its serial port.
    public class BoxTests
    {
        /// <summary>
        /// Searches the whole control tree, nested containers included, and casts the first match;
        /// a missing name throws an index error instead of giving null.
        /// </summary>
        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        [Fact]
        public void PreferencesChooseAmongTwoBoxesAndReachTheBox()
        {
            // The first box has a slave, so the later checks show that the slave state is dropped
            // after switching to a box without one.
            using (Box first = new Box(slave: true))
            using (Window w = new Window())
            {
                // Online with a box that has a slave, then switch to a box without one
                w.Online(first);
                w.Click("disconnectToolStripMenuItem");
                using (Box second = new Box("/dev/ttyUSB1"))
                using (w)   // the port closes before this box goes
                {
                    // Filled inside the dialog callback with the port entries the dialog offered,
                    // then checked once the dialog has closed.
                    string[] offered = null;
                    // Runs on the Preferences dialog's thread; it sets the choices and presses OK
                    // itself, so it returns None to keep the harness from setting a DialogResult
                    // too.
                    w.Answer = f =>
                    {
                        ComboBox ports = Find<ComboBox>(f, "cbSerialPort");
                        offered = ports.Items.Cast<string>().ToArray();
                        // Entries read as port name, " : ", device name; choosing the second box's
                        // port here is what the title and saved-settings checks below rely on.
                        ports.SelectedItem = "/dev/ttyUSB1 : ER230-0043";
                        Find<RadioButton>(f, "rbTTL").Checked = true;
                        Find<CheckBox>(f, "cbLights").Checked = false;
                        Find<Button>(f, "bnOK").PerformClick();
                        return DialogResult.None;
                    };
                    w.Click("preferencesToolStripMenuItem");
                    // The title ending in the new port shows the dialog was accepted and applied.
                    Assert.True(Window.WaitFor(() => w.Form.Text.EndsWith("- /dev/ttyUSB1")));
                    // Back to accepting later dialogs, such as the no-slave notice, with OK.
                    w.Answer = f => DialogResult.OK;
                    Assert.Contains("/dev/ttyUSB0 : ER230-0042", offered);

                    // The choices must already be in the settings file, not only held in memory.
                    HVOptions saved = HVOptions.CreateFromFile(HVOptions.SettingsFile());
                    Assert.Equal("/dev/ttyUSB1", saved.LastPortName);
                    Assert.Equal("ER230-0043", saved.LastDeviceWhat);
                    Assert.True(saved.TTL);
                    Assert.False(saved.Lights);

                    w.Online(second);
                    // TTL chosen in Preferences goes out as the pull-up command, and the cleared
                    // lights box as LIGHTS OFF, when the second box comes online.
                    Assert.True(second.Got("SET PULLUP ON", "LIGHTS OFF"));
                    Assert.True(Window.WaitFor(() => w.Controller.DOPullup && !w.Controller.LightsOn));
                    // The first box's slave is not kept: the second box is polled and reports none
                    Assert.True(Window.WaitFor(() => !w.Controller.HasSlave && second.Received.Count(c => c == "INFO") > 2));
                    // The no-slave notice must appear, and is accepted whether it appears once or
                    // twice.
                    Assert.InRange(w.Dialogs.Count(d => d == "** No slave attached"), 1, 2);
                }
            }
        }

        [Fact]
        public void OnlineResetsAndPollsTheBoxAndOfflineClosesThePort()
        {
            using (Box box = new Box())
            using (Window w = new Window())
            {
                // Connects without the harness's arm step, so the disarmed state can be seen
                // first.
                w.Click("connectToolStripMenuItem");
                // Connecting sends an all-off, a disarm and an info request; Got checks only that
                // each arrived, not their order.
                Assert.True(box.Got("ALLOFF", "DISARM", "INFO"));
                // Until the box reports arm, the master monitor's name label carries the Disarmed
                // suffix.
                Assert.True(Window.WaitFor(() => Find<Label>(w.Monitor(0), "txtName").Text == "ER230 HV Sequencer (Disarmed)"));
                box.Say("arm");
                Assert.True(Window.WaitFor(() => Find<Label>(w.Monitor(0), "txtName").Text == "ER230 HV Sequencer"));
                // After arming, the interlock label reads Armed while Output 1 still reads
                // Disconnected.
                Assert.Equal("Armed", Find<Label>(w.Monitor(0), "txtil").Text);
                Assert.Equal("Disconnected", Find<Label>(w.Monitor(0), "txthv1").Text);

                w.Click("disconnectToolStripMenuItem");
                Assert.False(w.Controller.Connected);
                // Two disarms in all: one from connecting and one from disconnecting.
                Assert.Equal(2, box.Received.Count(c => c == "DISARM"));
                Assert.False(w.Monitor(0).Enabled);
            }
        }

        [Fact]
        public void RunSendsEachStepAtItsTime()
        {
            using (Box box = new Box())
            using (Window w = new Window())
            {
                // Row 1 at 0.5 s sets Output 1 to 100 V with column 7 driving digital output 1
                // high; row 2 at 1.5 s has Meter 1 read current.
                w.Set(1, 0, "0.5");
                w.Set(1, 3, "Set V");
                w.Set(1, 4, "100");
                w.Set(1, 7, "High/Closed");
                w.Set(2, 1, "Read I");
                w.Set(2, 0, "1.5");
                w.Online(box);
                w.Click("runToolStripMenuItem");
                Assert.True(w.Form.Running);
                w.Click("executeNowToolStripMenuItem");     // refused while the program runs
                // While running, the selection is expected to move on to row 2, the second step.
                Assert.True(Window.WaitFor(() => w.Grid.Selection.GetSelectionRegion().GetRowsIndex().SequenceEqual(new[] { 2 })));
                Assert.True(Find<Label>(w.Monitor(0), "txtRunTime").Visible);
                // Two DO lines mean both steps were sent, and the run flag has dropped after the
                // last one.
                Assert.True(Window.WaitFor(() => !w.Form.Running && box.Received.Count(c => c == "DO") == 2));

                // Each step's SET lines go out before its DO; the pull-up line sent on connecting
                // is filtered out.
                Assert.Equal(new[] { "SET V1 100", "SET O1 APPLYV", "SET D1 HIGH", "DO", "SET M1 MEASUREI", "DO" },
                    box.Received.Where(c => (c.StartsWith("SET") && !c.Contains("PULLUP")) || c == "DO"));
                // Readings come from the box's replies, so they are waited for rather than read at
                // once.
                Assert.True(Window.WaitFor(() => w.Controller.ReadingHV1_V == 100 && w.Controller.TM1 == TMState.TMGround));
                Assert.Equal(100, w.Controller.ReadingTM1_I);
                Assert.Equal(DOState.DOHigh, w.Controller.DigOut[0]);
            }
        }

        [Fact]
        public void RunRefusesIncompleteRowsAndSlaveStepsWithoutASlave()
        {
            using (Box box = new Box())
            using (Window w = new Window())
            {
                // Output 2 in Set V with no volts in column 6 leaves row 1 incomplete.
                w.Set(1, 0, "1");
                w.Set(1, 5, "Set V");
                w.Online(box);
                w.Click("runToolStripMenuItem");
                Assert.True(w.Saw("Error in program"));

                // Adding the volts completes row 1, but the Slave Meter 1 step in column 12 needs
                // a slave this box lacks.
                w.Set(1, 6, "20");
                w.Set(1, 12, "Read V");
                w.Click("runToolStripMenuItem");
                Assert.True(w.Saw("no slave attached"));
                Assert.False(w.Form.Running);
                // Neither refusal let any step reach the box.
                Assert.DoesNotContain("DO", box.Received);
            }
        }

        [Fact]
        public void PauseHoldsTheRunResumeGoesOnAndStopEndsIt()
        {
            using (Box box = new Box())
            using (Window w = new Window())
            {
                w.Set(1, 0, "1");
                w.Set(1, 1, "Read V");
                w.Online(box);
                w.Click("runToolStripMenuItem");
                // Paused straight after starting, before the one-second step is due.
                w.Click("pauseToolStripMenuItem");
                Assert.Equal("&Resume", w.Get<ToolStripMenuItem>("runToolStripMenuItem").Text);
                // Two seconds paused, past the step's time, and still nothing sent.
                Window.Pump(2000);
                Assert.DoesNotContain("DO", box.Received);
                w.Click("runToolStripMenuItem");
                Assert.True(box.Got("SET M1 MEASUREV", "DO"));
                Assert.True(Window.WaitFor(() => !w.Form.Running));

                // A 20-second step, so stopping comes long before anything is sent.
                w.Set(1, 0, "20");
                w.Click("runToolStripMenuItem");
                w.Click("stopToolStripMenuItem");
                Assert.False(w.Form.Running);
                w.Click("runToolStripMenuItem");    // again at once: the stopped run has let go
                Assert.True(w.Form.Running);
                w.Click("stopToolStripMenuItem");
                Window.Pump(1500);
                // The only DO in the whole test is the first run's.
                Assert.Single(box.Received, c => c == "DO");
            }
        }

        [Fact]
        public void DisarmStopsTheRunAndDisarmsBothBoxes()
        {
            using (Box box = new Box(slave: true))
            using (Window w = new Window())
            {
                // A 5-second step keeps the run going while Disarm is pressed.
                w.Set(1, 0, "5");
                w.Set(1, 1, "Read V");
                w.Online(box);
                w.Click("runToolStripMenuItem");
                w.Click("disarmToolStripMenuItem");
                Assert.False(w.Form.Running);
                // The master receives the disarm directly and the slave through the SLAVE prefix.
                Assert.True(box.Got("disarm", "SLAVE DISARM"));
                Assert.True(Window.WaitFor(() => w.Controller.Interlock == InterlockState.InterlockOpen
                    && w.Controller.Slave.Interlock == InterlockState.InterlockOpen));
            }
        }

        [Fact]
        public void WaitForTriggerHoldsTheRunUntilTheTriggerAndDisarmStepDisarms()
        {
            using (Box box = new Box())
            using (Window w = new Window())
            {
                // Special column: wait for trigger at 0.2 s, Output 1 reads volts at 0.4 s, and a
                // Disarm step at 0.6 s.
                w.Set(1, 0, "0.2");
                w.Set(1, 11, "Wait for Trigger");
                w.Set(2, 0, "0.4");
                w.Set(2, 3, "Read V");
                w.Set(3, 0, "0.6");
                w.Set(3, 11, "Disarm");
                w.Online(box);
                w.Click("runToolStripMenuItem");
                // Well past 0.4 s the read has not been sent, so the run is held at the trigger
                // step.
                Window.Pump(1500);
                Assert.DoesNotContain("SET O1 MEASUREV", box.Received);
                // The box reports its trigger input going high, which lets the run continue.
                box.Say("trigger high");
                Assert.True(box.Got("SET O1 MEASUREV"));
                // The first DISARM came from going online and the second from the Disarm step; the
                // run ends after it.
                Assert.True(Window.WaitFor(() => box.Received.Count(c => c == "DISARM") == 2 && !w.Form.Running));
                Assert.True(Window.WaitFor(() => w.Controller.Interlock == InterlockState.InterlockOpen));
            }
        }

        [Fact]
        public void ExecuteRowNowAndDoNowSendTheRowAtOnce()
        {
            using (Box box = new Box())
            using (Window w = new Window())
            {
                // Row 1 sets Output 2 to read current and row 2 sets digital output 3 high;
                // neither row has a time.
                w.Set(1, 5, "Read I");
                w.Set(2, 9, "High/Closed");
                w.Online(box);
                // Execute Now works on the selected row.
                w.Grid.Selection.SelectRow(1, true);
                w.Click("executeNowToolStripMenuItem");
                Assert.True(box.Got("SET O2 MEASUREI", "DO"));

                // Do Now from the popup opened over row 2 sends that row.
                w.RightClick(2);
                w.Click("doNowToolStripMenuItem");
                Assert.True(box.Got("SET D3 HIGH"));
                // HV2 reads ground after the current measurement sent to Output 2 earlier.
                Assert.True(Window.WaitFor(() => w.Controller.DigOut[2] == DOState.DOHigh && w.Controller.HV2 == HVState.HVGround));
            }
        }

        [Fact]
        public void TheMonitorsManualControlSetsTheBox()
        {
            using (Box box = new Box())
            using (Window w = new Window())
            {
                w.Online(box);
                ImmediateController m = w.Monitor(0);
                // The extra controls are shown before the output and digital controls are used.
                Find<CheckBox>(m, "cbMore").Checked = true;
                Find<ComboBox>(m, "cbhv1").SelectedItem = "Set V";
                // The volts box is enabled only once Output 1 is in Set V mode.
                Assert.True(Window.WaitFor(() => Find<TextBox>(m, "txtvhv1").Enabled));
                Find<TextBox>(m, "txtvhv1").Text = "50";
                Find<CheckBox>(m, "cbd2").Checked = true;
                // Without Immediate, changes wait for Set, then go out together followed by a DO.
                Find<Button>(m, "bnSet").PerformClick();
                Assert.True(box.Got("SET V1 50", "SET O1 APPLYV", "SET D2 HIGH", "DO"));
                Assert.True(Window.WaitFor(() => Find<Label>(m, "txt2hv1").Text == "50 µA 50 V"));

                // With Immediate on, a single change goes out at once without Set.
                Find<CheckBox>(m, "cbImmediate").Checked = true;
                Find<ComboBox>(m, "cbtm2").SelectedItem = "Read I";
                Assert.True(box.Got("SET M2 MEASUREI"));
            }
        }

        [Fact]
        public void TheSlaveBoxIsShownAndRunsItsColumns()
        {
            using (Box box = new Box(slave: true))
            using (Window w = new Window())
            {
                // Columns 14 and 15 are the slave's Output 1 mode and volts.
                w.Set(1, 0, "0.3");
                w.Set(1, 14, "Set V");
                w.Set(1, 15, "20");
                w.Online(box);
                // The second monitor appears, bound to the slave, once the box reports one.
                Assert.True(Window.WaitFor(() => w.Monitor(1).Visible && w.Monitor(1).Who == w.Controller.Slave));
                Assert.True(w.Grid.Columns[14].Visible);
                w.Click("runToolStripMenuItem");
                // Slave steps reach the box with the SLAVE prefix, while the DO line has none.
                Assert.True(box.Got("SLAVE SET V1 20", "SLAVE SET O1 APPLYV", "DO"));
                Assert.True(Window.WaitFor(() => w.Controller.Slave.ReadingHV1_V == 20));
                // The master's own Output 1 is left untouched.
                Assert.Equal(HVState.HVDisconnected, w.Controller.HV1);
            }
        }

        [Fact]
        public void AnErrorLineFromTheBoxGoesSafeAndIsShown()
        {
            using (Box box = new Box())
            using (Window w = new Window())
            {
                w.Set(1, 0, "5");
                w.Set(1, 1, "Read V");
                w.Online(box);
                w.Click("runToolStripMenuItem");
                // The box prints a fault line in the middle of a run.
                box.Say("fault Overcurrent on O1");
                // The fault text is shown after the "** " marker.
                Assert.True(w.Saw("** Overcurrent on O1"));
                Assert.True(Window.WaitFor(() => !w.Form.Running));
                // The run stops and a disarm is sent.
                Assert.True(box.Got("disarm"));
            }
        }

        [Fact]
        public void ABoxThatStopsAnsweringIsWarnedOfAndItsPortClosed()
        {
            using (Box box = new Box())
            using (Window w = new Window())
            {
                w.Online(box);
                // Freezing the script with SIGSTOP leaves the port open but unanswered;
                // Box.Dispose sends CONT before TERM so the script still exits.
                box.Signal("STOP");
                // A 20-second limit here instead of the default 10 seconds.
                Assert.True(w.Saw("No response from ER230 on /dev/ttyUSB0", 20000));
                Assert.True(Window.WaitFor(() => !w.Controller.Connected));
            }
        }
    }
}
