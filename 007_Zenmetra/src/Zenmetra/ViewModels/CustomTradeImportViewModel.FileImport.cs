/*
 * Handles file selection and import start-up for the trade import screen, plus an address
 * splitter. ImportTrades checks both Excel paths and then picks a starter from the shipment type
 * chosen in Init's list. The Import* starters check the paths again and hand a worker method to
 * the thread pool. SaveCommandExecute runs its import behind a progress window. It shares
 * UpdateImportState's numeric codes with the failure continuation, which uses them to lock and
 * unlock the buttons. SplitAddressParts breaks one address string into province, city, area and
 * detail.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Win32;
using Zenmetra.Models;
using Zenmetra.Views;
using System.Threading.Tasks;

namespace Zenmetra.ViewModels
{
    public partial class CustomTradeImportViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Returns empty strings for any part it cannot fill, so an address with fewer than three
        /// pieces gives four empty values; a null address throws on Split. With four or more pieces
        /// the rest are joined with no separator, e.g. "广东 深圳 南山区 科技园 1号" split on a space gives
        /// 广东, 深圳, 南山区, "科技园1号".
        /// </summary>
        private Tuple<string, string, string, string> SplitAddressParts(string address, char cutChar)
        {
            string province = "";
            string city = "";
            string area = "";
            string detail = "";
            string[] array = address.Split(cutChar);
            if (array.Length >= 4)
            {
                province = array[0];
                city = array[1];
                area = array[2];
                string detailStr = string.Empty;
                for (int i = 3; i < array.Length; i++)
                {
                    detailStr = detailStr + array[i];
                }
                detail = detailStr;
            }
            else if (array.Length == 3)
            {
                string temp = array[0];
                // For three pieces starting with one of the four municipalities, the province is
                // the first two characters and the first piece is kept whole as the city. For
                // example, "北京市 朝阳区 某路" gives province 北京, city 北京市, area 朝阳区 and detail 某路.
                if (temp.StartsWith("北京") || temp.StartsWith("上海") || temp.StartsWith("天津") || temp.StartsWith("重庆"))
                {
                    province = temp.Substring(0, 2);
                    city = array[0];
                    area = array[1];
                    detail = array[2];
                }
                else
                {
                    province = array[0];
                    city = array[1];
                    string detailStr = array[2];
                    if (detailStr.Contains("安徽"))
                    {
                        // Each branch cuts the third piece after the first occurrence of its
                        // marker character, which goes into area. If the marker is missing,
                        // IndexOf gives -1, so area becomes empty and detail keeps the whole
                        // piece.
                        int index = detailStr.IndexOf('市');
                        area = detailStr.Substring(0, index + 1);
                        detail = detailStr.Substring(index + 1);
                    }
                    else if (detailStr.Contains("重庆"))
                    {
                        int index = detailStr.IndexOf('区');
                        area = detailStr.Substring(0, index + 1);
                        detail = detailStr.Substring(index + 1);
                    }
                    else if (detailStr.Contains("新疆"))
                    {
                        int index = detailStr.IndexOf('县');
                        area = detailStr.Substring(0, index + 1);
                        detail = detailStr.Substring(index + 1);
                    }
                    else if (detailStr.Contains("内蒙古"))
                    {
                        int index = detailStr.IndexOf('旗');
                        area = detailStr.Substring(0, index + 1);
                        detail = detailStr.Substring(index + 1);
                    }
                    else if (detailStr.Contains("海南"))
                    {
                        int index = detailStr.IndexOf('岛');
                        area = detailStr.Substring(0, index + 1);
                        detail = detailStr.Substring(index + 1);
                    }
                    else if (detailStr.Contains("香港"))
                    {
                        int index = detailStr.IndexOf('域');
                        area = detailStr.Substring(0, index + 1);
                        detail = detailStr.Substring(index + 1);
                    }
                    else
                    {
                        detail = detailStr;
                    }
                }
            }

            return Tuple.Create(province, city, area, detail);
        }

        private void SetStatus(object status)
        {
            // A null status throws here, because ToString is called on it directly.
            this.Status = status.ToString();
        }

        /// <summary>
        /// Codes 0 and 3 unlock the buttons and clear the importing flag. Code 1 also resets the
        /// bar to 0 and shows the bar and status. Code 2 hides the bar but keeps the buttons
        /// locked. Any other value changes nothing.
        /// </summary>
        private void UpdateImportState(int type)
        {
            switch (type)
            {
                case 0:
                    this.BtnEnabled = true;
                    this.IsImporting = false;
                    break;
                case 1:
                    this.ProgressBarValue = 0;
                    this.ProgressBarVisibility = Visibility.Visible;
                    this.StatusVisibility = Visibility.Visible;
                    this.BtnEnabled = false;
                    this.IsImporting = true;
                    break;
                case 2:
                    this.ProgressBarVisibility = Visibility.Hidden;
                    this.BtnEnabled = false;
                    this.IsImporting = true;
                    break;
                case 3:
                    this.BtnEnabled = true;
                    this.IsImporting = false;
                    break;
            }
        }

        // A failed import task closes its progress window, unlocks the buttons and shows its error;
        // both imports' tasks end here.
        private void EndFailedImport(Task task, ProgressWindow waitWin)
        {
            waitWin.CloseWin();
            UpdateImportState(3);
            MessageBox.Show(task.Exception.GetBaseException().Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        protected override void SaveCommandExecute(Window win)
        {
            if (string.IsNullOrEmpty(this.FilePath))
            {
                MessageBox.Show((string)GetResourceText(196942), "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Both a file path and at least one loaded trade are required before any window or
            // task is created.
            if (this.TradeList.Count == 0)
            {
                MessageBox.Show((string)GetResourceText(232092), "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // This try covers only the setup. An exception thrown inside RunImport on the task
            // closes the progress window, unlocks the buttons and is shown by the continuation.
            try
            {
                ImportProgressContext context = new ImportProgressContext();
                context.Owner = this;
                UpdateImportState(2);
                SetStatus(GetResourceText(232122));
                context.waitWin = new ProgressWindow((string)GetResourceText(232152));
                context.waitWin.Show();
                // The task is created unstarted so that the continuation is attached before it can
                // run. OnlyOnFaulted means a successful run never reaches EndFailedImport. The
                // continuation is scheduled on the UI context captured here, so this must be
                // called from the UI thread; otherwise FromCurrentSynchronizationContext throws
                // and the catch below shows the error.
                var t = new Task(context.RunImport);
                t.ContinueWith(f => EndFailedImport(f, context.waitWin), System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
                t.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 数据初始化
        /// </summary>
        public void Init()
        {
            // ImportTrades compares SelectedTypeT against these exact strings, so any change here
            // must be matched there; the first entry is selected by default.
            this.TypesT = new ObservableCollection<string>();
            this.TypesT.Add("全部");
            this.TypesT.Add("兑换商品发货");
            this.TypesT.Add("中奖商品发货");
            this.TypesT.Add("备用赠品发货");
            this.SelectedTypeT = TypesT[0];
        }

        private void SelectOrderFile()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Excel Sheet|*.xls";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == true)
            {
                // The chosen name must contain one of the two resource texts, or the path stays
                // unchanged; a cancelled dialog also leaves it unchanged.
                if (!dlg.FileName.Contains((string)GetResourceText(232022)) && !dlg.FileName.Contains((string)GetResourceText(196898)))
                {
                    MessageBox.Show("请选择xls格式的Excel文件");
                    return;
                }
                this.OrderTFilePath = dlg.FileName;
            }
            else
            {
                return;
            }
        }

        private void SelectItemFile()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Excel Sheet|*.xls";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == true)
            {
                if (!dlg.FileName.Contains((string)GetResourceText(232022)) && !dlg.FileName.Contains((string)GetResourceText(196898)))
                {
                    MessageBox.Show("请选择xls格式的Excel文件");
                    return;
                }
                this.ItemTFilePath = dlg.FileName;
            }
            else
            {
                return;
            }
        }

        private void ImportTrades()
        {
            if (string.IsNullOrEmpty(this.OrderTFilePath))
            {
                MessageBox.Show("请选择matmax订单Excel文件的xls格式的Excel文件", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (string.IsNullOrEmpty(this.ItemTFilePath))
            {
                MessageBox.Show("请选择产品条码文件的xls格式的Excel文件", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            try
            {
                // If either File.Move call throws, the import stops with a warning before any list
                // is reset.
                File.Move(this.OrderTFilePath, this.OrderTFilePath);
                File.Move(this.ItemTFilePath, this.ItemTFilePath);
            }
            catch (Exception)
            {
                MessageBox.Show("文件路径解析异常，请确认支付宝订单文件是否已经关闭！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Both result lists are replaced before dispatch. This happens even when no type is
            // selected and the method returns right after.
            this.TradeTList = new ObservableCollection<TradeInfo>();
            this.OrderTList = new ObservableCollection<OrderInfo>();
            if (this.SelectedTypeT == null)
            {
                return;
            }
            // The type picks the worker: 兑换商品发货 uses ImportTrades2, 备用赠品发货 uses ImportTrades3, and
            // 全部 uses ImportTradeFiles, each through its starter. A string that matches no branch
            // does nothing.
            if (this.SelectedTypeT == "兑换商品发货")
            {
                ImportOrderRecords();
            }
            else if (this.SelectedTypeT == "备用赠品发货")
            {
                ImportItemRecordsFallback();
            }
            else if (this.SelectedTypeT == "中奖商品发货")
            {
                StartImport();
            }
            else if (this.SelectedTypeT == "全部")
            {
                ImportItemRecords();
            }
        }

        private void ImportItemRecords()
        {
            // This check is stricter than the one used at selection time. Both paths must contain
            // the same resource text, while the picker accepted either of two.
            if (!this.OrderTFilePath.Contains((string)GetResourceText(232022)) || !this.ItemTFilePath.Contains((string)GetResourceText(232022)))
            {
                MessageBox.Show("读取文件发生错误，请确认导入文件是否已经关闭！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            Action action = new Action(ImportTradeFiles);
            // This returns at once, the worker runs on a thread-pool thread, and nothing here
            // waits on it or observes its outcome.
            Task.Factory.StartNew(action);
        }

        private void ImportOrderRecords()
        {
            if (!this.OrderTFilePath.Contains((string)GetResourceText(232022)) || !this.ItemTFilePath.Contains((string)GetResourceText(232022)))
            {
                MessageBox.Show((string)GetResourceText(232360), "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // This follows the same check-then-start pattern as ImportItemRecords; only the
            // warning text and the worker method differ.
            Action action = new Action(ImportTrades2);
            Task.Factory.StartNew(action);
        }

        private void ImportItemRecordsFallback()
        {
            if (!this.OrderTFilePath.Contains((string)GetResourceText(232022)) || !this.ItemTFilePath.Contains((string)GetResourceText(232022)))
            {
                MessageBox.Show((string)GetResourceText(232404), "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // This starts ImportTrades3 the same way. Its warning text comes from a different
            // resource id.
            Action action = new Action(ImportTrades3);
            Task.Factory.StartNew(action);
        }
    }
}
