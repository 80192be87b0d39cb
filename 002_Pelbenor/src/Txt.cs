#pragma warning disable 1591

namespace Pelbenor
{
    public partial class Txt
    {
        public partial class ChildBaseLineOld
        {
            /// <summary>
            /// ChildBaseLineOld has twelve constants, each carrying the prefix "ChildBaseLineOld.".
            /// Its holor1 is therefore a different key from the holor1 in ChildGraph,
            /// ChildMPCalibration or ChildPower, even though the C# names repeat.
            /// </summary>
            public const string Averages = "ChildBaseLineOld.Averages";
            /// <summary>
            /// holor1 to holor5 differ only in their trailing digit, in both name and value. A
            /// further member in the series would need its value written out by hand, since nothing
            /// here derives a value from a name.
            /// </summary>
            public const string holor1 = "ChildBaseLineOld.holor1";
            public const string holor2 = "ChildBaseLineOld.holor2";
            public const string holor3 = "ChildBaseLineOld.holor3";
            public const string holor4 = "ChildBaseLineOld.holor4";
            public const string holor5 = "ChildBaseLineOld.holor5";
            /// <summary>
            /// Like every const, this string is copied into each assembly that uses it when that
            /// assembly is compiled. A changed value reaches other assemblies only after they are
            /// rebuilt.
            /// </summary>
            public const string huttonReset = "ChildBaseLineOld.huttonReset";
            public const string huttonRun = "ChildBaseLineOld.huttonRun";
            public const string huttonStable = "ChildBaseLineOld.huttonStable";
            public const string huttonTest = "ChildBaseLineOld.huttonTest";
            /// <summary>
            /// ortX and ortY recur under the same names in several classes. At run time only the
            /// value tells them apart, for example "ChildBaseLineOld.ortX" versus
            /// "ChildGraph.ortX".
            /// </summary>
            public const string ortX = "ChildBaseLineOld.ortX";
            public const string ortY = "ChildBaseLineOld.ortY";
        }
    }

    public partial class Txt
    {
        public partial class ChildComTest
        {
            /// <summary>
            /// ChildComTest holds only flat constants, so each value has exactly two dot-separated
            /// segments: the class name, then the member name.
            /// </summary>
            public const string huttonClearError = "ChildComTest.huttonClearError";
            public const string huttonDac = "ChildComTest.huttonDac";
            /// <summary>
            /// The value keeps the member name's exact casing. Any case-sensitive match on this key
            /// must write "EEPROM" in capitals, as in "ChildComTest.huttonEEPROMOutputsSet".
            /// </summary>
            public const string huttonEEPROMOutputsSet = "ChildComTest.huttonEEPROMOutputsSet";
            public const string huttonEEPROMRead = "ChildComTest.huttonEEPROMRead";
            public const string huttonEEPROMWrite = "ChildComTest.huttonEEPROMWrite";
            public const string huttonGetTp = "ChildComTest.huttonGetTp";
            public const string huttonPowerCalibrate = "ChildComTest.huttonPowerCalibrate";
            /// <summary>
            /// The five huttonPwm members share a prefix in both name and value, but each key is
            /// its own literal and nothing else groups them.
            /// </summary>
            public const string huttonPwmI = "ChildComTest.huttonPwmI";
            public const string huttonPwmP = "ChildComTest.huttonPwmP";
            public const string huttonPwmSet = "ChildComTest.huttonPwmSet";
            public const string huttonPwmU = "ChildComTest.huttonPwmU";
            public const string huttonPwmZero = "ChildComTest.huttonPwmZero";
        }
    }

    public partial class Txt
    {
        public partial class ChildDataBase
        {
            public partial class Filter
            {
                /// <summary>
                /// A nested class adds one segment, so Txt.ChildDataBase.Filter.Today yields the
                /// three-segment "ChildDataBase.Filter.Today". This Filter class is separate from
                /// FormDataBaseFilter.Filter; their keys begin with different first segments.
                /// </summary>
                public const string Today = "ChildDataBase.Filter.Today";
            }

            public partial class groupBoxFilter
            {
                /// <summary>
                /// The class name groupBoxFilter starts in lower case, and the value copies it
                /// unchanged, giving "ChildDataBase.groupBoxFilter.Caption".
                /// </summary>
                public const string Caption = "ChildDataBase.groupBoxFilter.Caption";
            }

            public partial class Message
            {
                public partial class LimsError
                {
                    /// <summary>
                    /// Message adds a further level, so keys here have four segments. LimsError and
                    /// LimsOk each pair a Caption with a Text, and the two halves of a pair differ
                    /// only in their last segment.
                    /// </summary>
                    public const string Caption = "ChildDataBase.Message.LimsError.Caption";
                    public const string Text = "ChildDataBase.Message.LimsError.Text";
                }

                public partial class LimsOk
                {
                    public const string Caption = "ChildDataBase.Message.LimsOk.Caption";
                    public const string Text = "ChildDataBase.Message.LimsOk.Text";
                }
            }

