/*
 * Drives the PCBA tab: it builds the tab's buttons and list actions, and runs the add, copy,
 * modify, view, delete, archive and protect operations on rows of the PCBAssembly table. Add,
 * copy, modify and view all go through AddPCBA, which opens an AddInDataBase form, stores it in
 * m_Main.FormAdd and hooks its validation and close callbacks. The button handlers inside that
 * form write back into m_Main.FormAdd, so they work on whichever form AddPCBA opened last. Once a
 * new row is inserted, CreatePCB builds the board folder tree and the schematic project files on
 * disk. Archive and protect move or lock that folder and then rewrite the stored paths in the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase.Properties;
using Tools;
using Tools.CustomMessage;
using Access = Tools.ManageDataBase.Access;

namespace EPDB_GalbelorPartDataBase
{
	/// <summary>
	/// Holds no state of its own apart from the main form. Every database call, parameter and open
	/// dialog is reached through m_Main, and every operation takes the PCB key as a string, usually
	/// the value selected in m_Main.MTabPCBA.
	/// </summary>
	public class MainActionTabPCBA
	{
		/// <summary>
		/// Shared owner of the database link (DVPELEC), the request helper, the parameters and the
		/// current FormAdd. The FormAdd reference is replaced each time AddPCBA runs.
		/// </summary>
		private MainForm m_Main;

		public MainActionTabPCBA(MainForm x_Main)
		{
			m_Main = x_Main;
		}

		/// <summary>
		/// Opens the add form for a new PCBA and pre-fills it. x_sourcePCBToCopy is only kept for
		/// the close callback, where CreatePCB uses it to copy the schematic project.
		/// x_addComponents lets ModifyPCBA add extra fields. CopyPCBA, ModifyPCBA and ViewPCBA all
		/// call this first and then adjust m_Main.FormAdd, so the form must exist before they touch
		/// it.
		/// </summary>
		private void AddPCBA(string x_sourcePCBToCopy = null, Action<AddInDataBase> x_addComponents = null)
		{
			// If GetParams returns false, no form is opened and m_Main.FormAdd keeps its previous
			// value.
			if (m_Main.GetParams()) //reload params in case they have been changed/not loaded/updated
			{
				// The guessed next PCB number gives the default PCB, Revision and Path values
				// through PCBStruct and formatPath.
				string l_strNextPCB = Utils.GuessNextPCB(m_Main.DVPELEC);
				PCBRevision.PCBStruct l_PCBStruct = new PCBRevision.PCBStruct(l_strNextPCB);

				// Builder handed to AddInDataBase. The default fields and values are set first,
				// and the caller's x_addComponents runs last, so a caller can add fields after
				// them or override them.
				Action<AddInDataBase> l_addComponents = (x_a) =>
				{
					x_a.AddCalendar("Date Creation");
					x_a.AddPath("Path", true, m_Main.Params.Applications.DefaultProjectPath);
					// The revision dialog starts from the PCB value in the form at click time, not
					// from the number guessed when the form opened.
					x_a.AddButton("PCBAssembly", "PCB", "Set revisions ...", () =>
					{
						SetRevision(x_a.GetValue("PCBAssembly", "PCB"));
					});
					x_a.SetValue("PCBAssembly", "PCB", l_strNextPCB);
					x_a.SetValue("PCBAssembly", "Revision", l_PCBStruct.PCBARev);
					x_a.SetValue("PCBAssembly", "Date Creation", Global.CurrentSQLDate);
					x_a.SetValue("PCBAssembly", "Designer", Global.UserAccess.Username);
					x_a.SetValue("PCBAssembly", "Path", formatPath(l_PCBStruct));
					// A project is only selected when AddProject returns a non-empty name.
					// RefreshList reloads the project choices first so that the new name can be
					// set as the value.
					x_a.AddButton("Projects", "Project", "Add project...", () =>
					{
						string l_strProject = AddProject();
						if (l_strProject != null && l_strProject != "")
						{
							x_a.RefreshList("Projects", "Project");
							x_a.SetValue("Projects", "Project", l_strProject);
							x_a.DataChanged = true;
						}
					});

					x_addComponents?.Invoke(x_a);
				};

				// A new form replaces any previous one. Later calls in this class that use
				// m_Main.FormAdd act on this instance.
				m_Main.FormAdd = new AddInDataBase(m_Main.DVPELEC, m_Main.Params.InsertFilterPCBA, l_addComponents);
				// Runs before the data is sent. CopyPCBA replaces this check afterwards with
				// CopyPCBACondition.
				m_Main.FormAdd.OnAdditionalCondition = CheckPCBAValue;
				// The close hook does work only when the form's data was sent to the database.
				// When the user cancels, nothing on disk changes and nothing is refreshed.
				m_Main.FormAdd.OnAfterClosing += () =>
				{
					if (m_Main.FormAdd.HasBeenSentToDB)
					{
						// Only an insert creates folders and files. Modify and view sessions,
						// which switch mode through ChangeMode or SetViewMode, skip CreatePCB and
						// only refresh.
						if (m_Main.FormAdd.CurrentDBAccessMode == AddInDataBase.DBAccessMode.Insert)
						{
							// The PCB value is read after the user edited it, so the folders
							// follow the saved name, not the guessed one.
							CreatePCB(m_Main.FormAdd.GetValue("PCBAssembly", "PCB"), x_sourcePCBToCopy);
						}

						ActionOnRefreshPCBA();
					}
				};
			}
		}

		/// <summary>
		/// Returns true only when the user confirmed and the BOM and the row were deleted. Archived
		/// or protected boards are refused. An unknown PCB shows an error and returns false.
		/// </summary>
		private bool DeletePCBA(string x_strPCB)
		{
			bool l_bRet = false;
			// The state query runs before the existence check. Its result is only used when the
			// PCB exists.
			DataTable l_PCBState = m_Main.DVPELEC.SendRequest(MySQLRequestCreator.SelectInTable("PCBAssembly", new string[] { "Archived", "Protected" },
				MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", x_strPCB)), Access.SELECT);

			if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB))
			{
				if (l_PCBState.Rows.Count > 0)
				{
					// The flag is compared as upper-case text against "TRUE", so any stored value
					// that does not print as true in some casing counts as not archived.
					if (l_PCBState.Rows[0]["Archived"].ToString().ToUpper() == true.ToString().ToUpper())
					{
						MessageBox.Show(string.Format("The PCBA {0} is archived: can not delete PCBA", x_strPCB),
							"Delete PCBA", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else if (l_PCBState.Rows[0]["Protected"].ToString().ToUpper() == true.ToString().ToUpper())
					{
						MessageBox.Show(string.Format("The PCBA {0} is protected: can not delete PCBA", x_strPCB),
							"Delete PCBA", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
					{
						DialogResult l_res = MessageBox.Show(string.Format(
							"Do you want to delete the PCB {0}.\nIt will also delete its attached BOM.", x_strPCB),
							"Delete PCB", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

						if (l_res == DialogResult.Yes)
							l_bRet = true;
					}
				}
				else
				{
					MessageBox.Show("PCBA not found\nPlease select a PCBA",
						"Delete PCB", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				// The attached BOM is deleted before the PCBAssembly row. The refresh then updates
				// the list and any open detail windows.
				if (l_bRet)
				{
					m_Main.m_ActPCBADetails.DeleteBom(x_strPCB, false);
					m_Main.DVPELEC.SendRequest(MySQLRequestCreator.DeleteTableRowFromFieldValue("PCBAssembly", "PCB=" + x_strPCB), Access.UPDATE);
					ActionOnRefreshPCBA();
				}
			}
			else
			{
				MessageBox.Show(string.Format("PCBA '{0}' not found\nPlease select a PCBA in the list", x_strPCB),
					"Delete PCBA", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			return l_bRet;
		}

		/// <summary>
		/// Edits an existing PCBA. It reuses AddPCBA with extra document fields, then switches the
		/// form to modify mode for x_strPCB. Because the form is not in insert mode when it closes,
		/// no folders are created.
		/// </summary>
		private void ModifyPCBA(string x_strPCB)
		{
			if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB))
			{
				Action<AddInDataBase> l_addComponents = (x_a) =>
				{
					x_a.AddTextBoxWithParam("Archived");
					x_a.AddTextBoxWithParam("Protected");
					x_a.AddTextBoxWithParam("Schematic PDF", true);
					x_a.AddTextBoxWithParam("Layout PDF", true);
					x_a.AddTextBoxWithParam("PCB tech file$Tech. file :                    ", true);
					x_a.InitInsertFields();
					// The stored Path is the start folder for the file pickers. When it is empty,
					// the default project path from the parameters is used instead.
					string l_strPdfPath = m_Main.RequestSimplifier.PathPCBA(x_strPCB);

					if (string.IsNullOrEmpty(l_strPdfPath))
						l_strPdfPath = m_Main.Params.Applications.DefaultProjectPath;

					x_a.AddPath("Schematic PDF", false, l_strPdfPath);
					x_a.AddPath("Layout PDF", false, l_strPdfPath);
					x_a.AddPath("PCB tech file", false, l_strPdfPath);
					x_a.AddPath("Path", true, l_strPdfPath);
					// Each "Get PDF" button searches the board folders with the PCB currently in
					// the form and writes the chosen file into the matching field.
					x_a.AddButton("PCBAssembly", "Schematic PDF", "Get PDF ...", () =>
					{
						GuessSchematicPDF(x_a.GetValue("PCBAssembly", "PCB"));
					});
					x_a.AddButton("PCBAssembly", "Layout PDF", "Get PDF ...", () =>
					{
						GuessLayoutPDF(x_a.GetValue("PCBAssembly", "PCB"));
					});
					x_a.AddButton("PCBAssembly", "PCB tech file", "Get PDF ...", () =>
					{
						GuessTechFilePDF(x_a.GetValue("PCBAssembly", "PCB"));
					});
				};

				// AddPCBA must run first so that m_Main.FormAdd exists. If GetParams failed there,
				// the next two lines act on the previous form.
				AddPCBA(null, l_addComponents);
				// LockModify is set after ChangeMode has loaded the row for x_strPCB.
				m_Main.FormAdd.ChangeMode(x_strPCB);
				m_Main.FormAdd.LockModify = true;
			}
			else
			{
				MessageBox.Show(string.Format("PCBA '{0}' not found\nPlease select a PCBA in the list", x_strPCB),
					"Modify PCBA", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Opens the same form as ModifyPCBA, then SetViewMode puts it in view mode for the PCB.
		/// This is the only public entry point among the open operations.
		/// </summary>
		public void ViewPCBA(string x_strPCB)
		{
			if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB))
			{
				ModifyPCBA(x_strPCB);
				m_Main.FormAdd.SetViewMode(x_strPCB);
			}
			else
			{
				MessageBox.Show(string.Format("PCBA '{0}' not found\nPlease select a PCBA in the list", x_strPCB),
					"Delete PCBA", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Starts an insert pre-filled from an existing PCBA. The source key is passed on to
		/// AddPCBA so that CreatePCB can copy its schematic project once the new row is saved.
		/// </summary>
		private void CopyPCBA(string x_strPCB)
		{
			if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB))
			{
				AddPCBA(x_strPCB);
				// Cleared before FillWithPK loads the source row's values into the form.
				m_Main.FormAdd.AutoFillOnChangeMode = false;
				m_Main.FormAdd.FillWithPK(x_strPCB);

				// The copied PCB key is replaced by a freshly guessed number. Path and Date
				// Creation are then rebuilt for it, so the new row does not keep the source's
				// folder or date.
				string l_strNewPCB = Utils.GuessNextPCB(m_Main.DVPELEC);
				m_Main.FormAdd.SetValue("PCBAssembly", "PCB", l_strNewPCB);

				PCBRevision.PCBStruct l_PCBStruct = new PCBRevision.PCBStruct(l_strNewPCB);

				m_Main.FormAdd.SetValue("PCBAssembly", "Path", formatPath(l_PCBStruct));
				m_Main.FormAdd.SetValue("PCBAssembly", "Date Creation", Global.CurrentSQLDate);

				// Replaces the CheckPCBAValue callback that AddPCBA installed. The new callback
				// still runs CheckPCBAValue first.
				m_Main.FormAdd.OnAdditionalCondition = CopyPCBACondition;
			}
			else
			{
				MessageBox.Show(string.Format("PCBA '{0}' not found\nPlease select a PCBA in the list", x_strPCB),
					"Delete PCBA", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Validation used while copying. The PCB value must first pass CheckPCBAValue. If the key
		/// already exists in the table, the user must confirm replacing it with OK. Any other
		/// answer, or a failed check, returns false.
		/// </summary>
		private bool CopyPCBACondition()
		{
			bool l_bToCopy = false;
			string l_strPCBAToCopy = "";

			if (CheckPCBAValue())
			{
				l_strPCBAToCopy = m_Main.FormAdd.GetValue("PCBAssembly", "PCB");

				if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", l_strPCBAToCopy))
				{
					switch (MessageBox.Show(string.Format(
						"WARNING: The PCBA {0} already exist, are you sure you want to replace it with this new data ?",
						l_strPCBAToCopy), "Copy PCB", MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
					{
						case DialogResult.OK:
							l_bToCopy = true;
							break;

						default:
							break;
					}
				}
				else
				{
					l_bToCopy = true;
				}
			}

			return l_bToCopy;
		}

		/// <summary>
		/// Creates the disk layout for a newly inserted PCB. A first revision gets
		/// "&lt;board&gt;\A60" and "&lt;board&gt;\allegro" with template files. A later revision
		/// gets "&lt;board&gt;\C60_&lt;rev&gt;" with the schematic project in it. Every step asks
		/// first, and a name that is not standard only shows a warning. It always ends with a list
		/// refresh.
		/// </summary>
		private void CreatePCB(string x_newPCB, string x_sourcePCBToCopy)
		{
			PCBRevision.PCBStruct l_newPCB = new PCBRevision.PCBStruct(x_newPCB);
			// A name that PCBStruct cannot parse returns silently. The warning below is only for
			// names that parse but differ from PCBAFullName.
			if (!l_newPCB.IsValid) return;

			// Only a name equal to its canonical full form gets a path. For example, number N with
			// major revision M gives the board folder V:\EnCours\<prefix>N_M\ with A60 below it.
			// Any other name leaves the path empty.
			string l_strPath = (x_newPCB == l_newPCB.PCBAFullName) ?
				string.Format(@"V:\EnCours\{0}\A60\", string.Format(@"JALVEVIK{0}_{1}", l_newPCB.PCBNumber, l_newPCB.PCBMajRev)) : "";
			string l_strParentPath = "";
			bool l_bStopProcess = false;

			if (l_strPath != "")
			{
				// The trailing backslash is trimmed so GetParent returns the board folder itself.
				// For example, "...\<board>\A60\" becomes "...\<board>".
				l_strParentPath = Directory.GetParent(l_strPath.TrimEnd('\\')).FullName;

				// A later revision needs the board folder from the first revision. If it is
				// missing, nothing is created and only the refresh runs.
				if (!l_newPCB.IsFirstRev)
				{
					if (!Directory.Exists(l_strParentPath))
					{
						MessageBox.Show(string.Format("The folder '{0}' doesn't exists : can not create folder C60 neither copy Capture project.\nPlease do it manually", l_strParentPath),
							"Add PCB", MessageBoxButtons.OK, MessageBoxIcon.Error);
						l_bStopProcess = true;
					}
					else
					{
						// For a later revision the target becomes the revision folder, for example
						// "<board>\C60_02" for revision 02.
						l_strParentPath = l_strParentPath.TrimEnd('\\') + string.Format("\\C60_{0}", l_newPCB.PCBARev);
					}
				}

				if (!l_bStopProcess)
				{
					// An existing target folder is never reused, so files already in it are not
					// overwritten.
					if (Directory.Exists(l_strParentPath))
					{
						MessageBox.Show(string.Format("Folder : '{0}' already exists, sub-folders can not be created", l_strParentPath),
							"Add PCB", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
					{
						DialogResult dialogRes = MessageBox.Show(string.Format(
							"Do you want to create the folder '{0}' with its sub-folder", l_strParentPath), "Add PCB",
							MessageBoxButtons.YesNo, MessageBoxIcon.Question);

						if (dialogRes == DialogResult.Yes)
						{
							Directory.CreateDirectory(l_strParentPath);

							// Only a first revision gets the A60 and allegro subfolders. A later
							// revision's project files go straight into its C60 folder.
							if (l_newPCB.IsFirstRev)
							{
								Directory.CreateDirectory(l_strParentPath + @"\A60");
								Directory.CreateDirectory(l_strParentPath + @"\allegro");
							}
							// The question names the source PCB when copying and the template when
							// creating from scratch. Answering No leaves empty folders.
							string l_strMessage = x_sourcePCBToCopy == null ? "Do you want to create the Capture source project ?" :
								string.Format("Do you want to copy the Capture source project from {0} (you will have to update the Title Block Manually)?", x_sourcePCBToCopy);

							DialogResult dialogRes2 = MessageBox.Show(l_strMessage, "Add PCBA",
								MessageBoxButtons.YesNo, MessageBoxIcon.Question);

							if (dialogRes2 == DialogResult.Yes)
							{
								if (l_newPCB.IsFirstRev)
								{
									try
									{
										// Without a source, the blank template .DSN/.opj pair is
										// copied and renamed to "<PCBAFullName>_A60".
										if (x_sourcePCBToCopy == null)
										{
											//Create Capture project
											File.Copy(@"L:\PCB_lib\pcbenv\capture\new_jalvevik_pcb_01a_A60.DSN",
												string.Format(@"{0}\A60\{1}_A60.dsn", l_strParentPath, l_newPCB.PCBAFullName));
											File.Copy(@"L:\PCB_lib\pcbenv\capture\new_jalvevik_pcb_01a_A60.opj",
												string.Format(@"{0}\A60\{1}_A60.opj", l_strParentPath, l_newPCB.PCBAFullName));
											// The longer token "new_jalvevik_pcb_01A" is replaced
											// first, because replacing "new_jalvevik_pcb" first
											// would break it. The order matters.
											Utils.FindAndReplace(string.Format(@"{0}\A60\{1}_A60.opj", l_strParentPath, l_newPCB.PCBAFullName), "new_jalvevik_pcb_01A", l_newPCB.PCBAFullName);
											Utils.FindAndReplace(string.Format(@"{0}\A60\{1}_A60.opj", l_strParentPath, l_newPCB.PCBAFullName), "new_jalvevik_pcb", l_newPCB.PCBFullName);
										}
										else
										{
											// With a source, the project is copied from the folder
											// stored in the source row's Path column.
											PCBRevision.PCBStruct l_sourcePCB = new PCBRevision.PCBStruct(x_sourcePCBToCopy);
											DataTable l_sourcePath = m_Main.DVPELEC.SendRequest(MySQLRequestCreator.SelectInTable("PCBAssembly", new string[] { "Path" },
												MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", x_sourcePCBToCopy)), Access.SELECT);
											if (l_sourcePath.Rows.Count > 0)
											{
												// The stored path is used as a prefix with no
												// separator added, so it needs its trailing
												// backslash for the file names to resolve.
												string l_strsourcePath = l_sourcePath.Rows[0]["Path"].ToString(); //path of source PCB
												string l_strDstCapFile = string.Format(@"{0}\A60\{1}_A60.dsn", l_strParentPath, l_newPCB.PCBAFullName); //PCB to create
												// The A60 file of the source is preferred. When its
												// .dsn is missing, the source's C60 project is used,
												// and the copy is still named _A60 here.
												string l_strSrcCapFile = string.Format(@"{0}{1}_A60", l_strsourcePath, l_sourcePCB.PCBAFullName); //PCB to copy

												//A60 to A60
												if (!File.Exists(l_strSrcCapFile + ".dsn"))
													l_strSrcCapFile = string.Format(@"{0}{1}_C60", l_strsourcePath, l_sourcePCB.PCBAFullName); //C60 to A60

												File.Copy(l_strSrcCapFile + ".dsn", l_strDstCapFile);
												// The attributes of the new file are reset to Normal
												// so it is left writable for the editing that
												// follows.
												File.SetAttributes(l_strDstCapFile, FileAttributes.Normal);

												l_strDstCapFile = string.Format(@"{0}\A60\{1}_A60.opj", l_strParentPath, l_newPCB.PCBAFullName); //PCB to create
												File.Copy(l_strSrcCapFile + ".opj", l_strDstCapFile);
												File.SetAttributes(l_strDstCapFile, FileAttributes.Normal);

												// These replacements retarget the project file. The
												// source's _A60 and _C60 names both become the new
												// _A60 name, the board name becomes the new one, and
												// "Archives" becomes "EnCours" so that a copy from
												// an archived board points into the working tree.
												Utils.FindAndReplace(string.Format(@"{0}\A60\{1}_A60.opj", l_strParentPath, l_newPCB.PCBAFullName), l_sourcePCB.PCBAFullName + "_A60", l_newPCB.PCBAFullName + "_A60");
												Utils.FindAndReplace(string.Format(@"{0}\A60\{1}_A60.opj", l_strParentPath, l_newPCB.PCBAFullName), l_sourcePCB.PCBAFullName + "_C60", l_newPCB.PCBAFullName + "_A60");
												Utils.FindAndReplace(string.Format(@"{0}\A60\{1}_A60.opj", l_strParentPath, l_newPCB.PCBAFullName), l_sourcePCB.PCBFullName, l_newPCB.PCBFullName);
												Utils.FindAndReplace(string.Format(@"{0}\A60\{1}_A60.opj", l_strParentPath, l_newPCB.PCBAFullName), "Archives", "EnCours");
											}
											else
												MessageBox.Show(string.Format("Source path for '{0}' does not not exist in database, impossible to copy the Capture files", x_sourcePCBToCopy),
													"Add PCB", MessageBoxButtons.OK, MessageBoxIcon.Error);
										}
										//Create allegro file and params
										File.Copy(@"L:\PCB_lib\templates\artwork\params\art_param.txt", string.Format(@"{0}\allegro\art_param.txt", l_strParentPath));
										// The allegro parameter templates are copied only for a
										// first revision, because a later revision shares the
										// board's allegro folder.
										File.Copy(@"L:\PCB_lib\templates\artwork\params\ncroutebits.txt", string.Format(@"{0}\allegro\ncroutebits.txt", l_strParentPath));
										File.Copy(@"L:\PCB_lib\templates\artwork\params\nc_param.txt", string.Format(@"{0}\allegro\nc_param.txt", l_strParentPath));
										Directory.CreateDirectory(l_strParentPath + @"\allegro\Symbols");
									}
									catch (FileNotFoundException l_e)
									{
										// Only a missing file is caught and reported. Folders and
										// files created before it stay in place.
										MessageBox.Show(string.Format("File '{0}' not found.\n{1}'", l_e.FileName, l_e.Message),
											"File not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
								}
								else //il s'agit d'une C
								{
									// A later revision follows the same steps, but the project is
									// named "<PCBAFullName>_C60" and placed directly in the
									// C60_<rev> folder.
									try
									{
										if (x_sourcePCBToCopy == null)
										{
											//Create Capture project
											File.Copy(@"L:\PCB_lib\pcbenv\capture\new_jalvevik_pcb_01a_A60.DSN",
												string.Format(@"{0}\{1}_C60.dsn", l_strParentPath, l_newPCB.PCBAFullName));
											File.Copy(@"L:\PCB_lib\pcbenv\capture\new_jalvevik_pcb_01a_A60.opj",
												string.Format(@"{0}\{1}_C60.opj", l_strParentPath, l_newPCB.PCBAFullName));
											// The template's full "_A60" name is replaced by the
											// "_C60" name before the shorter board token, for the
											// same ordering reason as in the A60 branch.
											Utils.FindAndReplace(string.Format(@"{0}\{1}_C60.opj", l_strParentPath, l_newPCB.PCBAFullName), "new_jalvevik_pcb_01A_A60", l_newPCB.PCBAFullName + "_C60");
											Utils.FindAndReplace(string.Format(@"{0}\{1}_C60.opj", l_strParentPath, l_newPCB.PCBAFullName), "new_jalvevik_pcb", l_newPCB.PCBFullName);
										}
										else
										{
											PCBRevision.PCBStruct l_sourcePCB = new PCBRevision.PCBStruct(x_sourcePCBToCopy);
											DataTable l_sourcePath = m_Main.DVPELEC.SendRequest(MySQLRequestCreator.SelectInTable("PCBAssembly", new string[] { "Path" },
												MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", x_sourcePCBToCopy)), Access.SELECT);

											if (l_sourcePath.Rows.Count > 0)
											{
												string l_strsourcePath = l_sourcePath.Rows[0]["Path"].ToString(); //path of source PCB
												string l_strDstCapFile = string.Format(@"{0}\{1}_C60.dsn", l_strParentPath, l_newPCB.PCBAFullName); //PCB to create
												// The source file is chosen the same way as above,
												// preferring its A60 project over its C60 project.
												string l_strSrcCapFile = string.Format(@"{0}{1}_A60", l_strsourcePath, l_sourcePCB.PCBAFullName); //PCB to copy

												//A60 to C60
												if (!File.Exists(l_strSrcCapFile + ".dsn"))
													l_strSrcCapFile = string.Format(@"{0}{1}_C60", l_strsourcePath, l_sourcePCB.PCBAFullName); //C60 to C60

												File.Copy(l_strSrcCapFile + ".dsn", l_strDstCapFile);
												File.SetAttributes(l_strDstCapFile, FileAttributes.Normal);

												l_strDstCapFile = string.Format(@"{0}\{1}_C60.opj", l_strParentPath, l_newPCB.PCBAFullName); //PCB to create
												File.Copy(l_strSrcCapFile + ".opj", l_strDstCapFile);
												File.SetAttributes(l_strDstCapFile, FileAttributes.Normal);

												// Both possible source names become the new C60
												// name, so the result does not depend on which
												// source file was copied.
												Utils.FindAndReplace(string.Format(@"{0}\{1}_C60.opj", l_strParentPath, l_newPCB.PCBAFullName), l_sourcePCB.PCBAFullName + "_A60", l_newPCB.PCBAFullName + "_C60");
												Utils.FindAndReplace(string.Format(@"{0}\{1}_C60.opj", l_strParentPath, l_newPCB.PCBAFullName), l_sourcePCB.PCBAFullName + "_C60", l_newPCB.PCBAFullName + "_C60");
												Utils.FindAndReplace(string.Format(@"{0}\{1}_C60.opj", l_strParentPath, l_newPCB.PCBAFullName), l_sourcePCB.PCBFullName, l_newPCB.PCBFullName);
												Utils.FindAndReplace(string.Format(@"{0}\{1}_C60.opj", l_strParentPath, l_newPCB.PCBAFullName), "Archives", "EnCours");
											}
											else
												MessageBox.Show(string.Format("Source path for '{0}' does not not exist in database, impossible to copy the Capture files", x_sourcePCBToCopy),
													"Add PCB", MessageBoxButtons.OK, MessageBoxIcon.Error);
										}
									}
									catch (FileNotFoundException l_e)
									{
										MessageBox.Show(string.Format("File '{0}' not found.\n{1}'", l_e.FileName, l_e.Message),
											"File not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
								}
							}
						}
					}
				}
			}
			else
				MessageBox.Show("Directory and files copy is not created due to non standard PCB name, you'll have to do it manually",
					"Add PCB", MessageBoxButtons.OK, MessageBoxIcon.Warning);

			// Called through the main form's instance of this class. The close hook in AddPCBA
			// then refreshes again after this method returns.
			m_Main.m_ActTabPCBA.ActionOnRefreshPCBA();
		}

		/// <summary>
		/// Refreshes everything that shows PCBA data: the tab list, every open PCBADetails window
		/// and every open PCBAStockDetails window. It first lists boards that are archived but
		/// unprotected. Users without Update access get no refresh and no notice.
		/// </summary>
		public void ActionOnRefreshPCBA()
		{
			if (Global.UserAccess.Update)
			{
				// The notice is shown when a board or more is archived but unprotected.
				string[] l_strPCBANotif = m_Main.RequestSimplifier.WarningPCBA("The PCBA '$PCB' is archived but not protected");

				// The text is pluralised from the count. One board gives "There is 1 PCBA which is
				// archived ... re-protect it". Three give "There are 3 PCBAs which are archived
				// ... re-protect them".
				if (l_strPCBANotif.Length > 0)
				{
					MessageDetails.Show("Notification PCBA",
						string.Format("There {0} {1} PCBA{2} which {3} archived\nand left unprotected, don't forget to re-protect {4}",
						l_strPCBANotif.Length > 1 ? "are" : "is", l_strPCBANotif.Length, (l_strPCBANotif.Length > 1 ? "s" : ""),
						l_strPCBANotif.Length > 1 ? "are" : "is", l_strPCBANotif.Length > 1 ? "them" : "it"),
						l_strPCBANotif, MessageBoxIcon.Warning, false);
				}

				//refresh list
				m_Main.MTabPCBA?.RefreshList();

				//refresh PCBA details made
				foreach (PCBADetails l_ActPCBADetails in Application.OpenForms.OfType<PCBADetails>())
				{
					// Application.OpenForms is filtered by type, so every open detail window is
					// updated, not only the one that started the action.
					l_ActPCBADetails.RefreshLists();
				}

				//refresh PCBA Stock details made
				foreach (PCBAStockDetails l_ActPCBAStock in Application.OpenForms.OfType<PCBAStockDetails>())
				{
					// Called with false. Stock windows reload their parameters after a PCBA
					// change.
					l_ActPCBAStock.UpdateParams(false);
				}
			}
		}

		/// <summary>
		/// Fills the Schematic PDF field of the open form from the PCB's stored Path folder. It
		/// looks for "*a60*.pdf" first and "*c60*.pdf" second. With several matches the user picks
		/// one, and with one match the user confirms it. A cancel leaves the field unchanged.
		/// </summary>
		private void GuessSchematicPDF(string x_strPCB)
		{
			if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB))
			{
				string l_strPath = m_Main.RequestSimplifier.DataPCBA(x_strPCB, "Path").TrimEnd('\\');

				if (Directory.Exists(l_strPath))
				{
					// Only the folder itself is searched, not subfolders.
					string[] l_strFilesPath = Directory.GetFiles(l_strPath, "*a60*.pdf");
					string l_strChoosenPath = "";
					int l_iSelectedIndex = -1;
					Dictionary<int, string> l_dicIndexToPath = new Dictionary<int, string>();

					if (l_strFilesPath.Length == 0)
					{
						// The C60 pattern is tried only when no A60 PDF exists, so an A60 file
						// always wins.
						l_strFilesPath = Directory.GetFiles(l_strPath, "*c60*.pdf");

						if (l_strFilesPath.Length == 0)
						{
							MessageBox.Show(string.Format("No schematics PDF found in {0}", l_strPath),
								"Get schematic", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}

					if (l_strFilesPath.Length > 0)
					{
						if (l_strFilesPath.Length > 1)
						{
							// The dictionary keeps the full paths by index, because the array is
							// overwritten with bare file names for the pick list.
							for (int i = 0; i < l_strFilesPath.Length; i++)
							{
								l_dicIndexToPath.Add(i, l_strFilesPath[i]);
								l_strFilesPath[i] = Path.GetFileName(l_strFilesPath[i]);
							}

							l_iSelectedIndex = ListMessage.Show("Get schematic", "Please choose one schematic PDF",
								l_strFilesPath, MessageBoxIcon.Question);
							// A negative index means no choice, so l_strChoosenPath stays empty
							// and the field is not changed.
							if (l_iSelectedIndex > -1)
							{
								l_strChoosenPath = l_dicIndexToPath[l_iSelectedIndex];
							}
						}
						else
						{
							DialogResult dialogRes = MessageBox.Show(string.Format("Get the file {0} ?",
								Path.GetFileName(l_strFilesPath[0])), "Get schematic", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
							if (dialogRes == DialogResult.OK)
							{
								l_strChoosenPath = l_strFilesPath[0];
							}
						}

						// DataChanged is set so the form sees the picked file as an edit to save.
						if (l_strChoosenPath != "")
						{
							m_Main.FormAdd.SetValue("PCBAssembly", "Schematic PDF", l_strChoosenPath);
							m_Main.FormAdd.DataChanged = true;
						}
					}
				}
				else
				{
					MessageBox.Show(string.Format("Path '{0}' not found", l_strPath),
						"Get schematic", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				MessageBox.Show("PCBA not found in database",
					"Get schematic", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Fills the Layout PDF field. It searches "&lt;board folder&gt;\allegro" for directories
		/// named "&lt;PCBFullName&gt;*" and, in the chosen one, the PDF subfolder for
		/// "&lt;PCBFullName&gt;*.pdf". Only the first matching PDF is offered.
		/// </summary>
		private void GuessLayoutPDF(string x_strPCB)
		{
			if (!m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB))
			{
				MessageBox.Show("PCBA not found in database",
					"Get Tech. File", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				// The board folder is the parent of the stored Path. For example,
				// "V:\EnCours\<board>\C60_02\" is trimmed to "...\C60_02", and its parent
				// "V:\EnCours\<board>" gets "\allegro" added.
				string l_strPath = Directory.GetParent(m_Main.RequestSimplifier.DataPCBA(x_strPCB, "Path").TrimEnd('\\')).FullName.TrimEnd('\\');
				PCBRevision.PCBStruct l_PCB = new PCBRevision.PCBStruct(x_strPCB);
				l_strPath += @"\allegro";
				string[] l_strDirs = Directory.GetDirectories(l_strPath, l_PCB.PCBFullName + "*");

				if (l_strDirs.Length == 0)
					MessageBox.Show(string.Format(@"No directory '{0}\{1}*' has been found", l_strPath, l_PCB.PCBFullName),
						"Get layout PDF", MessageBoxButtons.OK, MessageBoxIcon.Error);
				else
				{
					string l_strDir = "";
					int l_iSelectedIndex = -1;
					Dictionary<int, string> l_dicIndexToPath = new Dictionary<int, string>();

					// With more than one board directory the user must choose. Cancelling the list
					// returns without changes. A single match is used without asking.
					if (l_strDirs.Length > 1)
					{
						for (int i = 0; i < l_strDirs.Length; i++) l_dicIndexToPath.Add(i, l_strDirs[i]);

						l_iSelectedIndex = ListMessage.Show("Get layout PDF", "Please choose a board directory",
							l_strDirs, MessageBoxIcon.Question);
						if (l_iSelectedIndex > -1) l_strDir = l_dicIndexToPath[l_iSelectedIndex];
						else return;
					}
					else
						l_strDir = l_strDirs[0];

					// A missing PDF subfolder is treated like an empty one, which leads to the "No
					// layout PDF" message.
					string[] l_strPaths = Directory.Exists(l_strDir + @"\PDF") ? Directory.GetFiles(l_strDir + @"\PDF", l_PCB.PCBFullName + "*.pdf") : new string[0];

					if (l_strPaths.Length == 0)
					{
						MessageBox.Show(string.Format("No layout PDF found in {0}\\PDF", l_strDir),
							"Get layout PDF", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
					{
						// Cancel leaves the field unchanged. Closing the box any other way accepts
						// the file.
						if (MessageBox.Show(string.Format("Get the file {0} ?",
							Path.GetFileName(l_strPaths[0])), "Get layout PDF", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
							return;

						m_Main.FormAdd.SetValue("PCBAssembly", "Layout PDF", l_strPaths[0]);
						m_Main.FormAdd.DataChanged = true;
					}
				}
			}
		}

		/// <summary>
		/// Fills the PCB tech file field. It uses the same allegro directory lookup as
		/// GuessLayoutPDF, but searches the chosen board directory itself for "*a56*.pdf" and
		/// offers the first match.
		/// </summary>
		private void GuessTechFilePDF(string x_strPCB)
		{
			if (!m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB))
			{
				MessageBox.Show("PCBA not found in database",
					"Get Tech. File", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				string l_strPath = Directory.GetParent(m_Main.RequestSimplifier.DataPCBA(x_strPCB, "Path").TrimEnd('\\')).FullName.TrimEnd('\\');
				PCBRevision.PCBStruct l_PCB = new PCBRevision.PCBStruct(x_strPCB);
				l_strPath += @"\allegro";
				string[] l_strDirs = Directory.GetDirectories(l_strPath, l_PCB.PCBFullName + "*");

				if (l_strDirs.Length == 0)
					MessageBox.Show(string.Format(@"No directory '{0}\{1}*' has been found", l_strPath, l_PCB.PCBFullName),
						"Get Tech. File", MessageBoxButtons.OK, MessageBoxIcon.Error);
				else
				{
					string l_strDir = "";
					int l_iSelectedIndex = -1;
					Dictionary<int, string> l_dicIndexToPath = new Dictionary<int, string>();

					if (l_strDirs.Length > 1)
					{
						for (int i = 0; i < l_strDirs.Length; i++) l_dicIndexToPath.Add(i, l_strDirs[i]);

						l_iSelectedIndex = ListMessage.Show("Get Tech. File", "Please choose a board directory",
							l_strDirs, MessageBoxIcon.Question);
						if (l_iSelectedIndex > -1) l_strDir = l_dicIndexToPath[l_iSelectedIndex];
						else return;
					}
					else
						l_strDir = l_strDirs[0];

					// Unlike the layout search, the files are taken straight from the board
					// directory, not from a PDF subfolder.
					string[] l_strPaths = Directory.GetFiles(l_strDir, "*a56*.pdf");

					if (l_strPaths.Length == 0)
					{
						MessageBox.Show(string.Format("No tech file found in {0}", l_strDir),
							"Get Tech. File", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
					{
						if (MessageBox.Show(string.Format("Get the file {0} ?",
							Path.GetFileName(l_strPaths[0])), "Get Tech. File", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
							return;

						m_Main.FormAdd.SetValue("PCBAssembly", "PCB tech file", l_strPaths[0]);
						m_Main.FormAdd.DataChanged = true;
					}
				}
			}
		}

		/// <summary>
		/// Asks for a project name and inserts it into the Projects table when it is new. The name
		/// is returned even when it already exists, so the caller still selects that existing
		/// project. An empty answer inserts nothing and returns "".
		/// </summary>
		private string AddProject()
		{
			// Adding "" turns a null answer into "", so the result is never null.
			string l_strProjectName = (InputMessage.Show("Enter the new name for the project", "", "Add Project", false) + "");

			if (l_strProjectName != "" && l_strProjectName != null)
			{
				if (m_Main.RequestSimplifier.FieldValueExists("Projects", "Project", l_strProjectName))
				{
					MessageBox.Show("This project already exist\nCan't add it",
						"Error project", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					m_Main.DVPELEC.SendRequest(MySQLRequestCreator.InsertInTable("Projects", new string[] { "Project=" + l_strProjectName }), Access.UPDATE);
				}
			}

			return l_strProjectName;
		}

		/// <summary>
		/// Opens the revision dialog seeded with the form's current PCB. When the user confirms, it
		/// writes back the chosen full name, the revision and the matching default path.
		/// </summary>
		private void SetRevision(string x_strDefaultPCB)
		{
			PCBRevision.PCBStruct l_PCBStruct = PCBRevision.PCBRevision.Show(x_strDefaultPCB, m_Main.DVPELEC);

			// A null result means the dialog was dismissed, and the form is left as it was.
			if (l_PCBStruct != null)
			{
				m_Main.FormAdd.SetValue("PCBAssembly", "PCB", l_PCBStruct.PCBAFullName);
				m_Main.FormAdd.SetValue("PCBAssembly", "Revision", l_PCBStruct.PCBARev);
				m_Main.FormAdd.SetValue("PCBAssembly", "Path", formatPath(l_PCBStruct));
				m_Main.FormAdd.DataChanged = true;
			}
		}

		/// <summary>
		/// Builds the default project folder under V:\EnCours\. A first revision gives
		/// "&lt;PCBFullName&gt;\A60\", and a later revision R gives "&lt;PCBFullName&gt;\C60_R\".
		/// For a null structure it returns only the root "V:\EnCours\". The result always ends with
		/// a backslash, which other code relies on when joining file names to it.
		/// </summary>
		private static string formatPath(PCBRevision.PCBStruct x_pcb)
		{
			string l_strPath = @"V:\EnCours\";
			if (x_pcb != null)
			{
				l_strPath += x_pcb.IsFirstRev ? (x_pcb.PCBFullName + @"\A60\") : (x_pcb.PCBFullName + string.Format(@"\C60_{0}\", x_pcb.PCBARev));
			}

			return l_strPath;
		}

		/// <summary>
		/// Save-time check on the form's PCB value, which returns false to block the save. An empty
		/// value is refused. A name that is not standard may be kept if the user confirms. For a
		/// standard name, a Path different from formatPath can be replaced (Yes), kept (No) or the
		/// save cancelled.
		/// </summary>
		private bool CheckPCBAValue()
		{
			string l_strPCBA = m_Main.FormAdd.GetValue("PCBAssembly", "PCB");

			if (l_strPCBA == "")
			{
				MessageBox.Show("PCBA must be filled", "Add PCB",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			else
			{
				PCBRevision.PCBStruct l_PCBStruct = new PCBRevision.PCBStruct(l_strPCBA);

				// The name must both parse and equal its canonical PCBAFullName. For example, a
				// name that parses but is written differently still counts as non-standard.
				if (!l_PCBStruct.IsValid || l_strPCBA != l_PCBStruct.PCBAFullName)
				{
					if (MessageBox.Show("The PCBA name does not meet the standard syntax.\n" +
						"The standard syntax is : DPNCAAA_BB_CCD.\nFolders and Capture/Allegro files will not be created.\nCheck also taht path is correct.\nContinue anymway ?", "Add/Modify PCB",
						MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
						return false;
				}
				else
				{
					//Check that path is appropriate for PCBA else ask to correct it
					string l_strPath = m_Main.FormAdd.GetValue("PCBAssembly", "Path");
					string l_strFormatedPath = formatPath(l_PCBStruct);

					// The comparison is exact text, so a path that differs only in case or in its
					// trailing backslash still triggers the question.
					if (l_strFormatedPath != l_strPath)
					{
						switch (MessageBox.Show(string.Format("The PCBA path '{0}' differs from the PCBA structure of '{1}', do you want to replace the current path with the PCBA correct one (Yes), continue with the current path (No) or cancel ?", l_strPath, l_strPCBA), "Add/Modify PCB",
							MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
						{
							case DialogResult.Yes:
								m_Main.FormAdd.SetValue("PCBAssembly", "Path", l_strFormatedPath);
								break;

							case DialogResult.No:
								break;

							// Cancel, or closing the box, blocks the save without changing the
							// path.
							default:
								return false;
						}
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Flips the Protected state of a board. It locks or unlocks the whole board folder through
		/// Utils.ProtectPath and then stores the new flag on every row of the same major revision.
		/// With x_bWarning false it asks nothing and shows no errors apart from access denied.
		/// ToggleArchive calls it that way. Returns true only when the folder action succeeded and
		/// the database was updated.
		/// </summary>
		private bool ToggleProtect(string x_strPCB, bool x_bWarning)
		{
			bool l_bRet = false;

			// Checked before anything else. The denied message lists the user's rights by
			// splitting their text form after each colon.
			if (!Global.UserAccess.ArchiveProtect)
			{
				MessageDetails.Show("Access denied", "Sorry but you don't have the access for this request type", Global.UserAccess.ToString().Replace(":", ":,").Split(','), MessageBoxIcon.Error, false);
				return false;
			}

			if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB))
			{
				bool l_bProceed = true;
				PCBRevision.PCBStruct l_PCB = new PCBRevision.PCBStruct(x_strPCB);
				// Same major-revision wildcard as in ToggleArchive, for example "JALVEVIK123_01*".
				string l_strPCBAMajRev = string.Format("JALVEVIK{0}_{1}*", l_PCB.PCBNumber, l_PCB.PCBMajRev);
				// Path is read from the database at call time. When ToggleArchive calls this after
				// a move, it gets the already rewritten path.
				DataTable l_PCBState = m_Main.DVPELEC.SendRequest(MySQLRequestCreator.SelectInTable("PCBAssembly", new string[] { "Protected", "Path" },
				MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", x_strPCB)), Access.SELECT);

				if (l_PCBState.Rows.Count > 0)
				{
					// The new state is the inverse of the stored flag of this PCB only, even
					// though the update below applies to all rows of the major revision.
					bool l_bProtected = l_PCBState.Rows[0]["Protected"].ToString().ToUpper() == true.ToString().ToUpper();
					string l_strFolderPath = l_PCBState.Rows[0]["Path"].ToString();

					// This is the same walk up to the "JALVEVIK" folder as in ToggleArchive, so
					// protection covers every revision subfolder of the board.
					while (l_strFolderPath.Length > 1 && !l_strFolderPath.Split('\\', '/')[l_strFolderPath.Split('\\', '/').Length - 1].Contains("JALVEVIK"))
						l_strFolderPath = Directory.GetParent(l_strFolderPath)?.FullName ?? "";

					l_bProtected = !l_bProtected;

					// Requires at least two path segments, so a bare drive such as "V:\" (one
					// segment) is never protected or unprotected.
					if (Directory.Exists(l_strFolderPath) && l_strFolderPath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).Length > 1)
					{
						if (x_bWarning)
						{
							DialogResult l_res = MessageBox.Show(string.Format("Do you want to {0} the path : {1}?",
								l_bProtected ? "protect" : "unprotect", l_strFolderPath), "Toggle protect",
								MessageBoxButtons.YesNo, MessageBoxIcon.Question);

							if (l_res != DialogResult.Yes) l_bProceed = false;
						}
						if (l_bProceed)
						{
							// The temp path, Windows user name, SSH path and Linux project path
							// are passed through from the parameters unchanged.
							if (Utils.ProtectPath(l_strFolderPath, m_Main.Params.Applications.TempPath, Global.UserAccess.WindowsName,
								l_bProtected, m_Main.Params.Applications.SSHPath, m_Main.Params.Applications.LinuxProjectPath))
							{
								// The condition uses the major-revision wildcard, so every
								// revision row of the board gets the same flag as the folder they
								// share.
								m_Main.DVPELEC.SendRequest(MySQLRequestCreator.UpdateTable("PCBAssembly", new string[] { "Protected=" + (l_bProtected ? "1" : "0") },
									MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", l_strPCBAMajRev)), Access.UPDATE);
								l_bRet = true;
							}
							else
							{
								MessageBox.Show(string.Format("Error while {0} project.\nCan't change protect state", l_bProtected ? "protecting" : "unprotecting"),
									"Toggle protect", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
						}
					}
					else
					{
						if (x_bWarning)
						{
							MessageBox.Show("PCBA path not found\nprotect\\unprotect action can't be done", "Toggle protect",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
				else
				{
					if (x_bWarning)
					{
						MessageBox.Show("PCBA not found\nPlease select a PCBA", "Toggle protect",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}

			}
			else
			{
				if (x_bWarning)
				{
					MessageBox.Show(string.Format("PCBA '{0}' not found\nPlease select a PCBA in the list", x_strPCB),
					"Toggle protect status", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			return l_bRet;
		}

		/// <summary>
		/// Moves a board folder between the EnCours and Archives trees and rewrites the stored
		/// paths. Archiving offers a clean-up first and protects the folder afterwards. Unarchiving
		/// toggles protection before the move. Every PCBAssembly row of the major revision and its
		/// manufacturing-order links are updated. Returns true only after a successful move.
		/// </summary>
		private bool ToggleArchive(string x_strPCB)
		{
			bool l_bRet = false;

			if (!Global.UserAccess.ArchiveProtect)
			{
				MessageDetails.Show("Access denied", "Sorry but you don't have the access for this request type", Global.UserAccess.ToString().Replace(":", ":,").Split(','), MessageBoxIcon.Error, false);
				return false;
			}

			// This snapshot is taken before any change. Its Protected value is used after the move
			// to decide whether to protect.
			DataTable l_PCBState = m_Main.DVPELEC.SendRequest(MySQLRequestCreator.SelectInTable("PCBAssembly",
				new string[] { "Archived", "Protected", "Path", "PCB", "Schematic PDF", "Layout PDF", "PCB tech file" },
				MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", x_strPCB)), Access.SELECT);

			if (l_PCBState.Rows.Count > 0)
			{
				PCBRevision.PCBStruct l_PCB = new PCBRevision.PCBStruct(x_strPCB);
				// The trailing "*" is a wildcard, so every revision of the board's major revision
				// is matched together, for example number 123 and major rev 01 give
				// "JALVEVIK123_01*". Archiving and the later path rewrites apply to all of them.
				string l_strPCBAMajRev = string.Format("JALVEVIK{0}_{1}*", l_PCB.PCBNumber, l_PCB.PCBMajRev);
				// The row count for the major-revision wildcard is shown to the user as the number
				// of attached BOMs.
				int l_iNbBom = Utils.StringToInt(m_Main.DVPELEC.SendRequest(MySQLRequestCreator.GetRows("PCBAssembly", MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB",
							l_strPCBAMajRev)), Access.SELECT).Rows[0][0].ToString());

				if (l_PCBState.Rows.Count > 0)
				{
					bool l_bArchived = l_PCBState.Rows[0]["Archived"].ToString().ToUpper() == true.ToString().ToUpper();
					string l_strFolderPath = l_PCBState.Rows[0]["Path"].ToString();
					string l_strDestFolderPath = "";

					// Walks up from the stored Path until the last segment contains "JALVEVIK", so
					// the whole board folder is archived, not only its A60 or C60 subfolder. If no
					// segment matches, the loop stops at the root or an empty path, and the Exists and
					// segment-count test below rejects it.
					while (l_strFolderPath.Length > 1 && !l_strFolderPath.Split('\\', '/')[l_strFolderPath.Split('\\', '/').Length - 1].Contains("JALVEVIK"))
						l_strFolderPath = Directory.GetParent(l_strFolderPath)?.FullName ?? "";

					l_bArchived = !l_bArchived;

					// The destination swaps the tree name without regard to case. For example,
					// "V:\EnCours\<board>" becomes "V:\Archives\<board>" when archiving, and the
					// reverse when unarchiving.
					l_strDestFolderPath = l_bArchived ? Regex.Replace(l_strFolderPath, "EnCours", "Archives", RegexOptions.IgnoreCase) : Regex.Replace(l_strFolderPath, "Archives", "EnCours", RegexOptions.IgnoreCase);

					if (Directory.Exists(l_strFolderPath) && l_strFolderPath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).Length > 1)
					{
						DialogResult l_res = MessageBox.Show(string.Format("Do you want to {0} the file '{1}' with {2} attached BOM{3} to '{4}'", l_bArchived ? "archive" : "unarchive", l_strFolderPath, l_iNbBom, l_iNbBom > 1 ? "s" : "", l_strDestFolderPath),
														 "Toggle archive", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

						if (l_res == DialogResult.Yes)
						{
							// The user is asked to close the design tools first, because the
							// folder is moved as a whole.
							MessageBox.Show("Please close all Allegro and Capture windows opened on the board path and click OK", "Archive", MessageBoxButtons.OK, MessageBoxIcon.Information);

							if (l_bArchived)
							{
								// The question mentions "/c60" only when the board folder has C60
								// revision subfolders. Yes cleans up and stops the process if that
								// fails, No skips the clean-up, and Cancel aborts before anything
								// moves.
								switch (MessageBox.Show(string.Format("Do you want to clean up the 'a60{0}' and allegro directories under '{1}'", Directory.GetDirectories(l_strFolderPath, "C60*").Length != 0 ? "/c60" : "", l_strFolderPath), "Archive", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
								{
									case DialogResult.Yes:
										if (!Utils.CleanUpDirectory(l_strFolderPath))
										{
											MessageBox.Show("Something wrong happened when cleaning up file, stop process",
												"Archive",
												MessageBoxButtons.OK, MessageBoxIcon.Warning);
											return false;
										}
										break;

									case DialogResult.No:
										break;

									default:
										return false;
								}

								MessageBox.Show("Please clean up Pspice simulations .dat files if you have them and click OK", "Archive",
									MessageBoxButtons.OK, MessageBoxIcon.Information);
							}
							else
							{
								// When unarchiving, protection is toggled before the move. If that
								// fails, the folder stays where it is.
								if (!ToggleProtect(x_strPCB, false))
									return false;
							}

							// The database is rewritten only after the move succeeds. A failed
							// move leaves every row unchanged.
							if (Utils.MoveDirectory(l_strFolderPath, l_strDestFolderPath))
							{
								// The rows are re-read with the major-revision wildcard, so each
								// revision stored under the moved folder gets its own update.
								DataTable l_tempState = m_Main.DVPELEC.SendRequest(MySQLRequestCreator.SelectInTable("PCBAssembly",
									new string[] { "Archived", "Protected", "Path", "PCB", "Schematic PDF", "Layout PDF", "PCB tech file" },
									MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", l_strPCBAMajRev)), Access.SELECT);

								if (l_bArchived)
								{
									// For each row the three document paths and Path swap
									// "EnCours" for "Archives", and Archived is set. Then each
									// manufacturing order for that PCB gets its Offer link
									// rewritten the same way.
									for (int i = 0; i < l_tempState.Rows.Count; i++)
									{
										string l_Pcb = l_tempState.Rows[i]["PCB"].ToString();
										m_Main.DVPELEC.SendRequest(MySQLRequestCreator.UpdateTable("PCBAssembly",
											new string[] { "Archived=1",
										"Schematic PDF=" + Regex.Replace(l_tempState.Rows[i]["Schematic PDF"].ToString(), "EnCours", "Archives", RegexOptions.IgnoreCase),
										"Layout PDF=" + Regex.Replace(l_tempState.Rows[i]["Layout PDF"].ToString(), "EnCours", "Archives", RegexOptions.IgnoreCase),
										"PCB tech file=" + Regex.Replace(l_tempState.Rows[i]["PCB tech file"].ToString(), "EnCours", "Archives", RegexOptions.IgnoreCase),
										"Path=" + Regex.Replace(l_tempState.Rows[i]["Path"].ToString(), "EnCours", "Archives", RegexOptions.IgnoreCase)
											}, MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", l_Pcb)), Access.UPDATE);

										//Modify MFG files path
										DataTable l_MFGPath = m_Main.DVPELEC.SendRequest(MySQLRequestCreator.SelectInTable("MFGorder", new string[] { "Offer link", "MFG Order" },
										MySQLRequestCreator.CreateCondition("MFGorder", "PCBA", l_Pcb)), Access.SELECT);

										for (int j = 0; j < l_MFGPath.Rows.Count; j++)
										{
											m_Main.DVPELEC.SendRequest(MySQLRequestCreator.UpdateTable("MFGorder",
												new string[] {
														"Offer link=" + Regex.Replace(l_MFGPath.Rows[j]["Offer link"].ToString(), "EnCours", "Archives", RegexOptions.IgnoreCase)
												}, MySQLRequestCreator.CreateCondition("MFGorder", "MFG Order", l_MFGPath.Rows[j]["MFG Order"].ToString())), Access.UPDATE);
										}
									}

									// Runs only after the paths are rewritten, so ToggleProtect
									// reads the new archived location. It applies when the
									// snapshot's Protected text is exactly "False", and the
									// archived folder then becomes protected.
									if (l_PCBState.Rows[0]["Protected"].ToString() == false.ToString())
									{
										if (!ToggleProtect(x_strPCB, false))
											return false;
									}
								}
								else
								{
									// Unarchiving applies the reverse rewrite, from "Archives"
									// back to "EnCours", and clears Archived.
									for (int i = 0; i < l_tempState.Rows.Count; i++)
									{
										string l_Pcb = l_tempState.Rows[i]["PCB"].ToString();
										m_Main.DVPELEC.SendRequest(MySQLRequestCreator.UpdateTable("PCBAssembly",
											new string[] { "Archived=0",
										"Schematic PDF=" + Regex.Replace(l_tempState.Rows[i]["Schematic PDF"].ToString(), "Archives", "EnCours", RegexOptions.IgnoreCase),
										"Layout PDF=" + Regex.Replace(l_tempState.Rows[i]["Layout PDF"].ToString(), "Archives", "EnCours", RegexOptions.IgnoreCase),
										"PCB tech file=" + Regex.Replace(l_tempState.Rows[i]["PCB tech file"].ToString(), "Archives", "EnCours", RegexOptions.IgnoreCase),
										"Path=" + Regex.Replace(l_tempState.Rows[i]["Path"].ToString(), "Archives", "EnCours", RegexOptions.IgnoreCase)
											}, MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", l_Pcb)), Access.UPDATE);

										//Modify MFG files path
										DataTable l_MFGPath = m_Main.DVPELEC.SendRequest(MySQLRequestCreator.SelectInTable("MFGorder", new string[] { "Offer link", "MFG Order" },
										MySQLRequestCreator.CreateCondition("MFGorder", "PCBA", l_Pcb)), Access.SELECT);

										for (int j = 0; j < l_MFGPath.Rows.Count; j++)
										{
											m_Main.DVPELEC.SendRequest(MySQLRequestCreator.UpdateTable("MFGorder",
												new string[] {
														"Offer link=" + Regex.Replace(l_MFGPath.Rows[j]["Offer link"].ToString(), "Archives", "EnCours", RegexOptions.IgnoreCase)
												}, MySQLRequestCreator.CreateCondition("MFGorder", "MFG Order", l_MFGPath.Rows[j]["MFG Order"].ToString())), Access.UPDATE);
										}
									}
								}
								l_bRet = true;
							}
							else
							{
								MessageBox.Show("Error while moving folder.\nCheck if the destination is empty", "Toggle archive",
														 MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
						}
					}
					else
						MessageBox.Show("PCBA path not found\nArchive/Unarchive action can't be done", "Toggle archive",
														 MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
					MessageBox.Show("PCBA not found\nPlease select a PCBA", "Toggle archive",
														 MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			return l_bRet;
		}

		/// <summary>
		/// Opens the stored tech-file PDF. When the board's allegro folder holds several .brd
		/// files, the user can instead pick a board and open
		/// "&lt;allegro&gt;\&lt;name&gt;\&lt;name&gt;-A56-PCB technical specification.pdf". With
		/// zero or one .brd file, or when the user answers No, the stored path opens unchanged.
		/// </summary>
		private void OpenPCBTechFile(string x_strPCB)
		{
			string l_strPath = "";
			string l_strDirPath = "";
			int l_iSelectedIndex = 0;

			if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB))
			{
				l_strPath = m_Main.RequestSimplifier.DataPCBA(x_strPCB, "PCB tech file");
				// The allegro folder is the grandparent of the stored Path plus "\allegro". For
				// example, "V:\EnCours\<board>\A60\" gives "V:\EnCours\<board>\A60", then
				// "V:\EnCours\<board>", and then "V:\EnCours\<board>\allegro".
				l_strDirPath = Directory.GetParent(Directory.GetParent(m_Main.RequestSimplifier.DataPCBA(x_strPCB, "Path")).FullName).FullName + @"\allegro";

				if (Directory.Exists(l_strDirPath))
				{
					string[] l_strBoardFiles = Directory.GetFiles(l_strDirPath, "*.brd");
					if (l_strBoardFiles.Length > 1)
					{
						switch (MessageBox.Show(string.Format("More than 1 board files found for the PCBA {0}\nDo you want to choose one of them (YES), or open the default path (NO)", x_strPCB),
							"Tech. file", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
						{
							case DialogResult.Yes:
								string[] l_strFilesToList = new string[l_strBoardFiles.Length];
								for (int i = 0; i < l_strBoardFiles.Length; i++)
								{
									l_strFilesToList[i] = Path.GetFileNameWithoutExtension(l_strBoardFiles[i]);
								}
								l_iSelectedIndex = ListMessage.Show("Tech file.", "Please select a PCB in the list", l_strFilesToList, MessageBoxIcon.Question);

								if (l_iSelectedIndex >= 0)
								{
									// The file path is built from the board name alone, without
									// checking that the file exists.
									l_strPath = l_strDirPath + string.Format(@"\{0}\{0}-A56-PCB technical specification.pdf", l_strFilesToList[l_iSelectedIndex]);
								}
								else
								{
									l_strPath = null;
								}
								break;

							case DialogResult.No:
								break;

							// Cancel or closing the box sets the path to null, so nothing is
							// opened.
							default:
								l_strPath = null;
								break;
						}
					}
				}

				if (l_strPath != null)
				{
					Utils.OpenFile(l_strPath);
				}
			}
			else
			{
				MessageBox.Show("PCB not found, please select a PCB in the list", "Open PDF",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Opens the stored layout PDF. It uses the same allegro lookup and the same Yes/No/Cancel
		/// choice as OpenPCBTechFile, but a picked board opens
		/// "&lt;allegro&gt;\&lt;name&gt;\pdf\&lt;name&gt;.pdf".
		/// </summary>
		private void OpenPCBLayout(string x_strPCB)
		{
			string l_strPath = "";
			string l_strDirPath = "";
			int l_iSelectedIndex = 0;

			if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB))
			{
				l_strPath = m_Main.RequestSimplifier.DataPCBA(x_strPCB, "Layout PDF");
				l_strDirPath = Directory.GetParent(Directory.GetParent(m_Main.RequestSimplifier.DataPCBA(x_strPCB, "Path")).FullName).FullName + @"\allegro";

				if (Directory.Exists(l_strDirPath))
				{
					string[] l_strBoardFiles = Directory.GetFiles(l_strDirPath, "*.brd");
					if (l_strBoardFiles.Length > 1)
					{
						switch (MessageBox.Show(string.Format("More than 1 board files found for the PCBA {0}\nDo you want to choose one of them (YES), or open the default path (NO)", x_strPCB),
							"Tech. file", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
						{
							case DialogResult.Yes:
								string[] l_strFilesToList = new string[l_strBoardFiles.Length];
								for (int i = 0; i < l_strBoardFiles.Length; i++)
								{
									l_strFilesToList[i] = Path.GetFileNameWithoutExtension(l_strBoardFiles[i]);
								}
								l_iSelectedIndex = ListMessage.Show("Layout", "Please select a PCB in the list", l_strFilesToList, MessageBoxIcon.Question);

								if (l_iSelectedIndex >= 0)
								{
									// Built from the chosen board name only. The file is not
									// checked before it is opened.
									l_strPath = l_strDirPath + string.Format(@"\{0}\pdf\{0}.pdf", l_strFilesToList[l_iSelectedIndex]);
								}
								else
								{
									l_strPath = null;
								}

								break;

							case DialogResult.No:
								break;

							default:
								l_strPath = null;
								break;
						}
					}
				}

				if (l_strPath != null)
				{
					Utils.OpenFile(l_strPath);
				}
			}
			else
			{
				MessageBox.Show("PCB not found, please select a PCB in the list", "Open PDF",
				MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Builds the descriptors for the tab's 21 buttons, indexed 0 to 20. Every action reads the
		/// PCB selected in m_Main.MTabPCBA when it is clicked, not when the list is built. The
		/// buttons at indexes 11 and 14 are disabled, hidden and do nothing. The protect and
		/// archive buttons refresh the list only when their toggle returns true. The import button
		/// calls ActionOnRefreshPCBA only when ImportBom returns false.
		/// </summary>
		public List<STParamsButton> InitListPCBATabButtonArea()
		{
			// The list order matches the m_iIndex values, from 0 for Add PCBA to 20 for Folder.
			List<STParamsButton> l_listPCBATabButtons = new List<STParamsButton>();

			//Add PCBA
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => AddPCBA(),
				m_bEnable = true,
				m_iIndex = 0,
				m_strBtnText = "Add PCBA",
				m_strToolTipText = "Add a new PCBA",
				m_icon = Resources.Add
			});

			//Modify
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => ModifyPCBA(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_bEnable = true,
				m_iIndex = 1,
				m_strBtnText = "Modify PCBA (C+DClic)",
				m_strToolTipText = "Modify the selected PCBA",
				m_icon = Resources.EditDoc
			});

			//Delete
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => DeletePCBA(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_bEnable = true,
				m_iIndex = 2,
				m_strBtnText = "Delete PCBA",
				m_strToolTipText = "Delete the selected PCBA",
				m_icon = Resources.Remove
			});

			//View
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => ViewPCBA(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_bEnable = true,
				m_iIndex = 3,
				m_strBtnText = "View PCBA",
				m_strToolTipText = "View the selected PCBA properties",
				m_relWidth = -5,
				m_icon = Resources.ViewDoc
			});

			//Copy
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => CopyPCBA(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_bEnable = true,
				m_iIndex = 4,
				m_strBtnText = "Copy PCBA",
				m_strToolTipText = "Copy the selected PCBA to a new one",
				m_relWidth = -5,
				m_icon = Resources.Copy
			});

			//Bom
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => m_Main.m_ActSearchPNinPCBA.PCBADetails(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_bEnable = true,
				m_iIndex = 5,
				m_strBtnText = "View BOM  (DClic)",
				m_strToolTipText = "View the BOM of the selected PCBA",
				m_relWidth = -5,
				m_icon = Resources.ViewBOM
			});

			//import
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () =>
				{ if (!m_Main.m_ActPCBADetails.ImportBom(m_Main.MTabPCBA.GetSelectedValue("PCB"))) ActionOnRefreshPCBA(); },
				m_bEnable = true,
				m_iIndex = 6,
				m_strBtnText = "Import BOM PN",
				m_strToolTipText = "Import a new PN BOM issued from ORCAD CIS into the selected PCBA",
				m_relWidth = -5,
				m_icon = Resources.Import
			});

			//export BOM MPN
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => m_Main.m_ActPCBADetails.ExportBom(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_bEnable = true,
				m_iIndex = 7,
				m_strBtnText = "Export BOM PN/MPN",
				m_strToolTipText = "Export the full MPN BOM (production use) of the selected PCBA",
				m_relWidth = -5,
				m_icon = Resources.Export
			});

			//Delete Bom
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => m_Main.m_ActPCBADetails.DeleteBom(m_Main.MTabPCBA.GetSelectedValue("PCB"), true),
				m_bEnable = true,
				m_iIndex = 8,
				m_strBtnText = "Delete BOM",
				m_strToolTipText = "Delete the BOM attached to the selected PCBA",
				m_relWidth = -5,
				m_icon = Resources.DeleteBOM
			});

			//Manufacturing order
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => m_Main.m_ActPCBAStockDetails.MfrOrderPCBA(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_bEnable = true,
				m_iIndex = 9,
				m_strBtnText = "Manufacturing order",
				m_strToolTipText = "Open the manufacturing order window",
				m_relWidth = -15,
				m_icon = Resources.Manufacturing
			});

			//Stock view
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => m_Main.m_ActPCBADetails.PCBAStockView(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_bEnable = true,
				m_iIndex = 10,
				m_strBtnText = "Stock view",
				m_strToolTipText = "Open the current stock view for the selected PCBA",
				m_relWidth = -15,
				m_icon = Resources.Stock
			});

			//Hidden button
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => { },
				m_bEnable = false,
				m_iIndex = 11,
				m_strBtnText = "Hidden button",
				m_bHide = true
			});

			//Unprotect
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () =>
				{ if (ToggleProtect(m_Main.MTabPCBA.GetSelectedValue("PCB"), true)) m_Main.MTabPCBA.RefreshList(); },
				m_bEnable = true,
				m_iIndex = 12,
				m_strBtnText = "Protect Folder",
				m_strToolTipText = "Unprotect/Reprotect the selected archived PCBA folder",
				m_icon = Resources.padlock,
				m_relWidth = -5
			});

			//Archive
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () =>
				{ if (ToggleArchive(m_Main.MTabPCBA.GetSelectedValue("PCB"))) m_Main.MTabPCBA.RefreshList(); },
				m_bEnable = true,
				m_iIndex = 13,
				m_strBtnText = "Archive PCBA",
				m_strToolTipText = "Archive/Unarchive the PCBA",
				m_icon = Resources.safe,
				m_relWidth = -5
			});

			//Hidden button
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => { },
				m_bEnable = false,
				m_iIndex = 14,
				m_strBtnText = "Hidden button",
				m_bHide = true,
				m_relWidth = -5
			});

			//Schematic PDF
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => Utils.OpenFile(m_Main.RequestSimplifier.DataPCBA(m_Main.MTabPCBA.GetSelectedValue("PCB"), "Schematic PDF")),
				m_bEnable = true,
				m_iIndex = 15,
				m_strBtnText = "Schematic PDF",
				m_strToolTipText = "Open the Schematic PDF",
				m_relWidth = -20,
				m_icon = Resources.Pdf
			});

			//Layout
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => OpenPCBLayout(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_bEnable = true,
				m_iIndex = 16,
				m_strBtnText = "Layout PDF",
				m_strToolTipText = "Open the Layout PDF",
				m_relWidth = -20,
				m_icon = Resources.Pdf
			});

			//Tech file
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => OpenPCBTechFile(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_bEnable = true,
				m_iIndex = 17,
				m_strBtnText = "Tech. file",
				m_strToolTipText = "Open the technical file PDF",
				m_relWidth = -20,
				m_icon = Resources.Pdf
			});

			//Capture
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => Utils.OpenCaptureProject(m_Main.RequestSimplifier.CapturePathPCBA(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_Main.Params.Applications.CadenceInstallDir + m_Main.Params.Applications.Capture, m_Main.Params.Applications.TempPath),
				m_bEnable = true,
				m_iIndex = 18,
				m_strBtnText = "Capture...",
				m_strToolTipText = "Open Schematics with Capture",
				m_relWidth = -40,
				m_icon = Resources.Capture
			});

			//Allegro
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => Utils.OpenFileWithApp(m_Main.RequestSimplifier.AllegroBoardPathPCBA(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_Main.Params.Applications.CadenceInstallDir + m_Main.Params.Applications.Allegro),
				m_bEnable = true,
				m_iIndex = 19,
				m_strBtnText = "Allegro...",
				m_strToolTipText = "Open PCB with Allegro editor",
				m_relWidth = -40,
				m_icon = Resources.Allegro
			});

			//Folder
			l_listPCBATabButtons.Add(new STParamsButton
			{
				m_ActButton = () => Utils.OpenFile(m_Main.RequestSimplifier.DataPCBA(m_Main.MTabPCBA.GetSelectedValue("PCB"), "Path")),
				m_bEnable = true,
				m_iIndex = 20,
				m_strBtnText = "Folder...",
				m_strToolTipText = "Open the schematics folder",
				m_relWidth = -40,
				m_icon = Resources.Folder
			});

			// The caller receives a new list on each call.
			return l_listPCBATabButtons;
		}

		/// <summary>
		/// Wires the list events. Ctrl+double-click opens ModifyPCBA, a plain double-click opens
		/// the BOM details, and both data binding and a selection change update the button states
		/// through ChangeButtonStatePCBA.
		/// </summary>
		public ActionSQlList InitActionListTabPCBA()
		{
			return new ActionSQlList()
			{
				m_ActDClickControlSqlList = () => ModifyPCBA(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_ActDClickSqlList = () => m_Main.m_ActSearchPNinPCBA.PCBADetails(m_Main.MTabPCBA.GetSelectedValue("PCB")),
				m_ActDataBinded = () => m_Main.ChangeButtonStatePCBA(),
				m_ActSelectedIndexChanged = () => m_Main.ChangeButtonStatePCBA()
			};
		}
	}
}
