/*
 * Turns a channel's element letter and the current device configuration into unit names for
 * display, and into numeric factors that convert results between a base unit and the selected one.
 * GetElementsList and GetCommonList build the choice lists, GetElementsListFactor and
 * GetCommonListFactor give the factor for a position in them, and GetFactor combines the two.
 * GetElementsIndex reports the position the configuration currently selects, ApplyCorrection
 * scales a single result by the configured unit, and DisplayUnits pushes the unit names of the
 * active channels to ChildStatus. Nothing is cached: each call reads Devices.Current.GetConfig()
 * afresh, so results follow the configuration at call time.
 */
using static Pelbenor.Common;

namespace Pelbenor
{
    public class Units
    {
        /// <summary>
        /// Conversion factors shared by the factor tables and ApplyCorrection; multiplying applies
        /// the unit, and dividing (restore) takes it back off.
        /// </summary>
        public const double CO2 = 3.664;
        public const double SO3 = 2.497;
        public const double SO4 = 2.996;
        public const double H2O = 9;

        /// <summary>
        /// Divides the element-unit factor by the common-unit factor; both indexes are positions in
        /// GetElementsList and GetCommonList. Example for a 'C' channel with element index 1 and
        /// list index 1: 3.664 / (1 / 10000.0) = 36640.
        /// </summary>
        public static double GetFactor(int channel, int element, int list)
        {
            return GetElementsListFactor(channel, element) / GetCommonListFactor(list);
        }

        /// <summary>
        /// Returns a single Default entry when the configuration is ISurfaceSpecial or has UnitH
        /// set to Ml100gmet, otherwise Percent and Ppm at positions 0 and 1, which are the
        /// positions GetCommonListFactor expects.
        /// </summary>
        public static string[] GetCommonList()
        {
            // A missing current device makes both checks false and falls through to the
            // Percent/Ppm list; the second check dereferences Devices.Current only after its first
            // operand has already succeeded.
            if (Devices.Current?.GetConfig() is ISurfaceSpecial)
                return new string[] { Msg.Units.Default };

            else if (Devices.Current?.GetConfig() is IH2O && (Devices.Current.GetConfig() as IH2O).UnitH == ConfigBase.UnitHEnum.Ml100gmet)
                return new string[] { Msg.Units.Default };

            return new string[] { Msg.Units.Percent, Msg.Units.Ppm };
        }

        /// <summary>
        /// Position 1 (Ppm) gives 1/10000, so dividing by it in GetFactor turns 1 percent into
        /// 10000 ppm. Position 0 and any other index give 1, which also covers the single-entry
        /// Default list.
        /// </summary>
        public static double GetCommonListFactor(int index)
        {
            if (index == 1)
                return 1 / 10000.0;

            return 1;
        }

        /// <summary>
        /// Lists the unit names offered for the channel's element letter; positions in these lists
        /// are the indexes GetElementsListFactor takes.
        /// </summary>
        public static string[] GetElementsList(int channel)
        {
            char c = Channel.Instance.ChannelElement(channel);

            switch (c)
            {
                // 'C' and 'K' share the same two-entry list and differ only in their factors.
                case 'C':
                case 'K':
                    return new string[] { Msg.Units.C, Msg.Units.CO2 };

                // With Ml100gmet the H channel offers only that one unit, so the only valid index
                // is 0.
                case 'H':
                    if (Devices.Current.GetConfig() is IH2O && (Devices.Current.GetConfig() as IH2O).UnitH == ConfigBase.UnitHEnum.Ml100gmet)
                        return new string[] { Msg.Units.Ml100gmet };

                    return new string[] { Msg.Units.H, Msg.Units.H2O };

                case 'S':
                    return new string[] { Msg.Units.S, Msg.Units.SO3, Msg.Units.SO4 };

                // Two concentration entries are followed by ten area units; GetElementsListFactor
                // casts the index to UnitXEnum to pick each factor.
                case 'X':
                    return new string[]
                    {
                        Msg.Units.C,
                        Msg.Units.CO2,
                        Msg.Units.AreaMkgMm2,
                        Msg.Units.AreaMkgCm2,
                        Msg.Units.AreaMkgDm2,
                        Msg.Units.AreaMgMm2,
                        Msg.Units.AreaMgCm2,
                        Msg.Units.AreaMgDm2,
                        Msg.Units.AreaMgM2,
                        Msg.Units.AreaGCm2,
                        Msg.Units.AreaGDm2,
                        Msg.Units.AreaGM2,
                    };
            }

            // Any other letter yields a one-entry list naming the letter itself, and its factor is
            // 1.
            return new string[] { c.ToString() };
        }

