/*
 * View model for a dialog that picks template fields, each shown as a check box row. The caller's
 * collection of already-chosen fields comes in through the constructor, and the full field list
 * comes from TextBlockFieldFactory.FieldCollections. Call RunWithProgress before showing the
 * dialog: it builds one row per field and pre-checks the fields the caller already has. Saving
 * writes the checked fields back into the caller's collection in place and sets the dialog result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Mvvm;
using Zenmetra.ViewModels;
using System.Collections.ObjectModel;
using System.Windows;
using Zenmetra.ViewModels.Models;
using Zenmetra.Views;
using Zenmetra.BLL;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace TemplateSelection
{
    internal class TemplateSelectViewModel : ZenmetraViewModel
    {


        private object title;
        private List<TextBlockField> fieldCollections;
        private ObservableCollection<CheckBoxData> dlyTemplateList;
        private bool isCheckAll;
        private DelegateCommand checkAllCommand;
        public DelegateCommand CheckAllCommand { get { return checkAllCommand; } set { checkAllCommand = value; } }
        /// <summary>
        /// This is the caller's own collection. It supplies the starting selection and also
        /// receives the saved result.
        /// </summary>
        private ObservableCollection<TextBlockField> sysDlyTemplateList;

        public ObservableCollection<TextBlockField> SysDlyTemplateList
        {
            get { return sysDlyTemplateList; }
            set { sysDlyTemplateList = value; }
        }


        public ObservableCollection<CheckBoxData> DlyTemplateList
        {
            get { return dlyTemplateList; }
            set
            {
                if (dlyTemplateList != value)
                {
                    dlyTemplateList = value;
                    RaisePropertyChanged("DlyTemplateList");
                }
            }
        }

        public bool IsCheckAll
        {
            get { return isCheckAll; }
            set
            {
                if (isCheckAll != value)
                {
                    isCheckAll = value;
                    RaisePropertyChanged("IsCheckAll");
                }
            }


        }

        /// <summary>
        /// The rows stay empty until RunWithProgress runs. The check-all flag is set through its
        /// field, so no change notification is raised.
        /// </summary>
        public TemplateSelectViewModel(ObservableCollection<TextBlockField> c)
        {
            
            title = "\u6a21\u677f\u5b57\u6bb5\u6dfb\u52a0";
            isCheckAll = false;
            Title = (string)title;
            SysDlyTemplateList = c;
            fieldCollections = TextBlockFieldFactory.FieldCollections;
            DlyTemplateList = new ObservableCollection<CheckBoxData>();
            CheckAllCommand = new DelegateCommand(CheckAll);
        }

        /// <summary>
        /// Loading runs on the calling thread while the progress window is open, and the window is
        /// closed once loading returns.
        /// </summary>
        public void RunWithProgress()
        {
            ProgressWindow progressWindow = new ProgressWindow("拆单数据加载中...");
            progressWindow.Show();
            LoadTemplateFields();
            progressWindow.CloseWin();
        }




        private void LoadTemplateFields()
        {
            foreach (var item in fieldCollections)
            {
                // Every field starts enabled; it starts checked when SysDlyTemplateList already
                // holds a field with the same PropertyName.
                bool chosen = SysDlyTemplateList != null && SysDlyTemplateList.Any(f => f != null && f.PropertyName == item.PropertyName);
                CheckBoxData checkBoxData = new CheckBoxData(item.DisplayName, chosen, true, item.PropertyName);
                // Keeping the original field object lets a save add back the same instance rather
                // than a copy.
                checkBoxData.Tag1 = item;
                DlyTemplateList.Add(checkBoxData);
            }
        }

        /// <summary>
        /// Copies the check-all state onto each enabled row; disabled rows keep their state. The
        /// filter delegate is created once and cached in a static field that all instances share.
        /// </summary>
        private void CheckAll()
        {
            if (isItemEnabled == null)
            {
                isItemEnabled = IsItemEnabled;
            }
            foreach (var item in DlyTemplateList.Where(isItemEnabled))
            {
                item.IsChecked = IsCheckAll;
            }
        }

        protected override void SaveCommandExecute(Window window)
        {
            // The collection is rebuilt in row order, which is the factory's order. For example,
            // if nothing is checked, it ends up empty.
            SysDlyTemplateList.Clear();
            foreach (var item in DlyTemplateList)
            {
                if (item.IsChecked)

                    SysDlyTemplateList.Add((TextBlockField)item.Tag1);


            }
            window.DialogResult = true;
        }
        private static Func<CheckBoxData, bool> isItemEnabled;
        /// <summary>
        /// Accepts an object so it fits the cached delegate, and casts it back to CheckBoxData.
        /// </summary>
        private static bool IsItemEnabled(object item)
        {
            bool enabled = ((CheckBoxData)item).IsEnabled;
            return enabled;
        }

    }
}
