using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.IO.Ports;

using allaTor;

namespace DualHVSupply
{
	
	/// <summary>
	/// Enumerated type that describes possible function to acheive a particular
	/// state.
	/// </summary>
	public enum TMFunc
	{
		TMStaySame, TMDisconnect, TMGoOpen, TMGoGround
	}

	/// <summary>
	/// Enumerated type that describes state of TM input.
	/// </summary>
	public enum TMState
	{
		TMDisconnected, TMOpenCircuit, TMGround, TMNotReady
	}
	
	/// <summary>
	/// Enumerated type that describes possible function to acheive a particular
	/// state.
	/// </summary>
	public enum HVFunc
	{
		HVStaySame, HVDisconnect, HVGoOpen, HVGoGround, HVGoControlV
	}
	
	/// <summary>
	/// Enumerated type that describes state of HV output.
	/// </summary>
	public enum HVState
	{
		HVDisconnected, HVOpenCircuit, HVGround, HVControlV, HVNotReady
	}
	
	/// <summary>
	/// Enumerated type that describes state of digital outputs.
	/// </summary>
	public enum DOState
	{
		DOLow, DOHigh
	}
		
	/// <summary>
	/// Enumerated type that describes possible function to acheive a particular
	/// digital output state.
	/// </summary>
	public enum DOFunc
	{
		DOStaySame, DOGoLow, DOGoHigh
	}

	/// <summary>
	/// Enumerated type to set interlock state.
	/// </summary>
	public enum InterlockState
	{
		InterlockOpen, InterlockOK
	}

	/// <summary>
	/// Enumerated type for state of digital input that is a trigger.
	/// </summary>
	public enum TriggerState
	{
		LowOpen, HighClosed
	}

	/// <summary>
	/// Enumerated type for various special functions.
	/// </summary>
	public enum SpecialFunc
	{
		SpecialDoNothing, SpecialWaitForTrigger, SpecialGoSafe
	}
	/// <summary>
	/// Interface to read and write state of HV supply defined on HVBox.
	/// </summary>
	public abstract class HV
	{
		protected const double kMaxDataAge = 0.5;	// seconds since we last got info from HVBox
		
		protected StateCache TheState;
		
		/// <summary>
		/// Returns true if we have valid connection to HVBox.
		/// </summary>
		public abstract bool Connected { get; }
		
		/// <summary>
		/// Subclasses should connect to the HV box and send string queued.
		/// </summary>
		public abstract void SendLine(string s);

		/// <summary>
		/// This method is called when information received from HVBox
		/// has been processed from the "DONE" prompt.
		/// </summary>
		protected abstract void InfoReceived();
		
		public void Init()
		{
			SendLine("ALLOFF");
			SendLine("DISARM");
		}
		
		protected HV()
		{
			TheState = new StateCache();
		}
		
		/// <summary>
		/// Commands the HVBox to go live.
		/// </summary>
		public void DoAll()
		{
			SendLine("DO");
		}
		
		/// <summary>
		/// Commands the HVBox to go disarm/ground.
		/// </summary>
		public void GoSafe()
		{
			SendLine("DISARM");
		}
		
		/// <summary>
		/// Returns true if we're connected and we're getting up-to-date info from
		/// the HVBox.
		/// </summary>
		public bool OK { get {return Connected && TheState.DataAgeSeconds < kMaxDataAge*8;} }
		
		public HVState HV1 { get {return TheState.ReadHVState[0];} }
		public HVState HV2 { get {return TheState.ReadHVState[1];} }
		public TMState TM1 { get {return TheState.ReadTMState[0];} }
		public TMState TM2 { get {return TheState.ReadTMState[1];} }
		public InterlockState Interlock { get {return TheState.Interlock;} }
		
		public double ReadingHV1_I { get {return TheState.ReadHV_I[0];} }
		public double ReadingHV2_I { get {return TheState.ReadHV_I[1];} }
		public double ReadingTM1_I { get {return TheState.ReadTM_I[0];} }
		public double ReadingTM2_I { get {return TheState.ReadTM_I[1];} }
		