        /// <summary>
        /// Factor for a position in GetElementsList; any combination not matched below falls
        /// through to 1.
        /// </summary>
        public static double GetElementsListFactor(int channel, int index)
        {
            switch (Channel.Instance.ChannelElement(channel))
            {
                case 'C':
                    // Only the CO2 entry scales, so index 0 (C) gets 1.
                    if (index == 1) return CO2;
                    break;

                case 'K':
                    // 'K' is the reverse of 'C': index 1 (CO2) gets 1 and index 0 gets 1/3.664,
                    // about 0.273.
                    if (index == 0) return 1 / CO2;
                    break;

                case 'H':
                    // Ml100gmet ignores the index and returns a fixed factor, matching the
                    // one-entry list GetElementsList gives in that mode.
                    if (Devices.Current.GetConfig() is IH2O && (Devices.Current.GetConfig() as IH2O).UnitH == ConfigBase.UnitHEnum.Ml100gmet)
                        return 11120.0;

                    if (index == 1) return H2O;
                    break;

                case 'S':
                    // The index is cast straight to UnitSEnum, so it must equal the enum value of
                    // the wanted unit; a value outside the three cases returns 1.
                    switch ((ConfigBase.UnitSEnum)index)
                    {
                        case ConfigBase.UnitSEnum.S: return 1;
                        case ConfigBase.UnitSEnum.SO3: return SO3;
                        case ConfigBase.UnitSEnum.SO4: return SO4;
                    }
                    break;

                case 'X':
                    // These are the same factors as the 'X' branch of ApplyCorrection, keyed by
                    // the index cast to UnitXEnum. Example: AreaMgCm2 gives 1/100, so GetFactor
                    // with list index 0 returns 0.01.
                    switch ((ConfigBase.UnitXEnum)index)
                    {
                        case ConfigBase.UnitXEnum.ConcentrationC: return 1;
                        case ConfigBase.UnitXEnum.ConcentrationCO2: return CO2;
                        case ConfigBase.UnitXEnum.AreaMkgMm2: return 0.1;
                        case ConfigBase.UnitXEnum.AreaMkgCm2: return 10;
                        case ConfigBase.UnitXEnum.AreaMkgDm2: return 1000;
                        case ConfigBase.UnitXEnum.AreaMgMm2: return 1.0 / 10000;
                        case ConfigBase.UnitXEnum.AreaMgCm2: return 1.0 / 100;
                        case ConfigBase.UnitXEnum.AreaMgDm2: return 1;
                        case ConfigBase.UnitXEnum.AreaMgM2: return 100;
                        case ConfigBase.UnitXEnum.AreaGCm2: return 1.0 / 100000;
                        case ConfigBase.UnitXEnum.AreaGDm2: return 1.0 / 1000;
                        case ConfigBase.UnitXEnum.AreaGM2: return 1.0 / 10;
                    }
                    break;
            }

            return 1;
        }

