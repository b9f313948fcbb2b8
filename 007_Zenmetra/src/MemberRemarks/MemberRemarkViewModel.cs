/*
 * Takes one remark text and an urgent flag from the UI and, on save, writes that remark into every
 * member of the list passed to the constructor. It then sends the whole list to the database and
 * closes the window. Both properties raise change notifications only when the value actually
 * differs. The urgent flag chooses between replacing each member's remark and appending to it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Utility;
using System.Linq.Expressions;

namespace MemberRemarks
{
    /// <summary>
    /// 修改备注的ViewModel
    /// 可以一次修改多个会员
    /// </summary>
    class MemberRemarkViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// The list is kept by reference, so save changes the caller's own member objects.
        /// </summary>
        public MemberRemarkViewModel(List<HisMemberInfo> lstModels)
        {
            Title = "修改前台备注";
            mLstmodels = lstModels;
            // Starting empty gives Trim in save a string to work on even if the user never types.
            mMemberRemark = string.Empty;
        }

        private bool mbIsEMemo;

        /// <summary>
        /// 是否是紧急备注
        /// </summary>
        public bool IsEMemo
        {
            get { return mbIsEMemo; }
            set
            {
                if (mbIsEMemo != value)
                {
                    mbIsEMemo = value;
                    RaisePropertyChanged("IsEMemo");
                }
            }
        }


        private string mMemberRemark;

        /// <summary>
        /// 备注
        /// </summary>
        public string MemberRemark
        {
            get { return mMemberRemark; }
            set
            {
                if (mMemberRemark != value)
                {
                    mMemberRemark = value;
                    RaisePropertyChanged("MemberRemark");
                }
            }
        }


        List<HisMemberInfo> mLstmodels;
        /// <summary>
        /// Static, so every instance of this view model shares one business-layer object.
        /// </summary>
        static readonly Zenmetra.BLL.HisMember hisMemberBLL = new Zenmetra.BLL.HisMember();

        /// <summary>
        /// 保存按钮
        /// 保存会员备注信息到数据库
        /// 过程          | 事件        | 描述
        /// ViewModel     | 填充        | 填充一个 会员列表
        /// ViewModel     | 绑定用户界面 | 绑定用户界面的字段，和会员列表中的一个会员属性
        /// View          | 保存        | 触发 View中的保存按钮 Click 事件
        /// ViewModel     | 保存        | 将界面上的值，保存到 "会员列表中" 的每一个 会员上 
        /// ViewModel     | 保存        | 遍历列表，Update 列表到 数据库
        /// </summary>
        /// <param name="win"></param>
        protected override void SaveCommandExecute(Window win)
        {
            foreach (var model in mLstmodels)
            {
                if (!IsEMemo)
                {
                    // Normal mode overwrites each member's existing remark with the trimmed input.
                    model.MemberRemark = MemberRemark.Trim();
                }
                else
                {
                    // Urgent mode appends instead: an empty or null old remark becomes just the
                    // trimmed text, while old "VIP" with input " late " becomes "VIP[紧急]late".
                    model.MemberRemark = model.MemberRemark + (string.IsNullOrEmpty(model.MemberRemark) ? MemberRemark.Trim() : "[紧急]" + MemberRemark.Trim());
                }
            }
            // All members are updated in one call after every remark is set, and the window closes
            // only once that call returns.
            hisMemberBLL.Update(mLstmodels);
            win.Close();
        }
    }
}
