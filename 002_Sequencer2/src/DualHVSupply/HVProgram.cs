using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace DualHVSupply
{
    /// <summary>
    /// A DeviceProgramStep describes all the actions to take for one step for
    /// one device, Master or Slave.
    /// </summary>
    [Serializable]
    public class DeviceProgramStep
    {
        public HVFunc HV1;
        public int HV1Param;
        public HVFunc HV2;
        public int HV2Param;
        public TMFunc TM1;
        public TMFunc TM2;
        /// <summary>
        /// One entry per digital output; InitDefaults makes four, all DOStaySame. DoesSomething
        /// walks this array, so it must not be null.
        /// </summary>
        public DOFunc[] DO;
        public SpecialFunc Special;

        // Returns false if there are no instructions in the step, to save space : )
        public bool DoesSomething
        {
            get
            {
                // Only the actions are tested. A nonzero HV1Param or HV2Param next to HVStaySame
                // still counts as doing nothing.
                if (HV1 != HVFunc.HVStaySame || HV2 != HVFunc.HVStaySame ||
                    TM1 != TMFunc.TMStaySame || TM2 != TMFunc.TMStaySame)
                    return true;
                foreach (DOFunc q in DO)
                    if (q != DOFunc.DOStaySame) return true;
                if (Special != SpecialFunc.SpecialDoNothing)
                    return true;
                return false;
            }
        }
        public DeviceProgramStep() {
            InitDefaults();
        }
        public void InitDefaults() {
            // Set some sensible defaults
            this.DO = new DOFunc[4];
            for (int i = 0; i < this.DO.Length; i++) this.DO[i] = DOFunc.DOStaySame;
            this.HV1 = HVFunc.HVStaySame;
            this.HV1Param = 0;
            this.HV2 = HVFunc.HVStaySame;
            this.HV2Param = 0;
            this.TM1 = TMFunc.TMStaySame;
            this.TM2 = TMFunc.TMStaySame;
        }
    }

    /// <summary>
    /// A ProgramStep describes what to do at one instant on both Master and Slave.
    /// </summary>
    [Serializable]
    public class ProgramStep
    {
        public bool OK = true;
        /// <summary>
        /// Nullable, so a step's time can be absent. New steps start at 0.
        /// </summary>
        public double? Time = 0;
        public DeviceProgramStep Master;
        public DeviceProgramStep Slave;

        /// <summary>
        /// Derived from Master and Slave, so it is kept out of the XML file. Both parts must be
        /// non-null.
        /// </summary>
        [XmlIgnore]
        public bool DoesAnything
        {
            get { return (Master.DoesSomething || Slave.DoesSomething); }
        }
    }

    /// <summary>
    /// An HVProgram is a sequence of steps for the Master and Slave.
    /// It just a List of steps (Program Steps)
    /// </summary>
    [Serializable]
    public class HVProgram : List<ProgramStep>
    {
        public HVProgram()
        {
        }

        public bool AllOK()
        {
            foreach (var p in this)
                if (!p.OK) return false;
            return true;
        }

        public bool NeedSlave()
        {
            // The program needs the slave only if at least one step gives the Slave an action.
            // Every step must have a non-null Slave.
            return (this.FindIndex(x => x.Slave.DoesSomething) != -1);
        }
        public static HVProgram CreateFromFile(string filename)
        {
            // A missing file gives null rather than an exception. XML that does not fit HVProgram
            // still throws from Deserialize.
            if (!File.Exists(filename)) return null;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            using (XmlReader r = XmlReader.Create(filename, settings))
            {
                XmlSerializer ser = new XmlSerializer(typeof(HVProgram));
                HVProgram p = (HVProgram)ser.Deserialize(r);
                r.Close();
                return p;
            }
        }

        public void SaveToFile(string filename)
        {
            // XmlWriter.Create does not make missing folders, so the target directory is created
            // first.
            DirectoryInfo di = new FileInfo(filename).Directory;
            if (!di.Exists) di.Create();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // Each attribute goes on its own line. This only changes layout and does not affect
            // reading the file back.
            settings.NewLineOnAttributes = true;
            using (XmlWriter w = XmlWriter.Create(filename, settings))
            {
                XmlSerializer ser = new XmlSerializer(typeof(HVProgram));
                ser.Serialize(w, this);
                w.Close();
            }
        }


    }
}
