/*
 * Business layer for stored member SMS records. Most methods forward to one data-access object and
 * return its result, and the list methods turn the DataTable it returns into model lists.
 * GetListByCondition has its own logic: it queries rows by member id, then builds send-record
 * views whose message text has template placeholders filled from the member and the shop name.
 */
using System;
using System.Data;
using System.Collections.Generic;

using MySql.Data.MySqlClient;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.BLL
{

    /// <summary>
    /// HisMemberSMS
    /// </summary>
    public class HisMemberSMS
    {
        /// <summary>
        /// Each instance of this class creates its own data-access object; nothing is shared
        /// between instances.
        /// </summary>
        private readonly Zenmetra.DAL.HisMemberSMS dal=new Zenmetra.DAL.HisMemberSMS();
        public HisMemberSMS()
        { }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(Int32 ID)
        {
            return dal.Exists(ID);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Zenmetra.Models.HisMemberSMSInfo model)
        {
            return dal.Add(model);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(List<HisMemberSMSInfo> list)
        {
            // Hands the whole list to the DAL in one call; the DAL decides how rows are batched or
            // rolled back.
            dal.Add(list);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(HisMemberSMSInfo model, MySqlTransaction trans)
        {
            // Writes through the caller's transaction, so the insert commits or rolls back with
            // the caller's other work; the caller keeps ownership of the transaction.
            dal.Add(model, trans);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Zenmetra.Models.HisMemberSMSInfo model)
        {
            dal.Update(model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(Int32 ID)
        {
            dal.Delete(ID);
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.HisMemberSMSInfo GetModel(Int32 ID)
        {
            return dal.GetModel(ID);
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public List<Zenmetra.Models.HisMemberSMSInfo> GetModelList(string strWhere)
        {
            DataSet ds = dal.GetList(strWhere);
            // Reads only the first table of the returned DataSet; an empty table yields an empty
            // list rather than null.
            return DataTableToList(ds.Tables[0]);
        }
        /// <summary>
        /// 把DataTable转换成List
        /// </summary>
        public List<Zenmetra.Models.HisMemberSMSInfo> DataTableToList(DataTable dt)
        {
            List<Zenmetra.Models.HisMemberSMSInfo> modelList = new List<Zenmetra.Models.HisMemberSMSInfo>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                Zenmetra.Models.HisMemberSMSInfo model;
                for (int i = 0;i < rowsCount;i++)
                {
                    // Row mapping is left to the DAL; rows it maps to null are dropped, so the
                    // list can be shorter than the table.
                    model = dal.DataRowToModel(dt.Rows[i]);
                    if (model != null)
                    {
                        modelList.Add(model);
                    }
                }
            }
            return modelList;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetAllList()
        {
            // An empty condition string is passed on to GetList, and the DAL decides what filter
            // that means.
            return GetList("");
        }

        /// <summary>
        /// 获得满足指定条件的短信记录列表 
        /// </summary>
        public List<HisMemberSendSMSInfo> GetListByCondition(HisMemberInfo model, string shopname)
        {
            // Only MemberId drives the query, so model must not be null; the other member fields
            // and shopname are used only for text substitution.
            DataSet smsDs = dal.GetListByCondition(model.MemberId);
            List<HisMemberSendSMSInfo> allList = new List<HisMemberSendSMSInfo>();
            // A null DataSet, a DataSet with no tables, or a table with no rows all give an empty
            // list, never null.
            if (!(smsDs == null || smsDs.Tables.Count <= 0 || smsDs.Tables[0].Rows.Count <= 0))
                allList.AddRange(DataTableToListByCondition(smsDs.Tables[0], model, shopname));
            return allList;
        }

        /// <summary>
        /// 将查询结果集转化成实体类对象
        /// </summary>
        /// <param name="dt">查询结果集</param>
        private List<HisMemberSendSMSInfo> DataTableToListByCondition(DataTable dt, HisMemberInfo model, string shopname)
        {
            List<HisMemberSendSMSInfo> list = new List<HisMemberSendSMSInfo>();
            HisMemberSendSMSInfo infoModel = null;
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                string message;
                string phone;
                DateTime sendTime;
                for (int i = 0; i < rowsCount; i++)
                {
                    message = MySqlHelperUtil.GetString(dt.Rows[i], "smscontent");
                    phone = MySqlHelperUtil.GetString(dt.Rows[i], "membermobile");
                    // DateTime.MinValue is passed as the fallback for the send time.
                    sendTime = MySqlHelperUtil.GetDateTime(dt.Rows[i], "smssendtime", DateTime.MinValue);
                    infoModel = new HisMemberSendSMSInfo();
                    // Index numbers the records from 1 in row order, so the third row gets 3.
                    infoModel.Index = i+1;
                    // Each placeholder is replaced wherever it occurs: {用户名} with MemberIdent,
                    // {姓名} with MemberName, {等级名称} with Rank and {店铺名称} with shopname. For
                    // example, a template "Dear {姓名}" with MemberName "Li" becomes "Dear Li".
                    infoModel.Message = message.Replace("{用户名}", model.MemberIdent).Replace("{姓名}", model.MemberName).Replace("{等级名称}", model.Rank).Replace("{店铺名称}", shopname);
                    infoModel.Phone = phone;
                    infoModel.SendTime = sendTime;
                    list.Add(infoModel);
                }
            }
            return list;
        }
    }
}
