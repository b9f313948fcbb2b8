/*
 * Backs the rules grid view. It loads RulesInfo records through the shared Rules data object into
 * RulesList, and its commands open dialogs to add or edit one rule, delete the checked rules,
 * write all rules to a CSV file, read a CSV file back into the database, or reload after a
 * database import dialog. The view must set GcRules and call Loaded before SaveColumns, and must
 * call Init before adding or deleting, because those steps use the column helper and RulesList.
 * Import parses the whole file first, then inserts or updates rows in transactional batches on a
 * background task, and replaces RulesList when done.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using MySql.Data.MySqlClient;
using Zenmetra.BLL;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Common.Models;
using BarcodeLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Zenmetra.Views;
using Microsoft.Win32;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dialogs;
using RegionLookup;

namespace Zenmetra.ViewModels
{
    public class ShowRulesViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Grid supplied by the view; EditRule and DeleteRules read its focused and checked rows,
        /// and Loaded hands it to the column helper.
        /// </summary>
        private GridControl gcRules;
        private ObservableCollection<RulesInfo> rulesList;
      
        public DelegateCommand AddObjectCommand { get; set; }
        public DelegateCommand EditObjectCommand { get; set; }
        public DelegateCommand DeleteObjectCommand { get; set; }

        public DelegateCommand ExportCommand { get; set; }
        public DelegateCommand ImportCommand { get; set; }
        public DelegateCommand ImportFromDBCommand { get; set; }

        public ShowRulesViewModel()
        {
            AddObjectCommand = new DelegateCommand(AddRule);
            EditObjectCommand = new DelegateCommand(EditRule);
            DeleteObjectCommand = new DelegateCommand(DeleteRules);
            ExportCommand = new DelegateCommand(ExportRules);
            ImportCommand = new DelegateCommand(ImportRules);
            ImportFromDBCommand = new DelegateCommand(ImportRulesFromDatabase);
        }

        /// <summary>
        /// One static instance shared by every view model of this type, used for loading, deleting,
        /// and the import lookups and writes.
        /// </summary>
        private static Rules ruleDal=new Rules();
        
        /// <summary>
        /// Stays null until Loaded runs, so SaveColumns needs Loaded first.
        /// </summary>
        public ListColumnsHelper _listColumns { get; set; }
        #region Property

        public GridControl GcRules
        {
            get { return gcRules; }
            set
            {
                if (gcRules != value)
                {
                    gcRules = value;
                    RaisePropertyChanged("SelectedIndex");
                }
            }

        }

        /// <summary>
        /// Replaced as a whole by Init and the import paths; the setter raises a change
        /// notification only when a different collection is assigned.
        /// </summary>
        public ObservableCollection<RulesInfo> RulesList
        {
            set
            {
                bool flag = this.rulesList != value;
                if (flag)
                {
                    this.rulesList = value;
                    base.RaisePropertyChanged("RulesList");
                }
            }
            get
            {
                return this.rulesList;
            }
        }

        #endregion

        public void Loaded(Window win)
        {
            // Passes the grid and this view model's name to the column helper that SaveColumns
            // later uses.
            _listColumns = new ListColumnsHelper(GcRules, "ShowRulesViewModel");
        }

        public void SaveColumns()
        {
            _listColumns.SaveLayout();
        }
        public void Init()
        {
            // Fills the grid from the database; AddRule and DeleteRules change this collection, so
            // it must be set first.
            RulesList = new ObservableCollection<RulesInfo>(ruleDal.GetList());
        }
        private void AddRule()
        {
            RulesInfo rulesInfo = new RulesInfo();
            SetLogisticsRules setLogisticsRules = new SetLogisticsRules(ActionType.Add, 0, rulesInfo);
            // A null dialog result counts as false, so the rule is added only on an explicit true;
            // the instance passed to the dialog is the one added.
            bool? result = setLogisticsRules.ShowDialog();
            bool flag = result ?? false;
            if (flag)
            {
                //新增结果处理
                this.RulesList.Add(rulesInfo);
            }
        }
        private void EditRule()
        {
            // Only the focused row is edited, and with no selection nothing happens. The dialog
            // result is ignored, and RulesList is not reloaded or changed here.
            RulesInfo rulesInfo = GcRules.SelectedItem as RulesInfo;
            bool flag = rulesInfo == null;
            if (!flag)
            {
                SetLogisticsRules setLogisticsRules = new SetLogisticsRules(ActionType.Edit, 0, rulesInfo);
                setLogisticsRules.ShowDialog();
            }
        }
        private void DeleteRules()
        {
            // Uses the checked rows, not the focused one. With none checked a hint appears;
            // otherwise the user must press OK, and b marks either case as a stop.
            List<RulesInfo> ruleSelectList = GcRules.Ext_GetSelectedChecked<RulesInfo>(false);
            bool b = false;

            if (ruleSelectList.Count <= 0)
            {
                MessageBoxHelper.ShowCaptionMessage("请先勾选数据", "提示");
                b = true;
            }
            else
            {
                b = !(MessageBoxHelper.ShowMessage("确认删除选中的数据吗？", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Question)== MessageBoxResult.OK);
            }
            if (b)
            {
                return;
            }

            bool flag = default(bool);
            // The progress window stays shown while Delete runs on the UI thread, and is closed
            // before its result is checked.
            ProgressWindow progressWindow = new ProgressWindow("显示规则正在删除数据。。。");
            progressWindow.Show();
            bool result = ruleDal.Delete(ruleSelectList);
            progressWindow.CloseWin();
            flag = !result;
            if (flag)
            {
                MessageBoxHelper.ShowMessage("数据删除失败。", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Rows leave RulesList only after Delete reports success; on failure the grid keeps
            // all of them.
            foreach (RulesInfo current in ruleSelectList)
            {
                RulesList.Remove(current);
            }
            MessageBoxHelper.ShowMessage("数据删除成功。", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void ExportRules()
        {
            SaveFileDialog dialog=new SaveFileDialog();
            dialog.Filter= "Excel文件(*.csv)|*.csv";
            dialog.FilterIndex = 2;
            dialog.RestoreDirectory = true;
            // The default name carries the current time as yyyyMMddHHmmss, so repeated exports get
            // distinct names down to the second.
            dialog.FileName = "显示配置-"+DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv";
            bool? resultSaveFlag = dialog.ShowDialog();
            if (resultSaveFlag ?? false)
              {
                  try
                  {
                      string tmpPath = dialog.FileName;
                      Rules ruleBll = new Rules();
                      // Rows come from a fresh database read, not from RulesList.
                      List<RulesInfo> list = ruleBll.GetList();

                      // Errors while writing rows are shown by ExportRulesToExcel itself; only
                      // errors from the read or from opening the file reach this catch.
                      ExportRulesToExcel(list, tmpPath);
                      MessageBoxHelper.ShowMessage("数据导出成功。", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                  }
                  catch (Exception e)
                  {
                      MessageBoxHelper.ShowMessage(e.ToString(), "异常", MessageBoxButton.OK, MessageBoxImage.Error);
                  }
              }
        }

        public void ExportRulesToExcel(List<RulesInfo> list, String tmpPath)
        {
            
                // Creating the file and writer sits outside the try, so a bad path or a locked
                // file propagates to the caller's handler.
                Stream fs = System.IO.File.Create(tmpPath);
                StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);

                String strLine = "", t = ",";
                try
                {
                    // 标题行
                    strLine = strLine + "省" + t + "市" + t + "县" + t + "优先级" + t + "不替换地址" + t + "配置显示名称" + t + "是否过期";
                    sw.WriteLine(strLine);
                    String tmpStr = "";
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Columns are written as province, city, area, FormName, Priority,
                        // NoSendAdd, DeleteStatus, which is the order ImportRules reads them back.
                        // In NoSendAdd, two label texts and a fixed link text are removed and
                        // commas become semicolons, so the field cannot split into extra columns.
                        tmpStr = list[i].ProvinceName + t + list[i].CityName + t + list[i].AreaName 
                        + t + list[i].FormName + t + list[i].Priority + t 
                        + list[i].NoSendAdd.Replace("全国：","").Replace("代收业务地址：","")
                        .Replace(t,";").Replace("www.taobao.com/go/chn/tgm/jiaoyindi.php?spma=a2110.8271217.7175761.18&id=582971_1_1","") + t 
                        + list[i].DeleteStatus;

                        sw.WriteLine(tmpStr);
                    }

                    sw.Close();
                    fs.Close();
                }
                catch (Exception e)
                {
                    MessageBoxHelper.ShowMessage(e.ToString(), "异常", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // Closing runs again in finally so the stream is released when a row throws;
                    // the calls inside the try cover the success path.
                    sw.Close();
                    fs.Close();
                }
        }

        private void ImportRules()
        {
            OpenFileDialog opf=new OpenFileDialog();
            opf.Filter= "Excel文件(*.csv)|*.csv";
            bool? resultStreamFlag = opf.ShowDialog();
            if (resultStreamFlag ?? false)
            {
               
                // The check only asks whether the name contains .csv anywhere, not whether it ends
                // with it.
                if (!opf.FileName.Contains(".csv"))
                {
                    MessageBox.Show("文件格式不正确");
                    return;
                }

                // Filled completely from the file before any database write, so a malformed row
                // faults the task before anything is saved.
                Queue<RulesInfo> RuleQueue = new Queue<RulesInfo>();
                try
                {
                    var waitWin = new ProgressWindow("规则导入中，请等待。。。");
                    waitWin.Show();
                    // The work runs on a separate task so the UI thread stays free; its exceptions
                    // surface through the continuation below, not the catch around this block.
                    Task readfile= new Task(() => {

                        var limit = 500;
                        char splitChar=',';

                        using (Stream stream = new FileStream(opf.FileName, FileMode.Open, FileAccess.Read))
                        {
                            using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                            {
                                sr.BaseStream.Seek(0, SeekOrigin.Begin);

                                // The first line is the header and is discarded.
                                String strLine = sr.ReadLine();
                                strLine = sr.ReadLine();
           
                                while (strLine != null)//文件没有结束时会执行
                                {
                                    // A plain comma split with no quote handling; fewer than six
                                    // fields or a non-numeric priority throws and faults the task.
                                    // Imported rules are always stored as not deleted.
                                    var arr = strLine.Split(splitChar);
                                    RulesInfo rule = new RulesInfo();

                                    rule.ProvinceName = arr[0];
                                    rule.CityName = arr[1];
                                    rule.AreaName = arr[2];
                                    rule.FormName = arr[3];
                                    rule.Priority = Convert.ToInt32(arr[4]);
                                    rule.NoSendAdd = arr[5];
                                    rule.DeleteStatus = 0;

                                    RuleQueue.Enqueue(rule);

                                    strLine = sr.ReadLine();
                                }
                                  
                            }
                        }

                        while (RuleQueue.Count > 0)
                        {
                            List<RulesInfo> list = new List<RulesInfo>();
                            var count = 0;
                            // Because the test is count <= limit, each batch takes up to 501
                            // rules: with 1200 queued, the batches hold 501, 501 and 198.
                            while (count <= limit && RuleQueue.Count > 0)
                            {
                                list.Add(RuleQueue.Dequeue());
                                count++;
                            }

                            // Each batch has its own transaction, so the rows of one batch are
                            // saved together and committed batches stay saved. The connection is
                            // closed either way.
                            using (MySqlTransaction tran = DbAccess.GetDbTransaction())
                            using (MySqlConnection conn = tran.Connection)
                            {
                                foreach (RulesInfo rule in list)
                                {
                                    if (rule.DeleteStatus == 1)
                                    {
                                        continue;
                                    }

                                    // The province is passed through RegionResolver before the
                                    // lookup and before being stored.
                                    rule.ProvinceName = RegionResolver.TranslateRegionCode(rule.ProvinceName);
                                    // Province, city, area and form name identify a rule. No match
                                    // inserts the row; a match gets its status, NoSendAdd and
                                    // priority overwritten and is updated.
                                    RulesInfo tmpRule = ruleDal.GetBy(rule.ProvinceName, rule.CityName, rule.AreaName, rule.FormName, tran);

                                    if (tmpRule == null)
                                    {
                                        ruleDal.Insert(rule, tran);
                                        continue;
                                    }

                                    tmpRule.DeleteStatus = rule.DeleteStatus;
                                    tmpRule.NoSendAdd = rule.NoSendAdd;
                                    tmpRule.Priority = rule.Priority;

                                    ruleDal.Update(tmpRule, tran);
                                }

                                tran.Commit();
                                tran.Connection.Close();
                            }
                        }

                        // Reloads after all batches commit so the grid shows the merged database
                        // state; the one-second pause keeps the completion message visible before
                        // the window closes.
                        RulesList = new ObservableCollection<RulesInfo>(ruleDal.GetList());
                        waitWin.ViewModel.SetMsg("规则导入完成。");
                        Thread.Sleep(1000);
                        waitWin.CloseWin();
                    });
                    // Runs only when the task faults, on the captured UI context; it closes the
                    // progress window and shows the base exception.
                    readfile.ContinueWith(t =>
                    {
                        waitWin.CloseWin();
                        MessageBoxHelper.ShowMessage("导入异常，请检查文件格式" + t.Exception.GetBaseException().ToString(), "异常", MessageBoxButton.OK, MessageBoxImage.Error);
                    }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
                    readfile.Start();
                }
                catch (Exception e)
                {
                    // Catches only failures while setting up and starting the task, since the task
                    // body runs later.
                    MessageBoxHelper.ShowMessage("导入异常，请检查文件格式" + e.ToString(), "异常", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
        }
        /// <summary>
        /// 使用数据库中的规则
        /// </summary>
        private void ImportRulesFromDatabase()
        {
            ImportRulesFromDB importRulesFromDB = new ImportRulesFromDB();
            bool? resultFlag = importRulesFromDB.ShowDialog();
            // Reloads only when the dialog returns true; cancel or null leaves RulesList as it is.
            bool b = !(resultFlag ?? false);
            if (!b)
            {
                RulesList = new ObservableCollection<RulesInfo>(ruleDal.GetList());
            }
        }


    }
}
