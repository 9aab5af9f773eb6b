using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Tools
{
    /// <summary>
    /// The program's settings, read from Parameters.Json: the lists, filters, record forms and
    /// exports of every window, and the paths of the external applications.
    /// </summary>
    public class Parameters
    {
        /// <summary>
        /// Folders and executables of the applications the program starts or writes for.
        /// </summary>
        public class ApplicationsPaths
        {
            public string DefaultSchematicLibPath;
            public string DefaultProjectPath;
            public string TempPath;
            public string SSHPath;
            public string LinuxProjectPath;
            public string CadenceInstallDir;
            public string Capture;
            public string Allegro;
            public string SM902Path;
        }

        public ApplicationsPaths Applications;

        // Main tabs
        public SqlListParameters SqlListPNDesign;
        public SqlListParameters SqlListPNQuality;
        public FilterParameters FilterPN;
        public SqlListParameters SqlListPCBA;
        public FilterParameters FilterPCBA;

        // Record forms (AddInDataBase)
        public FilterParameters InsertFilterPartNumber;
        public FilterParameters InsertFilterPCBA;
        public FilterParameters InsertFilterMFGOrder;
        public FilterParameters InsertBOMReference;
        public FilterParameters InsertFilterStock;
        public FilterParameters InsertFilterCase;

        // Part number windows
        public SqlListParameters SqlListMatesDetails;
        public SqlListParameters SqlListPNDetailsStock;
        public SqlListParameters SqlListPNDetailsMPN;
        public SqlListParameters SqlListMPNDetails;
        public SqlListParameters SqlListSearchPNinPCBA;
        public FilterParameters FilterSearchPNinPCBA;
        public SqlListParameters SqlListStockDetailsStock;
        public SqlListParameters SqlListStockDetailsInPrep;
        public SqlListParameters SqlListStockDetailsPotRet;
        public SqlListParameters SqlListStockDetailsOnOrder;
        public SqlListParameters SqlListStockPNCheckBox;
        public SqlListParameters SqlListPotReturnPNCheckBox;

        // BOM window (PCBADetails)
        public SqlListParameters SqlListPCBADetails;
        public FilterParameters FilterBOM;
        public SqlListParameters SqlListBOM;
        public CondensedList CondensedListBOM;

        // PCBA stock windows
        public SqlListParameters SqlListPCBAStockDetails;
        public SqlListParameters SqlListPCBAStockDetailsAll;
        public SqlListParameters SqlListPCBAStockDetailsDetails;
        public SqlListParameters SqlListPCBAStockDetailsSum;
        public SqlListParameters SqlListPCBAStockDetailsInPrep;
        public SqlListParameters SqlListPCBAStockDetailsPotRet;
        public ExportExcel ExportPCBAStockDetails;
        public ExportExcel ExportPCBAStockSum;
        public ExportExcel ExportPCBAStockInPrep;
        public ExportExcel ExportPCBAStockPotRet;
        public ExportExcel ExportPCBAStockAll;

        // BOM and delivery notes
        public ImportBomParameters ImportBOM;
        public ExportExcel ExportBOM;
        public ExportExcel ExportBOMAssembly;
        public ExportExcel ExportDeliveryNote;

        // Manufacturing orders: the orders and DNs of a PCBA, the delivery lists of the qty
        // filter, and their exports (the DN one, PT stock prepared, is ExportDeliveryNote)
        public SqlListParameters SqlListMfrOrder;
        public SqlListParameters SqlListDeliveryStockOnly;
        public SqlListParameters SqlListDeliverySentOnly;
        public SqlListParameters SqlListDeliveryInPrep;
        public SqlListParameters SqlListDeliverySuppliedByMfr;
        public SqlListParameters SqlListDeliverySynthesis;
        public SqlListParameters SqlListDeliveryAll;
        public SqlListParameters SqlListDeliveryReturned;
        public ExportExcel ExportDeliveryStockOnly;
        public ExportExcel ExportDeliverySentOnly;
        public ExportExcel ExportDeliveryInPrep;
        public ExportExcel ExportDeliverySuppliedByMfr;
        public ExportExcel ExportDeliverySynthesis;
        public ExportExcel ExportDeliveryAll;
        public ExportExcel ExportDeliveryReturned;
        public ExportExcel ExportDeliveryRemaining;
        public ExportExcel ExportDeliveryToReturn;

        /// <summary>
        /// Reads the settings from a Parameters.Json file.
        /// </summary>
        public static Parameters Load(string x_strPath)
        {
            return JsonConvert.DeserializeObject<Parameters>(File.ReadAllText(x_strPath));
        }
    }

    /// <summary>
    /// The settings of the .ini file: where the database is and the SM902 hardware.
    /// </summary>
    public class IniParameters
    {
        public class DataBaseSection
        {
            public string Server;
            public uint Port;
            public string Name;
        }

        public class HardwareSection
        {
            public bool SM902driveEnable;
            public string SM902PTdrivePort;
            public string SM902CAdrivePort;
        }

        public DataBaseSection DataBase = new DataBaseSection();
        public HardwareSection Hardware = new HardwareSection();

        /// <summary>
        /// Reads the "Key=Value" lines of the [DataBase] and [Hardware] sections.
        /// </summary>
        public IniParameters(string x_strPath)
        {
            Dictionary<string, string> l_values = new Dictionary<string, string>();
            string l_strSection = "";
            foreach (string l_strLine in File.ReadAllLines(x_strPath).Select(x_l => x_l.Trim()))
            {
                if (l_strLine.StartsWith("["))
                    l_strSection = l_strLine.Trim('[', ']');
                else if (l_strLine.Contains("="))
                    l_values[l_strSection + "." + l_strLine.Split('=')[0].Trim()] = l_strLine.Substring(l_strLine.IndexOf('=') + 1).Trim();
            }
            DataBase.Server = l_values["DataBase.Server"];
            DataBase.Port = uint.Parse(l_values["DataBase.Port"]);
            DataBase.Name = l_values["DataBase.Name"];
            Hardware.SM902driveEnable = bool.Parse(l_values["Hardware.SM902driveEnable"]);
            Hardware.SM902PTdrivePort = l_values["Hardware.SM902PTdrivePort"];
            Hardware.SM902CAdrivePort = l_values["Hardware.SM902CAdrivePort"];
        }
    }
}