            /// <summary>
            /// The constants declared directly on ChildDataBase come after its nested classes.
            /// huttonFilterToday and the nested Filter.Today resolve to different values:
            /// "ChildDataBase.huttonFilterToday" and "ChildDataBase.Filter.Today".
            /// </summary>
            public const string huttonBase = "ChildDataBase.huttonBase";
            public const string huttonBlank = "ChildDataBase.huttonBlank";
            public const string huttonCalibrate = "ChildDataBase.huttonCalibrate";
            public const string huttonColumn = "ChildDataBase.huttonColumn";
            public const string huttonDrift = "ChildDataBase.huttonDrift";
            public const string huttonFilterCustom = "ChildDataBase.huttonFilterCustom";
            public const string huttonFilterToday = "ChildDataBase.huttonFilterToday";
            public const string huttonFractions = "ChildDataBase.huttonFractions";
            public const string huttonLims = "ChildDataBase.huttonLims";
        }
    }

    public partial class Txt
    {
        public partial class ChildGraph
        {
            /// <summary>
            /// ChildGraph has ten constants, each "ChildGraph." plus the member name. A const is
            /// implicitly static, so it is read as Txt.ChildGraph.holor1 without creating any Txt
            /// or ChildGraph object.
            /// </summary>
            public const string holor1 = "ChildGraph.holor1";
            public const string holor2 = "ChildGraph.holor2";
            public const string holor3 = "ChildGraph.holor3";
            public const string holor4 = "ChildGraph.holor4";
            public const string holor5 = "ChildGraph.holor5";
            public const string huttonAnalyse = "ChildGraph.huttonAnalyse";
            public const string huttonGraph = "ChildGraph.huttonGraph";
            public const string huttonPrint = "ChildGraph.huttonPrint";
            public const string ortX = "ChildGraph.ortX";
            public const string ortY = "ChildGraph.ortY";
        }
    }

    public partial class Txt
    {
        public partial class ChildHeater
        {
            /// <summary>
            /// ChildHeater declares only ortX and ortY. Their values, "ChildHeater.ortX" and
            /// "ChildHeater.ortY", stay distinct from the ortX and ortY keys of other classes.
            /// </summary>
            public const string ortX = "ChildHeater.ortX";
            public const string ortY = "ChildHeater.ortY";
        }
    }

    public partial class Txt
    {
        public partial class ChildLinearity
        {
            public partial class ColumnNames
            {
                /// <summary>
                /// ColumnNames inserts a segment between class and member, so
                /// Txt.ChildLinearity.ColumnNames.Sample is "ChildLinearity.ColumnNames.Sample".
                /// The same names Id and Sample in ChildMPCalibration.ColumnNames give other keys
                /// because the first segment differs.
                /// </summary>
                public const string Factor = "ChildLinearity.ColumnNames.Factor";
                public const string Id = "ChildLinearity.ColumnNames.Id";
                public const string Sample = "ChildLinearity.ColumnNames.Sample";
            }

            /// <summary>
            /// These four members sit directly on ChildLinearity, so their values have two
            /// segments, unlike the three-segment ColumnNames keys above.
            /// </summary>
            public const string huttonApply = "ChildLinearity.huttonApply";
            public const string huttonBreak = "ChildLinearity.huttonBreak";
            public const string huttonCalculate = "ChildLinearity.huttonCalculate";
            public const string huttonEdit = "ChildLinearity.huttonEdit";
        }
    }

    public partial class Txt
    {
        public partial class ChildLoader
        {
            public partial class ColumnNames
            {
                /// <summary>
                /// Weight is both a constant here and a class under Message.
                /// "ChildLoader.ColumnNames.Weight" is a string, while
                /// Txt.ChildLoader.Message.Weight is a class holding its own Caption and Text.
                /// </summary>
                public const string Id = "ChildLoader.ColumnNames.Id";
                public const string Pos = "ChildLoader.ColumnNames.Pos";
                public const string Surface = "ChildLoader.ColumnNames.Surface";
                public const string Weight = "ChildLoader.ColumnNames.Weight";
            }

            public partial class Message
            {
                public partial class Delete
                {
                    /// <summary>
                    /// Delete, Import and Weight each hold a Caption and Text pair. For example,
                    /// Txt.ChildLoader.Message.Import.Text holds "ChildLoader.Message.Import.Text".
                    /// </summary>
                    public const string Caption = "ChildLoader.Message.Delete.Caption";
                    public const string Text = "ChildLoader.Message.Delete.Text";
                }

                public partial class Import
                {
                    public const string Caption = "ChildLoader.Message.Import.Caption";
                    public const string Text = "ChildLoader.Message.Import.Text";
                }

                public partial class Weight
                {
                    public const string Caption = "ChildLoader.Message.Weight.Caption";
                    public const string Text = "ChildLoader.Message.Weight.Text";
                }
            }

            /// <summary>
            /// huttonDelete here is "ChildLoader.huttonDelete", a different key from the
            /// Message.Delete pair, even though both carry the word Delete.
            /// </summary>
            public const string huttonAdd = "ChildLoader.huttonAdd";
            public const string huttonDelete = "ChildLoader.huttonDelete";
            public const string huttonImport = "ChildLoader.huttonImport";
        }
    }

