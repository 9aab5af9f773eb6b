/*
 * Supplies the button lists and double-click actions for the mating-part window, and each action
 * reads the current selection from m_Main.FormMatesDetails when it is clicked, not when the list
 * is built. Adding and deleting mating links writes MatesWith rows through DVPELEC and then calls
 * Refresh to reload the open MatesDetails windows. The other actions pass the selected PN or Case
 * on to the PN and Case tab actions held by MainForm. FormMatesDetails must therefore be set
 * before any of these actions runs, since every lambda reads it through m_Main.
 */
namespace EPDB_GalbelorPartDataBase {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    using EPDB_GalbelorPartDataBase.Properties;
    using Tools;
    using GUI;

    /// <summary>
    /// Supplies the buttons and double-click actions for the mating-part (MatesWith) detail view.
    /// </summary>
    public class MainActionMatesDetails {
        #region Data members
        /// <summary>
        /// m_Main is the only state this class keeps. Through it the class reaches the database
        /// connection, the request helpers, the open mates window, FormAdd and the tab action
        /// objects.
        /// </summary>
        private MainForm m_Main;
        #endregion

        #region Constructors
        public MainActionMatesDetails( MainForm x_Main ) {
            m_Main = x_Main;
        }
        #endregion

        #region Properties
        #endregion

        #region Methods
        /// <summary>
        /// Refreshes every open MatesDetails window, not just the current one, but only for users
        /// with update rights.
        /// </summary>
        private void Refresh() {
            // This check gates only the reload. By the time Refresh is called, the insert or
            // delete has already been sent.
            if( Global.UserAccess.Update ) {
                // OfType filters Application.OpenForms down to MatesDetails instances, so windows
                // that list the mates of other PNs reload too and stay consistent with the new
                // MatesWith rows.
                foreach( MatesDetails l_frm in Application.OpenForms.OfType<MatesDetails>() ) {
                    l_frm.RefreshList();
                }
            }
        }

