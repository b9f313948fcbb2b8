/*
 * Lets the user pick a logistics cloud service: the constructor keeps the trade list, login info
 * and window, and wires SelectCommand to a handler. A choice is saved with a timestamp as JSON
 * config, the dialog closes with a true result, and, for CaiNiao with a non-empty trade list, a
 * modal list dialog then opens for those trades.
 */
using System.Collections.Generic;
using DevExpress.Mvvm;
using Zenmetra.Utility;
using Zenmetra.ViewModels;

namespace Zenmetra.Logistics
{
    /// <summary>
    /// 智能物流选择VM
    /// </summary>
    class LogisticsSelectViewModel : ZenmetraViewModel
    {
        static readonly object logger = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region 任务字段
        private List<Zenmetra.Models.TradeInfo> _datas;
        #endregion

        /// <summary>
        /// Kept as object; the handler casts it back to Window to set DialogResult.
        /// </summary>
        private object _window;
        /// <summary>
        /// Cast back to LoginInfo only when the CaiNiao list dialog is opened.
        /// </summary>
        private object _loginInfo;

        public DelegateCommand<IntelligentlogisticsEnum> SelectCommand { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public LogisticsSelectViewModel(List<Zenmetra.Models.TradeInfo> datas, LoginInfo loginInfo, System.Windows.Window window)
            : base()
        {
            _datas = datas;
            _window = window;
            _loginInfo = loginInfo;
            SelectCommand = new DelegateCommand<IntelligentlogisticsEnum>(SelectCommand_Handler);
        }

        /// <summary>
        /// The config is saved before DialogResult is set, so every selected type is stored, not
        /// only CaiNiao.
        /// </summary>
        private void SelectCommand_Handler(IntelligentlogisticsEnum type)
        {
            IntelligentlogisticsConfig config = new IntelligentlogisticsConfig();
            config.IntelligentlogisticsType = (int)type;
            config.UpdateTime = Clock.SyncSession.GetLocalNow().Ext_ToTimestamp();
            ConfigAccess.AppConfigHelper.SaveConfig(Resources2.ResourceLookup.GetString2(133708), Newtonsoft.Json.JsonConvert.SerializeObject(config));
            (_window as System.Windows.Window).DialogResult = true;
            //待创建打单的数量必须大于0，不然没意义
            if (_datas != null && _datas.Count > 0 && type == IntelligentlogisticsEnum.CaiNiao)
            {
                //创建智能物流界面
                new Views.IntelligentlogisticList((LoginInfo)_loginInfo, _datas).ShowDialog();
            }
        }
    }
}