    public partial class Txt
    {
        public partial class ChildMPCalibration
        {
            public partial class ColumnNames
            {
                /// <summary>
                /// Standart is spelled this way in both the member name and the value. Matching
                /// this key needs "ChildMPCalibration.ColumnNames.Standart" exactly as written.
                /// </summary>
                public const string Id = "ChildMPCalibration.ColumnNames.Id";
                public const string Result = "ChildMPCalibration.ColumnNames.Result";
                public const string Sample = "ChildMPCalibration.ColumnNames.Sample";
                public const string Standart = "ChildMPCalibration.ColumnNames.Standart";
                public const string Value = "ChildMPCalibration.ColumnNames.Value";
            }

            public partial class Graph
            {
                /// <summary>
                /// Graph holds Auto and Manual, giving "ChildMPCalibration.Graph.Auto" and
                /// "ChildMPCalibration.Graph.Manual". huttonAutoCalculate and huttonManualAdd below
                /// are separate keys despite the shared words.
                /// </summary>
                public const string Auto = "ChildMPCalibration.Graph.Auto";
                public const string Manual = "ChildMPCalibration.Graph.Manual";
            }

            public partial class Message
            {
                public partial class Delete
                {
                    /// <summary>
                    /// Only Delete is declared under Message here, so ChildMPCalibration has a
                    /// single Caption and Text pair, four segments deep.
                    /// </summary>
                    public const string Caption = "ChildMPCalibration.Message.Delete.Caption";
                    public const string Text = "ChildMPCalibration.Message.Delete.Text";
                }
            }

            /// <summary>
            /// This holor series runs from holor1 to holor3, while ChildGraph and ChildPower run to
            /// holor5. Each class sets its own count.
            /// </summary>
            public const string holor1 = "ChildMPCalibration.holor1";
            public const string holor2 = "ChildMPCalibration.holor2";
            public const string holor3 = "ChildMPCalibration.holor3";
            public const string huttonAutoCalculate = "ChildMPCalibration.huttonAutoCalculate";
            public const string huttonAutoRedraw = "ChildMPCalibration.huttonAutoRedraw";
            public const string huttonManualAdd = "ChildMPCalibration.huttonManualAdd";
            public const string huttonManualDel = "ChildMPCalibration.huttonManualDel";
            public const string huttonZoomContent = "ChildMPCalibration.huttonZoomContent";
            public const string huttonZoomGraph = "ChildMPCalibration.huttonZoomGraph";
            public const string ortX = "ChildMPCalibration.ortX";
            public const string ortY = "ChildMPCalibration.ortY";
        }
    }

    public partial class Txt
    {
        public partial class ChildPower
        {
            public partial class ColumnName
            {
                /// <summary>
                /// The class is named ColumnName, without the trailing s used by ChildLinearity,
                /// ChildLoader and ChildMPCalibration. Its values follow it exactly, as in
                /// "ChildPower.ColumnName.Power1", so references must write
                /// Txt.ChildPower.ColumnName.
                /// </summary>
                public const string Number = "ChildPower.ColumnName.Number";
                public const string Power1 = "ChildPower.ColumnName.Power1";
                public const string Power2 = "ChildPower.ColumnName.Power2";
                public const string Time = "ChildPower.ColumnName.Time";
            }

            public partial class Message
            {
                public partial class Delete
                {
                    public const string Caption = "ChildPower.Message.Delete.Caption";
                    public const string Text = "ChildPower.Message.Delete.Text";
                }
            }

            /// <summary>
            /// ChildPower repeats the holor1 to holor5 series and the ortX, ortY pair seen in
            /// ChildGraph and ChildBaseLineOld, all under the "ChildPower." prefix.
            /// </summary>
            public const string holor1 = "ChildPower.holor1";
            public const string holor2 = "ChildPower.holor2";
            public const string holor3 = "ChildPower.holor3";
            public const string holor4 = "ChildPower.holor4";
            public const string holor5 = "ChildPower.holor5";
            /// <summary>
            /// These are "ChildPower.huttonAdd" and "ChildPower.huttonDelete". The ChildLoader
            /// members of the same names carry "ChildLoader." instead.
            /// </summary>
            public const string huttonAdd = "ChildPower.huttonAdd";
            public const string huttonDelete = "ChildPower.huttonDelete";
            public const string ortX = "ChildPower.ortX";
            public const string ortY = "ChildPower.ortY";
        }
    }

    public partial class Txt
    {
        public partial class ChildReport
        {
            public partial class Menu
            {
                public partial class AddItems
                {
                    /// <summary>
                    /// AddItems, Generate and ReportExport under Menu each hold a single member
                    /// named Select. The three Select keys differ only in their third segment, as
                    /// in "ChildReport.Menu.Generate.Select".
                    /// </summary>
                    public const string Select = "ChildReport.Menu.AddItems.Select";
                }

                public partial class Generate
                {
                    public const string Select = "ChildReport.Menu.Generate.Select";
                }

