/*
 * Keeps delivery numbers grouped under named import forms, loads them from text files, and mirrors
 * every addition and removal into a business store. The constructor builds the form list from the
 * store: InitializeImportTradeNo groups the stored numbers by form name through ChangeImportTrade,
 * and the cache group is added before any stored form. Adding a form shows a naming dialog and
 * then OpenFile, which appends the checked lines to the selected form and to the store. One
 * ListBox is shared with the view, and its selection drives exporting, dragging and Delete-key
 * removal. Drop events from the batch update mark the used numbers, take them out of the store and
 * re-sort the list.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Collections.Generic;
using Zenmetra.Common.Models;
using System.Collections.ObjectModel;
using DevExpress.Mvvm;
using System.Windows.Controls;
using Zenmetra.Views;
using System.Text.RegularExpressions;
using log4net;
using Microsoft.Win32;
using Dialogs;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Most actions work on ImportTradeSelectItem's DlyNoList and read the selection through
    /// listBoxDlyNo, so a form is normally selected before they run.
    /// </summary>
    public class ImportTradeNoViewModel : ZenmetraViewModel
    {
        private static readonly ILog logger = LogManager.GetLogger
            (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Persistent store of numbers; removals identify a number by its DlyNo together with its
        /// form name.
        /// </summary>
        private BLL.ImportTradeNo BllImportTradeNo;
        /// <summary>
        /// Rebuilt by ChangeImportTrade and keyed by form name; its collections become the forms'
        /// DlyNoList instances.
        /// </summary>
        private Dictionary<string, ObservableCollection<DlyNoModel>> DicImportTradeNo;

        private ListBox _listTradNoOrFormName;
        /// <summary>
        /// The constructor sets this to the same ListBox instance as DlyNoListBox, and the handlers
        /// read selections through it.
        /// </summary>
        private ListBox listBoxDlyNo;

        /// <summary>
        /// Carries the selected numbers as plain strings and is raised only when a handler is
        /// attached.
        /// </summary>
        public event EventHandler<ImpertTradeNoEventArgs> ImportDlyNoChangeEvent;

        private ListBox _dlyNoListBox;
        /// <summary>
        /// Exposes the ListBox created in the constructor so the view can host it; KeyUp and
        /// SelectionChanged are wired there.
        /// </summary>
        public ListBox DlyNoListBox
        {
            get
            {
                return _dlyNoListBox;
            }
            set
            {
                if (_dlyNoListBox != value)
                {
                    _dlyNoListBox = value;
                    RaisePropertyChanged("DlyNoListBox");
                }
            }
        }

        private ObservableCollection<DlyNoModel> _importDlySelectItems;
        public ObservableCollection<DlyNoModel> ImportDlySelectItems
        {
            get
            {
                return _importDlySelectItems;
            }
            set
            {
                if (_importDlySelectItems != value)
                {
                    _importDlySelectItems = value;
                    RaisePropertyChanged("ImportDlySelectItems");
                }
            }
        }

        /// <summary>
        /// 选择的txt文本
        /// </summary>
        private ImportTrade _importTradeSelectItem;
        public ImportTrade ImportTradeSelectItem
        {
            get
            {
                return _importTradeSelectItem;
            }
            set
            {
                if (_importTradeSelectItem != value)
                {
                    _importTradeSelectItem = value;
                    RaisePropertyChanged("ImportTradeSelectItem");
                }
            }
        }

        private ObservableCollection<ImportTrade> _dlyForms;
        public ObservableCollection<ImportTrade> DlyForms
        {
            get
            {
                return _dlyForms;
            }
            set
            {
                if (_dlyForms != value)
                {
                    _dlyForms = value;
                    RaisePropertyChanged("DlyForms");
                }
            }
        }

        private string _txtFile;
        public string TxtFile
        {
            get
            {
                return _txtFile;
            }
            set
            {
                if (_txtFile != value)
                {
                    _txtFile = value;
                    RaisePropertyChanged("TxtFile");
                }
            }
        }

        /// <summary>
        /// 清空导单表单中的快递单号
        /// </summary>
        public DelegateCommand ClearTradeNoCommand { get; set; }

        /// <summary>
        /// 当前选中的缓存中txt表单改变时调用
        /// </summary>
        public DelegateCommand SelectedTradeChangedCommand { get; set; }

        /// <summary>
        /// 添加一个导单模型
        /// </summary>
        public DelegateCommand AddDlyFormCommand { get; set; }

        /// <summary>
        /// 导入运单命令
        /// </summary>
        public DelegateCommand ImportTradeNoCommand { get; set; }
        

        /// <summary>
        /// 将选中的快递单号传出
        /// </summary>
        private void ImportSelectedDlyNo()
        {
            // With nothing selected, a warning is shown and the event is not raised.
            if (listBoxDlyNo.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage(R.String_SelectInValid_TradeNo);
                return;
            }
            if (ImportDlyNoChangeEvent != null)
            {
                // Copies each selected item's DlyNo, so two selected items produce a two-element
                // list.
                List<string> ls = new List<string>();
                foreach (DlyNoModel item in listBoxDlyNo.SelectedItems)
                    ls.Add(item.DlyNo);
                ImportDlyNoChangeEvent(this, new ImpertTradeNoEventArgs(ls));
            }
        }

        /// <summary>
        /// 删除缓存中的快递单号
        /// 一定要选择指定的缓存中的txt表单中的快递单号，才能删除
        /// </summary>
        private void ListBoxDeleteEvent(object sender, KeyEventArgs e)
        {
            // This check runs before the key test, so releasing any key while no form is selected
            // shows the warning, not only Delete.
            if (ImportTradeSelectItem == null)
            {
                MessageBoxHelper.ShowMessage(R.String_SelectInValid_TradeNo);
                return;
            }
            if (e.Key != System.Windows.Input.Key.Delete)
                return;
            try
            {
                // Any answer other than No goes ahead with the deletion.
                if (MessageBoxHelper.ShowMessage(R.String_DeleteSelectTradeNo, R.String_Message, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.No)
                {
                    if (listBoxDlyNo.SelectedItems.Count == 0)
                        return;
                    object[] items = listBoxDlyNo.SelectedItems.Cast<object>().ToArray(); //必须先存储到临时变量中
                    foreach (var item in items) //如果放到foreach中会指向Items集合，修改集合会抛出异常
                    {
                        var tradeNo = (DlyNoModel)item;
                        // Each item is removed from the visible list and from the store under the
                        // current form's name. If an exception occurs partway, items already
                        // processed stay removed.
                        ImportTradeSelectItem.DlyNoList.Remove(tradeNo);
                        BllImportTradeNo.Remove(tradeNo.DlyNo, ImportTradeSelectItem.DlyForm);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("方法[ListBoxDeleteEvent]错误", ex);
            }
        }

        private void DlyNoListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }


        /// <summary>
        /// 拖动选中的快递单号
        /// </summary>
        private void mouseMoveListEvent()
        {
            // The drag payload is a List of number strings; WPF's DoDragDrop does not return until
            // the drop finishes.
            List<string> ls2 = new List<string>();
            if (listBoxDlyNo.SelectedItems != null)
            {
                foreach (DlyNoModel model in listBoxDlyNo.SelectedItems)
                {
                    ls2.Add(model.DlyNo);
                }
                DragDrop.DoDragDrop(listBoxDlyNo, ls2, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// 添加一个空白的导单txt表单
        /// </summary>
        private void AddImportTradeForm()
        {
            string form = null;
            try
            {
                AddImportFormName dia = new AddImportFormName();
                // Prefills the dialog with the current form's name.
                if (ImportTradeSelectItem != null)
                    dia.ViewModel.FormName = ImportTradeSelectItem.DlyForm;
                bool? result = dia.ShowDialog();
                if (result != true)
                    return;

                form = dia.ViewModel.FormName;
                // An empty name falls back to the current form's name, so the file is loaded into
                // that form.
                if (string.IsNullOrEmpty(form))
                    form = ImportTradeSelectItem.DlyForm;
                // A new form is created only when no form is selected or the entered name differs
                // from the current one; the same name reuses the current form.
                if (ImportTradeSelectItem == null || !ImportTradeSelectItem.DlyForm.Equals(form))
                {
                    ImportTrade importTrade = new ImportTrade();
                    importTrade.DlyForm = dia.ViewModel.FormName;
                    DlyForms.Add(importTrade);
                    ImportTradeSelectItem = importTrade;
                }
                // The file is loaded into whichever form is selected at this point.
                OpenFile();
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(R.String_AbnormalOccurrence);
                logger.ErrorFormat("方法[AddImportTradeForm]错误", ex);
            }
        }

        /// <summary>
        /// 打开导单txt文本
        /// 遇到不合法的快递单号停止导入，已经存在的快递单号不再导入
        /// </summary>
        private void OpenFile()
        {
            OpenFileDialog dig = new OpenFileDialog();
            dig.Filter = "文本文档 (.txt)|*.txt";
            dig.FilterIndex = 2;
            dig.RestoreDirectory = true;

            if (dig.ShowDialog() == true)
            {
                TxtFile = dig.FileName;
                try
                {
                    // The file is read as UTF-8 with one number per line.
                    string[] cons = System.IO.File.ReadAllLines(TxtFile, Encoding.UTF8);
                    for (int i = 0; i < cons.Length; i++)
                    {
                        string no = cons[i];
                        // Blank or whitespace-only lines are skipped.
                        if (string.IsNullOrEmpty(no.Trim()))
                            continue;
                        // Loading stops at the first trimmed line that does not begin with one of
                        // the listed prefixes. Lines added before it stay, so if the third line
                        // fails, the first two are kept.
                        if (!Regex.IsMatch(no.Trim(), "^(75|46|50|53|35|68|69|95|96|87|89|60|55|62|63|52)")) //过滤非快递单号
                        {
                            MessageBoxHelper.ShowMessage(R.String_SelectInValid_TradeNo);
                            return;
                        }
                        // Duplicates are checked only within the selected form, against the
                        // trimmed line.
                        if ((ImportTradeSelectItem.DlyNoList.Any(o => o.DlyNo.Equals(no.Trim()))))//去掉重复的运单
                            continue;
                        DlyNoModel dlyNoModel = new DlyNoModel();//将没有导入的快递单号保存
                        dlyNoModel.DlyNo = no;
                        dlyNoModel.IsEnable = true;
                        dlyNoModel.ComplateColor = "#248dd5";
                        dlyNoModel.DlyForm = ImportTradeSelectItem.DlyForm;

                        ImportTradeSelectItem.DlyNoList.Add(dlyNoModel);
                        // The store receives the same model, which already carries its form name.
                        BllImportTradeNo.Add(dlyNoModel);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(R.String_OpenFileError);
                    logger.ErrorFormat("方法[OpenFile]错误", ex);
                }
            }
        }

        /// <summary>
        /// 将快递单号按导单表单分组
        /// </summary>
        private void ChangeImportTrade(List<DlyNoModel> dlys)
        {
            // The cache key goes in first, before any stored form, so InitializeImportTradeNo
            // creates its form first.
            DicImportTradeNo = new Dictionary<string, ObservableCollection<DlyNoModel>>();
            DicImportTradeNo.Add("导入缓存中的单号", new ObservableCollection<DlyNoModel>());
            foreach (DlyNoModel model in dlys)
            {
                // A stored model whose DlyForm equals the cache key joins that group.
                if (!DicImportTradeNo.Keys.Contains(model.DlyForm))
                    DicImportTradeNo.Add(model.DlyForm, new ObservableCollection<DlyNoModel>());
                DicImportTradeNo[model.DlyForm].Add(model);
            }
        }

        /// <summary>
        /// 将运单主要初始化到系统中
        /// </summary>
        private void InitializeImportTradeNo()
        {
            // Loads every stored number and groups it by form before the forms are built.
            ChangeImportTrade(BllImportTradeNo.Get());

            foreach (string form in DicImportTradeNo.Keys)
            {
                ImportTrade Import = new ImportTrade();
                Import.DlyForm = form;
                // The form shares this collection with the dictionary, so adding or removing
                // through either is seen by both, until a completed drop gives the form a sorted
                // copy.
                Import.DlyNoList = DicImportTradeNo[form];
                DlyForms.Add(Import);
            }
        }

        /// <summary>
        /// 清空选中的导单表单
        /// </summary>
        private void ClearTradeNo()
        {
            if (MessageBoxHelper.ShowMessage(R.String_ClearTradeNO, R.String_Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;
            try
            {
                // The cache form is only emptied, never removed from DlyForms, so DlyForms[0]
                // stays in place below.
                if (ImportTradeSelectItem.DlyForm.Equals("导入缓存中的单号"))
                {
                    // The UI changes only when the store reports that the removal succeeded.
                    if (BllImportTradeNo.Remove(ImportTradeSelectItem.DlyForm))
                    {
                        ImportTradeSelectItem.DlyNoList.Clear();
                        MessageBoxHelper.ShowMessage(R.String_NotHaveImport_tradeNO);
                    }
                }
                else if (BllImportTradeNo.Remove(ImportTradeSelectItem.DlyForm))
                {
                    DlyForms.Remove(ImportTradeSelectItem);
                    MessageBoxHelper.ShowMessage(R.String_NotHaveImport_tradeNO);
                }
                // After clearing, the selection returns to the first form created at start-up.
                ImportTradeSelectItem = DlyForms[0];
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("方法[RecoverTradeNoEvent]错误", ex);
                MessageBoxHelper.ShowMessage(R.String_AbnormalOccurrence);
            }
        }

        /// <summary>
        /// 拖动快递单到缓存快递单表的时候调用，让快递单号更加有序
        /// </summary>
        private void DlyNoListBox_ComplateDropDlyNoEvent(object sender, ComplateDropDlyNoEventArgs e)
        {
            // Replaces the list with a copy sorted descending by number string; for example, 5002
            // and 7501 become 7501, 5002.
            ImportTradeSelectItem.DlyNoList = new ObservableCollection<DlyNoModel>(ImportTradeSelectItem.DlyNoList.OrderByDescending(p => p.DlyNo));
        }

        /// <summary>
        /// 拖动快递单到缓存快递单表调用
        /// </summary>
        private void DlyNoListBox_DropDlyNoEvent(object sender, DropDlyNoEventArgs e)
        {
            try
            {
                DlyNoModel dlyNoModel = null;
                // Matches the exact DlyNo; if the number appears more than once, the last match is
                // kept.
                foreach (DlyNoModel dlyModel in ImportTradeSelectItem.DlyNoList)
                {
                    if (dlyModel.DlyNo.Equals(e.ComplateDropDlyNo))
                    {
                        dlyNoModel = dlyModel;
                    }
                }
                // Numbers that are not in the selected form are ignored.
                if (dlyNoModel == null) return;

                // A used number is disabled and recoloured rather than removed, so it stays
                // visible in the list.
                dlyNoModel.IsEnable = false;
                dlyNoModel.ComplateColor = "#c6c1d6";

                // The store removal comes before the rename because the store identifies the
                // number by its original value.
                BllImportTradeNo.Remove(dlyNoModel.DlyNo, ImportTradeSelectItem.DlyForm); //移除数据中的快递单号
                // After the suffix is added, the entry no longer equals the original number, so a
                // later drop of that number will not match it again.
                dlyNoModel.DlyNo = string.Format("{0} 导入缓存中的单号", dlyNoModel.DlyNo);
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("方法[DlyNoListBox_DropDlyNoEvent]错误", ex);
                // The exception is rethrown to the raiser after logging.
                throw;
            }
        }

        public ImportTradeNoViewModel()
        {
            // DlyForms and the store must exist before InitializeImportTradeNo fills the list.
            DlyForms = new ObservableCollection<ImportTrade>();
            BllImportTradeNo = new BLL.ImportTradeNo();

            DlyNoListBox = new ListBox();
            // Both names refer to one ListBox, so the view and the handlers share its selection.
            listBoxDlyNo = DlyNoListBox;
            DlyNoListBox.SelectionChanged += DlyNoListBox_SelectionChanged;
            DlyNoListBox.KeyUp += ListBoxDeleteEvent;


            InitializeImportTradeNo();
            // Numbers used by the batch update (DropDeliveryViewModel) leave the store.
            DeliveryNoDrop.DropDeliveryViewModel.DropDlyHandler += DlyNoListBox_DropDlyNoEvent;
            // After a batch drop completes, this handler re-sorts the selected form's list.
            DeliveryNoDrop.DropDeliveryViewModel.ComplateHandler += DlyNoListBox_ComplateDropDlyNoEvent;

            ClearTradeNoCommand = new DelegateCommand(ClearTradeNo);
            AddDlyFormCommand = new DelegateCommand(AddImportTradeForm);
            // OpenFile is reached through AddDlyFormCommand; this one hands the selected numbers out.
            ImportTradeNoCommand = new DelegateCommand(ImportSelectedDlyNo);

            // Despite its name, this command starts a drag of the selected numbers through
            // mouseMoveListEvent.
            SelectedTradeChangedCommand = new DelegateCommand(mouseMoveListEvent);
        }
    }
}