		public double ReadingHV1_V { get {return TheState.ReadHV_V[0];} }
		public double ReadingHV2_V { get {return TheState.ReadHV_V[1];} }
		public double ReadingTM1_V { get {return TheState.ReadTM_V[0];} }
		public double ReadingTM2_V { get {return TheState.ReadTM_V[1];} }
		
		public double ControlHV1 { get {return TheState.ControlVRequest[0];} }
		public double ControlHV2 { get {return TheState.ControlVRequest[1];} }
		public DOState[] DigOut { get {return TheState.DOState;} }

		public bool ReadingHV1_I_Valid { get {return TheState.ReadHVState[0] != HVState.HVOpenCircuit && TheState.ReadHVState[0] != HVState.HVDisconnected;} }
		public bool ReadingHV2_I_Valid { get {return TheState.ReadHVState[1] != HVState.HVOpenCircuit && TheState.ReadHVState[1] != HVState.HVDisconnected;} }
		public bool ReadingTM1_I_Valid { get {return TheState.ReadTMState[0] == TMState.TMGround && TheState.ReadTMState[0] != TMState.TMDisconnected;} }
		public bool ReadingTM2_I_Valid { get {return TheState.ReadTMState[1] == TMState.TMGround && TheState.ReadTMState[1] != TMState.TMDisconnected;} }
		public bool ReadingHV1_V_Valid { get {return TheState.ReadHVState[0] != HVState.HVGround && TheState.ReadHVState[0] != HVState.HVDisconnected;} }
		public bool ReadingHV2_V_Valid { get {return TheState.ReadHVState[1] != HVState.HVGround && TheState.ReadHVState[1] != HVState.HVDisconnected;} }
		public bool ReadingTM1_V_Valid { get {return TheState.ReadTMState[0] == TMState.TMOpenCircuit && TheState.ReadTMState[0] != TMState.TMDisconnected;} }
		public bool ReadingTM2_V_Valid { get {return TheState.ReadTMState[1] == TMState.TMOpenCircuit && TheState.ReadTMState[1] != TMState.TMDisconnected;} }

		/// <summary>
		/// Commands the HVBox to do a HV function on HV 1.
		/// </summary>
		public void HV1Do(HVFunc what, double control)
		{
			switch (what)
			{
				case HVFunc.HVGoControlV:
					// The voltage is set before the output switches to APPLYV, so the output comes
					// up at the new request rather than the previous one.
					SendLine("SET V1 " + control);
					SendLine("SET O1 APPLYV");
					break;
				case HVFunc.HVGoGround:
					SendLine("SET O1 MEASUREI");
					break;
				case HVFunc.HVGoOpen:
					SendLine("SET O1 MEASUREV");
					break;
				case HVFunc.HVStaySame:
					break;
				case HVFunc.HVDisconnect:
				// Unknown values are treated as a disconnect and turn the output off.
				default:
					SendLine("SET O1 OFF");
					break;
			}
		}
		
		/// <summary>
		/// Commands the HVBox to do a HV function on HV 2.
		/// </summary>
		public void HV2Do(HVFunc what, double control)
		{
			switch (what)
			{
				case HVFunc.HVGoControlV:
					SendLine("SET V2 " + control);
					SendLine("SET O2 APPLYV");
					break;
				case HVFunc.HVGoGround:
					SendLine("SET O2 MEASUREI");
					break;
				case HVFunc.HVGoOpen:
					SendLine("SET O2 MEASUREV");
					break;
				case HVFunc.HVStaySame:
					break;
				case HVFunc.HVDisconnect:
				default:
					SendLine("SET O2 OFF");
					break;
			}
		}

		/// <summary>
		/// Commands the HVBox to do a TM function on TM 1.
		/// </summary>
		public void TM1Do(TMFunc what)
		{
			switch (what)
			{
				case TMFunc.TMGoGround:
					SendLine("SET M1 MEASUREI");
					break;
				case TMFunc.TMGoOpen:
					SendLine("SET M1 MEASUREV");
					break;
				case TMFunc.TMStaySame:
					break;
				case TMFunc.TMDisconnect:
				default:
					SendLine("SET M1 OFF");
					break;
			}
		}

