/*
 * Gathers the values and checks that the rest of the program shares about channels, devices and
 * configuration. Channels are classified by their position against the TC channel reported by
 * Devices.Current, and that split drives IsChannelNew and BaselineCheck. Results are looked up per
 * element by matching Channel.Instance.Channels against a blob's enabled channels, and raw series
 * are drift-corrected before calculation. The startup helpers compare what the hardware reports
 * (packet type, digital outputs, EEPROM bytes) with the expected values, then log to FormStartup
 * and either write the expected values back or fail. The nested interfaces and TCLevelClass
 * describe groups of settings that configuration types implement or serialize as XML.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace Pelbenor
{
   public class Common
   {
      public const string FieldNameSample = "sample";
      public const string FieldNameC = "c";
      public const string FieldNameS = "s";
      public const string FieldNameO = "o";
      public const string FieldNameN = "n";
      public const string FieldNameH = "h";
      public const string FieldNameW = "w";
      public const string FieldNameI = "i";
      public const string FieldNameIgnitionLost = "ignitionlost";
      public const string FieldNameChannels = "channels";
      public const string FieldNameWeight = "weight";
      public const string FieldNameTime = "time";
      public const string FieldNameChannel = "channel";
      public const string FieldNameArea = "area";
      public const string FieldNameApplication = "application";
      public const string FieldNameMoisture = "moisture";
      public const string FieldNameFraction = "fraction";

      public interface IGasCalibration
      {
         int GasT1 { get; set; }

         int GasT2 { get; set; }
      }

      public interface IHeaterCurrent
      {
         double CurrentSetpoint { get; set; }

         double CurrentP { get; set; }
         double CurrentPMin { get; set; }
         double CurrentPMax { get; set; }
         double CurrentIOn { get; set; }
         double CurrentIOff { get; set; }
         double CurrentIMin { get; set; }
         double CurrentIMax { get; set; }
         double CurrentD { get; set; }
         double CurrentDMin { get; set; }
         double CurrentDMax { get; set; }

         int CurrentMin { get; set; }
         int CurrentMax { get; set; }

         double HeaterFactorI { get; set; }
         double HeaterThresholdIK { get; set; }
         double HeaterThresholdIB { get; set; }        
      }

      public interface IHeater
      {
         int HeaterSetpoint { get; set; }

         HeaterPID[] HeaterPID { get; set; }

         int HeaterStabilityDeviation { get; set; }
      }

      public interface IHeaterAlternativeGas
      {
         bool HeaterAlternativeGas { get; set; }
      }

      public interface IHeaterFraction
      {
         HeaterFraction[] HeaterFraction { get; set; }
      }

      public interface IHeaterPreheat
      {
         int HeaterPreheat { get; set; }
      }

      public interface IWater
      {
         double SensitiveFactor { get; set; }
      }

      public interface ITCFurnace
      {
         int SampleShake { get; set; }

         bool SampleDropAfter { get; set; }

         int AnalysisPostwaiting { get; set; }
      }

      public interface IUFurnace
      {
         int SampleLoadPurge { get; set; }

         int BlowOffCycles { get; set; }

         double FlowPurge { get; set; }

         double FlowIdle { get; set; }
      }

      /// <summary>
      /// One power step of the TC cell program. The three values serialize as XML attributes, and
      /// the parameterless constructor lets XmlSerializer rebuild the object.
      /// </summary>
      [Serializable]
      public class TCLevelClass
      {
         [XmlAttribute]
         public int Time;

         [XmlAttribute]
         public double Power1;

         [XmlAttribute]
         public double Power2;

         public TCLevelClass()
         {
         }

         public TCLevelClass(int time, double power1, double power2)
         {
            this.Time = time;
            this.Power1 = power1;
            this.Power2 = power2;
         }
      }

      public interface ITCCell
      {
         int TimeOutgas { get; set; }

         double PowerOutgas { get; set; }

         bool ContinousPower { get; set; }

         bool ManualLoad { get; set; }

         TCLevelClass[] TCLevel { get; set; }

         int TimePurge { get; set; }

         int TimeStability { get; set; }

         int IntegrationDelayIR { get; set; }

         int IntegrationDelayTC { get; set; }
      }

      public interface IFurnaceInduction
      {
         int TimePurge { get; set; }

         int TimeChamber { get; set; }

         int TimeLance { get; set; }

         int TimeCoil { get; set; }

         int TimeGenerator { get; set; }

         bool FurnaceOpen { get; set; }
      }

      public interface IBlobXml
      {
         string Version { get; set; }
      }

      public interface IH2O
      {
         ConfigBase.UnitHEnum UnitH { get; set; }
      }

      public interface IDevice
      {
         double DeviceIRTMin { get; set; }

         double DeviceIRTMax { get; set; }

         double DeviceNormalFlow { get; set; }

         double DevicePumpValveK { get; set; }

         double DevicePumpValveB { get; set; }

         double DevicePumpValveMin { get; set; }

         double DevicePumpValveMax { get; set; }
      }

      public interface IHide
      {
         bool Hide { get; }
      }

      public interface ITooltip
      {
         string Tooltip { get; set; }
      }

      public interface ISurfaceSpecial
      {
         double BlankSurface { get; set; }

         double MinimumSurface { get; set; }

         ConfigBase.UnitXEnum UnitX { get; set; }
      }

      public interface IAutec
      {
         string UseAutecCommunication { get; set; }
      }

      /// <summary>
      /// Moisture values are read and edited by a DateTime that serves as their identifier.
      /// </summary>
      public interface IMoisture
      {
         double GetMoisture(DateTime id);

         void EditMoisture(DateTime id, double value);
      }

      #region FUNCTIONS
      #region STATIC

      /// <summary>
      /// IR channels count as new when the profile sets NewIR, and the TC channel and any channel
      /// after it count as new when NewTC is set. Example: with the TC channel at 2, channel 1
      /// follows NewIR and channel 3 follows NewTC.
      /// </summary>
      public static bool IsChannelNew(int channel)
      {
         if (IsChannelIR(channel) && Profile.Instance.NewIR) // every IR channel can be new
            return true;
         else if (!IsChannelIR(channel) && Profile.Instance.NewTC) // only the first (TC) channel can be new
            return true;
         else
            return false;
      }

      /// <summary>
      /// A TC channel index of -1 means there is no TC channel, so every channel is IR. Otherwise
      /// only lower indices are IR: with TC at 3, channels 0 to 2 are IR and 3 is not.
      /// </summary>
      public static bool IsChannelIR(int channel)
      {
         if (Devices.Current.GetTCChannel() == -1)
            return true;
         if (channel < Devices.Current.GetTCChannel())
            return true;
         return false;
      }

      /// <summary>If baseline in proper range</summary>
      public static void BaselineCheck()
      {
         // Runs only while new IR is enabled and no analysis is running, so during a run the
         // Baseline error keeps whatever state it had.
         if (Profile.Instance.NewIR && !Analysis.IsRunning)
         {
            // Each of the first four channels trips the error only when it exists, is IR, is
            // enabled in the device config, and its last baseline lies outside ±9.5. For example,
            // -9.6 raises the error but exactly 9.5 does not. When no channel trips, the error is
            // removed.
            if ((Channel.Instance.IsChannel(0) && IsChannelIR(0) && Devices.Current.GetConfig().Channel1 && (ChildBaseLineOld.LastValue(0) > 9.5 || ChildBaseLineOld.LastValue(0) < -9.5)) ||
                (Channel.Instance.IsChannel(1) && IsChannelIR(1) && Devices.Current.GetConfig().Channel2 && (ChildBaseLineOld.LastValue(1) > 9.5 || ChildBaseLineOld.LastValue(1) < -9.5)) ||
                (Channel.Instance.IsChannel(2) && IsChannelIR(2) && Devices.Current.GetConfig().Channel3 && (ChildBaseLineOld.LastValue(2) > 9.5 || ChildBaseLineOld.LastValue(2) < -9.5)) ||
                (Channel.Instance.IsChannel(3) && IsChannelIR(3) && Devices.Current.GetConfig().Channel4 && (ChildBaseLineOld.LastValue(3) > 9.5 || ChildBaseLineOld.LastValue(3) < -9.5)))
            {
               ChildStatus.AddStatus(Msg.Status.Error.Baseline, true);
            }
            else
               ChildStatus.DeleteStatus(Msg.Status.Error.Baseline);
         }
      }

      /// <summary>
      /// Groups consecutive channels that share an element letter and writes one entry per group,
      /// joined by " / ". Each entry is the 1-based number of the first selected channel in the
      /// group, or "*" if none is selected. Example: Channels "CCS" with selection {false, true,
      /// false} gives "2 / *". The channel array must be at least as long as Channels, and an empty
      /// Channels yields an empty string.
      /// </summary>
      public static string DecodeChannels(bool[] channel)
      {
         string r = string.Empty;
         string c = Channel.Instance.Channels;

         for (int i = 0; i < c.Length; )
         {
            if (r.Length > 0)
               r += " / ";

            char ch = c[i];
            bool b = false;

            while (i < c.Length && ch == c[i])
            {
               if (channel[i] && !b)
               {
                                    r +=  ( i + 1 ).ToString();
                  b = true;
               }

               i++;
            }

            if (!b)
               r += "*";
         }

         return r;
      }

      /// <summary>
      /// Builds a new jagged array and never writes into the input. Null or empty rows stay null in
      /// the result, and a null input returns null.
      /// </summary>
      public static double[][] DecodeForCalculation(double[][] data)
      {
         if (data == null)
            return null;
         else
         {
            var r = new double[data.Length][];

            for (int i = 0; i < data.Length; i++)
               if (data[i] != null && data[i].Length > 0)
               {
                  r[i] = new double[data[i].Length];

                  if (Profile.Instance.DriftCompensate && data[i].Length > 12) // to avoid exceptions, not sure about the minimal interval
                  {
                     // drift
                     double d1 = 0, d2 = 0;

                     // Averages the first 12 and the last 12 samples as the start and end baseline
                     // levels, and zeroes both 12-sample edges. The inner six of each edge are
                     // rewritten by the loop below, so only six samples at each end remain zero.
                     for (int j = 0; j < 12; j++)
                     {
                        d1 += data[i][j] / 12;
                        d2 += data[i][data[i].Length - 1 - j] / 12;
                        r[i][j] = 0;
                        r[i][data[i].Length - 1 - j] = 0;
                     }

                     // Slope per sample between the two window averages, whose centres lie n-12
                     // samples apart.
                     double dd = (d2 - d1) / (data[i].Length - 12);

                     // Subtracts a baseline that starts at the first average and rises by dd per
                     // sample. Example: n = 24 with averages 1.0 and 2.2 gives dd = 0.1, so index
                     // 6 loses 1.0, index 7 loses 1.1, and index 17 loses 2.1.
                     for (int j = 6; j < data[i].Length - 6; j++)
                     {
                        r[i][j] = data[i][j] - d1;
                        d1 += dd;
                     }
                  }
                  else
                  {
                     // Without drift compensation, or with 12 samples or fewer, the row is copied
                     // unchanged.
                     for (int j = 0; j < data[i].Length; j++)
                        r[i][j] = data[i][j];
                  }
               }

            return r;
         }
      }

      /// <summary>
      /// Check the consistency of cell (connected/type) with application.
      /// </summary>
      /// <param name="type">true for non-integrating</param>
      public static bool StartupCheckCellMode(bool type)
      {
         // Waits up to 3000 ms for the next device event, then checks Com.PacketType: 0 is
         // expected for an integrating cell and 1 for a non-integrating one. A timeout or a
         // mismatch logs the matching startup error and returns false.
         using (ComWait w = new ComWait())
         {
            if (!type) // this is an integrating, not a non-integrating
            {
               if (!w.Wait() || Com.PacketType != 0)
               {
                  FormStartup.LogMessage(Msg.Startup.CellNew, FormStartup.StateUpdateMode.ErrorIcon);
                  return false;
               }
            }
            else // this is an old application
            {
               if (!w.Wait() || Com.PacketType != 1)
               {
                  FormStartup.LogMessage(Msg.Startup.CellOld, FormStartup.StateUpdateMode.ErrorIcon);
                  return false;
               }
            }
         }

         return true;
      }

      public static void StartupCheckEeprom(uint val)
      {
         // Only the low 15 bits of the current outputs are compared with val. On a mismatch the
         // code logs, sends two SendDigitalOutputs calls that clear the current outputs and then
         // set val, and finally stores val as the EEPROM outputs.
         uint a = Com.DigitalOutputs & 0x7FFF;

         if (a != val)
         {
            FormStartup.LogMessage(Msg.Startup.Eeprom, FormStartup.StateUpdateMode.None);

            Com.SendDigitalOutputs(0, 0xFFFF ^ Com.DigitalOutputs);
            Com.SendDigitalOutputs(val, 0);

            Com.SendEepromDigitalOutputs(val);
         }
      }

      /// <summary>
      /// Get value for element from blob
      /// </summary>
      /// <param name="element">chemical element</param>
      /// <param name="blob">blob</param>
      /// <param name="nounits">true to skip the unit correction</param>
      public static double GetResult( char element, BLOBBase blob, bool nounits = false )
      {
         // Stays NaN when no enabled channel measures the element.
         double r = double.NaN;
         string cha = Channel.Instance.Channels;

         // Scanning downward means the lowest matching index is assigned last. With Channels "CC"
         // and both enabled, index 1 is read first and index 0 overwrites it.
         for (int i = cha.Length - 1; i >= 0; i-- ) // if two channels have the same element, the first one wins
            if (cha[i] == element && blob.Channels[i])
               r = blob.Results[i];
         
         if (!nounits)
            r = Units.ApplyCorrection(element, r, false);

         // The cap applies after unit correction, so it bounds the converted value.
         if (!double.IsNaN(r) && r > 1000) // so it's not too high for graph, for instance Nitrogen on oxygen device
            r = 1000;

         return r;
      }

      public static int GetChannelForResult(char element, BLOBBase blob)
      {
         // Yields the same channel GetResult reads from, or -1 when no enabled channel measures
         // the element.
         int r = -1;
         string cha = Channel.Instance.Channels;

         for (int i = cha.Length - 1; i >= 0; i--) // if two channels have the same element, the first one wins
            if (cha[i] == element && blob.Channels[i])
               r = i;

         return r;
      }

      /// <summary>Check if EEPROM corresponds to this device</summary>
      public static void CheckEEPROM(uint outputs, uint mask)
      {
         // Set when any StoreEEPROM call returns true. The cached PelbenorCom.EEPROM is then
         // reread and the update is logged.
         bool r = false;

         // Bytes 0 to 2 hold outputs and bytes 3 to 5 hold mask, low byte first, so only bits 0 to
         // 23 of each are kept. Example: outputs 0x123456 writes 0x56, 0x34 and 0x12 to bytes 0, 1
         // and 2. A byte is written only where it differs from the cache.
         byte val = (byte)outputs;
         if (PelbenorCom.EEPROM[0] != val) r |= PelbenorCom.StoreEEPROM(0, val);
         val = (byte)(outputs >> 8);
         if (PelbenorCom.EEPROM[1] != val) r |= PelbenorCom.StoreEEPROM(1, val);
         val = (byte)(outputs >> 16);
         if (PelbenorCom.EEPROM[2] != val) r |= PelbenorCom.StoreEEPROM(2, val);

         val = (byte)mask;
         if (PelbenorCom.EEPROM[3] != val) r |= PelbenorCom.StoreEEPROM(3, val);
         val = (byte)(mask >> 8);
         if (PelbenorCom.EEPROM[4] != val) r |= PelbenorCom.StoreEEPROM(4, val);
         val = (byte)(mask >> 16);
         if (PelbenorCom.EEPROM[5] != val) r |= PelbenorCom.StoreEEPROM(5, val);

         if (r)
         {
            PelbenorCom.ReadEEPROM();
            App.DumpError(null, "EEPROM doesn't match, updating " + Devices.Current.GetName);
         }
      }

      /// <summary>
      /// Checks the config.xml and all other xml files in application folder
      /// </summary>
      public static bool CheckConfigFiles(Type type, Type type2 = null, string file2 = null)
      {
         // Fails at once if config.xml in the profile folder doesn't deserialize as type. file2 is
         // read, and must deserialize as type2, only when type2 is given.
         if (ConfigBase.Deserialize(Path.Combine(Profile.Instance.FullPath, "config.xml"), type) == null)
         {
            FormStartup.LogMessage(Msg.App.ConfigError + " config.xml", FormStartup.StateUpdateMode.ErrorIcon);
            return false;
         }

         if (type2 != null)
         {
            if (ConfigBase.Deserialize(Path.Combine(Profile.Instance.FullPath, file2), type2) == null)
            {
               FormStartup.LogMessage(Msg.App.ConfigError + " " + file2, FormStartup.StateUpdateMode.ErrorIcon);
               return false;
            }
         }

         // Errors from the trial deserializations fall inside the BeginIgnoreErrors span. Both
         // exit paths end the span, and the failure path ends it before calling DumpError.
         App.BeginIgnoreErrors();

         // Every file from EnumerateFilesUnsafe must load as type or, failing that, as type2. The
         // first file that loads as neither is logged, and the check returns false.
         foreach (string i in ConfigBase.EnumerateFilesUnsafe())
         {
            if (ConfigBase.Deserialize(i, type) != null)
            {
               continue;
            }

            if (type2 != null)
            {
               if (ConfigBase.Deserialize(i, type2) != null)
               {
                  continue;
               }
            }

            FormStartup.LogMessage(Msg.App.ApplicationError + " " + Path.GetFileName(i), FormStartup.StateUpdateMode.ErrorIcon);

            App.EndIgnoreErrors();
            App.DumpError("Can't load application " + i, "Application test failed");
            return false;
         }

         App.EndIgnoreErrors();
         return true;
      }
      #endregion
      #endregion
   }
}