        /// <summary>
        /// Links x_PN to a user-entered PN in MatesWith. The entered PN must already exist, and
        /// empty or cancelled input does nothing.
        /// </summary>
        private void AddMating( string x_PN ) {
            // The text box starts empty, and the prompt names x_PN so the user can see which PN
            // the new link is for.
            string l_strPNMates = $"{Tools.CustomMessage.InputMessage.Show( $"Enter the PN to added to mating list of the PN '{x_PN}", "", "Add Mating PN" )}";
            // The interpolation turns a null result into "", and both cases are rejected here.
            if( l_strPNMates != "" && l_strPNMates != null ) {
                // Only the existence of the entered PN is checked before the insert. For example,
                // typing a PN missing from the PartNumber table shows the error and writes
                // nothing.
                if( !m_Main.RequestSimplifier.PNExist( l_strPNMates ) ) {
                    MessageBox.Show( $"The PN '{l_strPNMates}' doesn not exist\nPlease create it or select an existing one", "Add Mates With", MessageBoxButtons.OK, MessageBoxIcon.Hand );
                } else {
                    // The link is stored in one row, with x_PN as PartNumber1 and the entered PN
                    // as PartNumber2.
                    m_Main.DVPELEC.SendRequest( MySQLRequestCreator.InsertInTable( "MatesWith", new string[] {
                    "PartNumber1=" + x_PN,
                    "PartNumber2=" + l_strPNMates
                } ), ManageDataBase.Access.WRITE );
                    // Refresh runs only after a successful insert. Rejected input leaves the lists
                    // as they are.
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Deletes one MatesWith row by ID after confirmation, and re-checks that the ID exists
        /// because the list may be stale.
        /// </summary>
        private void DeleteMating( string x_ID, string x_selPN ) {
            // Cancel returns before any lookup, so no database request is made.
            if( MessageBox.Show( $"Are you sure you want to delete this 'Mates With' PN '{x_selPN}'", "Delete Mates With", MessageBoxButtons.OKCancel, MessageBoxIcon.Question ) == DialogResult.Cancel )
                return;

            if( m_Main.RequestSimplifier.MatesIDExist( x_ID ) ) {
                // The delete condition matches on ID alone, so only rows with that ID are removed,
                // whichever PartNumber column holds the selected PN.
                m_Main.DVPELEC.SendRequest( MySQLRequestCreator.DeleteTableRowFromCond( "MatesWith", MySQLRequestCreator.CreateCondition( "MatesWith", new string[] { "ID=" + x_ID } ) ), ManageDataBase.Access.WRITE );
                Refresh();
            } else {
                // This message appears when the ID read from the list no longer matches a
                // MatesWith row. Nothing is deleted in that case.
                MessageBox.Show( $"Mates With ID '{x_ID}' not found\nPlease select a Mates With PN or check if it exists", "Delete Mates With", MessageBoxButtons.OK, MessageBoxIcon.Hand );
            }
        }

        /// <summary>
        /// The m_iIndex values fix the button positions. Index 7 is a hidden placeholder that keeps
        /// Search in PCBA in the last slot.
        /// </summary>
        public List<STParamsButton> InitListMatesDetailsBottom() {
            // A new list is built on each call, so each caller gets its own STParamsButton
            // instances.
            List<STParamsButton> l_listButtons = new List<STParamsButton>();

            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    // ModifyPartNumber is expected to create a new FormAdd. The close handler is
                    // attached to that new form so the list refreshes only after a save.
                    if( m_Main.FormMatesDetails.SelPartNumber != "" ) {
                        // Reached only when a PN is selected. With an empty selection the click
                        // does nothing.
                        m_Main.m_ActTabPN.ModifyPartNumber( m_Main.FormMatesDetails.SelPartNumber );
                        m_Main.FormAdd.OnAfterClosing += new Action( () => {
                            if( m_Main.FormAdd.HasBeenSentToDB ) {
                                // Only the window stored in m_Main.FormMatesDetails reloads here,
                                // unlike Refresh, which reloads every open MatesDetails window.
                                m_Main.FormMatesDetails.RefreshList();
                            }
                        } );
                    }
                } ),
                m_bEnable = true,
                m_iIndex  = 0,
                m_strBtnText = "Modify PN (C+DClic)",
                m_strToolTipText = "Modify the selected PN",
                m_icon = Resources.EditDoc
            } );
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    // The list control is passed along with the PN, which is also how the Case and
                    // PCBA search actions below are called.
                    m_Main.m_ActTabPN.PNDetails( m_Main.FormMatesDetails.SelPartNumber, m_Main.FormMatesDetails.m_SqlListPN );
                } ),
                m_bEnable = true,
                m_iIndex = 1,
                m_strBtnText = "View PN/MPNs (DClic)",
                m_strToolTipText = "View the MPNs attached to the selected PN",
                m_icon = Resources.ViewMPN
            } );
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    m_Main.m_ActTabPN.ViewPartNumber( m_Main.FormMatesDetails.SelPartNumber );
                } ),
                m_bEnable = true,
                m_iIndex = 2,
                m_strBtnText = "View PN",
                m_strToolTipText = "View the PN",
                m_icon = Resources.ViewDoc
            } );
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    // Because the selection is read when the button is clicked, the copied text
                    // always matches the row selected at that moment.
                    m_Main.FormMatesDetails.SelPartNumber.SafeClipboard();
                } ),
                m_bEnable = true,
                m_iIndex = 3,
                m_strBtnText = "Clipboard PN",
                m_strToolTipText = "Copy the selected PN Name to the clipboard",
                m_icon = Resources.Clipboard
            } );
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    // Same pattern as the PN copy, using the selected row's short description.
                    m_Main.FormMatesDetails.SelShortDesc.SafeClipboard();
                } ),
                m_bEnable = true,
                m_iIndex = 4,
                m_strBtnText = "Clipboard Short Desc.",
                m_strToolTipText = "Copy the selected PN Short Description to the clipboard",
                m_icon = Resources.Clipboard
            } );
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    m_Main.FormMatesDetails.SelCase.SafeClipboard();
                } ),
                m_bEnable = true,
                m_iIndex = 5,
                m_strBtnText = "Clipboard Case",
                m_strToolTipText = "Copy the selected PN Case to the clipboard",
                m_icon = Resources.Clipboard
            } );
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    // This action uses SelCase, not the PN, so it opens the Case of the selected
                    // part.
                    m_Main.m_ActTabCase.ViewCase( m_Main.FormMatesDetails.SelCase, m_Main.FormMatesDetails.m_SqlListPN );
                } ),
                m_bEnable = true,
                m_iIndex = 6,
                m_strBtnText = "View Case (S+DClic)",
                m_strToolTipText = "View the selected PN Case",
                m_icon = Resources.ViewCase
            } );
            // No m_ActButton is set for this entry. It is disabled and hidden, so it only takes up
            // index 7.
            l_listButtons.Add( new STParamsButton {
                m_bEnable = false,
                m_iIndex = 7,
                m_strBtnText = "Hidden btn",
                m_bHide = true
            } );
            // Index 8 places this button after the hidden placeholder.
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    m_Main.m_ActTabPN.SearchPNinPCBA( m_Main.FormMatesDetails.SelPartNumber, m_Main.FormMatesDetails.m_SqlListPN );
                } ),
                m_bEnable = true,
                m_iIndex = 8,
                m_strBtnText = "Search in PCBA",
                m_strToolTipText = "Search the PN in PCBAs",
                m_icon = Resources.Find
            } );

            return l_listButtons;
        }

        /// <summary>
        /// Add works on CurPartNumber, the PN whose mates are listed, while Delete works on the
        /// selected row's ID and PN.
        /// </summary>
        public List<STParamsButton> InitListMatesDetailsAdd() {
            List<STParamsButton> l_listButtons = new List<STParamsButton>();

            // The lambda reads CurPartNumber when clicked, so the new link goes to the PN whose
            // mates are listed, even when another row is selected.
            l_listButtons.Add( new STParamsButton {
                m_ActButton      = new Action( () => AddMating( m_Main.FormMatesDetails.CurPartNumber ) ),
                m_bEnable        = true,
                m_iIndex         = 0,
                m_strBtnText     = "Add Mating PN",
                m_strToolTipText = "Add a mating PN to the selected PN",
                m_icon           = Resources.PlugAdd
            } );
            // The ID comes from the selected row of m_SqlListPN. SelPartNumber is used only in the
            // confirmation and error text.
            l_listButtons.Add( new STParamsButton {
                m_ActButton      = new Action( () => DeleteMating( m_Main.FormMatesDetails.m_SqlListPN.GetData( "ID" ), m_Main.FormMatesDetails.SelPartNumber ) ),
                m_bEnable        = true,
                m_iIndex         = 1,
                m_strBtnText     = "Delete Mating PN",
                m_strToolTipText = "Delete the mating PN of the selected PN",
                m_icon           = Resources.PlugRemove
            } );

            return l_listButtons;
        }

        /// <summary>
        /// Double-click opens PN details, Ctrl+double-click modifies the PN, and Shift+double-click
        /// views the Case, as the button labels hint.
        /// </summary>
        public ActionSQlList InitActionSqlListMatesDetails() {
            // Ctrl+double-click calls ModifyPartNumber directly. Unlike the Modify PN button, it
            // attaches no close handler, so saving from there does not reload this list.
            return new ActionSQlList {
                m_ActDClickControlSqlList = new Action( () => m_Main.m_ActTabPN.ModifyPartNumber( m_Main.FormMatesDetails.SelPartNumber ) ),
                m_ActDClickShiftSqlList = new Action( () => m_Main.m_ActTabCase.ViewCase( m_Main.FormMatesDetails.SelCase, m_Main.FormMatesDetails.m_SqlListPN ) ),
                m_ActDClickSqlList = new Action( () => m_Main.m_ActTabPN.PNDetails( m_Main.FormMatesDetails.SelPartNumber, m_Main.FormMatesDetails.m_SqlListPN ) ),
            };
        }
        #endregion
    }
}