		/// <summary>
		/// Commands the HVBox to do a TM function on TM 2.
		/// </summary>
		public void TM2Do(TMFunc what)
		{
			switch (what)
			{
				case TMFunc.TMGoGround:
					SendLine("SET M2 MEASUREI");
					break;
				case TMFunc.TMGoOpen:
					SendLine("SET M2 MEASUREV");
					break;
				case TMFunc.TMStaySame:
					break;
				case TMFunc.TMDisconnect:
				default:
					SendLine("SET M2 OFF");
					break;
			}
		}
		
		/// <summary>
		/// Get/Set state of pullup resistor.
		/// </summary>
		public bool DOPullup
		{
			get { return TheState.DigitalPullup; }
			set { SendLine("SET PULLUP " + (value ? "ON" : "OFF")); }
		}
		
		/// <summary>
		/// Get/Set whether device has lights on.
		/// </summary>
		public bool LightsOn
		{
			get { return TheState.Lights; }
			set { SendLine("LIGHTS " + (value ? "ON" : "OFF")); }
		}
		
		/// <summary>
		/// Commands the HVBox to do a digital output function on one digital output.
		/// </summary>
		public void DODo(DOFunc what, int n)
		{
			switch (what)
			{
				case DOFunc.DOGoLow:
					// n is zero-based: n = 0 sends "SET D1 LOW". DOStaySame and unknown values
					// send nothing.
					SendLine("SET D" + (n+1) + " LOW");
					break;
				case DOFunc.DOGoHigh:
					SendLine("SET D"+(n+1) + " HIGH");
					break;
			}
		}
		
		/// <summary>
		/// Execute the special function.
		/// Returns a double in case of wait for trigger to indicate
		/// time that elapsed.
		/// </summary>
		public double SpecialDo(SpecialFunc what)
		{
			double res = 0;
			switch (what)
			{
				case SpecialFunc.SpecialGoSafe:
					GoSafe();
					break;
				case SpecialFunc.SpecialWaitForTrigger:
					DateTime t0 = DateTime.Now;
					TheState.TriggerHasBeenHigh = false; // only accept new data
					// This loop returns only after ProcessLine sees a TRIGGER High/Closed line, so
					// that processing must happen on another thread. Otherwise the loop never
					// ends.
					while (TheState.TriggerHasBeenHigh == false) {
						System.Threading.Thread.Sleep(1);
					}
					res = DateTime.Now.Subtract(t0).TotalSeconds;
					break;
				// SpecialDoNothing obviously does nothing		
			}
			return res;
		}