                public partial class ReportExport
                {
                    public const string Select = "ChildReport.Menu.ReportExport.Select";
                }
            }

            public partial class Statistic
            {
                /// <summary>
                /// Statistic declares Name before its nested Export class. Declaration order does
                /// not change the values: "ChildReport.Statistic.Name" and, one level down,
                /// "ChildReport.Statistic.Export.Average".
                /// </summary>
                public const string Name = "ChildReport.Statistic.Name";

                public partial class Export
                {
                    /// <summary>
                    /// Average and Deviation exist both here and directly on ChildReport. The
                    /// export keys carry the two extra segments Statistic and Export, so they never
                    /// equal "ChildReport.Average" or "ChildReport.Deviation".
                    /// </summary>
                    public const string Average = "ChildReport.Statistic.Export.Average";
                    public const string Deviation = "ChildReport.Statistic.Export.Deviation";
                }
            }

            public const string Average = "ChildReport.Average";
            public const string Copyright = "ChildReport.Copyright";
            public const string Deviation = "ChildReport.Deviation";
            public const string huttonFieldsDefault = "ChildReport.huttonFieldsDefault";
            public const string huttonItemsAdd = "ChildReport.huttonItemsAdd";
            public const string huttonItemsClear = "ChildReport.huttonItemsClear";
            public const string huttonItemsDelete = "ChildReport.huttonItemsDelete";
            public const string huttonReportExport = "ChildReport.huttonReportExport";
            public const string huttonReportGenerate = "ChildReport.huttonReportGenerate";
        }
    }

    public partial class Txt
    {
        public partial class Devices
        {
            public partial class Data
            {
                public partial class Info
                {
                    /// <summary>
                    /// Data and Info add two levels that hold no constants of their own, so these
                    /// keys have four segments and start with "Devices.". Upper-case names such as
                    /// CO2 and TOC stay upper case in the value.
                    /// </summary>
                    public const string Carbon = "Devices.Data.Info.Carbon";
                    public const string CO2 = "Devices.Data.Info.CO2";
                    public const string Hydrogen = "Devices.Data.Info.Hydrogen";
                    public const string IgnitionLoss = "Devices.Data.Info.IgnitionLoss";
                    public const string Nitrogen = "Devices.Data.Info.Nitrogen";
                    public const string Oxygen = "Devices.Data.Info.Oxygen";
                    public const string PowerUser = "Devices.Data.Info.PowerUser";
                    public const string Sulphur = "Devices.Data.Info.Sulphur";
                    public const string TOC = "Devices.Data.Info.TOC";
                    public const string Water = "Devices.Data.Info.Water";
                }
            }
        }
    }

    public partial class Txt
    {
        public partial class FormBalance
        {
            /// <summary>
            /// huttonCancel and huttonOk recur in FormDataBaseFilter, FormGraphPosition,
            /// FormHeaterConfig, FormLinearityEdit, FormMenuRename, FormReportAdd and
            /// FormTCLevelAdd. Each occurrence is told apart only by its first segment.
            /// </summary>
            public const string huttonCancel = "FormBalance.huttonCancel";
            public const string huttonOk = "FormBalance.huttonOk";
        }
    }

    public partial class Txt
    {
        public partial class FormBaseCalibration
        {
            public partial class Message
            {
                public partial class WrongCalibration
                {
                    /// <summary>
                    /// WrongCalibration is the only message class here, giving
                    /// "FormBaseCalibration.Message.WrongCalibration.Caption" and the matching Text
                    /// key.
                    /// </summary>
                    public const string Caption = "FormBaseCalibration.Message.WrongCalibration.Caption";
                    public const string Text = "FormBaseCalibration.Message.WrongCalibration.Text";
                }
            }

            /// <summary>
            /// FormBaseCalibration and FormCalibration declare the same four hutton names. Only the
            /// first segment separates "FormBaseCalibration.huttonApply" from
            /// "FormCalibration.huttonApply".
            /// </summary>
            public const string huttonApply = "FormBaseCalibration.huttonApply";
            public const string huttonClose = "FormBaseCalibration.huttonClose";
            public const string huttonHelp = "FormBaseCalibration.huttonHelp";
            public const string huttonReset = "FormBaseCalibration.huttonReset";
        }
    }

    public partial class Txt
    {
        public partial class FormBlankValue
        {
            /// <summary>
            /// FormBlankValue has huttonClear where the two calibration classes have huttonReset.
            /// Its other three members match theirs under the "FormBlankValue." prefix.
            /// </summary>
            public const string huttonApply = "FormBlankValue.huttonApply";
            public const string huttonClear = "FormBlankValue.huttonClear";
            public const string huttonClose = "FormBlankValue.huttonClose";
            public const string huttonHelp = "FormBlankValue.huttonHelp";
        }
    }

    public partial class Txt
    {
        public partial class FormCalibration
        {
            public const string huttonApply = "FormCalibration.huttonApply";
            public const string huttonClose = "FormCalibration.huttonClose";
            public const string huttonHelp = "FormCalibration.huttonHelp";
            public const string huttonReset = "FormCalibration.huttonReset";
        }
    }