        /// <summary>
        /// Returns the position the current configuration selects, for use with GetElementsList and
        /// GetElementsListFactor; every unmatched case gives 0.
        /// </summary>
        public static int GetElementsIndex(int channel)
        {
            switch (Channel.Instance.ChannelElement(channel))
            {
                case 'C':
                case 'K':
                    // The shared CO2 flag picks the second entry for both 'C' and 'K'.
                    if (Devices.Current.GetConfig().CO2) return 1;
                    break;

                case 'H':
                    // Ml100gmet, or a configuration without IH2O, returns 0; 0 is the only
                    // position in the Ml100gmet one-entry list. Any other UnitH is returned as its
                    // integer value.
                    if (Devices.Current.GetConfig() is IH2O && !((Devices.Current.GetConfig() as IH2O).UnitH == ConfigBase.UnitHEnum.Ml100gmet))
                        return (int)(Devices.Current.GetConfig() as IH2O).UnitH;

                    break;

                case 'S':
                    // UnitS is read from the base configuration, so an 'S' channel needs no
                    // interface check.
                    return (int)Devices.Current.GetConfig().UnitS;

                case 'X':
                    // Without ISurfaceSpecial an 'X' channel falls back to 0.
                    if (Devices.Current.GetConfig() is ISurfaceSpecial)
                        return (int)(Devices.Current.GetConfig() as ISurfaceSpecial).UnitX;
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Scales one result into the configured unit, or with restore set divides it back out, so
        /// restoring a corrected value returns the original up to rounding. Unlike GetFactor, it
        /// reads the unit from the configuration, not from an index. Letters without a case are
        /// returned unchanged.
        /// </summary>
        public static double ApplyCorrection(char element, double result, bool restore = false)
        {
            switch (element)
            {
                case 'C':
                    // Example with the CO2 flag on: 2.0 becomes 7.328, and restore turns 7.328
                    // back into 2.0.
                    if (Devices.Current.GetConfig().CO2)
                    {
                        if (restore)
                            result /= CO2;

                        else
                            result *= CO2;
                    }
                    break;

                case 'K':
                    // 'K' scales only when the CO2 flag is off, dividing by 3.664, which mirrors
                    // its GetElementsListFactor entry.
                    if (!Devices.Current.GetConfig().CO2)
                    {
                        if (restore)
                            result *= CO2;

                        else
                            result /= CO2;
                    }

                    break;

                case 'H':
                    // A configuration without IH2O leaves 'H' results untouched.
                    if (Devices.Current.GetConfig() is IH2O)
                    {
                        switch ((Devices.Current.GetConfig() as IH2O).UnitH)
                        {
                            case ConfigBase.UnitHEnum.H:
                                // The H unit multiplies or divides by 1, leaving the value as is.
                                result = restore ? result / 1.0 : result * 1.0;
                                break;

                            case ConfigBase.UnitHEnum.H2O:
                                result = restore ? result / H2O : result * H2O;
                                break;

                            case ConfigBase.UnitHEnum.Ml100gmet:
                                result = restore ? result / 11120.0 : result * 11120.0;
                                break;
                        }
                    }
                    break;

                case 'S':
                    switch (Devices.Current.GetConfig().UnitS)
                    {
                        case ConfigBase.UnitSEnum.S:
                            result = restore ? result / 1.0 : result * 1.0;
                            break;

                        case ConfigBase.UnitSEnum.SO3:
                            result = restore ? result / SO3 : result * SO3;
                            break;

                        case ConfigBase.UnitSEnum.SO4:
                            result = restore ? result / SO4 : result * SO4;
                            break;
                    }
                    break;

                case 'X':
                    // Without ISurfaceSpecial the unit defaults to ConcentrationC, whose factor 1
                    // leaves the result unchanged.
                    ConfigBase.UnitXEnum unitX = ConfigBase.UnitXEnum.ConcentrationC;

                    if (Devices.Current.GetConfig() is ISurfaceSpecial)
                        unitX = (Devices.Current.GetConfig() as ISurfaceSpecial).UnitX;

                    // Each factor here equals the GetElementsListFactor entry for the same unit,
                    // so changing one means changing both.
                    switch (unitX)
                    {
                        case ConfigBase.UnitXEnum.ConcentrationC:
                            result = restore ? result / 1.0 : result * 1.0;
                            break;

                        case ConfigBase.UnitXEnum.ConcentrationCO2:
                            result = restore ? result / CO2 : result * CO2;
                            break;

                        case ConfigBase.UnitXEnum.AreaMkgMm2:
                            result = restore ? result / 0.1 : result * 0.1;
                            break;

                        case ConfigBase.UnitXEnum.AreaMkgCm2:
                            result = restore ? result / 10.0 : result * 10.0;
                            break;

                        case ConfigBase.UnitXEnum.AreaMkgDm2:
                            result = restore ? result / 1000.0 : result * 1000.0;
                            break;

                        case ConfigBase.UnitXEnum.AreaMgMm2:
                            result = restore ? result / (1.0 / 10000) : result * (1.0 / 10000);
                            break;

                        case ConfigBase.UnitXEnum.AreaMgCm2:
                            result = restore ? result / (1.0 / 100) : result * (1.0 / 100);
                            break;

                        case ConfigBase.UnitXEnum.AreaMgDm2:
                            result = restore ? result / 1.0 : result * 1.0;
                            break;

                        case ConfigBase.UnitXEnum.AreaMgM2:
                            result = restore ? result / 100.0 : result * 100.0;
                            break;

                        case ConfigBase.UnitXEnum.AreaGCm2:
                            result = restore ? result / (1.0 / 100000) : result * (1.0 / 100000);
                            break;

                        case ConfigBase.UnitXEnum.AreaGDm2:
                            result = restore ? result / 0.001 : result * 0.001;
                            break;

                        case ConfigBase.UnitXEnum.AreaGM2:
                            result = restore ? result / 0.1 : result * 0.1;
                            break;
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// True for any UnitX outside the two concentration entries, that is, one of the area
        /// units. UnitX is read through ISurfaceSpecial with no type check, so callers need a
        /// configuration that implements it.
        /// </summary>
        public static bool IsUnitXSurface
        {
            get
            {
                return (Devices.Current.GetConfig() as ISurfaceSpecial).UnitX != ConfigBase.UnitXEnum.ConcentrationC
                    && (Devices.Current.GetConfig() as ISurfaceSpecial).UnitX != ConfigBase.UnitXEnum.ConcentrationCO2;
            }
        }

        /// <summary>
        /// Display name of the configured UnitX; a configuration without ISurfaceSpecial gives the
        /// C name.
        /// </summary>
        public static string UnitXName
        {
            get
            {
                ConfigBase.UnitXEnum unitX = ConfigBase.UnitXEnum.ConcentrationC;

                if (Devices.Current.GetConfig() is ISurfaceSpecial)
                    unitX = (Devices.Current.GetConfig() as ISurfaceSpecial).UnitX;

                switch (unitX)
                {
                    case ConfigBase.UnitXEnum.ConcentrationC:
                        return Msg.Units.C;

                    case ConfigBase.UnitXEnum.ConcentrationCO2:
                        return Msg.Units.CO2;

                    case ConfigBase.UnitXEnum.AreaMkgMm2:
                        return Msg.Units.AreaMkgMm2;

                    case ConfigBase.UnitXEnum.AreaMkgCm2:
                        return Msg.Units.AreaMkgCm2;

                    case ConfigBase.UnitXEnum.AreaMkgDm2:
                        return Msg.Units.AreaMkgDm2;

                    case ConfigBase.UnitXEnum.AreaMgMm2:
                        return Msg.Units.AreaMgMm2;

                    case ConfigBase.UnitXEnum.AreaMgCm2:
                        return Msg.Units.AreaMgCm2;

                    case ConfigBase.UnitXEnum.AreaMgDm2:
                        return Msg.Units.AreaMgDm2;

                    case ConfigBase.UnitXEnum.AreaMgM2:
                        return Msg.Units.AreaMgM2;

                    case ConfigBase.UnitXEnum.AreaGCm2:
                        return Msg.Units.AreaGCm2;

                    case ConfigBase.UnitXEnum.AreaGDm2:
                        return Msg.Units.AreaGDm2;

                    case ConfigBase.UnitXEnum.AreaGM2:
                        return Msg.Units.AreaGM2;

                }

                // Returned only for a UnitX value with no case above.
                return "!!!";
            }
        }

        /// <summary>
        /// Builds up to four unit names, one per run of channels sharing an element letter, and
        /// passes them to ChildStatus.SetUnits. It does nothing when ChildStatus.IsInstance is
        /// false.
        /// </summary>
        public static void DisplayUnits()
        {
            if (ChildStatus.IsInstance)
            {
                // Поиск списка активных каналов
                string elements = null;

                // A letter is skipped only when it equals the last one appended, so runs collapse
                // but repeats further apart do not: channels C, C, S, C give "CSC".
                for (int i = 0; i < Channel.Instance.Count; i++)
                    if (elements == null || !(elements[elements.Length - 1] == Channel.Instance.ChannelElement(i)))
                        elements += Channel.Instance.ChannelElement(i).ToString();

                // Slots past the number of letters stay null when passed to SetUnits; for example,
                // "CS" fills only list[0] and list[1].
                string[] list = new string[4];

                for (int i = 0; i < elements.Length; i++)
                {
                    switch (elements[i])
                    {
                        case 'C':
                        case 'K':
                            // This is the same CO2 flag GetElementsIndex reads, so 'C' and 'K'
                            // show the same name.
                            if (Devices.Current.GetConfig().CO2) list[i] = Msg.Units.CO2;
                            else list[i] = Msg.Units.C;
                            break;

                        case 'H':
                            // An H channel without IH2O shows the plain H name.
                            if (Devices.Current.GetConfig() is IH2O) switch ((Devices.Current.GetConfig() as IH2O).UnitH)
                                {
                                    case ConfigBase.UnitHEnum.H: list[i] = Msg.Units.H; break;
                                    case ConfigBase.UnitHEnum.H2O: list[i] = Msg.Units.H2O; break;
                                    case ConfigBase.UnitHEnum.Ml100gmet: list[i] = Msg.Units.Ml100gmet; break;
                                }
                            else list[i] = Msg.Units.H;
                            break;

                        case 'S':
                            switch (Devices.Current.GetConfig().UnitS)
                            {
                                case ConfigBase.UnitSEnum.S: list[i] = Msg.Units.S; break;
                                case ConfigBase.UnitSEnum.SO3: list[i] = Msg.Units.SO3; break;
                                case ConfigBase.UnitSEnum.SO4: list[i] = Msg.Units.SO4; break;
                            }
                            break;

                        case 'X':
                            list[i] = UnitXName;
                            break;

                        case 'T':
                            // 'T' shows H or N depending on Devices.IsONHUnitsH.
                            if (Devices.IsONHUnitsH) list[i] = Msg.Units.H;
                            else list[i] = Msg.Units.N;
                            break;

                        case 'O':
                            list[i] = Msg.Units.O;
                            break;

                        case 'N':
                            list[i] = Msg.Units.N;
                            break;

                        case 'W':
                            list[i] = Msg.Units.H2O;
                            break;

                        // Letters without a case show the letter itself, as in GetElementsList.
                        default: list[i] = elements[i].ToString(); break;
                    }
                }

                ChildStatus.SetUnits(list[0], list[1], list[2], list[3]);
            }
        }
    }
}
