/*
 * Lets the user pick a delivery form by name before printing and resolves that name to a template
 * file. The caller calls Init with the order counts and mode, then BindDlyForms to fill LstNormal
 * from the business layer. If no forms exist, BindDlyForms closes the window, shows a message and
 * opens the template manager instead. The list selection is bound to SelectNormalItem. Saving or
 * double-clicking closes the dialog with DialogResult true only when a name is selected, and
 * SelectedTemplateFile then maps that name to a file on disk.
 */
using DevExpress.Mvvm;
using Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Zenmetra.BLL;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    public class SelDlyViewModel : ZenmetraViewModel
    {
        string msg;

        /// <summary>
        /// Created per view model instance and used only by BindDlyForms to read the form list
        /// without caching.
        /// </summary>
        UserDlyForms dlyBll = new UserDlyForms();

        public SelDlyViewModel()
        {
            // The command takes the Window so the handler can set DialogResult and close it.
            MouseDoubleClickCommand = new DelegateCommand<Window>(MouseDoubleClickCommandExecute);
            // Created here so BindDlyForms can call Clear without a null check.
            LstNormal = new ObservableCollection<string>();
        }


        #region 属性定义
        public DelegateCommand<Window> MouseDoubleClickCommand { get; set; }

        int orderCount;
        /// <summary>
        /// 前台需要打印的单数
        /// </summary>
        public int OrderCount
        {
            get
            {
                return orderCount;
            }
            set
            {
                // Notification is raised only on a real change; assigning the same count again
                // stays silent. The other setters follow the same pattern.
                if (orderCount != value)
                {
                    orderCount = value;
                    RaisePropertyChanged("OrderCount");
                }
            }
        }

        int undefinedNum;
        //未知快递单数量
        public int UndefinedNum
        {
            get
            {
                return undefinedNum;
            }
            set
            {
                if (undefinedNum != value)
                {
                    undefinedNum = value;
                    RaisePropertyChanged("UndefinedNum");
                }
            }
        }


        ObservableCollection<string> lstNormal;
        /// <summary>
        /// 普通单
        /// </summary>
        public ObservableCollection<string> LstNormal
        {
            get { return lstNormal; }
            set
            {
                if (lstNormal != value)
                {
                    lstNormal = value;
                    RaisePropertyChanged("LstNormal");
                }
            }
        }

        string selectNormalItem;
        /// <summary>
        /// 选择普通单内容
        /// </summary>
        public string SelectNormalItem
        {
            get { return selectNormalItem; }
            set
            {
                if (selectNormalItem != value)
                {
                    selectNormalItem = value;
                    RaisePropertyChanged("SelectNormalItem");
                }
            }
        }

        string typeContent;
        /// <summary>
        /// 类别
        /// </summary>
        public string TypeContent
        {
            get { return typeContent; }
            set
            {
                if (typeContent != value)
                {
                    typeContent = value;
                    RaisePropertyChanged("TypeContent");
                }
            }
        }

        Visibility isMsgOrderCount;
        /// <summary>
        /// 是否显示订单数
        /// </summary>
        public Visibility IsMsgOrderCount
        {
            get { return isMsgOrderCount; }
            set
            {
                if (isMsgOrderCount != value)
                {
                    isMsgOrderCount = value;
                    RaisePropertyChanged("IsMsgOrderCount");
                }
            }
        }

        string msgType;
        /// <summary>
        /// 消息类型
        /// </summary>
        public string MsgType
        {
            get { return msgType; }
            set
            {
                if (msgType != value)
                {
                    msgType = value;
                    RaisePropertyChanged("MsgType");
                }
            }
        }
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="win"></param>
        /// <param name="num">发货的订单数</param>
        /// <param name="undefinedNum">未知快递单数量</param>
        /// <param name="Type">1-快递下单 2-手动下单</param>
        public void Init(Window win, int num, int undefinedNum, int Type)
        {
            OrderCount = num;
            this.UndefinedNum = undefinedNum;
            // Only Type 1 changes the labels. For any other Type, TypeContent and MsgType stay
            // null and IsMsgOrderCount keeps its default, Visibility.Visible.
            if (Type != 1)
            {
                return;
            }
            TypeContent = "类别:发货单";
            IsMsgOrderCount = Visibility.Collapsed;
            MsgType = "类别:已发";
            // The height shrinks by 20 each time Init runs with Type 1, so a 300 high window
            // becomes 280.
            win.Height = win.Height - 20;
        }

        /// <summary>
        /// 绑定快递单
        /// </summary>
        /// <param name="win"></param>
        public void BindDlyForms(Window win)
        {
            List<UserDlyFormsInfo> tempList = null;

            // Clearing first keeps repeated calls from duplicating names in the list.
            LstNormal.Clear();

            //绑定可用的快递单
            tempList = new List<UserDlyFormsInfo>();
            // A null result and an empty result both leave tempList empty, so both lead to the
            // no-forms branch below.
            List<UserDlyFormsInfo> validFormList = dlyBll.GetListNoCache();
            if (validFormList != null && validFormList.Count > 0)
            {
                tempList.AddRange(validFormList);
            }

            if (tempList.Count <= 0) //没有快递配置
            {
                // The dialog is closed before the message and the modal template manager are
                // shown. Afterwards the order page is refreshed if an instance exists, and the
                // method returns with LstNormal left empty.
                win.Close();
                MessageBoxHelper.ShowMessage("没有可用的快递单");
                TemplateManage win2 = new TemplateManage();
                win2.ShowDialog();
                if (OrderPageView.CurrentInstance != null)
                {
                    OrderPageView.CurrentInstance.RefreshDly();//刷新下页面快递设置
                }
                return;
            }

            // Names are taken from the list that LoadOrInitForms returns, in its order. A name
            // that appears twice there is added twice.
            tempList = DlyHelper.LoadOrInitForms(tempList);
            tempList.ForEach(c => LstNormal.Add(c.FormName));
        }

        /// <summary>
        /// 获取当前选择的模板
        /// </summary>
        public KDPrintTemplateFile SelectedTemplateFile
        {
            get
            {
                KDPrintTemplateFile file = null;

                // The result is null both when nothing is selected and when GetTemplateFile finds
                // no file, so callers must check for null.
                if (string.IsNullOrEmpty(SelectNormalItem))
                {
                    file = null;
                }
                else
                {
                    file = GetTemplateFile(SelectNormalItem);
                }
                return file;

            }
        }

        /// <summary>
        /// 按快递单名称获取模板文件
        /// </summary>
        private KDPrintTemplateFile GetTemplateFile(string formName)
        {
            // The file path is built from the template name. For example, "A" becomes "A" plus the
            // template extension under SysConfig.TemplateFilePath.
            string tmpfilename = Path.Combine(SysConfig.TemplateFilePath, formName + Resources2.ResourceLookup.GetString2(42100));
            // A missing file yields null rather than a template object whose Filename is set.
            if (File.Exists(tmpfilename))
            {
                KDPrintTemplateFile file = new KDPrintTemplateFile();
                file.Filename = tmpfilename;
                return file;
            }
            return null;
        }

        /// <summary>
        /// 保存
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            // Save warns the user and keeps the dialog open when nothing is selected, while a
            // double-click with no selection is ignored silently.
            if (string.IsNullOrEmpty(SelectNormalItem))
            {
                MessageBoxHelper.ShowMessage("请选择快递单");
                return;
            }
            win.DialogResult = true;
            win.Close();
        }

        /// <summary>
        /// 双击选择
        /// </summary>
        private void MouseDoubleClickCommandExecute(Window win)
        {
            // A double-click on empty space can leave SelectNormalItem empty. In that case the
            // dialog stays open without any message.
            if (string.IsNullOrEmpty(SelectNormalItem))
            {
                return;
            }
            win.DialogResult = true;
            win.Close();
        }
    }
}
