/*
 * Handles a print callback by opening the response's preview URL through the shell, or showing a
 * message box when no URL came back or the handler throws.
 */
#region
using System;
using Zenmetra.Controller.PrintController;
using App.ProcessLauncher;
using Dialogs;
#endregion
namespace Zenmetra.ViewModels {
  /// <summary>
  /// 订单管理ViewModel,所有与界面交互的统一放在这里
  /// </summary>
  public partial class ThreePlTradeViewModel : ZenmetraViewModel {
    private void ArgusKitchenPrint_CallBackEvent(object sender, CNPrintEventArgs e) {
      try {
                        string printResult = e.PrintResponse.PreviewURL;
                        // A null or empty preview URL is treated as a failed print.
                        if (!string.IsNullOrEmpty(printResult)) {
                            ShellLauncher.TryStartProcess(printResult);
                        } else {
                            MessageBoxHelper.ShowMessage("打印印单发生错误~");
                        }

      } catch (Exception ex) {
        // Exceptions are shown to the user rather than passed back to whatever raised the event.
        MessageBoxHelper.ShowMessage(ex.Message);
      }
    }
  }
}