		/// <summary>
		/// This method is used to process lines received from the HVBox, including
		/// any information being sent regarding the HVBox state.
		/// </summary>
		public void ProcessLine(String line)
		{
			if (string.IsNullOrEmpty(line))
				return;
			// State information lines start with "="; anything else is ignored.
			try {
				string[] words = line.Split(' ');
	
				// Only FormatException and IndexOutOfRangeException are swallowed. For example, "=
				// O1 READV" has no words[3] and is dropped; other exceptions propagate.
				if (words[0] != "=")
					return;
				if (words[1] == "DONE") {
					// Last line of data sent from HVBox
					TheState.Refreshed();
					this.InfoReceived();
					return;
					// Do not process this line any further
				}
	
				if (words.Length < 3)
					return; // Things following don't match short lines
				if (words[1] == "HAVESLAVE") {
					TheState.HasSlave = words[2] == "1";
				} else if (words[1] == "ISSLAVE") {
					TheState.IsSlave = words[2] == "1";
				} else if (words[1] == "O1" || words[1] == "O2") {
					int n;
					if (int.TryParse(words[1].Substring(1,1), out n)) {
						// "O1"/"O2" map to indexes 0/1. "M" lines do the same, and "D1".."D4" map
						// to 0..3.
						n -= 1;	// 0-index
						if (words[2] == "MODE") {
							TheState.ReadHVState[n] = ConvertWords.WordToHVState(words[3]);
						} else {
							double val;
							if (double.TryParse(words[3], out val)) {
								if (words[2] == "VREQ") {
									TheState.ControlVRequest[n] = val;
								} else if (words[2] == "READV") {
									TheState.ReadHV_V[n] = val;
								} else if (words[2] == "READI") {
									TheState.ReadHV_I[n] = val;
								}
							}
						}
					}
				} else if (words[1] == "M1" || words[1] == "M2") {
					int n;
					if (int.TryParse(words[1].Substring(1,1), out n)) {
						n -= 1;	// 0-indexed
						if (words[2] == "MODE") {
							TheState.ReadTMState[n] = ConvertWords.WordToTMState(words[3]);
						} else {
							double val;
							if (double.TryParse(words[3], out val)) {
								if (words[2] == "READV") {
									TheState.ReadTM_V[n] = val;
								} else if (words[2] == "READI") {
									TheState.ReadTM_I[n] = val;
								}
							}
						}
					}
				} else if (words[1] == "D1" || words[1] == "D2" || words[1] == "D3" || words[1] == "D4") {
					int n;
					if (int.TryParse(words[1].Substring(1,1), out n)) {
						n -= 1;	// 0-indexed
						if (words[2] == "OUT") {
							// e.g. "=" "D1" "OUT" "Low/Open" (or "High/Closed") "(set by user)"
							if (words[3] == "High/Closed") {
								TheState.DOState[n] = DOState.DOHigh;
							} else if (words[3] == "Low/Open") {
								TheState.DOState[n] = DOState.DOLow;
							}
						}
					}
				} else if (words[1] == "MASTERINH") {
					// "MASTERINH" "0" means closed, which lets us run.
					if (words[2] == "0") {
						TheState.Interlock = InterlockState.InterlockOK;
					} else {
						TheState.Interlock = InterlockState.InterlockOpen;
					}
				} else if (words[1] == "FP_SW") {
					// Nothing, just says the front panel switch was turned
				} else if (words[1] == "TRIGGER") {
					if (words[2] == "Low/Open") {
						TheState.Trigger = TriggerState.LowOpen;
						TheState.TriggerHasBeenLow = true;
					} else if (words[2] == "High/Closed") {
						TheState.Trigger = TriggerState.HighClosed;
						// The flag stays true even if a Low/Open line follows, so
						// SpecialWaitForTrigger still catches a short pulse it never polled
						// during.
						TheState.TriggerHasBeenHigh = true;
					}
				} else if (words[1] == "USER_INH") {
					// MASTERINH also shows this info
				} else if (words[1] == "INH_DETECT") {
					// MASTERINH also shows this info
				} else if (words[1] == "PULLUP") {
					if (words[2] == "Off") {
						TheState.DigitalPullup = false;
					} else if (words[2] == "On") {
						TheState.DigitalPullup = true;
					}
				} else if (words[1] == "LIGHTS") {
					if (words[2] == "Off") {
						TheState.Lights = false;
					} else if (words[2] == "On") {
						TheState.Lights = true;
					}
				}
			} catch (Exception e) {
				if (e is FormatException || e is IndexOutOfRangeException) {
					Debug.Print("Bad line from HV, caught exception: " + e.Message);
					// Hey, we tried.
				} else {
					throw;	// Unknown, rethrow
				}
			}
		}

	}

		
	/// <summary>
	/// Interface to read and write state of SlaveHV device.
	/// </summary>
	public class SlaveHV : HV
	{
		MasterHV MyMaster;
	
		public SlaveHV(MasterHV m)
		{
			MyMaster = m;
		}
		
		// Slave handles updates when the Master does
		protected override void InfoReceived() {}
		
		/// <summary>
		/// If we've queried the master, it has one, and we think the master has one
		/// called a slave device, then assume it was valid.
		/// </summary>
		public override bool Connected {
			// IsSlave is set only by a slave's own ISSLAVE reply, so this stays false until the
			// first slave INFO has been parsed.
			get { return MyMaster != null && MyMaster.Connected && TheState.IsSlave; }
		} 
		
		/// <summary>
		/// Send lines on to the master, prefixed by "SLAVE".
		/// </summary>
		public override void SendLine(string s)
		{
			// Deduplication in the master queue applies to the whole prefixed string, e.g. "SLAVE
			// SET O1 OFF".
			MyMaster.SendLine("SLAVE " + s);
		}

	}