    public partial class Txt
    {
        public partial class FormDataBaseFilter
        {
            public partial class Error
            {
                /// <summary>
                /// Error and Filter both define And and Or. "FormDataBaseFilter.Error.And" and
                /// "FormDataBaseFilter.Filter.And" differ in their middle segment, so naming the
                /// wrong class silently reads the other key.
                /// </summary>
                public const string And = "FormDataBaseFilter.Error.And";
                public const string Begin = "FormDataBaseFilter.Error.Begin";
                /// <summary>
                /// Error holds a Caption alongside its other members. In the Message classes
                /// elsewhere, Caption is paired only with Text.
                /// </summary>
                public const string Caption = "FormDataBaseFilter.Error.Caption";
                public const string End = "FormDataBaseFilter.Error.End";
                public const string Group = "FormDataBaseFilter.Error.Group";
                public const string Item = "FormDataBaseFilter.Error.Item";
                public const string Or = "FormDataBaseFilter.Error.Or";
                public const string Separator = "FormDataBaseFilter.Error.Separator";
            }

            public partial class Filter
            {
                /// <summary>
                /// NotContain and NotEqual are separate constants, not built from Contain and
                /// Equal. Each has its own key, such as "FormDataBaseFilter.Filter.NotEqual".
                /// </summary>
                public const string And = "FormDataBaseFilter.Filter.And";
                public const string Contain = "FormDataBaseFilter.Filter.Contain";
                public const string Equal = "FormDataBaseFilter.Filter.Equal";
                public const string From = "FormDataBaseFilter.Filter.From";
                public const string NotContain = "FormDataBaseFilter.Filter.NotContain";
                public const string NotEqual = "FormDataBaseFilter.Filter.NotEqual";
                public const string Or = "FormDataBaseFilter.Filter.Or";
                public const string To = "FormDataBaseFilter.Filter.To";
            }

            /// <summary>
            /// Twelve flat members follow. "FormDataBaseFilter.huttonEditAnd" and
            /// "FormDataBaseFilter.huttonEditOr" are keys of their own, apart from the Filter and
            /// Error And and Or keys.
            /// </summary>
            public const string huttonCancel = "FormDataBaseFilter.huttonCancel";
            public const string huttonDateAdd = "FormDataBaseFilter.huttonDateAdd";
            public const string huttonEditAnd = "FormDataBaseFilter.huttonEditAnd";
            public const string huttonEditBegin = "FormDataBaseFilter.huttonEditBegin";
            public const string huttonEditClear = "FormDataBaseFilter.huttonEditClear";
            public const string huttonEditDelete = "FormDataBaseFilter.huttonEditDelete";
            public const string huttonEditEnd = "FormDataBaseFilter.huttonEditEnd";
            public const string huttonEditOr = "FormDataBaseFilter.huttonEditOr";
            public const string huttonHelp = "FormDataBaseFilter.huttonHelp";
            public const string huttonNumberAdd = "FormDataBaseFilter.huttonNumberAdd";
            public const string huttonOk = "FormDataBaseFilter.huttonOk";
            public const string huttonStringAdd = "FormDataBaseFilter.huttonStringAdd";
        }
    }

    public partial class Txt
    {
        public partial class FormDrift
        {
            /// <summary>
            /// FormDrift has ortXtime beside ortX and ortY. Its value "FormDrift.ortXtime" is a
            /// full key in its own right, not ortX with text appended at run time.
            /// </summary>
            public const string holor1 = "FormDrift.holor1";
            public const string holor2 = "FormDrift.holor2";
            public const string huttonClose = "FormDrift.huttonClose";
            public const string huttonHelp = "FormDrift.huttonHelp";
            public const string huttonZoom = "FormDrift.huttonZoom";
            public const string ortX = "FormDrift.ortX";
            public const string ortXtime = "FormDrift.ortXtime";
            public const string ortY = "FormDrift.ortY";
        }
    }

    public partial class Txt
    {
        public partial class FormFractions
        {
            public partial class Message
            {
                public partial class Auto
                {
                    /// <summary>
                    /// Auto, Clear and Delete each give a Caption and Text pair.
                    /// Message.Clear.Caption here is "FormFractions.Message.Clear.Caption", while
                    /// huttonClear below is "FormFractions.huttonClear".
                    /// </summary>
                    public const string Caption = "FormFractions.Message.Auto.Caption";
                    public const string Text = "FormFractions.Message.Auto.Text";
                }

                public partial class Clear
                {
                    public const string Caption = "FormFractions.Message.Clear.Caption";
                    public const string Text = "FormFractions.Message.Clear.Text";
                }

                public partial class Delete
                {
                    public const string Caption = "FormFractions.Message.Delete.Caption";
                    public const string Text = "FormFractions.Message.Delete.Text";
                }
            }

