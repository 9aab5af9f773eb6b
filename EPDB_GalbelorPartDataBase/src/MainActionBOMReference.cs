/*
 * Edits one BOM reference row, and optionally every matching row in the same PCB. ModifyReference
 * opens the shared edit form in modify mode and adds Not Mounted and Short Circuit check boxes,
 * the multi-modify choices and two restore buttons. It also hooks the form's before-update and
 * after-closing events. Before a save, OnBeforeUpdate checks the SC part number and stores the
 * row's original Value and Short Description in OldFieldValue, or rewrites every matching row when
 * the multi choice is used. SetBackPNProperties reverses this from that stored text.
 * m_multiUpdated tells the closing handler that a bulk restore happened, so the PCBA lists are
 * refreshed.
 */
namespace EPDB_GalbelorPartDataBase {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    using EPDB_GalbelorPartDataBase.Properties;
    using Tools;
    using GUI;

    public class MainActionBOMReference {
        #region Data members
        /// <summary>
        /// These three constants define the OldFieldValue text
        /// "Val:&lt;value&gt;|SDesc:&lt;desc&gt;". OnBeforeUpdate writes it and SetBackPNProperties
        /// parses it. For example, value 10k and description "Res 0603" give "Val:10k|SDesc:Res
        /// 0603". Parsing splits on the separator and cuts off the prefix lengths (4 and 6), so
        /// both sides must change together.
        /// </summary>
        internal const string OldFieldValueValueKey = "Val:";
        internal const string OldFieldValueDescKey = "SDesc:";
        internal const char OldFieldValueSep = '|';

        /// <summary>
        /// Main window that supplies the database access, request helpers, the current edit form
        /// (FormAdd) and the PCBA details form.
        /// </summary>
        private MainForm m_Main;
        /// <summary>
        /// Set by a bulk restore, which writes to the database itself instead of through the form,
        /// so the after-closing handler still refreshes the lists. That handler clears it again.
        /// </summary>
        private bool m_multiUpdated = false;
        #endregion

        #region Constructors
        #endregion

        #region Properties
        #endregion

        #region Methods
        public MainActionBOMReference( MainForm x_Main ) {
            m_Main = x_Main;
        }