	/// <summary>
	/// Interface to read and write state of HV supply defined on MasterHV.
	/// </summary>
	public class MasterHV : HV
	{
		// The slave forwards strings to/from its master
		public SlaveHV Slave;

		bool InfoPending = false; // whether we've sent the info command and are still receiving info
		
		DateTime LastSend;
	
		SerialPort Port;

		#region HV Box Slave
		
		/// <summary>
		/// Both must hold: the box must have reported a slave, and Update must have created the
		/// SlaveHV.
		/// </summary>
		public bool HasSlave { get {return TheState.HasSlave && Slave != null;} }
		
		private void SetupSlave()
		{
			Slave = new SlaveHV(this);
		}
		#endregion
		
		public bool InterlocksOK { 
			// The slave's interlock counts only when HasSlave is true; otherwise the master alone
			// decides.
			get { return Interlock == InterlockState.InterlockOK && (!HasSlave || Slave.Interlock == InterlockState.InterlockOK); }
		}
		
		public override bool Connected { get {return Port.IsOpen;} }

		
		bool ReadyForCommand = true;
		List<string> OutQueue = new List<string>();
			
		private void FlushOutQueue()
		{
			if (!Port.IsOpen) return;
			while (OutQueue.Count > 0) {
				// This blocks the calling thread in 10 ms steps. It ends when the queue empties or
				// when TimerTask clears it after a timeout or write failure.
				TimerTask();
				System.Threading.Thread.Sleep(10);
			}
		}
			
		/// <summary>
		/// Add a command string to the queue to be sent to the HVBox.  Before
		/// adding, though, remove any command with the same string.
		/// </summary>
		public override void SendLine(string s)
		{
			if (Port.IsOpen) {
				// Check to see if there's already a command with this name in the queue,
				// if so, remove it.
				OutQueue.RemoveAll(x=>x==s);
				OutQueue.Add(s);
			}
		}
		
		/// <summary>
		/// This method can be called a few times per second to pump out the commands
		/// in the outgoing queue to the HVBox.
		/// </summary>
		public void TimerTask()
		{
			if (Port.IsOpen && OutQueue.Count > 0) {
				// Only one command is in flight at a time. The next one goes out only after
				// CheckForPrompt sees a prompt and sets ReadyForCommand. If no prompt arrives
				// within 5 s of LastSend, the user is warned, the port is closed and everything
				// still queued is dropped.
				if (!ReadyForCommand && DateTime.Now.Subtract(LastSend).TotalSeconds < 5)
					return;	// still waiting for a response from HVBox
			
				if (!ReadyForCommand) {
					MessageBox.Show("No response from ER230 on " + Port.PortName, 
					                "Sequencer",
					                MessageBoxButtons.OK, MessageBoxIcon.Warning);
					Port.Close();
					OutQueue.Clear();
					return;
				}
				
				this.ReadyForCommand = false;
				try {
					string cmd = OutQueue[0];
					Port.WriteLine(cmd);
				}
				catch (Exception ex) {
					if (ex is ArgumentNullException || ex is InvalidOperationException || ex is TimeoutException) {
						MessageBox.Show("Error communicating with ER230 on " + Port.PortName, 
						                "Sequencer",
						                MessageBoxButtons.OK, MessageBoxIcon.Warning);
						// The port is closed before Disconnect, so Disconnect's SendLine calls
						// queue nothing and its FlushOutQueue returns at once instead of calling
						// back into this method.
						Port.Close();	// the line has failed: nothing more can go out on it
						Disconnect();
						OutQueue.Clear();
						return;
					}
					throw;
				}
				
				LastSend = DateTime.Now;
				// The command leaves the queue only after a successful write. LastSend starts the
				// 5 s window in which a prompt must arrive.
				OutQueue.RemoveAt(0);
			}
		}

		public MasterHV(SerialPort port)
		{
			this.Port = port;
			Port.NewLine = "\r\n";
		}

