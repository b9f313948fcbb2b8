/*
 * Starts trade imports and manages the import screen's state. StartImport checks that both
 * selected file paths contain ".xls" and then runs ImportTrades2 on a background task.
 * ImportWithProgress needs a non-empty TradeTList. It locks the buttons, shows a progress window
 * and runs the context's RunTListImport on a task, and a continuation on the UI thread handles
 * only a faulted run. SetImportState maps a numeric mode onto the button, progress-bar and status
 * properties. The static predicates classify import rows by whether their goods name is blank.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Zenmetra.Models;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    public partial class CustomTradeImportViewModel : ZenmetraViewModel
    {
        private void StartImport()
        {
            // Contains is a substring test, so ".xlsx" paths also pass, and both paths must match.
            bool valid = OrderTFilePath.Contains(".xls") && ItemTFilePath.Contains(".xls");
            if (valid)
            {
                Action action = new Action(ImportTrades2);
                Task.Factory.StartNew(action);
            }
            else
            {
                MessageBox.Show((string)GetResourceText(232440), "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void ImportWithProgress()
        {
            if (TradeTList.Count == 0)
            {
                MessageBox.Show((string)GetResourceText(232478), "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // This catch covers only setup. Errors inside RunTListImport happen on the task; the
            // continuation closes the progress window, unlocks the buttons and shows them.
            try
            {
                ImportContext context = new ImportContext();
                context.Owner = this;
                // Mode 2 hides the progress bar and locks the buttons for the time the progress
                // window is open.
                SetImportState(2);
                SetStatusT("正在读取解析文件中的数据...");
                context.waitWin = new ProgressWindow("正在读取文件，请稍后....");
                context.waitWin.Show();
                Action action = new Action(context.RunTListImport);
                Task t = new Task(action);
                // FromCurrentSynchronizationContext captures the calling thread's context, so this
                // method must run on the UI thread for EndFailedImport to close the window there.
                // With OnlyOnFaulted, a run that succeeds never reaches EndFailedImport.
                t.ContinueWith(f => EndFailedImport(f, context.waitWin), System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
                t.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void LoadOrdersForSelectedTrade()
        {
            // A null selection keeps the current OrderTList. Otherwise the property gets a new
            // collection copied from the selected trade's orders.
            if (SelectedTradeT != null)
                OrderTList = new ObservableCollection<OrderInfo>(SelectedTradeT.Orders);
        }

        /// <summary>
        /// Each mode is tested separately. Modes 0 and 3 both unlock, mode 1 resets the bar to 0
        /// and shows the bar and status, and any other value changes nothing.
        /// </summary>
        private void SetImportState(int type)
        {
            if (type == 0)
            {
                BtnEnabled = true;
                IsImporting = false;
            }
            if (type == 1)
            {
                ProgressBarTValue = 0;
                ProgressBarTVisibility = Visibility.Visible;
                StatusTVisibility = Visibility.Visible;
                BtnEnabled = false;
                IsImporting = true;
            }
            if (type == 2)
            {
                ProgressBarTVisibility = Visibility.Hidden;
                BtnEnabled = false;
                IsImporting = true;
            }
            if (type == 3)
            {
                BtnEnabled = true;
                IsImporting = false;
            }
        }

        private void SetStatusT(Object c)
        {
            // c must not be null, since ToString is called on it.
            StatusT = c.ToString();
        }

        private void LogSelectedIndex()
        {
            InvokeHandler(GetResourceText(231168), SelectedIndex.ToString());
        }

        /// <summary>
        /// True when the row's goods name is blank. IsGoodsNameEmpty returns the same result.
        /// </summary>
        private static bool IsGoodsNameBlank(object item)
        {
            return IsBlank(GetImportModelGoodsName(item));
        }

        /// <summary>
        /// True when the row has a goods name. IsGoodsRow, IsFilledRow and IsNamedRow return the
        /// same result.
        /// </summary>
        private static bool HasGoodsName(object item)
        {
            return !IsBlank(GetImportModelGoodsName(item));
        }

        private static bool IsGoodsRow(object item)
        {
            return !IsBlank(GetImportModelGoodsName(item));
        }

        private static bool IsGoodsNameEmpty(object item)
        {
            return IsBlank(GetImportModelGoodsName(item));
        }

        private static bool IsFilledRow(object item)
        {
            return !IsBlank(GetImportModelGoodsName(item));
        }

        private static bool IsNamedRow(object item)
        {
            return !IsBlank(GetImportModelGoodsName(item));
        }

        private static void DisableControl(object item)
        {
            // Sets the row's add flag to false through SetIsAdd.
            SetIsAdd(item, false);
        }
    }
}
