/*
 * Holds the most recently read state of the supply: the states and readings of two HV and two TM
 * channels, four digital outputs, interlock, trigger and several flags. The constructor sizes the
 * arrays, each indexed by channel. Callers call Refreshed after filling it in, and DataAgeSeconds
 * reports how long ago that happened.
 */
using System;

namespace DualHVSupply
{
    public class StateCache
    {
        // Last measured states
        public HVState[] ReadHVState;
        public TMState[] ReadTMState;
        public InterlockState Interlock;
        public TriggerState Trigger;
        public DOState[] DOState;

        public double[] ControlVRequest;

        public double[] ReadHV_V;
        public double[] ReadHV_I;
        public double[] ReadTM_V;
        public double[] ReadTM_I;

        public bool DigitalPullup;
        public bool TriggerHasBeenHigh;
        public bool TriggerHasBeenLow;
        public bool Lights;

        public bool HasSlave;
        public bool IsSlave;

        private DateTime? LastDataFetch;

        public StateCache()
        {
            ReadHV_V = new double[2];
            ReadHV_I = new double[2];
            ReadTM_V = new double[2];
            ReadTM_I = new double[2];
            ControlVRequest = new double[2];
            ReadHVState = new HVState[2];
            ReadTMState = new TMState[2];
            DOState = new DOState[4];
            DigitalPullup = false;
            Lights = true;
            Trigger = TriggerState.LowOpen;
            TriggerHasBeenHigh = TriggerHasBeenLow = false;
        }

        public double DataAgeSeconds
        {
            get
            {
                // Before the first Refreshed call the age is a very large number, so it reads as
                // older than any realistic limit.
                if (!LastDataFetch.HasValue) return 999999999;
                TimeSpan ts = DateTime.Now.Subtract(LastDataFetch.Value);
                return ts.TotalSeconds;
            }
        }
        
        public void Refreshed()
        {
            LastDataFetch = DateTime.Now;
        }

    }
}
