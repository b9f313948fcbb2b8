/*
 * Loads the per-form printing settings into a table that the view binds to and fills a list of
 * installed printers. When saved, it turns the table's rows back into UserDlyFormsInfo objects and
 * hands them to UserDlyForms.Reset. SetDetailInfo must run before SaveCommandExecute, because both
 * work on the formList table that SetDetailInfo creates. The UserDlyFormsInfo property exposes
 * that same table object, so changes to its rows are what get saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows;
using System.Data;
using Zenmetra.ViewModels;
using Zenmetra.Utility;
using Zenmetra.Models;
using Zenmetra.BLL;
using PrintQueues;

namespace UserDlyFormsPrinting
{
    class UserDlyFormsViewModel : ZenmetraViewModel
    {

        /// <summary>
        /// Set only by SetDetailInfo and read back row by row when saving; it stays null until
        /// SetDetailInfo runs.
        /// </summary>
        private DataTable formList;

        #region 可选打印机列表信息
        private object logMessage;

        private UserDlyForms userDlyForms = new UserDlyForms();
        private ObservableCollection<string> printers;

        /// <summary>
        /// 可选打印机列表信息
        /// </summary>
        public ObservableCollection<string> Printers
        {

            get
            {
                return printers;
            }
            set
            {
                if (printers != value)
                {
                    printers = value;
                    // Raised only when a different collection instance is assigned, not when items
                    // are added to the current one.
                    RaisePropertyChanged("Printers");
                }
            }
        }
        #endregion



        #region UserDlyFormsInfo
        private DataTable userDlyFormsInfo;
        /// <summary>
        /// UserDlyFormsInfo
        /// </summary>
        public DataTable UserDlyFormsInfo
        {
            get
            {
                return userDlyFormsInfo;
            }
            set
            {
                // Reference comparison, so assigning the same table again raises no change
                // notification.
                if (userDlyFormsInfo != value)
                {
                    userDlyFormsInfo = value;

                    RaisePropertyChanged("UserDlyFormsInfo");
                }
            }
        }
        #endregion

        #region SetDetailInfo
        /// <summary>
        /// SetDetailInfo
        /// </summary>
        public void SetDetailInfo()
        {
            // The table comes from the data layer; the Number column is added locally for display
            // and is not read back on save.
            this.formList = this.userDlyForms.GetList(false);
            this.formList.Columns.Add("Number", typeof(string));
            this.Printers = new ObservableCollection<string>();
            //序号（从1开始）
            int index = 1;
            foreach (DataRow dr in this.formList.Rows)
            {
                // Rows are numbered in table order from 1, so three rows get 1, 2 and 3.
                dr["Number"] = index++;
            }
            // Assigned after numbering so the view receives the rows with Number already filled.
            this.UserDlyFormsInfo = this.formList;

            try
            {
                // A failure here leaves the view with the data rows and an empty printer list,
                // since Printers was already replaced above.
                var printers = PrintQueueNames.GetInstallPrinter();
                for (int x = 0; x < printers.Count; x++)
                {
                    string printer = printers[x].ToString();
                    this.Printers.Add(printer);
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                // Adds a hint to check printer settings only when the error text mentions the
                // printer name.
                if (msg.Contains("打印机名"))
                { 
                    msg += "\r\n请检查打印机设置是否正确。";
                }
                MessageBox.Show(msg, "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        #endregion
        /// <summary>
        /// Save execution
        /// </summary>
        /// <param name="window"></param>
        protected override void SaveCommandExecute(Window window)
        {
            List<UserDlyFormsInfo> lstInfo = new List<UserDlyFormsInfo>();
            UserDlyFormsInfo info = null;

            // Every row is rebuilt into a fresh UserDlyFormsInfo; Number is not copied.
            foreach (DataRow drInfo in this.formList.Rows)
            {
                info = new UserDlyFormsInfo();
                info.FormName = MySqlHelperUtil.GetString(drInfo, "FormName");
                info.PrinterName = MySqlHelperUtil.GetString(drInfo, "PrinterName");
                info.DlyCorpId = MySqlHelperUtil.GetInt(drInfo, "DlyCorpId");
                info.MatchKeyword = MySqlHelperUtil.GetString(drInfo, "MatchKeyword");
                info.DeleteStatus = MySqlHelperUtil.GetInt(drInfo, "DeleteStatus");
                info.MdType = MySqlHelperUtil.GetInt(drInfo, "MdType");
                lstInfo.Add(info);

            }

            // With no rows there is nothing to pass to Reset, so the dialog simply closes as
            // accepted.
            if (lstInfo.Count == 0)
            {
                window.DialogResult = true;
                window.Close();
            }
            else
            {
                int result = this.userDlyForms.Reset(lstInfo, false);
                // Only -1 counts as failure; any other value closes the dialog as accepted.
                if (result != -1)
                {
                    MessageBox.Show("保存成功!", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    window.DialogResult = true;
                    window.Close();
                }
                else
                {
                    // On failure the window stays open so the user can edit and save again.
                    MessageBox.Show("请修改后保存!", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
    }
}
