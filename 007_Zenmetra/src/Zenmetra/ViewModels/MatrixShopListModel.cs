/*
 * Exposes three DevExpress commands, and the constructor binds each one to a private handler. The
 * download command accepts any parameter. If that parameter is not a LoginInfo, it shows a
 * captioned message box whose text comes from the resource lookup. Otherwise the handler does
 * nothing.
 */
using DevExpress.Mvvm;
using System.Windows;
using Zenmetra.Utility;
using Dialogs;

namespace Zenmetra.ViewModels
{
    public class MatrixShopListModel : ZenmetraViewModel
    {
        private DevExpress.Mvvm.DelegateCommand checkBindingCommand;
        private DevExpress.Mvvm.DelegateCommand addTaoBaoShopCommand;
        private DevExpress.Mvvm.DelegateCommand<object> downloadCommand;

        /// <summary>
        /// Each command is created once here. The setters let a caller swap a command, but they
        /// raise no change notification, so a binding made earlier keeps the old command.
        /// </summary>
        public MatrixShopListModel()
        {
            CheckBindingCommand = new DevExpress.Mvvm.DelegateCommand(CheckBinding);
            AddTaoBaoShopCommand = new DevExpress.Mvvm.DelegateCommand(AddTaoBaoShop);
            DownloadCommand = new DevExpress.Mvvm.DelegateCommand<object>(Download);
        }

        public DevExpress.Mvvm.DelegateCommand CheckBindingCommand
        {
            get
            {
                return checkBindingCommand;
            }

            set
            {
                checkBindingCommand = value;
            }
        }
        public DevExpress.Mvvm.DelegateCommand AddTaoBaoShopCommand
        {
            get
            {
                return addTaoBaoShopCommand;
            }

            set
            {
                addTaoBaoShopCommand = value;
            }
        }
        public DevExpress.Mvvm.DelegateCommand<object> DownloadCommand
        {
            get
            {
                return downloadCommand;
            }

            set
            {
                downloadCommand = value;
            }
        }

        private void Download(object a)
        {
            // The is test is false for null, so a missing command parameter also shows the
            // message.
            if(!(a is LoginInfo))
            {
                MessageBoxHelper.ShowCaptionMessage("printhruametqrihqtaoame", global::Resources2.ResourceLookup.GetString2(732));
            }
        }

        private void CheckBinding()
        {

        }

        private void AddTaoBaoShop()
        {

        }
    }
}