        /// <summary>
        /// Hooked into FormAdd.OnBeforeUpdate by ModifyReference, with the BOM ID bound in. New
        /// values come from the form and old values from the stored row. It returns false only when
        /// the SC_PN check fails or the user cancels the bulk update.
        /// </summary>
        private bool OnBeforeUpdate( string x_strBOMID, bool x_multi ) {
            // first check SC_PN exists in PartNumber table
            string l_strValue = m_Main.FormAdd.GetValue( "BOM", "Value" );
            string l_strSCPN  = m_Main.FormAdd.GetValue( "BOM", "SC_PN" );
            // The check ignores case, so "sc" also counts. An SC value needs SC_PN to name an
            // existing part number, or the update stops here.
            if( l_strValue.ToUpper() == "SC" ) {
                if( !m_Main.RequestSimplifier.PNExist( l_strSCPN ) ) {
                    MessageBox.Show( $"The short circuit PN to be associated with the SC value is not existing in the PartNumber table\nPlease set an existing PN", "Wrong SC_PN", MessageBoxButtons.OK, MessageBoxIcon.Hand );
                    return false;
                }
            }

            // before multi update
            if( !x_multi ) {
                // add the old ref field/value only if the field is empty (means this is the first time we modify the ref.)
                string l_strOldFieldValue = m_Main.RequestSimplifier.DataBOM( x_strBOMID, "OldFieldValue" );
                // The snapshot is written only on the first modification. Later edits keep the
                // first values instead of overwriting them with values that were already changed.
                if( string.IsNullOrEmpty( l_strOldFieldValue ) ) {
                    string[] l_strFieldValues = new string[] {
                        $"OldFieldValue={OldFieldValueValueKey}{m_Main.RequestSimplifier.DataBOM( x_strBOMID, "Value" )}"+
                        $"{OldFieldValueSep}{OldFieldValueDescKey}{m_Main.RequestSimplifier.DataBOM( x_strBOMID, "Short Description" )}"
                    };
                    string l_strCondition = MySQLRequestCreator.CreateCondition( "BOM", "BOM ID", x_strBOMID );
                    // Runs before the form saves its own changes, so the snapshot holds the row as
                    // it was still stored.
                    m_Main.DVPELEC.SendRequest( MySQLRequestCreator.UpdateTable( "BOM", l_strFieldValues, l_strCondition ), ManageDataBase.Access.READ );
                }
            } else {
                // before multi update search the number of refs having the same PN, Value, and Short Desc in the active PCB
                string l_strPCBA        = m_Main.RequestSimplifier.DataBOM( x_strBOMID, "PCB" );
                // Matching rows are found from the stored values of the clicked row, not from the
                // form. So they are the rows still identical to it, and the count includes the row
                // itself.
                string l_strPN          = m_Main.RequestSimplifier.DataBOM( x_strBOMID, "Part Number" );
                string l_strValueModify = m_Main.RequestSimplifier.DataBOM( x_strBOMID, "Value" );
                string l_strShortDesc   = m_Main.RequestSimplifier.DataBOM( x_strBOMID, "Short Description" );
                DataTable l_dtSameRefs = m_Main.DVPELEC.SendRequest( MySQLRequestCreator.SelectInTable( "BOM",
                                                                                                   new string[] {
                                                                                                    "BOM ID",
                                                                                                   },
                                                                                                   MySQLRequestCreator.CreateCondition( "BOM", new string[] {
                                                                                                        $"PCB={l_strPCBA}",
                                                                                                        $"Part Number={l_strPN}",
                                                                                                        $"Short Description={l_strShortDesc}",
                                                                                                        $"Value={l_strValueModify}",
                                                                                                   } ) ),
                                                                ManageDataBase.Access.READ ) ;
                // The user sees the number of matching rows and can cancel before anything is
                // written.
                if( MessageBox.Show( $"Do you want to update {l_dtSameRefs.Rows.Count} refs having the same PN & Short Description & Value in this PCB ?", "Update All ref.", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation ) == DialogResult.Cancel )
                    return false;
                Utils.WaitCursor();
                string l_strNewDesc = m_Main.FormAdd.GetValue( "BOM", "Short Description" );
                string l_strComment = m_Main.FormAdd.GetValue( "BOM", "Comment" );
                string l_strNoExp   = m_Main.FormAdd.GetValue( "BOM", "NoExport" );
                // Each matching row gets its own UPDATE. A row without a snapshot gets one first,
                // with the same first-time-only rule as the single path.
                foreach( DataRow l_dr in l_dtSameRefs.Rows ) {
                    List<string> l_listFieldValues = new List<string>();
                    string l_strBOMID       = l_dr[0].ToString();
                    string l_strOldFV       = m_Main.RequestSimplifier.DataBOM( l_strBOMID, "OldFieldValue" );
                    if( string.IsNullOrEmpty( l_strOldFV ) ) {
                        l_listFieldValues.Add( $"OldFieldValue={OldFieldValueValueKey}{m_Main.RequestSimplifier.DataBOM( l_strBOMID, "Value" )}"+
                                        $"{OldFieldValueSep}{OldFieldValueDescKey}{m_Main.RequestSimplifier.DataBOM( l_strBOMID, "Short Description" )}" );
                    }
                    l_listFieldValues.Add( $"Short Description={l_strNewDesc}" );
                    // The Value read from the form at the top of the method is written to every
                    // matching row.
                    l_listFieldValues.Add( $"Value={l_strValue}" );
                    l_listFieldValues.Add( $"Modified=1" );
                    l_listFieldValues.Add( $"Comment={l_strComment}" );
                    l_listFieldValues.Add( $"NoExport={l_strNoExp}" );
                    // SC_PN is written only for an SC value. Otherwise its stored content is left
                    // as it is.
                    if( l_strValue.ToUpper() == "SC" ) l_listFieldValues.Add( $"SC_PN={l_strSCPN}" );
                    string l_strCondition = MySQLRequestCreator.CreateCondition( "BOM", "BOM ID", l_strBOMID );
                    m_Main.DVPELEC.SendRequest( MySQLRequestCreator.UpdateTable( "BOM", l_listFieldValues.ToArray(), l_strCondition ), ManageDataBase.Access.READ );
                }
                Utils.DefaultCursor();
                MessageBox.Show( $"{l_dtSameRefs.Rows.Count} refs have been updated", "Update All ref.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
            }
            return true;
        }

        /// <summary>
        /// For a single row it fills the form with the original values and sends the form. For all
        /// matching rows it writes to the database itself and then closes the form.
        /// </summary>
        private void SetBackPNProperties( string x_strBOMID, bool x_multi ) {
            if( !x_multi ) {
                string l_strValNInitDesc = m_Main.RequestSimplifier.DataBOM( x_strBOMID, "OldFieldValue" ),
                       l_strVal, l_strDesc;
                if( !string.IsNullOrEmpty( l_strValNInitDesc ) ) {
                    // Example: "Val:10k|SDesc:Res" splits into "Val:10k" and "SDesc:Res".
                    // Substring(4) gives "10k" and Substring(6) gives "Res".
                    string[] l_fields = l_strValNInitDesc.Split( OldFieldValueSep );
                    l_strVal  = l_fields[0].Substring( OldFieldValueValueKey.Length );
                    l_strDesc = l_fields[1].Substring( OldFieldValueDescKey.Length );
                } else {
                    if( MessageBox.Show( "The old properties of this ref. has not been saved before, the application can set back this ref. to its PN properties, are you sure you want to do it ?", "Set Back Ref.", MessageBoxButtons.OKCancel, MessageBoxIcon.Question ) == DialogResult.Cancel )
                        return;
                    // With no snapshot, the fallback takes Value and Short Description from the
                    // PartNumber table for the part number now shown in the form.
                    string l_strCond = MySQLRequestCreator.CreateCondition( "PartNumber",
                                                                            "Part Number",
                                                                            m_Main.FormAdd.GetValue( "BOM", "Part Number" ) );
                    DataTable l_dtPN = m_Main.DVPELEC.SendRequest( MySQLRequestCreator.SelectInTable( "PartNumber", new string[] { "Short Description", "Value" }, l_strCond ), ManageDataBase.Access.READ );
                    if( l_dtPN.Rows.Count > 0 ) {
                        l_strVal  = l_dtPN.Rows[0]["Value"].ToString();
                        l_strDesc = l_dtPN.Rows[0]["Short Description"].ToString();
                    } else {
                        MessageBox.Show( "Initial PN not found, impossible to get back the ref. properties", "Set Back Ref.", MessageBoxButtons.OK, MessageBoxIcon.Hand );
                        return;
                    }
                }
                m_Main.FormAdd.SetValue( "BOM", "Short Description", l_strDesc, false );
                m_Main.FormAdd.SetValue( "BOM", "Value", l_strVal, false );
                // A restored SC value keeps Modified at 1 and keeps SC_PN. Any other value sets
                // Modified to 0 and clears SC_PN in the form.
                bool l_isSC = l_strVal.ToUpper() == "SC";
                m_Main.FormAdd.SetValue( "BOM", "Modified", l_isSC ? "1" : "0", false );
                if( !l_isSC ) m_Main.FormAdd.SetValue( "BOM", "SC_PN", "", false );
                m_Main.FormAdd.SetValue( "BOM", "Comment", "", false );
                m_Main.FormAdd.SetValue( "BOM", "NoExport", "0", false );
                // The single path saves through the form, so the form's HasBeenSentToDB flag
                // triggers the list refresh when it closes.
                m_Main.FormAdd.SendToDataBase();
            } else {
                // Matching rows are chosen with the same four criteria as in OnBeforeUpdate, using
                // the clicked row's stored values.
                string l_strPCBA  = m_Main.RequestSimplifier.DataBOM( x_strBOMID, "PCB" ),
                       l_strPN    = m_Main.RequestSimplifier.DataBOM( x_strBOMID, "Part Number" ),
                       l_strVal   = m_Main.RequestSimplifier.DataBOM( x_strBOMID, "Value" ),
                       l_strDesc  = m_Main.RequestSimplifier.DataBOM( x_strBOMID, "Short Description" );
                DataTable l_dtSameRefs = m_Main.DVPELEC.SendRequest( MySQLRequestCreator.SelectInTable( "BOM",
                                                                                                   new string[] {
                                                                                                    "BOM ID",
                                                                                                   },
                                                                                                   MySQLRequestCreator.CreateCondition( "BOM", new string[] {
                                                                                                        $"PCB={l_strPCBA}",
                                                                                                        $"Part Number={l_strPN}",
                                                                                                        $"Short Description={l_strDesc}",
                                                                                                        $"Value={l_strVal}",
                                                                                                   } ) ),
                                                                ManageDataBase.Access.READ );
                if( MessageBox.Show( $"Do you want to set back {l_dtSameRefs.Rows.Count} refs having the same PN & Short Description & Value in this PCB ?", "Set Back All ref.", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation ) == DialogResult.Cancel )
                    return;
                Utils.WaitCursor();
                int l_iNbUpdated = 0;
                foreach( DataRow l_dr in l_dtSameRefs.Rows ) {
                    List<string> l_listFieldValues = new List<string>();
                    string l_strBOMID          = l_dr[0].ToString();
                    string l_strValNInitDesc = m_Main.RequestSimplifier.DataBOM( l_strBOMID, "OldFieldValue" );
                    // Rows without a snapshot are skipped, so they keep their current values and
                    // are not counted.
                    if( !string.IsNullOrEmpty( l_strValNInitDesc ) ) {
                        string[] l_fields = l_strValNInitDesc.Split( OldFieldValueSep );
                        string l_strIniVal = l_fields[0].Substring( OldFieldValueValueKey.Length );
                        l_listFieldValues.Add( $"Value={l_strIniVal}" );
                        l_listFieldValues.Add( $"Short Description={l_fields[1].Substring( OldFieldValueDescKey.Length )}" );
                        string l_strModified = l_strIniVal.ToUpper() == "SC" ? "1" : "0";
                        l_listFieldValues.Add( $"Modified={l_strModified}" );
                        if( l_strModified == "0" )
                            l_listFieldValues.Add( $"SC_PN=NULL" );
                        l_listFieldValues.Add( $"Comment=NULL" );
                        l_listFieldValues.Add( $"NoExport=0" );
                        string l_strCondition = MySQLRequestCreator.CreateCondition( "BOM", "BOM ID", l_strBOMID );
                        m_Main.DVPELEC.SendRequest( MySQLRequestCreator.UpdateTable( "BOM", l_listFieldValues.ToArray(), l_strCondition ), ManageDataBase.Access.READ );
                        l_iNbUpdated++;
                    }
                }
                Utils.DefaultCursor();
                // Example: if 5 rows match and 3 have a snapshot, the message reports "3/5" and
                // names the missing initial properties.
                if( l_iNbUpdated == l_dtSameRefs.Rows.Count )
                    MessageBox.Show( $"{l_iNbUpdated} refs have been set back with their initial properties", "Set Back All ref.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
                else
                    MessageBox.Show( $"{l_iNbUpdated}/{l_dtSameRefs.Rows.Count} refs have been set back with their initial properties (remaining ones cannot be set back due to missing initial properties)", "Set Back All ref.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );

                // The flag is set before Close so the after-closing handler refreshes the lists.
                // DataChanged is cleared because these edits did not go through the form's fields.
                m_multiUpdated = true;
                m_Main.FormAdd.DataChanged = false;
                m_Main.FormAdd.Close();
            }
        }

        /// <summary>
        /// Entry point for editing the reference whose BOM ID is given. An unknown ID only shows a
        /// message.
        /// </summary>
        public void ModifyReference( string x_strBOMID ) {
            if( m_Main.RequestSimplifier.FieldValueExists( "BOM", "BOM ID", x_strBOMID ) ) {
                string l_strValue = m_Main.RequestSimplifier.DataBOM( x_strBOMID, "Value" );
                // For a row that is NC or SC, the Value to restore becomes the part number's own
                // Value, so unticking a box puts back a real value. For example, an NC row with a
                // 10k part number restores 10k. Otherwise the row's current Value is used.
                bool l_chkNCValue = l_strValue == "NC", l_chkSCValue = l_strValue == "SC";
                if( l_chkNCValue || l_chkSCValue ) l_strValue = m_Main.RequestSimplifier.DataPartNumber( m_Main.RequestSimplifier.DataBOM( x_strBOMID, "Part Number" ), "Value" );
                // FormAdd is replaced with a new form, and every hook below is attached to that
                // instance.
                m_Main.FormAdd = new AddInDataBase( m_Main.DVPELEC, m_Main.Params.InsertBOMReference );
                m_Main.FormAdd.ChangeMode( x_strBOMID );
                // SC_PN can be edited only when the loaded Value is SC.
                m_Main.FormAdd.EnableTB( "BOM", "SC_PN", m_Main.FormAdd.GetValue( "BOM", "Value" ).ToUpper() == "SC" );
                m_Main.FormAdd.SetValue( "BOM", "Modified", "1", false );

                // The two check boxes exclude each other: ticking either one disables the other.
                // Each one sets Value to NC or SC, and unticking puts back the value saved above.
                CheckBox l_chkNC = m_Main.FormAdd.AddCheckBox( "Not Mounted", new Point( -100, 0 ) );
                // x_en is the Short Circuit box's new state. It also turns the SC_PN field on or
                // off.
                CheckBox l_chkSC = m_Main.FormAdd.AddCheckBox( "Short Circuit", new Point( 50, -24 ), ( x_en ) => {
                    l_chkNC.Enabled = !x_en;
                    m_Main.FormAdd.EnableTB( "BOM", "SC_PN", x_en );
                    if( x_en )
                        m_Main.FormAdd.SetValue( "BOM", "Value", "SC", false );
                    else
                        m_Main.FormAdd.SetValue( "BOM", "Value", l_strValue, false );
                } );
                l_chkNC.CheckedChanged += new EventHandler( ( _, __ ) => {
                    l_chkSC.Enabled = !l_chkNC.Checked;
                    if( l_chkNC.Checked )
                        m_Main.FormAdd.SetValue( "BOM", "Value", "NC", false );
                    else
                        m_Main.FormAdd.SetValue( "BOM", "Value", l_strValue, false );
                } );

                // These are set after the handlers are attached. A true value on Not Mounted fires
                // CheckedChanged, which disables Short Circuit and writes NC to Value.
                l_chkNC.Checked = l_chkNCValue;
                l_chkSC.Checked = l_chkSCValue;

                // Each pair gives a label and a tooltip, one for updating this reference only and
                // one for updating all matching references.
                m_Main.FormAdd.AddButtonMultiModify(
                    new string[] {
                    " This reference",
                    "Set the reference with these ref. properties"
                    },
                    new string[] {
                    "Update All references",
                    "Set all the references having the same PN & values with these ref. properties"
                    }
                );
                // Adds the two restore buttons built by InitListAddedButtonBOMReference.
                m_Main.FormAdd.AddButtonArea( 1, 150, InitListAddedButtonBOMReference( x_strBOMID ) );
                m_Main.FormAdd.OnAfterClosing += new Action( () => {
                    // The flag is cleared here so it does not carry over to the next edit. The ?.
                    // skips the refresh when no PCBA details form is open.
                    if( m_Main.FormAdd.HasBeenSentToDB || m_multiUpdated ) { // if form closed after update or multi update, refresh list
                        m_multiUpdated = false;
                        m_Main.FormPCBADetails?.RefreshLists();
                    }
                } );
                // Binds the BOM ID, so the form's hook only has to pass the multi flag.
                m_Main.FormAdd.OnBeforeUpdate += new System.Func<bool, bool>( ( x_multi ) => OnBeforeUpdate( x_strBOMID, x_multi ) );
            } else {
                MessageBox.Show( "BOM reference not found, please select a row in the list", "Modify reference", MessageBoxButtons.OK, MessageBoxIcon.Hand );
                return;
            }
        }

        /// <summary>
        /// Builds two buttons, each asking for confirmation first. Index 0 restores all matching
        /// rows and index 1 restores only this row.
        /// </summary>
        private List<STParamsButton> InitListAddedButtonBOMReference( string x_strBOMID ) {
            List<STParamsButton> l_listButtons = new List<STParamsButton>();

            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    if( MessageBox.Show( "Are you sure you want to set back all the ref. to their initial properties ?", "Modify All Ref.", MessageBoxButtons.OKCancel, MessageBoxIcon.Question ) == DialogResult.OK )
                        SetBackPNProperties( x_strBOMID, true );
                } ),
                m_bEnable     = true,
                m_iIndex      = 0,
                m_strBtnText  = "Back All to initial ref. prop.",
                m_strToolTipText = "Set all the references having the same PN & Short Description & values back to their inital ref. properties"
            } );
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    if( MessageBox.Show( "Are you sure you want to set back this ref. to its initial properties ?", "Modify Ref.", MessageBoxButtons.OKCancel, MessageBoxIcon.Question ) == DialogResult.OK )
                        SetBackPNProperties( x_strBOMID, false );
                } ),
                m_bEnable     = true,
                m_iIndex      = 1,
                m_strBtnText  = "Back This to initial ref. prop.",
                m_strToolTipText = "Set this reference back to its initial ref. properties"
            } );

            return l_listButtons;
        }
        #endregion
    }
}
