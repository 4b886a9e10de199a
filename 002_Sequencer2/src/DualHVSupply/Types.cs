/*
 * Converts between the words the hardware sends, the state and function enumerations, and the text
 * shown to the user. ConvertWords maps hardware replies onto HVState and TMState. Types gives a
 * display string for each enum value and maps those strings back to functions by searching every
 * enum value. It also lists the names for the drop-down choices and says how many parameters each
 * function takes. The ToString and StringTo methods must stay paired, because a label changed in
 * one is what the other searches for.
 */
using System;

namespace DualHVSupply
{
    // These convert from the strings we get back from the hardware, to HVState, TMState enumerations
    public static class ConvertWords
    {

        /// <summary>
        /// Any word not listed, including null, falls back to HVDisconnected rather than failing.
        /// </summary>
        public static HVState WordToHVState(string word)
        {
            switch (word)
            {
                case "Off": return HVState.HVDisconnected;
                case "MeasureI": return HVState.HVGround;
                case "MeasureV": return HVState.HVOpenCircuit;
                case "ApplyV": return HVState.HVControlV;
            }
            return HVState.HVDisconnected;
        }
        /// <summary>
        /// TM channels have no "ApplyV" case, so that word maps to TMDisconnected like any unknown
        /// word.
        /// </summary>
        public static TMState WordToTMState(string word)
        {
            switch (word)
            {
                case "Off": return TMState.TMDisconnected;
                case "MeasureI": return TMState.TMGround;
                case "MeasureV": return TMState.TMOpenCircuit;
            }
            return TMState.TMDisconnected;
        }

    }

    /// <summary>
    /// Here we collect functions for converting between enumerations like TMFunc.TMGoOpen
    /// and strings like "ApplyV and predicting heirarchal stuff like how many params a func wants
    /// </summary>
    public static class Types
    {

        public const string VUnits = "V";
        /// <summary>
        /// Unit label shown with current readings, in microamps.
        /// </summary>
        public const string IUnits = "µA";

        /// <summary>
        /// How many params does this function want?
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static int ParamCount(DOFunc s)
        {
            // No digital output function takes a parameter.
            switch (s)
            {
                default: return 0;
            }
        }
        public static int ParamCount(HVFunc s)
        {
            switch (s)
            {
                // Setting a voltage is the only HV function that needs a value.
                case HVFunc.HVGoControlV: return 1;
                default: return 0;
            }
        }

        public static int ParamCount(TMFunc s)
        {
            switch (s)
            {
                default: return 0;
            }
        }


        /// <summary>
        /// Array form of the counts, indexed by HVFunc's underlying value. It matches
        /// ParamCount(HVFunc) only while the enum keeps the single parameterised function in the
        /// fifth position.
        /// </summary>
        public static int[] HVFuncParamCount = new int[] { 0, 0, 0, 0, 1 };

        public static string ToString(DOState s)
        {
            switch (s)
            {
                // Each label gives both wordings, because the outputs can be set to either TTL or
                // contact closure.
                case DOState.DOLow: return "Low/Open";
                case DOState.DOHigh: return "High/Closed";
                default: return "?";
            }
        }

        public static string ToString(SpecialFunc s)
        {
            switch (s)
            {
                // Doing nothing shows as a blank, and StringToSpecialFunc maps a blank back to
                // SpecialDoNothing.
                case SpecialFunc.SpecialDoNothing: return "";
                case SpecialFunc.SpecialGoSafe: return "Disarm";
                case SpecialFunc.SpecialWaitForTrigger: return "Wait for Trigger";
                default: return "?";
            }
        }
        public static string ToString(DOFunc s)
        {
            switch (s)
            {
                case DOFunc.DOStaySame: return "";
                case DOFunc.DOGoLow: return "Low/Open";
                case DOFunc.DOGoHigh: return "High/Closed";
                default: return "?";
            }
        }
        public static string ToString(InterlockState s)
        {
            switch (s)
            {
                case InterlockState.InterlockOpen: return "Disarmed";
                case InterlockState.InterlockOK: return "Armed";
                default: return "?";
            }
        }
        public static string ToString(HVState s)
        {
            switch (s)
            {
                case HVState.HVDisconnected: return "Disconnected";
                // The state labels mirror the function labels: a channel sent HVGoOpen ("Read V")
                // reports HVOpenCircuit ("Read V").
                case HVState.HVOpenCircuit: return "Read V";
                case HVState.HVGround: return "Read I";
                case HVState.HVControlV: return "Set V";
                default: return "?";
            }
        }
        public static string ToString(TMState s)
        {
            switch (s)
            {
                case TMState.TMDisconnected: return "Disconnected";
                case TMState.TMOpenCircuit: return "Read V";
                case TMState.TMGround: return "Read I";
                default: return "?";
            }
        }
        public static string ToString(HVFunc s)
        {
            switch (s)
            {
                // An empty cell means the channel stays as it is.
                case HVFunc.HVStaySame: return "";
                case HVFunc.HVDisconnect: return "Disconnect";
                case HVFunc.HVGoOpen: return "Read V";
                case HVFunc.HVGoGround: return "Read I";
                case HVFunc.HVGoControlV: return "Set V";
                default: return "?";
            }
        }
        public static string ToString(TMFunc s)
        {
            switch (s)
            {
                case TMFunc.TMStaySame: return "";
                case TMFunc.TMDisconnect: return "Disconnect";
                case TMFunc.TMGoOpen: return "Read V";
                case TMFunc.TMGoGround: return "Read I";
                default: return "?";
            }
        }

