/*
 * Drives a Pater Noster lift or a carousel cabinet to a drawer and box over a serial port, and
 * manages those locations in the stock database. All members are static and share no state; each
 * call stands alone. Drive checks its inputs, opens the port, writes one or two command frames and
 * closes it; carousel frames get a checksum from CarouselCRC. The export method joins Stock and
 * PartNumber rows into an index file. The remaining methods query Stock through ManageDataBase to
 * find a free slot, check a proposed location, or list clashing PT locations. Errors are shown to
 * the user in message boxes.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.IO;
using System.Threading;

using Tools;

namespace Tools
{
    public class PaterNoster
    {
        /// <summary>
        /// Number of drawers in the Pater Noster; the upper bound for PT drawers in Drive,
        /// getFirstEmptyPT and CheckNewPTStock.
        /// </summary>
        private const byte _MAX_DRAWERS = 42;
        /// <summary>
        /// Upper bound for a carousel drawer in Drive, and for a carousel box in CheckNewCAStock.
        /// </summary>
        private const byte _MAX_CAROUSEL = 90;
        /// <summary>
        /// Boxes per Pater Noster drawer; it also sizes the occupancy flags in getFirstEmptyPT.
        /// </summary>
        private const byte _MAX_BOXES = 12;
        /// <summary>
        /// Leading digit of the location code written for PT rows in the export file.
        /// </summary>
        private const string _IDX_PATERNOSTER = "2";
        /// <summary>
        /// Leading digit of the location code for every row whose cabinet is not exactly "PT".
        /// </summary>
        private const string _IDX_CAROUSEL = "1";

        /// <summary>
        /// Each value is a drawer count. It is cast to a number to bound the drawer check in
        /// CheckNewCAStock and the search loop in getFirstEmptyCA.
        /// </summary>
        public enum CarouselSize
        {
            S90 = 90,
            S66 = 66,
            S45 = 45,
        }


        /// <summary>
        /// Returns true only when the port opened and every frame was written; no reply is read, so
        /// true does not confirm that the cabinet moved. A cabinet of exactly "PT" is the Pater
        /// Noster and any other value is a carousel.
        /// </summary>
        public static bool Drive(string x_cabinet, string x_drawer, string x_box, string x_port)
        {
            bool itsOK = false;
            // These starting values are discarded: TryParse always assigns its out argument and
            // writes 0 on failure.
            UInt16 drawer = _MAX_DRAWERS;
            UInt16 box = _MAX_BOXES;

            // A drawer must parse and be at least 1, at most 42 for PT and at most 90 otherwise.
            // For example "50" with PT fails the 42 check, while "abc" parses to 0 and fails the
            // lower bound.
            if ( (  UInt16.TryParse(x_drawer, out drawer) == false || drawer < 1
                    || ( x_cabinet == "PT" && drawer > _MAX_DRAWERS ) || drawer > _MAX_CAROUSEL ) )
            {
                // Picks the message: a drawer above 42 on PT, above 90 on a carousel, or the
                // general one for unparsable or zero input, where drawer is 0.
                if( x_cabinet == "PT" && drawer > _MAX_DRAWERS )
                    MessageBox.Show(string.Format("The drawer '{0}' is not compatible with the Pater Noster format (byte range = [1..{1}])",
                        x_drawer, _MAX_DRAWERS), "Drive SM902", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else if( drawer > _MAX_CAROUSEL )
                    MessageBox.Show(string.Format("The drawer '{0}' is not compatible with the Carousel format (byte range = [1..{1}])",
                        x_drawer, _MAX_CAROUSEL), "Drive SM902", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(string.Format("The drawer '{0}' is not compatible with the Pater Noster/Carousel format (byte type and range >= 1",
                    x_drawer), "Drive SM902", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            // The box is checked only for PT, because the carousel frame carries no box; a bad box
            // for a carousel is ignored.
            if( (  UInt16.TryParse(x_box, out box) == false || box > _MAX_BOXES || box < 1 ) && x_cabinet == "PT" )
            {
                MessageBox.Show(string.Format("The box '{0}' is not compatible with the Pater Noster format (byte range = [1..{1}])",
                        x_box, _MAX_BOXES), "Drive SM902", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // The PT link runs at 2400 baud with two stop bits, the carousel at 115200 baud with
            // one. The port is created here and opened inside the try, so a failed open reaches
            // the catch.
            SerialPort com;
            if (x_cabinet == "PT")
                com = new SerialPort(x_port, 2400, Parity.None, 8, StopBits.Two);
            else
                com = new SerialPort(x_port, 115200, Parity.None, 8, StopBits.One);

            try
            {
                com.Open();

                if (x_cabinet == "PT")
                {
                    // The PT box frame is STX, 'L', the box text exactly as the caller passed it,
                    // then ETX. Input such as "07" is sent with its leading zero and not
                    // normalised.
                    string req = "\u0002L" + x_box + "\x03"; // STX -> Box 
                    com.Write(req);

                    // Leaves a 200 ms gap between the box frame and the drawer frame.
                    Thread.Sleep(200);

                    // The drawer frame also uses the raw caller text, not the parsed number.
                    req = "\u0002A" + x_drawer + "\x03"; // STX -> Drawer
                    com.Write(req);
                }
                else
                {
                    // Builds 'A' followed by the drawer as two upper-case hex digits, for example
                    // drawer 26 gives "A1A". Its checksum, also two hex digits, and an ETX follow;
                    // unlike PT there is no STX.
                    string req = "A" + drawer.ToString("X2"); // Selection drawer
                    req += CarouselCRC(req).ToString("X2") + "\x03";
                    com.Write(req);
                }

                // Reached only when Open and every Write returned without throwing.
                itsOK = true;
            }
            catch
            {
                // The bare catch handles any failure from Open or Write the same way, with one
                // message naming the port.
                MessageBox.Show(string.Format("The serial port '{0}' used to drive the Pater Noster / Carousel reports an error (already used or wrong port ?)",
                        x_port), "Drive SM902", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Closes the port on every path, including success, so the next call can open it
                // again.
                if (com.IsOpen)
                    com.Close();
            }

            return itsOK;
        }

        // --------------------------------------------------------
        // Private function : compute CACHEOTRONIQUE CRC
        // 
        private static int CarouselCRC(string x_str)
        {
            // Each character is XORed with the running value. For each set bit of that result, a
            // fixed constant is XORed into a new value. Frame characters are ASCII, so the result
            // stays within 0..255 and fits the two hex digits used in Drive. An empty string
            // returns 0.
            int crc = 0;

            for (int i = 0; i < x_str.Length; i++)
            {
                int mixed = x_str[i] ^ crc;
                // The next value is built only from the bits of mixed, so it starts again at zero;
                // the first test below can therefore assign instead of XOR.
                crc = 0;

                // Worked example for "A" (0x41): bits 0x01 and 0x40 are set, giving 0x5E ^ 0x46 =
                // 0x18.
                if ((mixed & 0x01) == 0x01) crc = 0x5E;
                if ((mixed & 0x02) == 0x02) crc ^= 0xBC;
                if ((mixed & 0x04) == 0x04) crc ^= 0x61;
                if ((mixed & 0x08) == 0x08) crc ^= 0xC2;
                if ((mixed & 0x10) == 0x10) crc ^= 0x9D;
                if ((mixed & 0x20) == 0x20) crc ^= 0x23;
                if ((mixed & 0x40) == 0x40) crc ^= 0x46;
                if ((mixed & 0x80) == 0x80) crc ^= 0x8C;
            }

            // For multi-character strings the value from each step is fed into the next
            // character's XOR.
            return crc;
        }

        // --------------------------------------------
        // Generate a PaterNoster import file into the
        // PT Index file format
        // --------------------------------------------
        public static string ExportPaterNosterIndex(ManageDataBase x_db, string x_pn, string x_path = null)
        {
            // Filter value for Stock.Cabinet/Shelf; by default only rows whose cabinet is "PT" are
            // exported.
            string l_exportCabinet = "PT";

            // For a part number starting with "YEXT", the user may enter a carousel stock ID. The
            // filter then becomes "PT|" followed by that ID and is passed unchanged to
            // CreateCondition.
            if (x_pn.StartsWith("YEXT"))
            {
                if (MessageBox.Show("This is an external PN, do you want to associate a carousel stock list ?",
                    "Export Pater Noster Index", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    string id = string.Concat(Tools.CustomMessage.InputMessage.Show("Enter the Carousel Stock ID in Cabinet/Shelf (e.g. CA_418_01) for the stock reference(s) to be added :",
                                                           "",
                                                           "Add Carousel Stock", false));
                    // An empty answer keeps the default "PT" filter.
                    if (id != "")
                        l_exportCabinet = "PT|" + id;
                }
            }

            // Create an export file with appropriate data
            if (string.IsNullOrEmpty(x_path))
                x_path = Directory.GetCurrentDirectory() + "\\Export";
            // Creates the target folder, by default Export under the current directory, when it is
            // missing.
            if (!Directory.Exists(x_path))
                Directory.CreateDirectory(x_path);

            // The file name is fixed, so each export replaces the previous one once the user
            // confirms.
            string l_filePath = x_path + "\\PaterNoster.sdx";
            if (File.Exists(l_filePath))
            {
                // Cancel returns null, so callers must treat null as "nothing written".
                if (MessageBox.Show("'PaterNoster.sdx' already exists, do you want to overwrite it ?",
                "Export Pater Noster Index", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                    return null;
            }

            // Joins Stock to PartNumber on Part Number and reads cabinet, drawer, box, part
            // number, case and value for the rows that match the cabinet filter.
            DataTable list = x_db.SendRequest(MySQLRequestCreator.SelectInMultitable(
            new Table[2] { new Table { TableName = "Stock", Columns = new[] { new Column { Field = "Cabinet/Shelf" }, new Column { Field = "Drawer" }, new Column { Field = "Box" } } }, // stock table selection
                            new Table { TableName = "PartNumber", Columns = new[] { new Column { Field = "Part Number" }, new Column { Field = "Case" }, new Column { Field = "Value" }} } }, // partnumber table selection
            new Association[1] { new Association { TableName1 = "Stock", // table name 1
                                                   TableName2 = "PartNumber", // table name 2
                                                   Field1 = "Part Number", // link field of table 1
                                                   Field2 = "Part Number" } }, // link condition of table 2
                                            MySQLRequestCreator.CreateCondition("Stock",
                                            "Cabinet/Shelf", l_exportCabinet)
        ), ManageDataBase.Access.Read);

            // ------------------------------
            // Generate Paternoster csv file
            // ------------------------------
            StringBuilder content = new StringBuilder();
            // Three header lines come first: a version line, a fixed second line and the number of
            // data rows that follow.
            content.Append("@ VERSION 8.2.0\r\n");
            content.Append("03.01.2018\r\n");
            content.Append(list.Rows.Count + "\r\n");

            foreach (DataRow ligne in list.Rows)
            {
                string title;
                // The location code is the leading digit, then the drawer and the box as two
                // digits each. For example PT drawer 5, box 3 gives "20503". The casts require
                // Drawer and Box to be strings; non-numeric text makes int.Parse throw and stops
                // the export.
                if (ligne["Cabinet/Shelf"].ToString() == "PT")
                    title = _IDX_PATERNOSTER + int.Parse((string)ligne["Drawer"]).ToString("00") + int.Parse((string)ligne["Box"]).ToString("00");
                else
                    title = _IDX_CAROUSEL + int.Parse((string)ligne["Drawer"]).ToString("00") + int.Parse((string)ligne["Box"]).ToString("00");
                

                // Writes part number, value and case in quotes, then the unquoted location code
                // and a set of fixed trailing fields.
                string row = string.Format("\"{0}\",\"{1}\",\"{2}\",{3},F,1,1,10,0,0,\"\"\r\n",
                                ligne["Part Number"],
                                ligne["Value"],
                                ligne["Case"],
                                title);
                content.Append(row);
            }

            // WriteAllText creates the file or replaces its whole content.
            File.WriteAllText(l_filePath, content.ToString());

            return l_filePath;
        }

        // ----------------------------------------------------
        // Return the first available drawer/box in PT/CA
        // or empty if PT/CA is full
        // - index 0 is drawer number
        // - index 1 is box number
        // ----------------------------------------------------
        public static string[] getFirstEmptyPT(ManageDataBase x_db)
        {
            // Index 0 holds the drawer and index 1 the box. When every drawer is full, drawer is
            // "" and box stays null.
            string[] l_drawerBox = new string[2];

            // Scans drawers 1 to 42 in order and runs one database query per drawer until a slot
            // is found.
            for (int l_drawer = 1; l_drawer <= _MAX_DRAWERS; l_drawer++)
            {
                DataTable stock = x_db.SendRequest(MySQLRequestCreator.SelectInTable("Stock",
                                                        new string[] { "Box" }, // Info 
                                                        MySQLRequestCreator.CreateCondition("Stock",
                                                            new string[] {
                                                                "Cabinet/Shelf=PT",
                                                                string.Format("Drawer={0}", l_drawer) // Where
                                                            })), ManageDataBase.Access.Read);
                // Recorded before the checks so that either return path below carries the drawer.
                l_drawerBox[0] = l_drawer.ToString();
                int count = stock.Rows.Count;

                // Found drawer empty
                if (count == 0)
                {
                    // A drawer with no stock rows returns box 1.
                    l_drawerBox[1] = "1";
                    return l_drawerBox;
                }

                // Select first empty box
                if (count < _MAX_BOXES)
                {
                    // One flag per box; index 0 stands for box 1.
                    bool[] l_boxes = new bool[_MAX_BOXES];

                    // Fill boxes already taken
                    foreach (DataRow row in stock.Rows)
                    {
                        Byte boxnb = 0;
                        // Box text that does not parse as a byte, or lies outside 1..12, marks
                        // nothing.
                        if (byte.TryParse((string)row["Box"], out boxnb))
                        {
                            if( boxnb > 0 && boxnb <= _MAX_BOXES )
                                l_boxes[boxnb - 1] = true; // box values go from 1 to 12                       
                        }
                    }

                    // Get the index of the first empty slot (boxnb column)
                    l_drawerBox[1] = (Array.FindIndex<bool>(l_boxes, (bool x_val) => { return x_val == false; }) + 1).ToString();

                   return l_drawerBox;
                }
            }

            // No drawer had room; the empty drawer string tells the caller that PT is full.
            l_drawerBox[0] = "";

            return l_drawerBox;
        }

        public static string CheckNewPTStock(ManageDataBase x_db, string x_drawer, string x_box, string x_stockID)
        {
            // Null means the location is valid and free; otherwise the text explains the problem.
            string l_error = null;

            // Format and availability check
            int drawer = 0;
            // The drawer must be an integer from 1 to 42.
            if ( !int.TryParse(x_drawer, out drawer) || drawer > _MAX_DRAWERS || drawer < 1 )
            {
                l_error = string.Format("PT Stock Location drawer '{0}' is not within range [1..{1}] .\nPlease select a correct drawer location...", x_drawer, _MAX_DRAWERS);
                return l_error;
            }

            // The same variable is reused to check the box, which must be from 1 to 12.
            drawer = 0;
            if (!int.TryParse(x_box, out drawer) || drawer > _MAX_BOXES || drawer < 1)
            {
                l_error = string.Format("PT Stock Location box '{0}' is not within range [1..{1}] .\nPlease select a correct box location...", x_box, _MAX_BOXES);
                return l_error;
            }

            string idStockPT;
            // A zero result from GetStockIDNb counts as free. Any other result produces an error
            // quoting the ID it returned, using the caller's drawer and box text as given.
            bool itsOK = ManageStock.GetStockIDNb(x_db, x_stockID, "PT", x_drawer, x_box, out idStockPT ) == 0;

            if( !itsOK )
                l_error = string.Format("Stock Location 'PT/{0}/{1}' for this PN located in PT also exists in PT for PN [{2}].\nPlease select another PT location...", x_drawer, x_box, idStockPT);

            return l_error;
        }

        public static string CheckNewCAStock(ManageDataBase x_db, string x_cabinet, string x_drawer, string x_box, string x_stockID, CarouselSize x_size = CarouselSize.S66)
        {
            // Same contract as CheckNewPTStock: null when valid, or an error text.
            string l_error = null;

            // Format and availability check
            int drawer = 0;
            // The drawer bound follows the carousel size, 66 by default, so drawer 70 fails for
            // S66 but passes for S90.
            if ( !int.TryParse(x_drawer, out drawer) || drawer > (ushort)x_size || drawer < 1 )
            {
                l_error = string.Format("CA Stock Location drawer '{0}' is not within range [1..{1}] .\nPlease select a correct drawer location...", x_drawer, (int)x_size);
                return l_error;
            }

            drawer = 0;
            // The box bound is the fixed 90, whatever the carousel size.
            if (!int.TryParse(x_box, out drawer) || drawer > _MAX_CAROUSEL || drawer < 1)
            {
                l_error = string.Format("CA Stock Location box '{0}' is not within range [1..{1}] .\nPlease select a correct box location...", x_box, _MAX_CAROUSEL);
                return l_error;
            }

            // Duplicate check
            string idStockCA;
            // Checks the location in the caller's cabinet, not in "PT".
            bool itsOK = ManageStock.GetStockIDNb(x_db, x_stockID, x_cabinet, x_drawer, x_box, out idStockCA) == 0;

            if( !itsOK )
                l_error = string.Format("Stock Location '{0}/{1}/{2}' for this PN located in CA also exists in CA for PN [{3}].\nPlease select another location...", x_cabinet, x_drawer, x_box, idStockCA);

            return l_error;
        }

        public static string[] getFirstEmptyCA(ManageDataBase x_db, string x_cabinet, CarouselSize x_size = CarouselSize.S66)
        {
            string[] l_drawerBox = new string[2];
            // Only completely empty drawers are returned, so the box is always 1.
            l_drawerBox[1] = "1";
            DataTable stock;

            // Scans drawers 1 up to the carousel size, one query per drawer.
            for (int l_drawer = 1; l_drawer <= (int)x_size; l_drawer++)
            {
                stock = x_db.SendRequest(MySQLRequestCreator.SelectInTable("Stock",
                                                        new string[] { "Box" }, // Info 
                                                        MySQLRequestCreator.CreateCondition("Stock",
                                                            new string[] {
                                                                string.Format("Cabinet/Shelf={0}", x_cabinet),
                                                                string.Format("Drawer={0}", l_drawer) // Where
                                                            })), ManageDataBase.Access.Read);

                // Found drawer empty
                if (stock.Rows.Count == 0)
                {
                    l_drawerBox[0] = l_drawer.ToString();

                    return l_drawerBox;
                }
            }

            // An empty drawer string means no empty drawer was found.
            l_drawerBox[0] = "";

            return l_drawerBox;
        }

        public static bool CheckPTStockDoublon(ManageDataBase x_db)
        {
            // Loads every PT stock row, then checks each location against the rest.
            DataTable stock = x_db.SendRequest(MySQLRequestCreator.SelectAllInTable("Stock", MySQLRequestCreator.CreateCondition("Stock", new string[] { "Cabinet/Shelf=PT" })), ManageDataBase.Access.Read);

            StringBuilder result = new StringBuilder();
            int count = 0;
            foreach (DataRow row in stock.Rows)
            {
                string idSTOCKPT;
                string drw = (string)row["Drawer"];
                string box = (string)row["Box"];
                // ID is read as an int and passed as text to the lookup, which must return a count
                // above zero for a clash.
                int idSTOCK = (int)row["ID"];

                // For each clash, adds one report line naming this row's part number and location
                // and the ID returned in idSTOCKPT.
                if (ManageStock.GetStockIDNb(x_db, idSTOCK.ToString(), "PT", drw, box, out idSTOCKPT) > 0 )
                {             
                        count++;
                        result.AppendLine( String.Format( "PN [{0}] at PT/{1}/{2} same than PN [{3}]", (string)row["Part Number"], drw , box, idSTOCKPT));
                }
            }
            // Shows either the list of clashes or a clean summary; both include the total number
            // of PT rows.
            if( count > 0 )
                MessageBox.Show( result.ToString(), String.Format("Error checking PT stock ({0} locations)", stock.Rows.Count));
            else
                MessageBox.Show(String.Format("No error found in PT stock locations ({0} locations found)", 
                    stock.Rows.Count), "checking PT stock");

            // True only when no clash was counted.
            return count == 0;
        }
    }
}
