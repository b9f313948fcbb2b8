/*
 * Exposes a bindable message string and two command properties. The upgrade and advantage
 * callbacks both start the same process, whose target is read from one resource string.
 */
using DevExpress.Mvvm;
using App.ProcessLauncher;
using log4net;
using Resources2;
using System;
using Zenmetra.ViewModels;

namespace UpgradeFlow
{
    class UpgradeViewModel : ZenmetraViewModel
    {

        public DelegateCommand ToUpgradeCommand { get; set; }
        public DelegateCommand SelAdvantageCommand { get; set; }
        private readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Property


        private String matrixMsg;
        public String MatrixMsg
        {
            set
            {
                // Assigning an equal string raises no PropertyChanged, so bound views are not
                // refreshed for unchanged text.
                if (matrixMsg != value)
                {
                    matrixMsg = value;
                    RaisePropertyChanged("MatrixMsg");
                }
            }
            get
            {
                return matrixMsg;
            }
        }

        #endregion

        #region Callback
       


        /// <summary>
        /// 升级回调
        /// </summary>
        private void OnUpgradeAction()
        {
            ShellLauncher.TryStartProcess(ResourceLookup.GetString2(251116));
        }

        /// <summary>
        /// 优势回调
        /// </summary>
        private void OnAdvantageAction()
        {
            // Uses the same resource entry as the upgrade callback, so both actions launch the
            // same target.
            ShellLauncher.TryStartProcess(ResourceLookup.GetString2(251116));
        }

        #endregion


    }
}