        // Convert a string to a func
        public static HVFunc StringToHVFunc(string s)
        {
            // Searches the values in Enum.GetValues order and returns the first label that
            // matches. For example, "Set V" gives HVGoControlV, while an unknown string gives
            // HVStaySame.
            foreach (HVFunc f in Enum.GetValues(typeof(HVFunc)))
            {
                if (ToString(f) == s) return f;
            }
            return HVFunc.HVStaySame;
        }
        /// <summary>
        /// Unknown text, or the blank label, gives SpecialDoNothing.
        /// </summary>
        public static SpecialFunc StringToSpecialFunc(string s)
        {
            foreach (SpecialFunc f in Enum.GetValues(typeof(SpecialFunc)))
            {
                if (ToString(f) == s) return f;
            }
            return SpecialFunc.SpecialDoNothing;
        }
        public static TMFunc StringToTMFunc(string s)
        {
            foreach (TMFunc f in Enum.GetValues(typeof(TMFunc)))
            {
                if (ToString(f) == s) return f;
            }
            return TMFunc.TMStaySame;
        }
        /// <summary>
        /// "High/Closed" gives DOGoHigh, and anything unrecognised gives DOStaySame.
        /// </summary>
        public static DOFunc StringToDOFunc(string s)
        {
            foreach (DOFunc f in Enum.GetValues(typeof(DOFunc)))
            {
                if (ToString(f) == s) return f;
            }
            return DOFunc.DOStaySame;
        }

        // Return the names associated a Func type
        public static string[] HVFuncNames(bool withNothing)
        {
            // Leaving out the do-nothing entry shrinks the array by one. For example, if HVFunc
            // has five values, withNothing false returns four names.
            Array all = Enum.GetValues(typeof(HVFunc));
            int count = all.Length;
            if (!withNothing) count--;
            string[] toRet = new string[count];
            int q = 0;
            foreach (HVFunc f in all)
            {
                // Names keep enum order, so the index of a name in the list follows the enum's
                // order.
                if (withNothing || f != HVFunc.HVStaySame)
                    toRet[q++] = ToString(f);
            }
            return toRet;
        }

        public static string[] SpecialFuncNames(bool withNothing)
        {
            // Same pattern as HVFuncNames, with SpecialDoNothing as the entry that can be left
            // out.
            Array all = Enum.GetValues(typeof(SpecialFunc));
            int count = all.Length;
            if (!withNothing) count--;
            string[] toRet = new string[count];
            int q = 0;
            foreach (SpecialFunc f in all)
            {
                if (withNothing || f != SpecialFunc.SpecialDoNothing)
                    toRet[q++] = ToString(f);
            }
            return toRet;
        }
        public static string[] TMFuncNames(bool withNothing)
        {
            Array all = Enum.GetValues(typeof(TMFunc));
            int count = all.Length;
            if (!withNothing) count--;
            string[] toRet = new string[count];
            int q = 0;
            foreach (TMFunc f in all)
            {
                if (withNothing || f != TMFunc.TMStaySame)
                    toRet[q++] = ToString(f);
            }
            return toRet;
        }

        public static string[] DOFuncNames(bool withNothing)
        {
            // Same pattern, with DOStaySame as the entry that can be left out.
            Array all = Enum.GetValues(typeof(DOFunc));
            int count = all.Length;
            if (!withNothing) count--;
            string[] toRet = new string[count];
            int q = 0;
            foreach (DOFunc f in all)
            {
                if (withNothing || f != DOFunc.DOStaySame)
                    toRet[q++] = ToString(f);
            }
            return toRet;
        }

        /// <summary>
        /// Six labels in a fixed order, so code indexing this array must use positions 0 to 5.
        /// </summary>
        public static string[] PortName = new string[] { 
            "Meter 1",
            "Meter 2",
            "Output 1",
            "Output 2",
            "Digital Out",
            "Special"
        };

    }
}