            /// <summary>
            /// holor1 and holor2 open the flat members, followed by ten hutton members and the
            /// ortX, ortY pair, all under the "FormFractions." prefix.
            /// </summary>
            public const string holor1 = "FormFractions.holor1";
            public const string holor2 = "FormFractions.holor2";
            public const string huttonAdd = "FormFractions.huttonAdd";
            public const string huttonAuto = "FormFractions.huttonAuto";
            public const string huttonClear = "FormFractions.huttonClear";
            public const string huttonClose = "FormFractions.huttonClose";
            public const string huttonDel = "FormFractions.huttonDel";
            public const string huttonEdit = "FormFractions.huttonEdit";
            public const string huttonExcel = "FormFractions.huttonExcel";
            public const string huttonHelp = "FormFractions.huttonHelp";
            public const string huttonPrint = "FormFractions.huttonPrint";
            public const string huttonZoom = "FormFractions.huttonZoom";
            public const string ortX = "FormFractions.ortX";
            public const string ortY = "FormFractions.ortY";
        }
    }

    public partial class Txt
    {
        public partial class FormGraphPosition
        {
            public const string huttonCancel = "FormGraphPosition.huttonCancel";
            public const string huttonOk = "FormGraphPosition.huttonOk";
        }
    }

    public partial class Txt
    {
        public partial class FormHeaterConfig
        {
            /// <summary>
            /// huttonExport and huttonImport here are two-segment keys. They are distinct from the
            /// four-segment "FormMain.ToolBar.Menu.Export" and "FormMain.ToolBar.Menu.Import".
            /// </summary>
            public const string huttonCancel = "FormHeaterConfig.huttonCancel";
            public const string huttonDelete = "FormHeaterConfig.huttonDelete";
            public const string huttonExport = "FormHeaterConfig.huttonExport";
            public const string huttonImport = "FormHeaterConfig.huttonImport";
            public const string huttonNew = "FormHeaterConfig.huttonNew";
            public const string huttonOk = "FormHeaterConfig.huttonOk";
            public const string huttonUpdate = "FormHeaterConfig.huttonUpdate";
        }
    }

    public partial class Txt
    {
        public partial class FormLIMS
        {
            public partial class Message
            {
                public partial class Clear
                {
                    /// <summary>
                    /// FormLIMS writes LIMS in capitals, while ChildDataBase uses huttonLims and
                    /// LimsError. Each value follows its own class or member casing, so the
                    /// prefixes differ in case as well as path.
                    /// </summary>
                    public const string Caption = "FormLIMS.Message.Clear.Caption";
                    public const string Text = "FormLIMS.Message.Clear.Text";
                }

                public partial class Delete
                {
                    public const string Caption = "FormLIMS.Message.Delete.Caption";
                    public const string Text = "FormLIMS.Message.Delete.Text";
                }
            }

            /// <summary>
            /// Connected sits directly on FormLIMS, beside the hutton members, as the two-segment
            /// key "FormLIMS.Connected".
            /// </summary>
            public const string Connected = "FormLIMS.Connected";
            public const string huttonClear = "FormLIMS.huttonClear";
            public const string huttonDelete = "FormLIMS.huttonDelete";
            public const string huttonSelect = "FormLIMS.huttonSelect";
        }
    }

    public partial class Txt
    {
        public partial class FormLinearityEdit
        {
            public const string huttonCancel = "FormLinearityEdit.huttonCancel";
            public const string huttonHelp = "FormLinearityEdit.huttonHelp";
            public const string huttonOk = "FormLinearityEdit.huttonOk";
        }
    }

    public partial class Txt
    {
        public partial class FormMain
        {
            public partial class StatusBar
            {
                /// <summary>
                /// StatusBar.Layout and ToolBar.Layout share the member name Layout. The keys
                /// "FormMain.StatusBar.Layout" and "FormMain.ToolBar.Layout" differ in their second
                /// segment.
                /// </summary>
                public const string Layout = "FormMain.StatusBar.Layout";
            }

            public partial class ToolBar
            {
                public partial class Menu
                {
                    /// <summary>
                    /// Menu inside ToolBar makes these four-segment keys, for example
                    /// "FormMain.ToolBar.Menu.TechHelp".
                    /// </summary>
                    public const string Export = "FormMain.ToolBar.Menu.Export";
                    public const string Import = "FormMain.ToolBar.Menu.Import";
                    public const string Rename = "FormMain.ToolBar.Menu.Rename";
                    public const string Select = "FormMain.ToolBar.Menu.Select";
                    public const string TechHelp = "FormMain.ToolBar.Menu.TechHelp";
                }