		/// <summary>
		/// Connect to HVBox and update OK, which is true if all the serial
		/// port information is correct, meaning the actual HVBox device is
		/// connected.
		/// </summary>
		public bool Connect()
		{
			OutQueue.Clear();
			// Without this, a false left from an earlier session would make the first command wait
			// for a prompt that never comes, then time out.
			ReadyForCommand = true;	// gotta try it once!
			try {
				Port.Open();
			} catch (Exception e) {
				// Catch annoying COM port exceptions
				if (e is InvalidOperationException || e is ArgumentOutOfRangeException
				    || e is ArgumentException || e is System.IO.IOException || e is UnauthorizedAccessException) {
					MessageBox.Show(e.Message,
					                "Sequencer",
					                System.Windows.Forms.MessageBoxButtons.OK,
					                System.Windows.Forms.MessageBoxIcon.Error);
					return false;
				}
				throw;
			}
			return Port.IsOpen;
		}
		
		public void Disconnect()
		{
			// Clearing first stops queued commands from going out before ALLOFF/DISARM. The
			// slave's commands are queued ahead of the master's, and FlushOutQueue blocks until
			// all are written or the 5 s prompt timeout closes the port.
			OutQueue.Clear();
			if (HasSlave) {
				Slave.SendLine("ALLOFF");
				Slave.SendLine("DISARM");
			}
			SendLine("ALLOFF");
			SendLine("DISARM");
			FlushOutQueue();
			Port.Close();
		}

		/// <summary>
		/// Commands the HVBox to go live.
		/// </summary>
		public void Do()
		{
			SendLine("DO");
		}
		
		/// <summary>
		/// Commands the HVBox to go disarm/ground.
		/// </summary>
		public void GoSafe(bool slaveToo)
		{
			SendLine("disarm");
			if (slaveToo && HasSlave)
				Slave.GoSafe();
		}

		/// <summary>
		/// Call this to monitor received lines for the prompt that shows the
		/// HVBox is ready for the next command.
		/// </summary>
		public void CheckForPrompt(string line)
		{
			// The match is exact, including the trailing space.
			if (line == "HV> " || line == "ER230> ")
				ReadyForCommand = true;
		}

		public bool Process(string line)
		{
			if (string.IsNullOrEmpty(line))
				return true;
			
			// Returns false only for "** " error lines. Empty lines and all other lines count as
			// processed.
			if (line.StartsWith("** ")) {
				// An error reported by the INFO command
				return false;
			}
			if (line.StartsWith("+ ")) {
				// Slave HV box data
				Slave.ProcessLine("=" + line.Substring(1));
			} else {
				// Master HV box data
				ProcessLine(line);
			}
			return true;	// line processed (not an error)
		}
		
		/// <summary>
		/// This method is called when information received from HVBox
		/// has been processed.
		/// </summary>
		protected override void InfoReceived()
		{
			InfoPending = false;
		}
		
		public void Update()
		{
			if (!this.Connected)
				return;
			// The SlaveHV is created on the first report of a slave and dropped when the box stops
			// reporting one.
			if (TheState.HasSlave) {
				if (!this.HasSlave) SetupSlave();	// first connect to slave
			} else
				Slave = null;
			if (TheState.DataAgeSeconds < kMaxDataAge)
				return;	// I've just asked for info, no need to keep asking
			// INFO is resent at most every 0.5 s. While a reply is still pending it is resent only
			// once the data is 10 s old (0.5 × 20).
			if (InfoPending && TheState.DataAgeSeconds < kMaxDataAge*20)
				return;	// Still waiting for the previous INFO to complete
			InfoPending = true;
			SendLine("INFO");	// Always update, like clockwork
			if (this.HasSlave)
				SendLine("INFOSLAVE");
		}
	}

	#region Serialisation class to store settings for next start-up

	[Serializable]
	public class HVOptions
	{
		public static string SettingsFile()
		{
			// Calling this creates the settings folder if it is missing.
			string folderPath = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
			                                 Path.Combine("ExampleInstruments", "Sequencer"));
			if (!Directory.Exists(folderPath)) {
				Directory.CreateDirectory(folderPath);
			}
			return folderPath + Path.DirectorySeparatorChar + "Settings.xml";
		}
		
		/// <summary>
		/// COM port that the HVBox is currently connected to.
		/// </summary>
		public string LastPortName { get; set; }
		/// <summary>
		/// String describing the last device connected to (to verify that the HVBox
		/// hasn't changed).
		/// </summary>
		public string LastDeviceWhat { get; set; }
		
