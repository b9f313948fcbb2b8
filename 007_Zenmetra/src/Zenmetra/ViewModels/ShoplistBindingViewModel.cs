/*
 * Holds a shop list and the shop chosen from it, and checks that choice for WPF binding through
 * IDataErrorInfo. Assigning ShopList selects its first entry, which raises change notifications
 * for both properties. The indexer and IsValid both go through OnValidate: a null
 * ShoplistSelectedItem gives an error message for that property and makes IsValid return false,
 * while every other property name gives null, meaning no error.
 */
using DevExpress.Mvvm.ViewModel;
using Zenmetra.Models;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Zenmetra.BLL;
using System.Collections.ObjectModel;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 店铺修改的视图模型
    /// </summary>
    public class ShoplistBindingViewModel : ZenmetraViewModel, IDataErrorInfo
    {
        #region 属性

        LoginInfo _ShoplistSelectedItem;
        /// <summary>
        /// 选中的店铺
        /// </summary>
        public LoginInfo ShoplistSelectedItem
        {
            get
            {
                return _ShoplistSelectedItem;
            }
            set
            {
                // A reference equal to the current one returns early, so the bindings get no
                // redundant change notification.
                if (_ShoplistSelectedItem == value)
                    return;

                _ShoplistSelectedItem = value;
                RaisePropertyChanged("ShoplistSelectedItem");
            }
        }

        List<LoginInfo> _SelectedShops;
        public List<LoginInfo> SelectedShops
        {
            get
            {
                // When no list has been assigned, a new list is built on every read from the
                // current selection. It has one item if a shop is selected and is empty otherwise.
                // It is never stored, so adding to it changes nothing here.
                if (null == _SelectedShops)
                {
                    List<LoginInfo> result = new List<LoginInfo>();
                    if (null != ShoplistSelectedItem)
                    {
                        result.Add(ShoplistSelectedItem);
                    }
                    return result;
                }
                else
                    return _SelectedShops;
            }
            set
            {
                // Setting this property raises no change notification, so bindings are not told
                // about a new list.
                if (_SelectedShops == value)
                    return;
                _SelectedShops = value;
            }
        }

        ObservableCollection<LoginInfo> _ShopList;
        /// <summary>
        /// 店铺的列表
        /// </summary>
        public ObservableCollection<LoginInfo> ShopList
        {
            get
            {
                return _ShopList;
            }
            set
            {
                if (_ShopList == value)
                    return;

                _ShopList = value;
                // A null or empty list keeps the previous selection. Otherwise the first shop
                // becomes selected; for example, a list of three shops selects index 0.
                if (null != _ShopList && _ShopList.Count > 0)
                    ShoplistSelectedItem = _ShopList[0];
                RaisePropertyChanged("ShopList");
            }
        }
        #endregion
        #region  方法

        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// WPF asks for each bound property by name, and the answer is whatever OnValidate returns,
        /// with null meaning valid.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                return OnValidate(propertyName);
            }
        }

        /// <summary>
        /// 判断选中值
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // The selection is valid only when OnValidate returns no message for the selected-shop
            // property.
            return string.IsNullOrEmpty(OnValidate("ShoplistSelectedItem"));
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        string OnValidate(string propertyName)
        {
            string s = null;
            string error = propertyName;
            // Only the selected-shop property is checked, and any other name falls through with s
            // still null.
            switch (error)
            {
                case "ShoplistSelectedItem":
                    if (ShoplistSelectedItem == null)
                    {
                        s = "请选择店铺名称";
                    }
                    break;
            }
            return s;
        }
        #endregion
    }
}