                /// <summary>
                /// Several constants here reuse the names of nested classes of Txt, such as
                /// ChildGraph or ChildReport. Inside FormMain.ToolBar the simple name ChildGraph
                /// finds this string first, so code in this scope must write Txt.ChildGraph to
                /// reach the class. Outside it, Txt.FormMain.ToolBar.ChildGraph is the string
                /// "FormMain.ToolBar.ChildGraph".
                /// </summary>
                public const string ChildAnalyse = "FormMain.ToolBar.ChildAnalyse";
                public const string ChildAnalyseOld = "FormMain.ToolBar.ChildAnalyseOld";
                public const string ChildBaseLineOld = "FormMain.ToolBar.ChildBaseLineOld";
                public const string ChildCalibrate = "FormMain.ToolBar.ChildCalibrate";
                public const string ChildComTest = "FormMain.ToolBar.ChildComTest";
                public const string ChildConfig = "FormMain.ToolBar.ChildConfig";
                public const string ChildDataBase = "FormMain.ToolBar.ChildDataBase";
                public const string ChildDeviceState = "FormMain.ToolBar.ChildDeviceState";
                public const string ChildGraph = "FormMain.ToolBar.ChildGraph";
                public const string ChildHeater = "FormMain.ToolBar.ChildHeater";
                public const string ChildLinearity = "FormMain.ToolBar.ChildLinearity";
                public const string ChildLoader = "FormMain.ToolBar.ChildLoader";
                public const string ChildMPCalibration = "FormMain.ToolBar.ChildMPCalibration";
                public const string ChildPower = "FormMain.ToolBar.ChildPower";
                public const string ChildReport = "FormMain.ToolBar.ChildReport";
                public const string ChildState = "FormMain.ToolBar.ChildState";
                public const string ChildStatus = "FormMain.ToolBar.ChildStatus";
                public const string Help = "FormMain.ToolBar.Help";
                public const string Layout = "FormMain.ToolBar.Layout";
            }
        }
    }

    public partial class Txt
    {
        public partial class FormMenuRename
        {
            /// <summary>
            /// huttonCancel, huttonHelp and huttonOk form the same three-member set in
            /// FormLinearityEdit, FormReportAdd and FormTCLevelAdd. The prefix alone keeps these
            /// keys apart.
            /// </summary>
            public const string huttonCancel = "FormMenuRename.huttonCancel";
            public const string huttonHelp = "FormMenuRename.huttonHelp";
            public const string huttonOk = "FormMenuRename.huttonOk";
        }
    }

    public partial class Txt
    {
        public partial class FormMPCalibrationAdd
        {
            /// <summary>
            /// FormMPCalibrationAdd has huttonAdd where the three-member classes have huttonOk. Its
            /// keys are "FormMPCalibrationAdd.huttonAdd", "FormMPCalibrationAdd.huttonCancel" and
            /// "FormMPCalibrationAdd.huttonHelp".
            /// </summary>
            public const string huttonAdd = "FormMPCalibrationAdd.huttonAdd";
            public const string huttonCancel = "FormMPCalibrationAdd.huttonCancel";
            public const string huttonHelp = "FormMPCalibrationAdd.huttonHelp";
        }
    }

    public partial class Txt
    {
        public partial class FormPreview
        {
            public const string huttonHelp = "FormPreview.huttonHelp";
            public const string huttonPageAfter = "FormPreview.huttonPageAfter";
            public const string huttonPageBefore = "FormPreview.huttonPageBefore";
            public const string huttonPageFirst = "FormPreview.huttonPageFirst";
            public const string huttonPageLast = "FormPreview.huttonPageLast";
            public const string huttonPrint = "FormPreview.huttonPrint";
            /// <summary>
            /// The digits in huttonView1, huttonView2 and huttonView4 are plain text within both
            /// name and value, for example "FormPreview.huttonView4".
            /// </summary>
            public const string huttonView1 = "FormPreview.huttonView1";
            public const string huttonView2 = "FormPreview.huttonView2";
            public const string huttonView4 = "FormPreview.huttonView4";
            public const string huttonViewRotate = "FormPreview.huttonViewRotate";
            public const string huttonZoomIn = "FormPreview.huttonZoomIn";
            public const string huttonZoomOut = "FormPreview.huttonZoomOut";
        }
    }

    public partial class Txt
    {
        public partial class FormProfileManager
        {
            public partial class Menu
            {
                /// <summary>
                /// Each id member here is "FormProfileManager.Menu." plus its member name, with the
                /// one exception of idzh_CHS below.
                /// </summary>
                public const string id = "FormProfileManager.Menu.id";
                public const string idcs = "FormProfileManager.Menu.idcs";
                public const string idde = "FormProfileManager.Menu.idde";
                public const string ides = "FormProfileManager.Menu.ides";
                public const string ideu = "FormProfileManager.Menu.ideu";
                public const string idfi = "FormProfileManager.Menu.idfi";
                public const string idfr = "FormProfileManager.Menu.idfr";
                public const string idhu = "FormProfileManager.Menu.idhu";
                public const string idit = "FormProfileManager.Menu.idit";
                public const string idja = "FormProfileManager.Menu.idja";
                public const string idko = "FormProfileManager.Menu.idko";
                public const string idpl = "FormProfileManager.Menu.idpl";
                public const string idro = "FormProfileManager.Menu.idro";
                public const string idru = "FormProfileManager.Menu.idru";
                public const string idsv = "FormProfileManager.Menu.idsv";
                /// <summary>
                /// C# identifiers cannot contain a hyphen, so the member is named idzh_CHS while
                /// its value keeps "FormProfileManager.Menu.idzh-CHS". It is the only constant
                /// whose value differs from its own name path, so deriving a key from the member
                /// name would miss it.
                /// </summary>
                public const string idzh_CHS = "FormProfileManager.Menu.idzh-CHS";
            }

