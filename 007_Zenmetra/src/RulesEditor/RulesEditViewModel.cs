/*
 * Edit dialog for one delivery rule: the constructor fills the province/city/district pickers and
 * the list of delivery-form formats, and in edit mode preselects the rule's saved values. The save
 * command then copies the chosen region names, form name and cleaned fields back into the rule. It
 * inserts or updates the rule through the shared Rules object and closes the window only when that
 * call returns a positive result. Validation goes through IDataErrorInfo and
 * CanSaveCommandExecute, both keyed on whether a form format is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;

using Dialogs;
using log4net;
using RegionLookup;

using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace RulesEditor
{
    /// <summary>
    /// Binds WPF views to a RulesInfo being added or edited, and reports per-property errors
    /// through IDataErrorInfo.
    /// </summary>
    internal class RulesEditViewModel:ZenmetraViewModel,IDataErrorInfo
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region define member variates

        /// <summary>
        /// Both data-access objects are static, so every instance of this view model uses the same
        /// two objects.
        /// </summary>
        private static readonly UserDlyForms userDlyForms = new UserDlyForms();
        private static readonly Rules rulesBll = new Rules();

        /// <summary>
        /// Held as object and cast to RulesInfo in the property, so the setter's inequality check
        /// compares references only.
        /// </summary>
        private object currentRulesInfo;

        private object currentWayBillInfo;

        /// <summary>
        /// 省市区信息
        /// </summary>
        private object regionBingding;

        /// <summary>
        /// 面单格式的列表
        /// </summary>
        private ObservableCollection<UserDlyFormsInfo> mdList;

        /// <summary>
        /// 被选中的面单格式
        /// </summary>
        private object mdListSelectedItem;

        private int listTemPrommId;

        private ActionType actionType;
        #endregion

        /// <summary>
        /// Action type and rule are assigned before PopulateRegionSelection, because it reads both:
        /// the action type to decide on edit mode, and the rule's names to preselect values.
        /// </summary>
        public RulesEditViewModel(ActionType actionType, int listTemPrommId, RulesInfo rulesInfo)
        {
            this.SetActionType(actionType);
            this.listTemPrommId = listTemPrommId;
            this.CurrentRulesInfo = rulesInfo;
            this.RegionBingding = new RegionBindingViewModel();
            this.PopulateRegionSelection();
        }

        public ActionType GetActionType()
        {
            return this.actionType;
        }

        public void SetActionType(ActionType value)
        {
            this.actionType = value;
        }

        public RulesInfo CurrentRulesInfo
        {
            get { return (RulesInfo)this.currentRulesInfo; }
            set
            {
                if (this.currentRulesInfo != value)
                {
                    this.currentRulesInfo = value;
                    this.RaisePropertyChanged("CurrentRulesInfo");
                }
            }
        }

        /// <summary>
        /// 绑定地区的ViewModel
        /// </summary>
        public RegionBindingViewModel RegionBingding
        {
            get
            {
                return (RegionBindingViewModel)this.regionBingding;
            }
            set
            {
                if (this.regionBingding != value)
                {
                    this.regionBingding = value;

                    this.RaisePropertyChanged("RegionBingding");
                }
            }
        }

        /// <summary>
        /// 面单格式列表的属性
        /// </summary>
        public ObservableCollection<UserDlyFormsInfo> MDList
        {
            get
            {
                return this.mdList;
            }
            set
            {
                if(this.mdList!=value)
                {
                    this.mdList = value;
                    this.RaisePropertyChanged("MDList");
                }
            }
        }

        /// <summary>
        /// 被选中面单格式的属性的属性
        /// </summary>
        public UserDlyFormsInfo MDListSelectedItem
        {
            get
            {
                return (UserDlyFormsInfo)this.mdListSelectedItem;
            }
            set
            {
                if(this.mdListSelectedItem!=value)
                {
                    this.mdListSelectedItem = value;
                    this.RaisePropertyChanged("MDListSelectedItem");
                }
            }
        }

        public void PopulateRegionSelection()
        {
            // States must be loaded before the Select calls below, which look names up among them.
            this.RegionBingding.States = RegionResolver.GetDefaultRegions();

            // The form list is loaded in both modes, so an Add dialog also preselects a matching
            // form if the passed rule already has a FormName.
            this.LoadFormList();

            // Add mode stops here and keeps the default title with nothing selected.
            if (this.GetActionType() != ActionType.Edit)
            {
                return;
            }

            // SaveCommandExecute compares Title with this same literal to pick its message
            // wording, so the two strings must stay identical.
            this.Title = "修改快递格式";

            // Selection goes from state to city to district, since each level is looked up within
            // the level above it.
            this.RegionBingding.SelectState(this.CurrentRulesInfo.ProvinceName);

            this.RegionBingding.SelectCity(this.CurrentRulesInfo.CityName);

            this.RegionBingding.SelectDistrict(this.CurrentRulesInfo.AreaName);
        }

        private void LoadFormList()
        {
            List<UserDlyFormsInfo> list = userDlyForms.GetList();

            // An empty result still gets a fresh, empty collection, so MDList is never left null
            // after loading.
            if (list.Count <= 0)
            {
                this.MDList = new ObservableCollection<UserDlyFormsInfo>();
            }
            else
            {
                this.MDList = new ObservableCollection<UserDlyFormsInfo>(list);
            }

            // With no rule there is no FormName to match, so nothing is preselected.
            if (this.CurrentRulesInfo == null)
            {
                return;
            }

            for (int i = 0; i < this.MDList.Count; i++)
            {
                // Matching compares the item's ToString() with FormName; the first match wins, and
                // with no match the selection stays null.
                if (this.CurrentRulesInfo.FormName == this.MDList[i].ToString())
                {
                    this.MDListSelectedItem = this.MDList[i];
                    return;
                }
            }
        }

        /// <summary>
        /// Leaves the dialog open when no province is selected.
        /// </summary>
        protected override void SaveCommandExecute(Window window)
        {
            if (this.RegionBingding.SelectedState == null)
            {
                return;
            }

            int result = -1;

            this.CurrentRulesInfo.ProvinceName = this.RegionBingding.SelectedState != null ? this.RegionBingding.SelectedState.Name : "";

            // A city counts as chosen only if its RegionId is positive; otherwise the stored name
            // is empty, e.g. a placeholder entry with RegionId 0 saves "".
            this.CurrentRulesInfo.CityName = this.RegionBingding.SelectedCity != null && this.RegionBingding.SelectedCity.RegionId > 0 ? this.RegionBingding.SelectedCity.Name : "";

            this.CurrentRulesInfo.AreaName = this.RegionBingding.SelectedDistrict != null && this.RegionBingding.SelectedDistrict.RegionId > 0 ? this.RegionBingding.SelectedDistrict.Name : "";

            // Reads the selected form directly; CanSaveCommandExecute returns false while nothing
            // is selected.
            this.CurrentRulesInfo.FormName = this.MDListSelectedItem.FormName; // 存储当前选中的快递格式

            // Priority is normalised through its string form: an empty string gives 0, anything
            // else is trimmed and parsed with Convert.ToInt32.
            this.CurrentRulesInfo.Priority = String.IsNullOrEmpty(this.CurrentRulesInfo.Priority.ToString()) ? 0 : Convert.ToInt32(this.CurrentRulesInfo.Priority.ToString().Trim());

            this.CurrentRulesInfo.DeleteStatus = 0;

            // A null NoSendAdd is stored as an empty string rather than null.
            this.CurrentRulesInfo.NoSendAdd = (this.CurrentRulesInfo.NoSendAdd ?? "").Trim();

            if (this.GetActionType() == ActionType.Add)
            {
                int existId = 0;

                // In add mode a rule that already exists is reported, and the method returns
                // without inserting.
                if (rulesBll.Exsist(this.CurrentRulesInfo, out existId))
                {
                    MessageBoxHelper.ShowMessage("该规则已存在", "温馨提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);

                    return;
                }

                result = rulesBll.Insert(this.CurrentRulesInfo);

                // The Insert result serves as both the new ID and the success flag below, which
                // treats values above 0 as success.
                this.CurrentRulesInfo.ID = result;
            }
            else
            {
                result = rulesBll.Update(this.CurrentRulesInfo);
            }

            string message;

            if (this.Title == "修改快递格式")
            {
                message = result > 0 ? "修改成功" : "修改失败";
            }
            else
            {
                message = result > 0 ? "保存成功" : "保存失败";
            }

            MessageBoxHelper.ShowMessage(message, "温馨提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);

            // On failure the message is shown, but the window stays open so the user can retry.
            if (result <= 0)
            {
                return;
            }

            // Setting DialogResult to true tells the caller that a rule was saved.
            window.DialogResult = true;

            window.Close();
        }

        /// <summary>
        /// 界面编辑功能判断
        /// </summary>
        /// <returns></returns>
        public bool HasFormNameError()
        {
            // Returns true when GetValidationError gives no message, that is, when a form format
            // is selected.
            return String.IsNullOrEmpty(this.GetValidationError("MDListSelectedItem"));
        }

        /// <summary>
        /// 获取编辑错误
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private string GetValidationError(string propertyName)
        {
            string error = null;



            switch (propertyName)
            {
                case "MDListSelectedItem":

                    // Only MDListSelectedItem is validated; every other property name yields null,
                    // meaning no error.
                    error = MDListSelectedItem == null ? "面单格式不能为空" : null;
                    break;

            }


            return error;
        }

        /// <summary>
        /// Controls whether the save command is enabled; false whenever no form format is selected.
        /// </summary>
        protected override bool CanSaveCommandExecute(Window window)
        {
            bool isValid;

            if (MDListSelectedItem == null)
            {
                isValid = false;
            }

            else
            {
                isValid = HasFormNameError();
            }
            return isValid;
        }
        /// <summary>
        /// No object-level error is ever reported; validation happens per property through the
        /// indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

       
        /// <summary>
        /// WPF binding calls this indexer with a property name and shows any non-null string it
        /// returns as that property's error.
        /// </summary>
        public string this[string property]
        {
            get { return GetValidationError(property); }
        }
    }
}
