/*
 * Window code-behind that binds a refreshed PrinterSettingsViewModel built from the
 * UserDlyFormsInfo list, then shows the Msg element and sets the height to 150 when the forms have
 * more than one distinct MdType.
 */
namespace Zenmetra.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public partial class SettingPrinter : Zenmetra.Controls.BaseWindow
    {        
        public SettingPrinter(List<Zenmetra.Models.UserDlyFormsInfo> userDlyForms)
        {
            this.InitializeComponent();
            PrintSetup.PrinterSettingsViewModel vm = new PrintSetup.PrinterSettingsViewModel(userDlyForms);
            vm.Refresh();
            this.DataContext = vm;

            List<int> mdTypeList = new List<int>();
            // A list with zero or one form skips the scan, so mdTypeList stays empty and the
            // message stays hidden.
            if (userDlyForms.Count > 1)
            {
                foreach (var item in userDlyForms.Select(m => m.MdType))
                {
                    if (!mdTypeList.Contains(item)) { mdTypeList.Add(item); }
                    // The loop stops at the second distinct MdType. For example, types 1, 1, 2, 3
                    // stop at 2 with the list {1, 2}, since only the count matters afterwards.
                    if (mdTypeList.Count > 1) { break; }
                }
            }
            
            if (mdTypeList.Count > 1)
            {
                this.Msg.Visibility = Visibility.Visible;
                this.Height = 150;
            }
        }
    }
}
