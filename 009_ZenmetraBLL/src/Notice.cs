using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.BLL
{
    /// <summary>
    /// Notice 对象操作类
    /// </summary>
    public class Notice
    {
        /// <summary>
        /// Static, so one data-layer object is shared by every instance and thread.
        /// </summary>
        private static readonly DAL.Notice dal = new DAL.Notice();
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        /// <param name="noticeType">通知类型</param>
        /// <param name="account">帐号</param>
        /// <param name="msgId">通知单标识</param>
        /// <returns></returns>
        public bool Exists(string noticeType, string account, long msgId)
        {
            return dal.Exists(noticeType, account, msgId);
        }

        /// <summary>
        /// 获取通知信息列表
        /// </summary>
        /// <param name="noticeType">通知类型</param>
        /// <param name="account">帐号</param>
        /// <returns>通知列表信息</returns>
        public List<NoticeInfo> GetNoticeInfos(string noticeType, string account)
        {
            return dal.GetNoticeInfos(noticeType, account);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(NoticeInfo model)
        {

            // Add returns the data layer's int. Update below returns nothing, so a caller gets no
            // result from it.
            return dal.Add(model);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(NoticeInfo model)
        {

            dal.Update(model);
        }
    }
}