            public partial class Message
            {
                public partial class Clear
                {
                    /// <summary>
                    /// Clear and Lock each pair a Caption with a Text under
                    /// "FormProfileManager.Message.". FormLIMS and FormFractions also have a
                    /// Message.Clear class, told apart by the first segment.
                    /// </summary>
                    public const string Caption = "FormProfileManager.Message.Clear.Caption";
                    public const string Text = "FormProfileManager.Message.Clear.Text";
                }

                public partial class Lock
                {
                    public const string Caption = "FormProfileManager.Message.Lock.Caption";
                    public const string Text = "FormProfileManager.Message.Lock.Text";
                }
            }

            /// <summary>
            /// huttonSelect here is "FormProfileManager.huttonSelect", separate from
            /// "FormLIMS.huttonSelect" despite the shared member name.
            /// </summary>
            public const string huttonExit = "FormProfileManager.huttonExit";
            public const string huttonHelp = "FormProfileManager.huttonHelp";
            public const string huttonLanguage = "FormProfileManager.huttonLanguage";
            public const string huttonOptions = "FormProfileManager.huttonOptions";
            public const string huttonPassword = "FormProfileManager.huttonPassword";
            public const string huttonSelect = "FormProfileManager.huttonSelect";
        }
    }

    public partial class Txt
    {
        public partial class FormReportAdd
        {
            public const string huttonCancel = "FormReportAdd.huttonCancel";
            public const string huttonHelp = "FormReportAdd.huttonHelp";
            public const string huttonOk = "FormReportAdd.huttonOk";
        }
    }

    public partial class Txt
    {
        public partial class FormStartup
        {
            public partial class Test
            {
                /// <summary>
                /// Test declares Begin and Passed before its nested classes, giving the
                /// three-segment keys "FormStartup.Test.Begin" and "FormStartup.Test.Passed".
                /// </summary>
                public const string Begin = "FormStartup.Test.Begin";
                public const string Passed = "FormStartup.Test.Passed";

                public partial class Com
                {
                    /// <summary>
                    /// Com holds Link itself plus the classes Open and Version. Link is
                    /// "FormStartup.Test.Com.Link", four segments, while the Open and Version
                    /// members reach five.
                    /// </summary>
                    public const string Link = "FormStartup.Test.Com.Link";

                    public partial class Open
                    {
                        /// <summary>
                        /// Txt.FormStartup.Test.Com.Open.Error holds
                        /// "FormStartup.Test.Com.Open.Error". These five segments, shared with the
                        /// Version keys, are the deepest in the file.
                        /// </summary>
                        public const string Error = "FormStartup.Test.Com.Open.Error";
                        public const string Ok = "FormStartup.Test.Com.Open.Ok";
                    }

                    public partial class Version
                    {
                        public const string Error = "FormStartup.Test.Com.Version.Error";
                        public const string Ok = "FormStartup.Test.Com.Version.Ok";
                        /// <summary>
                        /// Version has a third member, Wrong, beside Error and Ok.
                        /// "FormStartup.Test.Com.Version.Wrong" is a key of its own, not a variant
                        /// of Error.
                        /// </summary>
                        public const string Wrong = "FormStartup.Test.Com.Version.Wrong";
                    }
                }

                public partial class Communication
                {
                    /// <summary>
                    /// Communication is a sibling of Com under Test, not a child of it. Its keys,
                    /// "FormStartup.Test.Communication.Error" and
                    /// "FormStartup.Test.Communication.Ok", have four segments.
                    /// </summary>
                    public const string Error = "FormStartup.Test.Communication.Error";
                    public const string Ok = "FormStartup.Test.Communication.Ok";
                }

                public partial class Device
                {
                    /// <summary>
                    /// Device holds Error and Start. Test.Device.Start and Test.Begin are different
                    /// keys, even though both sit under Test.
                    /// </summary>
                    public const string Error = "FormStartup.Test.Device.Error";
                    public const string Start = "FormStartup.Test.Device.Start";
                }
            }

            /// <summary>
            /// The flat members of FormStartup come after the Test class and have two segments, for
            /// example "FormStartup.huttonOffline".
            /// </summary>
            public const string huttonBalance = "FormStartup.huttonBalance";
            public const string huttonHelp = "FormStartup.huttonHelp";
            public const string huttonOffline = "FormStartup.huttonOffline";
            public const string huttonRetry = "FormStartup.huttonRetry";
        }
    }

    public partial class Txt
    {
        public partial class FormTCLevelAdd
        {
            /// <summary>
            /// FormTCLevelAdd has the same three members as FormLinearityEdit and FormReportAdd,
            /// keyed under "FormTCLevelAdd.".
            /// </summary>
            public const string huttonCancel = "FormTCLevelAdd.huttonCancel";
            public const string huttonHelp = "FormTCLevelAdd.huttonHelp";
            public const string huttonOk = "FormTCLevelAdd.huttonOk";
        }
    }
}