		/// <summary>
		/// Whether the HVBox has a TTL flag.
		/// </summary>
		public bool TTL { get; set; }
		
		/// <summary>
		/// Whether the HVBox has turned the panel lights on.
		/// </summary>
		public bool Lights { get; set; }
		
		// Read our cached LastDevice on the PortName
		private string DeviceOnPort(string portName)
		{
			// Returns null when the device list is null or no device is on the port; the first
			// match wins.
			ComDB.DeviceList dl = ComDB.FindDevices(true);
			if (dl == null) return null;
			foreach (ComDB.FoundDevice d in dl) {	// Use the PortName
				if (d.PortName == portName) {
					return d.eDAQWhat;
				}
			}
			return null;
		}

		public void SerialPortSelected(string port)
		{
			LastDeviceWhat = DeviceOnPort(port);
			LastPortName = port;
		}
		
		public string SerialPortToUse {
			// The getter has side effects: it may update LastDeviceWhat and LastPortName. The
			// order is: a single present ER230 device, then any present port carrying
			// LastDeviceWhat, then LastPortName if present, then the last listed port.
			get {
				ComDB.DeviceList dl = ComDB.FindDevices(true) ?? new ComDB.DeviceList();
				string[] portNames = SerialPort.GetPortNames();

				// Count number of ER230 devices
				int count = 0;
				ComDB.FoundDevice found = null;
				foreach (ComDB.FoundDevice d in dl) {
					if (d.IseDAQDevice && d.eDAQWhat.StartsWith("ER230-") && Array.IndexOf(portNames, d.PortName) != -1) {
						// Absolutely this exists
						found = d;
						count++;
					}
				}
				if (count == 1 && found != null) {
					// Only device in dl and we've found which one it is
					LastDeviceWhat = found.eDAQWhat;
					return found.PortName;
				}

				// Since it didn't work, maybe the PortName has changed.  If the device is on
				// the portName given, use that, otherwise give up.
				if (!string.IsNullOrEmpty(LastDeviceWhat)) {
					foreach (ComDB.FoundDevice d in dl) {	// Use the PortName
						if (d.eDAQWhat == LastDeviceWhat && Array.IndexOf(portNames, d.PortName) != -1) {
							LastPortName = d.PortName;
							return d.PortName;
						}
					}
				}
				
				// If everything has failed, just try the last port name used most recently.
				if (Array.IndexOf(portNames, LastPortName) != -1) {
					LastDeviceWhat = DeviceOnPort(LastPortName);
					return LastPortName;
				}
				
				// Otherwise try the most recent port from here
				string newPort = portNames.Length > 0 ? portNames[portNames.Length-1] : "COM1";
				LastDeviceWhat = DeviceOnPort(newPort);
				return newPort;
			}
		}
	
		public HVOptions()
		{
			TTL = false;
			Lights = true;
			LastPortName = "COM3";
		}
		
		public static HVOptions CreateFromFile(string filename)
		{
			// Returns null when the file is absent. Malformed XML makes XmlSerializer throw
			// InvalidOperationException, which propagates.
			if (!File.Exists(filename)) return null;
			
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreComments = true;
			settings.IgnoreWhitespace = true;
			using (XmlReader reader = XmlReader.Create(filename, settings)) {
				XmlSerializer serializer = new XmlSerializer(typeof(HVOptions));
				HVOptions res = (HVOptions)serializer.Deserialize(reader);
				reader.Close();
				return res;
			}
		}
		
		public void SaveToFile(string filename)
		{
			FileInfo fileInfo = new FileInfo(filename);
			DirectoryInfo dirInfo = fileInfo.Directory;
			if (!dirInfo.Exists) {
				dirInfo.Create();
			}
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.NewLineOnAttributes = true;
			// An existing file is overwritten.
			using (XmlWriter writer = XmlWriter.Create(filename, settings)) {
				XmlSerializer serializer = new XmlSerializer(typeof(HVOptions));
				serializer.Serialize(writer, this);
				writer.Close();
			}
		}

	}
	#endregion // HVOptions
}
