/*
 * Business layer for user print form templates, passing work to a shared static data-access object
 * and keeping a static cache of forms keyed by form name. Each method that changes data calls the
 * data layer first and then drops the cache, so the next GetList() or GetDlyByName call rebuilds
 * it from dal.GetList(). Other reads, including GetList(bool) and GetListNoCache, query the data
 * layer directly and so see current data. Because both the data object and the cache are static,
 * every instance in the process shares them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Zenmetra.Models;
using Zenmetra.DAL;
using System.Collections.Concurrent;
using MySql.Data.MySqlClient;
using System.Text;

namespace Zenmetra.BLL
{
  public class UserDlyForms
  {
        static UserDlyForms()
        {
            dal = new Zenmetra.DAL.UserDlyForms();
        }
		/// <summary>
		/// The null initializer runs before the static constructor body, which then assigns the
		/// real object, so dal is set before any member can run.
		/// </summary>
		static readonly Zenmetra.DAL.UserDlyForms dal = null;
        /// <summary>
        /// Null means not built: ClearUserDlyFormsCache sets it to null, and the UserDlyFormsCache
        /// getter fills it again on the next read.
        /// </summary>
        private static ConcurrentDictionary<string, UserDlyFormsInfo> _ditDlyFormsCache=null;
        public DataTable GetList(bool isdefault)
		{
             return dal.GetList(isdefault);
		}

        public int Reset(List<UserDlyFormsInfo> modelList,bool updataStatus)
        {
            // The cache is cleared only after the data layer returns; if that call throws, the
            // cache is left as it was.
            int ret = dal.Reset(modelList, updataStatus);
            ClearUserDlyFormsCache();
            return ret;
        }

        public bool Delete(string formName)
        {
            bool ret = dal.Delete(formName);
            ClearUserDlyFormsCache();
            return ret;
        }
        /// <summary>
        /// 删除大于IndexId的数据,并且把他们的顺序全部减1
        /// </summary>
        /// <param name="IndexId"></param>
        /// <returns></returns>
        public bool DeleteAfterOrder(int IndexId)
        {
            bool ret = dal.DeleteAfterOrder(IndexId);
            ClearUserDlyFormsCache();
            return ret;
        }
        /// <summary>
        /// 获取打印机
        /// </summary>
        /// <returns></returns>
        public UserDlyFormsInfo GetDefaultPrinter()
        {
            // This lookup and the next three (unmatched printer, unmatched carrier, form by name)
            // go to the data layer, not the cache.
            return dal.GetDefaultPrinter();
        }
        /// <summary>
        /// 获取淘宝物流公司对应的打印模版为空数据
        /// </summary>
        /// <returns></returns>
        public UserDlyFormsInfo GetUnMatchPrinter()
        {
            return dal.GetUnMatchPrinter();
        }
       /// <summary>
        /// 获取淘宝物流公司对应的打印模版为空数据
       /// </summary>
       /// <returns></returns>
        public UserDlyFormsInfo GetUnMatchDlyCorp()
        {
            return dal.GetUnMatchDlyCorp();
        }
        /// <summary>
        /// 根据名字获取打印对象
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public UserDlyFormsInfo GetUserKDFormInfo(string name)
        {
            return dal.GetUserKDFormInfo(name);
        }

        public int Update(UserDlyFormsInfo model)
        {
            int ret = dal.Update(model);
            ClearUserDlyFormsCache();
           return ret;
        }

        /// <summary>
        /// 交换位置
        /// </summary>
        /// <param name="model1"></param>
        /// <param name="model2"></param>
        public void SwapIndex(UserDlyFormsInfo model1, UserDlyFormsInfo model2)
        {
            dal.SwapIndex(model1, model2);
            ClearUserDlyFormsCache();
        }

        /// <summary>
        /// 更改UserDlyFormsInfo的Index
        /// </summary>
        /// <param name="model"></param>
        public void UpdateIndex(UserDlyFormsInfo model)
        {
            // Uses the one-argument SwapIndex overload of the data layer, unlike SwapIndex above,
            // which passes both models.
            dal.SwapIndex(model);
            ClearUserDlyFormsCache();
        }

        /// <summary>
        /// 修改自定义打印模板的Index
        /// </summary>
        /// <param name="UserFormId"></param>
        /// <param name="IndexID"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        public int UpdateIndex(int UserFormId, int IndexID, MySqlTransaction trans)
        { 
            // The cache is cleared as soon as this call returns, before the caller commits or
            // rolls back trans.
            int ret =  dal.UpdateIndex(UserFormId, IndexID, trans);
            ClearUserDlyFormsCache();
            return ret;
        }

        /// <summary>
        /// 新建或更新
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Insert(UserDlyFormsInfo model)
        {
            // Only an Exsist result of exactly 1 leads to an update; 0, or any other value such as
            // 2, leads to an insert.
            int ret;
            //确保会有值
            if (dal.Exsist(model) == 1)
                ret = dal.Update(model);
            else
                ret = dal.Insert(model);
            ClearUserDlyFormsCache();
            return ret;
        }

        public List<UserDlyFormsInfo> GetList()
        {
            List<UserDlyFormsInfo> ret = new List<UserDlyFormsInfo>();
            // Copies the cached values into a new list, so callers can add or remove items without
            // touching the cache; the order follows the dictionary's enumeration, not the order
            // the data layer returned.
            ret.AddRange(UserDlyFormsCache.Values );
            return ret;
        }

        public List<UserDlyFormsInfo> GetListNoCache()
        {
           return  dal.GetList();
        }

        public string GetTBCodes()
        {
            // Joins the codes with commas and no spaces, e.g. codes 101 and 205 give "101,205"; a
            // null or empty list gives an empty string.
            List<long> codes = dal.GetTBCodes();
            if (codes == null||codes.Count<=0)
                return "";
            StringBuilder ret = new StringBuilder();
            foreach (long code in codes)
            {
                if (ret.Length > 0)
                    ret.Append(",");
                ret.Append(code);
            }
            return ret.ToString();
        }

        /// <summary>
        /// 通过快递名字获取淘宝快递编号
        /// </summary>
        /// <param name="formName"></param>
        /// <returns></returns>
        public UserDlyFormsInfo GetDlyByName(string formName)
        {
            // Reading UserDlyFormsCache here rebuilds it if it was cleared. An empty cache returns
            // null before any lookup; otherwise the name must match a FormName exactly under the
            // default string comparer.
            if (UserDlyFormsCache == null || UserDlyFormsCache.Count == 0)
            {
                return null;
            }
            UserDlyFormsInfo ret = null;
            if (UserDlyFormsCache.TryGetValue(formName, out ret))
                return ret;
            else
                return null;
        }

        /// <summary>
        /// 打印的IndexId
        /// </summary>
        /// <returns></returns>
        public int GetMaxIndex()
        {
            return dal.GetMaxIndex();
        }

        public List<UserDlyFormDlyCorpInfo> GetUserDlyFormDlyCorpInfos()
        {
            return dal.GetUserDlyFormDlyCorpInfos();
        }

        /// <summary>
        /// 快递和打印模板的缓存
        /// </summary>
        private static ConcurrentDictionary<string, Zenmetra.Models.UserDlyFormsInfo> UserDlyFormsCache
        {
            get
            {
                // Built on the first read after a clear. Forms are keyed by FormName, and when
                // names repeat the first row from dal.GetList() wins. A null list leaves an empty
                // cache. It is filled in a local and published only when complete, so a reader on
                // another thread never sees a partly filled one.
                var cache = _ditDlyFormsCache;
                if (cache == null)
                {
                    cache = new ConcurrentDictionary<string, Zenmetra.Models.UserDlyFormsInfo>();
                    var formList = dal.GetList();
                    if (formList != null)
                    {
                        foreach (var form in formList)
                        {
                            if (!cache.ContainsKey(form.FormName))
                                cache.TryAdd(form.FormName , form);
                        }
                    }
                    _ditDlyFormsCache = cache;
                }
                return cache;
            }
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        private static void ClearUserDlyFormsCache()
        {
            // The next read of UserDlyFormsCache rebuilds it; a caller already holding the old
            // dictionary keeps using it.
            _ditDlyFormsCache = null;
        }

    }
}
