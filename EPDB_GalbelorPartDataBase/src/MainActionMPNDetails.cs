/*
 * Provides the button bar and the list double-click actions for the MPN details window. Each
 * action reads the selected PN, short description or case from m_Main.FormMPNDetails when it runs,
 * not when the buttons are built. It then passes that value to the part-number or case tab
 * actions, or copies it to the clipboard. The three double-click mappings call the same actions as
 * buttons 0, 1 and 6, which matches the key hints in those labels.
 */
namespace EPDB_GalbelorPartDataBase {
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using EPDB_GalbelorPartDataBase.Properties;
    using Tools;
    using GUI;

    public class MainActionMPNDetails {
        #region Data members
        /// <summary>
        /// Main window that supplies the MPN details form, the part-number and case tab actions,
        /// and the current edit form.
        /// </summary>
        private MainForm m_Main;
        #endregion

        #region Constructors
        public MainActionMPNDetails( MainForm x_Main ) {
            m_Main = x_Main;
        }
        #endregion

        #region Properties
        #endregion

        #region Methods
        /// <summary>
        /// The list order follows m_iIndex from 0 to 8. Slot 7 is a hidden placeholder, so
        /// "Associated PCBAs" stays at index 8.
        /// </summary>
        public List<STParamsButton> InitListMPNDetailsBottom() {
            List<STParamsButton> l_listButtons = new List<STParamsButton>();

            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    // Nothing happens when no PN is selected.
                    if( m_Main.FormMPNDetails.PartNumber != "" ) {
                        m_Main.m_ActTabPN.ModifyPartNumber( m_Main.FormMPNDetails.PartNumber );
                        // The handler is attached after ModifyPartNumber, so it goes on the form
                        // that call leaves in FormAdd. The MPN list is refreshed only if that form
                        // saved to the database.
                        m_Main.FormAdd.OnAfterClosing += new Action( () => {
                            if( m_Main.FormAdd.HasBeenSentToDB ) {
                                m_Main.FormMPNDetails.RefreshList();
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
                    // The MPN list control is passed along with the selected PN.
                    m_Main.m_ActTabPN.PNDetails( m_Main.FormMPNDetails.PartNumber, m_Main.FormMPNDetails.m_SqlListMPN );
                } ),
                m_bEnable = true,
                m_iIndex = 1,
                m_strBtnText = "View PN/MPNs (DClic)",
                m_strToolTipText = "View the MPNs attached to the selected PN",
                m_icon = Resources.ViewMPN
            } );
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    m_Main.m_ActTabPN.ViewPartNumber( m_Main.FormMPNDetails.PartNumber );
                } ),
                m_bEnable = true,
                m_iIndex = 2,
                m_strBtnText = "View PN",
                m_strToolTipText = "View the PN",
                m_icon = Resources.ViewDoc
            } );
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    // SafeClipboard is a string extension method, called here on the selected part
                    // number.
                    m_Main.FormMPNDetails.PartNumber.SafeClipboard();
                } ),
                m_bEnable = true,
                m_iIndex = 3,
                m_strBtnText = "Clipboard PN",
                m_strToolTipText = "Copy the selected PN Name to the clipboard",
                m_icon = Resources.Clipboard
            } );
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    m_Main.FormMPNDetails.ShortDesc.SafeClipboard();
                } ),
                m_bEnable = true,
                m_iIndex = 4,
                m_strBtnText = "Clipboard Short Desc.",
                m_strToolTipText = "Copy the selected PN Short Description to the clipboard",
                m_icon = Resources.Clipboard
            } );
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    m_Main.FormMPNDetails.Case.SafeClipboard();
                } ),
                m_bEnable = true,
                m_iIndex = 5,
                m_strBtnText = "Clipboard Case",
                m_strToolTipText = "Copy the selected PN Case to the clipboard",
                m_icon = Resources.Clipboard
            } );
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    m_Main.m_ActTabCase.ViewCase( m_Main.FormMPNDetails.Case, m_Main.FormMPNDetails.m_SqlListMPN );
                } ),
                m_bEnable = true,
                m_iIndex = 6,
                m_strBtnText = "View Case (S+DClic)",
                m_strToolTipText = "View the selected PN Case",
                m_icon = Resources.ViewCase
            } );
            // This entry has no action and is disabled and hidden. It only fills index 7.
            l_listButtons.Add( new STParamsButton {
                m_bEnable = false,
                m_iIndex = 7,
                m_strBtnText = "Hidden btn",
                m_bHide = true
            } );
            l_listButtons.Add( new STParamsButton {
                m_ActButton = new Action( () => {
                    // Searches for every PCBA that uses the selected PN, again passing the MPN
                    // list.
                    m_Main.m_ActTabPN.SearchPNinPCBA( m_Main.FormMPNDetails.PartNumber, m_Main.FormMPNDetails.m_SqlListMPN );
                } ),
                m_bEnable = true,
                m_iIndex = 8,
                m_strBtnText = "Associated PCBAs",
                m_strToolTipText = "Search all PCBAs containing the selected PN",
                m_icon = Resources.Find
            } );

            return l_listButtons;
        }

        /// <summary>
        /// Double-click mappings: Ctrl opens the PN editor, Shift opens the case, and a plain
        /// double-click shows PN details. Unlike button 0, the Ctrl action does not check for an
        /// empty PN and attaches no refresh handler.
        /// </summary>
        public ActionSQlList InitActionSqlListMPNDetails() {
            return new ActionSQlList {
                m_ActDClickControlSqlList = new Action( () => {
                    m_Main.m_ActTabPN.ModifyPartNumber( m_Main.FormMPNDetails.PartNumber );
                } ),
                m_ActDClickShiftSqlList = new Action( () => {
                    m_Main.m_ActTabCase.ViewCase( m_Main.FormMPNDetails.Case, m_Main.FormMPNDetails.m_SqlListMPN );
                } ),
                m_ActDClickSqlList = new Action( () => {
                    m_Main.m_ActTabPN.PNDetails( m_Main.FormMPNDetails.PartNumber, m_Main.FormMPNDetails.m_SqlListMPN );
                } ),
            };
        }
        #endregion
    }
}
