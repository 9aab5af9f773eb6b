using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Tools
{
    /// <summary>
    /// Small helpers shared by the forms: cursor, files and processes, clipboard, list parameters.
    /// </summary>
    public static class Utils
    {
        public static void WaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        public static void DefaultCursor()
        {
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Opens a file or a folder with the desktop's opener, xdg-open (Mono 6.8 finds it for a
        /// shell-executed document but does not run it); a missing one is only reported.
        /// </summary>
        public static void OpenFile(string x_strPath)
        {
            if (File.Exists(x_strPath) || Directory.Exists(x_strPath))
                StartProcess(new ProcessStartInfo("xdg-open", "'" + x_strPath + "'") { UseShellExecute = false });
            else
                MessageBox.Show(string.Format("'{0}' not found", x_strPath), "Open file", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void OpenFileWithApp(string x_strFile, string x_strExe)
        {
            StartProcess(new ProcessStartInfo(x_strExe, "\"" + x_strFile + "\""));
        }

        /// <summary>
        /// Starts Capture on the project, in the temporary folder.
        /// </summary>
        public static void OpenCaptureProject(string x_strProjectPath, string x_strCaptureExe, string x_strTempPath)
        {
            StartProcess(new ProcessStartInfo(x_strCaptureExe, "\"" + x_strProjectPath + "\"") { WorkingDirectory = x_strTempPath, UseShellExecute = false });
        }

        private static Process StartProcess(ProcessStartInfo x_StartInfo)
        {
            try
            {
                return Process.Start(x_StartInfo);
            }
            catch (Win32Exception l_ex)
            {
                MessageBox.Show(string.Format("Can't start '{0}'\n{1}", x_StartInfo.FileName, l_ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// The integer in the text; 0 when there is none.
        /// </summary>
        public static int StringToInt(string x_strValue)
        {
            int l_iValue;
            return int.TryParse(x_strValue, out l_iValue) ? l_iValue : 0;
        }

        /// <summary>
        /// The first revision of the board numbered one above the highest JALVEVIK board in
        /// PCBAssembly, e.g. "JALVEVIK124_01_01A".
        /// </summary>
        public static string GuessNextPCB(ManageDataBase x_DataBase)
        {
            int l_iMax = 0;
            foreach (DataRow l_row in x_DataBase.SendRequest("SELECT `PCB` FROM `PCBAssembly` WHERE `PCB` LIKE @p0", ManageDataBase.Access.Read, "JALVEVIK%").Rows)
            {
                Match l_match = Regex.Match(l_row[0].ToString(), @"^JALVEVIK(\d+)");
                if (l_match.Success)
                    l_iMax = Math.Max(l_iMax, int.Parse(l_match.Groups[1].Value));
            }
            return string.Format("JALVEVIK{0:D3}_01_01A", l_iMax + 1);
        }

        public static void FindAndReplace(string x_strFile, string x_strFind, string x_strReplace)
        {
            File.WriteAllText(x_strFile, File.ReadAllText(x_strFile).Replace(x_strFind, x_strReplace));
        }

        /// <summary>
        /// Removes (protect) or gives back (unprotect) the write right on the folder, through the ssh
        /// client and a chmod on the server's copy of the path (x_strLinuxProjectPath stands for the
        /// drive root). True when the command succeeded.
        /// </summary>
        public static bool ProtectPath(string x_strPath, string x_strTempPath, string x_strWindowsUser, bool x_bProtect, string x_strSSHPath, string x_strLinuxProjectPath)
        {
            // The path's drive (V:\ or, in a path Mono gave back, V:/) stands for the server's root.
            string l_strLinuxPath = x_strLinuxProjectPath.TrimEnd('/') + "/" + Regex.Replace(x_strPath, @"^.*?[A-Za-z]:[\\/]", "").Replace('\\', '/').TrimEnd('/');
            ProcessStartInfo l_StartInfo = new ProcessStartInfo(x_strSSHPath, string.Format("\"chmod -R {0} '{1}'\"", x_bProtect ? "a-w" : "u+w", l_strLinuxPath)) { UseShellExecute = false };
            using (Process l_process = StartProcess(l_StartInfo))
            {
                if (l_process == null)
                    return false;
                l_process.WaitForExit();
                return l_process.ExitCode == 0;
            }
        }

        /// <summary>
        /// Deletes the backup, log and temporary files that Capture and Allegro leave in the A60,
        /// C60 and allegro folders of the board. False if one could not be deleted.
        /// </summary>
        public static bool CleanUpDirectory(string x_strDirectory)
        {
            try
            {
                foreach (string l_strDir in Directory.GetDirectories(x_strDirectory).Where(d => Regex.IsMatch(Path.GetFileName(d), "^(A60|C60|allegro)", RegexOptions.IgnoreCase)))
                {
                    foreach (string l_strFile in Directory.GetFiles(l_strDir, "*", SearchOption.AllDirectories).Where(f => Regex.IsMatch(f, @"\.(bak|dbk|log|jrl|tmp)$", RegexOptions.IgnoreCase)))
                        File.Delete(l_strFile);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool MoveDirectory(string x_strSource, string x_strDestination)
        {
            try
            {
                Directory.Move(x_strSource, x_strDestination);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Puts the text in the clipboard; nothing happens for an empty text or a busy clipboard.
        /// </summary>
        public static void SafeClipboard(this string x_strText)
        {
            if (string.IsNullOrEmpty(x_strText))
                return;
            try
            {
                Clipboard.SetText(x_strText);
            }
            catch (ExternalException)
            {
            }
        }

        /// <summary>
        /// List parameters that show every column of the table, in its order.
        /// </summary>
        public static ParamsSqlList CreateParamSqlList(DataTable x_DataTable)
        {
            return new ParamsSqlList
            {
                Tables = new Table[]
                {
                    new Table
                    {
                        TableName = x_DataTable.TableName,
                        Columns = x_DataTable.Columns.Cast<DataColumn>().Select(c => new Column { Field = c.ColumnName, Index = c.Ordinal, Width = 100 }).ToArray()
                    }
                }
            };
        }

        /// <summary>
        /// List parameters for every column of a database table (SELECT *).
        /// </summary>
        public static ParamsSqlList CreateParamSqlList(ManageDataBase x_DataBase, string x_strTable)
        {
            ParamsSqlList l_Params = CreateParamSqlList(EmptyTable(x_DataBase, x_strTable));
            l_Params.Tables[0].TableName = x_strTable;
            return l_Params;
        }

        /// <summary>
        /// One filter text box for each of the first x_iNbTextBox columns of the table.
        /// </summary>
        public static IEnumerable<ParamsTextBox> CreateParamFilter(ManageDataBase x_DataBase, string x_strTable, int x_iNbTextBox)
        {
            return EmptyTable(x_DataBase, x_strTable).Columns.Cast<DataColumn>().Take(x_iNbTextBox).Select(c => new ParamsTextBox
            {
                TableName = x_strTable,
                Field = c.ColumnName,
                Description = c.ColumnName,
                Type = ParamsTextBox.InputType.TextBox,
                Enabled = new bool[] { true }
            }).ToArray();
        }

        private static DataTable EmptyTable(ManageDataBase x_DataBase, string x_strTable)
        {
            return x_DataBase.SendRequest(MySQLRequestCreator.SelectAllInTable(x_strTable, "0"), ManageDataBase.Access.Read);
        }

        /// <summary>
        /// A copy of the parameters whose conditions (and havings) have each key replaced by its value.
        /// </summary>
        public static SqlListParameters ChangeSqlListParameters(SqlListParameters x_Params, Dictionary<string, string> x_dicValues)
        {
            SqlListParameters l_Params = DeepCopy(x_Params);
            if (l_Params.SqlList != null)
            {
                foreach (Condition l_cond in (l_Params.SqlList.Conditions ?? new Condition[0]).Concat(l_Params.SqlList.Havings ?? new Condition[0]))
                    l_cond.Restriction = Replace(l_cond.Restriction, x_dicValues);
            }
            return l_Params;
        }

        /// <summary>
        /// A copy of the export settings whose title cells and page header/footer have each key
        /// replaced by its value.
        /// </summary>
        public static ExportExcel ChangeExcelParam(ExportExcel x_Params, Dictionary<string, string> x_dicValues)
        {
            ExportExcel l_Params = DeepCopy(x_Params);
            if (l_Params.TitleText != null)
            {
                for (int i = 0; i < l_Params.TitleText.GetLength(0); i++)
                {
                    for (int j = 0; j < l_Params.TitleText.GetLength(1); j++)
                        l_Params.TitleText[i, j] = Replace(l_Params.TitleText[i, j], x_dicValues);
                }
            }
            l_Params.RightHeaderPDF = Replace(l_Params.RightHeaderPDF, x_dicValues);
            l_Params.LeftHeaderPDF = Replace(l_Params.LeftHeaderPDF, x_dicValues);
            l_Params.RightFooterPDF = Replace(l_Params.RightFooterPDF, x_dicValues);
            l_Params.LeftFooterPDF = Replace(l_Params.LeftFooterPDF, x_dicValues);
            return l_Params;
        }

        private static T DeepCopy<T>(T x_Object)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(x_Object));
        }

        private static string Replace(string x_strText, Dictionary<string, string> x_dicValues)
        {
            if (x_strText == null)
                return null;
            foreach (KeyValuePair<string, string> l_pair in x_dicValues)
                x_strText = x_strText.Replace(l_pair.Key, l_pair.Value ?? "");
            return x_strText;
        }

        /// <summary>
        /// Splits a part reference: [0,0] its leading letters, [1,0] the digits that follow them
        /// (e.g. "VIS32" gives "VIS" and "32").
        /// </summary>
        public static string[,] GetLetterNumberPart(string x_strReference)
        {
            Match l_match = Regex.Match(x_strReference, @"^([A-Za-z]*)(\d*)");
            return new string[,] { { l_match.Groups[1].Value }, { l_match.Groups[2].Value } };
        }
    }
}
