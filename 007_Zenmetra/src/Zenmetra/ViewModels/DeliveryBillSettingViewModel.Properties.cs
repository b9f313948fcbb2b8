/*
 * A partial view-model for the delivery bill print settings, exposing bindable properties for
 * print layout, page type, visibility and print options. Every property follows one pattern: the
 * getter returns a private backing field, and the setter returns early when the value is
 * unchanged, otherwise stores it and calls NotifyPropertyChangedOf with a name looked up through
 * GetStringResource. Several properties are stored in fields whose names differ from the
 * property's own name, so other code that reads or writes those fields directly changes these
 * properties without raising a notification.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Editors;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using System.Runtime.CompilerServices;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 发货/补发/ 换发货单设置 
    /// 如发货后客户要求补发,则通过此页面可进行调整
    /// </summary>
    public partial class DeliveryBillSettingViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 系统设置下的
        /// 发现配置发货单时点击保存,会弹出 页面选择popup设置,是否可编辑
        /// 
        /// 起初是设计弹出选择整个页面是否可编辑
        /// 现在改为只针对 店铺订单时是否可编辑
        /// </summary>
        public Boolean ShopPopupIsOpen
        {
            // NoInlining keeps each accessor a separate method call at runtime instead of letting
            // the JIT fold it into the caller; every accessor in this class carries the same
            // attribute.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isPrintEnabled; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Returning early when the value is equal means bound listeners are notified only
                // on a real change, which avoids redundant refreshes and notification loops
                // between the view and this property.
                if (isPrintEnabled == value) return;
                isPrintEnabled = value;
                // The notified property name comes from a numbered string resource rather than
                // nameof, so renaming this property does not update the name sent to listeners.
                NotifyPropertyChangedOf(this, GetStringResource(277850));
            }
        }

        /// <summary>
        /// 打印类型
        /// ０单列打印
        /// １双列打印
        /// -１ 三列打印
        /// </summary>
        public int PrintTypeSelectedIndex
        {
            // The value lives in pageIndex and is not range-checked, so negative values such as
            // the -1 in the summary are stored as given.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return pageIndex; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (pageIndex == value) return;
                pageIndex = value;
                // Listeners bound to the print type selection are refreshed here.
                NotifyPropertyChangedOf(this, GetStringResource(277884));
            }
        }

        /// <summary>
        /// 页面类型 1-A4 2-A5 4 ,自定义纸张类型
        /// </summary>
        public int PageTypeSelectedIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return pageSize; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Any integer is accepted and stored in pageSize, including codes outside those
                // listed in the summary.
                if (pageSize == value) return;
                pageSize = value;
                NotifyPropertyChangedOf(this, GetStringResource(277932));
            }
        }

        /// <summary>
        /// 每张打印数量
        /// </summary>
        public int PerPageSelectIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return perPageSelectIndex; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (perPageSelectIndex == value) return;
                perPageSelectIndex = value;
                // Raised only after perPageSelectIndex already holds the new value, so handlers
                // that read the property see the update.
                NotifyPropertyChangedOf(this, GetStringResource(277978));
            }
        }

        /// <summary>
        /// 打印发票抬头
        /// </summary>
        public Boolean InvoiceTitleEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return invoiceTitleEnabled; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Booleans compare by value, so setting true twice raises only one notification.
                if (invoiceTitleEnabled == value) return;
                invoiceTitleEnabled = value;
                NotifyPropertyChangedOf(this, GetStringResource(278018));
            }
        }

        /// <summary>
        /// 打印备注
        /// </summary>
        public Boolean MemoEnabled
        {
            // MemoEnabled reads and writes the isSaving field, so anything else that sets isSaving
            // changes this property silently.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isSaving; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (isSaving == value) return;
                isSaving = value;
                NotifyPropertyChangedOf(this, GetStringResource(278060));
            }
        }


        /// <summary>
        /// 每张打印类型 是否显示
        /// 自动隐藏打印页切换 只有打印页是 1-A4 2-A5 时显示
        /// 如果是自定义页面宽高不显示
        /// </summary>
        public Visibility PerPageVisibility
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return perPageVisibility; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Visibility is an enum, so the equality check compares enum values; for example,
                // going from Visible to Collapsed notifies, while Collapsed to Collapsed does not.
                if (perPageVisibility == value) return;
                perPageVisibility = value;
                NotifyPropertyChangedOf(this, GetStringResource(278086));
            }
        }

        /// <summary>
        /// 页面宽度高度 
        /// 收发快递 自定义打印 
        /// 如界面宽４０ｍｍ　高度30mm  
        /// 则显示 40*30
        /// 用于热敏纸 自定义大小打印
        /// </summary>
        public string PageSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return pageSizeText; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // String properties use IsStringDifferent instead of == to decide whether the
                // stored text changed; any text is stored, and the setter does not check it
                // against the width*height form shown in the summary.
                if (!IsStringDifferent(pageSizeText, value)) return;
                pageSizeText = value;
                NotifyPropertyChangedOf(this, GetStringResource(278124));
            }
        }

        /// <summary>
        /// 打印类型 是否显示
        /// 自动隐藏打印页切换 只有打印页是 1-A4 2-A5 时显示
        /// </summary>
        public Visibility PageSizeVisibility
        {
            // PageSizeVisibility is stored in memoVisibility.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return memoVisibility; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (memoVisibility == value) return;
                memoVisibility = value;
                NotifyPropertyChangedOf(this, GetStringResource(278144));
            }
        }

        /// <summary>
        /// 选择几联单
        /// 0 表示单联单
        /// </summary>
        public int MultiJointIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return multiJointIndex; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The index is stored without a check against the number of available copy
                // options; per the summary, 0 is a single-copy bill.
                if (multiJointIndex == value) return;
                multiJointIndex = value;
                NotifyPropertyChangedOf(this, GetStringResource(278184));
            }
        }

        /// <summary>
        /// 是否打印物流条码
        /// </summary>
        public Boolean IsPrintBarcode
        {
            // IsPrintBarcode is stored in isCloudEnabled.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isCloudEnabled; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (isCloudEnabled == value) return;
                isCloudEnabled = value;
                NotifyPropertyChangedOf(this, GetStringResource(278218));
            }
        }

        /// <summary>
        /// 是否打印客户订单时补发留底单
        /// </summary>
        public Boolean IsPrintStub
        {
            // IsPrintStub is stored in isPopupOpen, so writes to that field from other code affect
            // this flag without notifying.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isPopupOpen; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (isPopupOpen == value) return;
                isPopupOpen = value;
                NotifyPropertyChangedOf(this, GetStringResource(278250));
            }
        }

        /// <summary>
        /// 如果配置多联单最后一联是留底单 ,则标题位置只有第0 ,500,1000
        /// </summary>
        public string Position
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return position; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The position is kept as text, and the setter does not restrict it to the
                // positions listed in the summary.
                if (!IsStringDifferent(position, value)) return;
                position = value;
                NotifyPropertyChangedOf(this, GetStringResource(278276));
            }
        }

        /// <summary>
        /// 纸张类型列表
        /// </summary>
        public DevExpress.Xpf.Editors.ListBoxEdit ListBoxPaperType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return listBoxPaperType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // ListBoxEdit is a class, so this compares with the == operator; assigning the
                // same control instance again raises no notification.
                if (listBoxPaperType == value) return;
                listBoxPaperType = value;
                NotifyPropertyChangedOf(this, GetStringResource(278296));
            }
        }

        /// <summary>
        /// TitleSizeSelectItem has no summary of its own; it is stored in printerName and uses the
        /// same string comparison as the other string properties.
        /// </summary>
        public String TitleSizeSelectItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return printerName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (!IsStringDifferent(printerName, value)) return;
                printerName = value;
                NotifyPropertyChangedOf(this, GetStringResource(278332));
            }
        }


        /// <summary>
        /// 买家备注
        /// </summary>
        public String BuyerMsgTypeSelectItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return buyerMsgTypeSelectItem; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The buyer note selection uses the same string change check before it is stored.
                if (!IsStringDifferent(buyerMsgTypeSelectItem, value)) return;
                buyerMsgTypeSelectItem = value;
                NotifyPropertyChangedOf(this, GetStringResource(278374));
            }
        }

        /// <summary>
        /// 发货单明细大小
        /// big middle
        /// </summary>
        public String ContentSizeSelectItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return contentSizeSelectItem; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The content size text is stored as given; the setter does not limit it to the
                // values named in the summary.
                if (!IsStringDifferent(contentSizeSelectItem, value)) return;
                contentSizeSelectItem = value;
                NotifyPropertyChangedOf(this, GetStringResource(278422));
            }
        }

        /// <summary>
        /// 每个实例都是同一张打印纸,所以补打明细设定打印数量
        /// </summary>
        public int PrintNum
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return copyCount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // copyCount accepts zero and negative values, and the setter does not clamp them.
                if (copyCount == value) return;
                copyCount = value;
                NotifyPropertyChangedOf(this, GetStringResource(278468));
            }
        }
    }
}
