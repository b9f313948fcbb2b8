/*
 * A WPF view model that lets the user edit one package record or several at once through a single
 * form. The caller hands in the records with SetPackages and then calls RefreshStatuses. That
 * loads the three status combo lists and fills packageEntity. A field that has the same value in
 * every record shows that shared value. A field whose values differ shows the query marker, or for
 * status fields an extra combo item at the front with value 0. Saving copies the edited text
 * fields onto every record, writes each record through the static Package engine and closes the
 * window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using ComboBoxSources;
using DevExpress.Mvvm;
using log4net;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;


namespace PackageBilling
{
    /// <summary>
    /// 运单编辑
    /// </summary>
    internal class PackageBillingViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Logger named after the declaring type, found by reflection at type load.
        /// </summary>
        static readonly ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static, so one Package engine is shared by every instance of this view model.
        /// </summary>
        private static Package packageEngine = new Package();

        private readonly string query;

        private List<PackageInfo> packages;

        /// <summary>
        /// 分组编辑的map集
        /// </summary>
        public List<PackageInfo> GetPackages()
        {
            // Lazily creates an empty list, so GetPackages never returns null; after
            // SetPackages(null) the next call starts a new empty list.
            return packages ?? (packages = new List<PackageInfo>());
        }

        public void SetPackages(List<PackageInfo> value)
        {
            packages = value;
        }

        /// <summary>
        /// Backing field for the edit form's values; SetCorp fills it from the loaded records.
        /// </summary>
        PackageInfo packageInfo;
        public PackageInfo packageEntity
        {
            // The setter raises no change notification, so a view bound to packageEntity will not
            // see a replaced object.
            get { return packageInfo ?? (packageInfo = new PackageInfo()); }
            set
            {
                packageInfo = value;
            }
        }

        private ObservableCollection<ImageComboBoxItem> dlybillStatus;
        public ObservableCollection<ImageComboBoxItem> DlyBillStatus
        {
            get { return dlybillStatus ?? (dlybillStatus = new ObservableCollection<ImageComboBoxItem>()); }
            set
            {             
                // Notifies only on a real change; LoadData replaces the whole collection, and this
                // notification makes bound combos pick up the new list.
                if (dlybillStatus != value)
                {                   
                    dlybillStatus = value;
                    RaisePropertyChanged(nameof(DlyBillStatus));           
                }
            }
        }

        private ObservableCollection<ImageComboBoxItem> shipbillStatus;
        public ObservableCollection<ImageComboBoxItem> ShipBillStatus
        {
            get { return shipbillStatus ?? (shipbillStatus = new ObservableCollection<ImageComboBoxItem>()); }
            set
            {
                if (shipbillStatus != value)
                {
                    shipbillStatus = value;
                    RaisePropertyChanged(nameof(ShipBillStatus));
                }
            }
        }

        private ObservableCollection<ImageComboBoxItem> shipStatus;
        public ObservableCollection<ImageComboBoxItem> ShipStatus
        {
            get { return shipStatus ?? (shipStatus = new ObservableCollection<ImageComboBoxItem>()); }
            set
            {
                if (shipStatus != value)
                {
                    shipStatus = value;
                    RaisePropertyChanged(nameof(ShipStatus));

                }
            }
        }

        /// <summary>
        /// Backing field for the Save button's visibility; it starts at the enum's default value
        /// until the setter is used.
        /// </summary>
        private Visibility SaveBI;
        public Visibility SaveVisibility
        {
            get { return SaveBI; }
            set
            {
                if (SaveBI != value)
                {
                    SaveBI = value;
                    RaisePropertyChanged(nameof(SaveVisibility));
                }
            }
        }

        private DelegateCommand<Window> saveCommand;

        public override DelegateCommand<Window> SaveCommand
        {
            get { return saveCommand; }
            set { saveCommand = value; }
        }

        //参数初始化
        public void RefreshStatuses()
        {
            // SetPackages must have been called first: SetCorp reads the packages field directly
            // at index 0, so a null list throws NullReferenceException and an empty one throws
            // ArgumentOutOfRangeException.
            LoadData();
        }

        void LoadData()
        {

            //加载Combox数据       
            DlyBillStatus = ItemSourceFactory.PrintMarkItems(); //结算状态
            ShipBillStatus = ItemSourceFactory.PrintMarkItems(); //揽件结算状态 
            ShipStatus = ItemSourceFactory.DeliveryMarkItems(); //揽件状态
            // Must run after the three collections are assigned. SetCorp inserts marker items into
            // the current collections, and a later reassignment would drop those items.
            SetCorp();


        }

        //是否修改某个对象的值
        void SetCorp()
        {
            // Record 0 is the reference; CheckEditFileds compares every other record against it.
            PackageInfo first = packages[0];
            //区分是批量保存还是单个保存
            List<string> editFileds = CheckEditFileds();
            // With one record CheckEditFileds returns an empty list, so every field here takes
            // that record's value.
            if (!editFileds.Contains(nameof(PackageInfo.DlyBillStatus)))
            {
                packageEntity.DlyBillStatus = first.DlyBillStatus;
            }
            else //修改结算状态
            {
                // The records disagree, so an extra item built from query goes at index 0 and the
                // status is set to 0. Example: statuses 1, 1, 2 give a mixed result, so the form
                // shows 0.
                DlyBillStatus.Insert(0, new ImageComboBoxItem(query, query, null));
                packageEntity.DlyBillStatus = 0;
            }
            if (!editFileds.Contains(nameof(PackageInfo.ShipBillStatus)))
            {
                packageEntity.ShipBillStatus = first.ShipBillStatus;
            }
            else //修改揽收件结算状态
            {
                ShipBillStatus.Insert(0, new ImageComboBoxItem(query, query, null));
                packageEntity.ShipBillStatus = 0;
            }
            if (!editFileds.Contains(nameof(PackageInfo.ShipStatus)))
            {
                packageEntity.ShipStatus = first.ShipStatus;
            }
            else //修改了揽件状态
            {
                ShipStatus.Insert(0, new ImageComboBoxItem(query, query, null));
                packageEntity.ShipStatus = 0;
            }
            //快递公司
            if (!editFileds.Contains("DlyCorpCode"))
            {
                // Null text values become "" so ExecuteSave can call Equals and Trim on them.
                packageEntity.DlyCorpCode = first.DlyCorpCode ?? "";
            }
            else
            {
                // Differing values are shown as the query marker. ExecuteSave compares against
                // this same marker to decide whether the user replaced it.
                packageEntity.DlyCorpCode = query;
            }
            if (!editFileds.Contains("DlyCorp"))
            {
                packageEntity.DlyCorp = first.DlyCorp ?? "";
            }
            else
            {
                packageEntity.DlyCorp = query;
            }

            //运单号
            if (!editFileds.Contains(nameof(PackageInfo.DlyBillNo)))
            {
                packageEntity.DlyBillNo = first.DlyBillNo ?? "";
            }
            else
            {
                packageEntity.DlyBillNo = query;
            }
            //物品类型
            if (!editFileds.Contains(nameof(PackageInfo.DlyForm)))
            {

                packageEntity.DlyForm = first.DlyForm ?? "";
            }
            else
            {
                packageEntity.DlyForm = query;
            }

            //物品类别
            if (!editFileds.Contains(nameof(PackageInfo.InvoiceTitle)))
            {
                packageEntity.InvoiceTitle = first.InvoiceTitle ?? "";
            }
            else
            {
                packageEntity.InvoiceTitle = query;
            }
            //物品名称
            if (!editFileds.Contains(nameof(PackageInfo.GoodsTitle)))
            {
                packageEntity.GoodsTitle = first.GoodsTitle ?? "";
            }
            else
            {
                packageEntity.GoodsTitle = query;
            }

            //备注1
            if (!editFileds.Contains(nameof(PackageInfo.Memo1)))
            {
                packageEntity.Memo1 = first.Memo1 ?? "";
            }
            else
            {
                packageEntity.Memo1 = query;
            }
            //备注2
            if (!editFileds.Contains(nameof(PackageInfo.Memo2)))
            {
                packageEntity.Memo2 = first.Memo2 ?? "";
            }
            else
            {
                packageEntity.Memo2 = query;
            }
        }
        //公共方法：记录编辑的属性名称
        List<string> CheckEditFileds()
        {
            // Each field name is added at most once, at the first record whose value differs from
            // record 0's. Example: Memo1 values "a", "a", "b" add Memo1 when i is 2; the loop
            // starts at 1 because record 0 is the reference.
            List<string> editFileds = new List<string>();
            for (int i = 1; i < GetPackages().Count; i++)
            {
                if (!editFileds.Contains(nameof(PackageInfo.DlyBillStatus))
                    && !(GetPackages()[0].DlyBillStatus == GetPackages()[i].DlyBillStatus))
                {
                    editFileds.Add(nameof(PackageInfo.DlyBillStatus));
                }
                if (!editFileds.Contains(nameof(PackageInfo.ShipBillStatus))
                    && !(GetPackages()[0].ShipBillStatus == GetPackages()[i].ShipBillStatus))
                {
                    editFileds.Add(nameof(PackageInfo.ShipBillStatus));
                }
                if (!editFileds.Contains(nameof(PackageInfo.ShipStatus))
                    && !(GetPackages()[0].ShipStatus == GetPackages()[i].ShipStatus))
                {
                    editFileds.Add(nameof(PackageInfo.ShipStatus));
                }
                // These names match the literals "DlyCorpCode" and "DlyCorp" that SetCorp checks.
                if (!editFileds.Contains(nameof(PackageInfo.DlyCorpCode))
                    && !(GetPackages()[0].DlyCorpCode == GetPackages()[i].DlyCorpCode))
                {
                    editFileds.Add(nameof(PackageInfo.DlyCorpCode));
                }
                if (!editFileds.Contains(nameof(PackageInfo.DlyCorp))
                    && !(GetPackages()[0].DlyCorp == GetPackages()[i].DlyCorp))
                {
                    editFileds.Add(nameof(PackageInfo.DlyCorp));
                }
                if (!editFileds.Contains(nameof(PackageInfo.DlyBillNo))
                    && !(GetPackages()[0].DlyBillNo == GetPackages()[i].DlyBillNo))
                {
                    editFileds.Add(nameof(PackageInfo.DlyBillNo));
                }
                if (!editFileds.Contains(nameof(PackageInfo.DlyForm))
                    && !(GetPackages()[0].DlyForm == GetPackages()[i].DlyForm))
                {
                    editFileds.Add(nameof(PackageInfo.DlyForm));
                }
                if (!editFileds.Contains(nameof(PackageInfo.InvoiceTitle))
                    && !(GetPackages()[0].InvoiceTitle == GetPackages()[i].InvoiceTitle))
                {
                    editFileds.Add(nameof(PackageInfo.InvoiceTitle));
                }
                if (!editFileds.Contains(nameof(PackageInfo.GoodsTitle))
                    && !(GetPackages()[0].GoodsTitle == GetPackages()[i].GoodsTitle))
                {
                    editFileds.Add(nameof(PackageInfo.GoodsTitle));
                }
                if (!editFileds.Contains(nameof(PackageInfo.Memo1))
                    && !(GetPackages()[0].Memo1 == GetPackages()[i].Memo1))
                {
                    editFileds.Add(nameof(PackageInfo.Memo1));
                }
                if (!editFileds.Contains(nameof(PackageInfo.Memo2))
                    && !(GetPackages()[0].Memo2 == GetPackages()[i].Memo2))
                {
                    editFileds.Add(nameof(PackageInfo.Memo2));
                }
            }

            return editFileds;
        }
        //公共方法：保存
        protected override void SaveCommandExecute(Window obj)
        {
            // If saving throws, the exception propagates and the window is not closed.
            ExecuteSave(); //保存操作
            obj.Close();
        }
        //公共方法:保存
        void ExecuteSave()
        {
            foreach (var item in GetPackages())
            {
                // A field still equal to query was left mixed, so each record keeps its own value.
                // Otherwise the trimmed form value replaces it on every record. This relies on
                // SetCorp having set these strings, since Equals is called on them.
                if (!packageEntity.InvoiceTitle.Equals(query))
                {
                    item.InvoiceTitle = packageEntity.InvoiceTitle.Trim();
                }
                if (!packageEntity.Memo1.Equals(query))
                {
                    item.Memo1 = packageEntity.Memo1.Trim();
                }
                if (!packageEntity.Memo2.Equals(query))
                {
                    item.Memo2 = packageEntity.Memo2.Trim();
                }

                // Each record is written separately inside the loop, so a failure part way through
                // leaves the earlier records already updated.
                packageEngine.SimpleUpdate(item);
            }
        }
    }
}
