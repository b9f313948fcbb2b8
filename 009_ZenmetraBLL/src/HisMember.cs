/*
 * Maintains member records built from trades and assigns member ranks, through one DAL object
 * shared by all instances and created in the static constructor. SaveHisMember looks a buyer up
 * inside the caller's transaction, then either inserts a new member or overwrites its contact
 * fields, with FixLen trimming each value to its column size. DataTableToList turns DAL rows into
 * models and, given a rank list, names each member's rank from MemberIntegral via GetRankName.
 * UpdateRank instead sums spending from trade history and stores a rank id.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.BLL
{
	/// <summary>
	/// 会员表
	/// </summary>
	public class HisMember
	{
		private static readonly Zenmetra.DAL.HisMember dal;
        static HisMember()
		{
			dal=new Zenmetra.DAL.HisMember();;
		}

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int MemberId)
		{
			return dal.Exists(MemberId);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
        public int Add(HisMemberInfo model)
		{
			return dal.Add(model);
		}

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(HisMemberInfo model, MySql.Data.MySqlClient.MySqlTransaction trans)
        {
            return dal.Add(model,trans);
        }
		
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(HisMemberInfo model)
		{
			dal.Update(model);
		}

        public void Update(HisMemberInfo model,MySql.Data.MySqlClient.MySqlTransaction trans)
        {
            dal.Update(model,trans);
        }
        /// <summary>
        /// 批量更新会员
        /// </summary>
        public void Update(List<HisMemberInfo> list)
        {
            dal.Update(list);
        }

        /// <summary>
        /// 批量更新会员为可用
        /// </summary>
        public void UpdateMemberDelstate(List<HisMemberInfo> list)
        {
            dal.UpdateMemberDelstate(list);
        }

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int MemberId)
		{
			dal.Delete(MemberId);
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
        public HisMemberInfo GetBy(int shopId, string memberType, string memberIdent, MySql.Data.MySqlClient.MySqlTransaction trans)
        {
            return dal.GetBy(shopId, memberType, memberIdent, trans);
        }

		/// <summary>
		/// MODEL对象无连表情况
		/// </summary>
		public HisMemberInfo GetModel(int MemberId)
		{
			return dal.GetModel(MemberId);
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
		public List<HisMemberInfo> GetModelList(string strWhere, List<HisMemberSystemRankInfo> bankList)
		{
			DataSet ds = dal.GetList(strWhere);
            return DataTableToList(ds.Tables[0], bankList);
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<HisMemberInfo> DataTableToList(DataTable dt, List<HisMemberSystemRankInfo> rankList)
		{
            return this.DataTableToList(dt, rankList, false);
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<HisMemberInfo> DataTableToList(DataTable dt, List<HisMemberSystemRankInfo> rankList, bool isGetAll)
		{
			List<HisMemberInfo> modelList = new List<HisMemberInfo>();
			int rowsCount = dt.Rows.Count;
			if (rowsCount > 0)
			{
				HisMemberInfo model;
				for (int n = 0; n < rowsCount; n++)
				{
                    // The DAL maps each row to a model; isGetAll is handed through to it.
                    model = dal.DataRowToModel(dt.Rows[n], isGetAll);
					// A rank name is set only when ranks are supplied and MemberIntegral is not
					// DBNull; otherwise Rank keeps what the DAL mapping gave it.
					if(rankList!=null && rankList.Count > 0 && !System.DBNull.Value.Equals(dt.Rows[n]["MemberIntegral"]))  //会员等级匹配
					{
                        // The integral is read as a double and Convert.ToInt32 rounds it to the
                        // nearest integer, ties to even: 99.5 becomes 100, and 100.5 also becomes
                        // 100.
                        model.Rank = GetRankName(Convert.ToInt32(MySqlHelperUtil.GetDouble(dt.Rows[n], "MemberIntegral")), rankList);
					}
                    // Rows for which the DAL returns null are left out of the result.
                    if (model != null) 
    					modelList.Add(model);
				}
			}
			return modelList;
		}

        /// <summary>
        /// 根据积分值找会员等级的名字
        /// </summary>
        private string GetRankName(int value, List<HisMemberSystemRankInfo> bankList)
        {
            string rankName = string.Empty;
            if (bankList != null && bankList.Count > 0)
            {
                foreach (var item in bankList)
                {
                    // The first rank whose bounds, also rounded to int, contain the value
                    // inclusively wins, so overlapping ranges resolve by list order. Example: with
                    // ranges 0-99 and 100-499, a value of 150 gets the second name, while 500
                    // matches neither and yields an empty string.
                    if (value >= Convert.ToInt32(item.MonetaryMinValue) && value <= Convert.ToInt32(item.MonetaryMaxValue))
                        return item.RankName;
                }
            }
            return rankName;
        }

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<HisMemberInfo> GetAllList()
		{
            DataSet ds = dal.GetAll();
            // Maps every row with isGetAll set and no rank list, so no rank names are computed
            // here.
            return DataTableToList(ds.Tables[0], null, true);
		}

        /// <summary>
        /// 根据查询条件搜索出的会员数据
        /// </summary>
        public List<HisMemberInfo> GetListByCondition(List<GroupConditionInfo> gcmodellist, int shop_id)
        {
            DataSet ds = dal.GetListByCondition(gcmodellist, shop_id);
            // An absent or table-less DataSet gives an empty list rather than null.
            if (ds == null || ds.Tables.Count == 0) return new List<HisMemberInfo>();
            //取得该店铺所有的会员等级
            HisMemberSystemRank coach = new HisMemberSystemRank();
            // Loads the shop's rank ranges so each returned member gets a rank name from its
            // integral.
            var listRankInfo = coach.GetModelList(string.Format("`shopid` = {0}", shop_id));
            return DataTableToList(ds.Tables[0], listRankInfo);
        }
        /// <summary>
        /// The lookup, insert and update all use trans, so this must run inside the caller's
        /// transaction. The member is matched by shop id, by shop type as member type, and by buyer
        /// identity.
        /// </summary>
        public HisMemberInfo SaveHisMember(TradeInfo model,MySql.Data.MySqlClient.MySqlTransaction trans)
        {
            HisMemberInfo member = dal.GetBy(model.ShopId,model.ShopType, model.BuyerIdent,trans);
            if (member == null)
            {
                // New members start with level, score and delete state at 0 and a fixed country.
                // The id returned by the insert is stored on the model before it is returned.
                member = new HisMemberInfo();
                member.MemberIdent = FixLen(model.BuyerIdent, 50, false);
                member.MemberType = model.ShopType;
                member.ShopId = model.ShopId;
                member.MemberName = FixLen(model.ReceiverName, 50, false);
                member.MemberZip = FixLen(model.ReceiverZip, 10, false);
                member.MemberAddr = FixLen(model.ReceiverAddress, 255, true);
                member.MemberCity = FixLen(model.ReceiverCity, 50, true);
                member.MemberState = FixLen(model.ReceiverState, 50, true);
                member.MemberCountry = "中国";
                member.MemberDistrict = FixLen(model.ReceiverDistrict, 50, true);

                member.MemberLevel = 0;
                member.MemberScore = 0;
                member.MemberDelstate = 0;
                member.MemberEmail = FixLen(model.BuyerEmail, 255, true);
                member.MemberMobile = FixLen(model.ReceiverMobile, 255, true);
                member.MemberTelephone = FixLen(model.ReceiverPhone, 255, true);
                member.MemberId = dal.Add(member, trans);
                return member;
            }
            else //更新个别资料
            {
                // An existing member gets its identity and contact fields overwritten from the
                // trade, while level, score, delete state, country and rank stay as loaded.
                member.MemberIdent = FixLen(model.BuyerIdent, 50, false);
                member.MemberType = model.ShopType;
                member.ShopId = model.ShopId;
                member.MemberName = FixLen(model.ReceiverName, 50, false);
                member.MemberZip = FixLen(model.ReceiverZip, 10, false);
                member.MemberAddr = FixLen(model.ReceiverAddress, 255, true);
                member.MemberCity = FixLen(model.ReceiverCity, 50, true);
                member.MemberState = FixLen(model.ReceiverState, 50, true);
                member.MemberDistrict = FixLen(model.ReceiverDistrict, 50, true);
                member.MemberEmail = FixLen(model.BuyerEmail, 255, true);
                member.MemberMobile = FixLen(model.ReceiverMobile, 255, true);
                member.MemberTelephone = FixLen(model.ReceiverPhone, 255, true);
                dal.Update(member, trans);
                return member;
            }
        }

        /// <summary>
        /// 更新会员等级
        /// </summary>
        public void UpdateRank(HisMemberInfo hisMemberInfo, List<HisMemberSystemRankInfo> hisMemberSystemRankInfoList,MySql.Data.MySqlClient.MySqlTransaction trans)
        {
            // The value -1 remains when no rank matches and is then stored as the RankID.
            int rankId = -1;
            foreach (var item in hisMemberSystemRankInfoList)
            {
                // For each rank, sums the member's GoodsMoney in tradehistory. The HAVING clause
                // keeps the row only when the member's latest CreateTime lies between the rank's
                // RecencyFrom and this time tomorrow, so a member whose last trade is older gets
                // no value for that rank.
                string sql = string.Format("select sum(GoodsMoney) as GoodsMoney from tradehistory where `memberid` = {0} HAVING max(CreateTime) between '{1}' and '{2}'", hisMemberInfo.MemberId, item.RecencyFrom.ToString("yyyy-MM-dd HH:mm:ss"), DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss"));
                var objectValue = MySqlHelperUtil.ExecuteScalar(trans, System.Data.CommandType.Text, sql.ToString());
                // A null scalar skips the rank, and the first rank whose inclusive min-max range
                // holds the sum wins. Example: a sum of 800 checked against ranges 0-499, then
                // 500-1999, gives the second rank's id.
                if (objectValue != null)
                {
                    var memberIntegral = System.Convert.ToDouble(objectValue);
                    if (memberIntegral >= item.MonetaryMinValue && memberIntegral <= item.MonetaryMaxValue)
                    {
                        rankId = item.RankId;
                        break;
                    }
                }
            }

            hisMemberInfo.RankID = rankId;
            // The update runs in the same transaction, so it commits or rolls back with the
            // caller's work.
            dal.Update(hisMemberInfo, trans);
        }
        private string FixLen(string str, int len, bool addTail)
        {
            // Null becomes empty text. With addTail, three characters are reserved for "..." so
            // the result never exceeds len. Example: len 10 and a 13-character string give its
            // first 7 characters plus "..."; without addTail, an 11-character string is cut to 10.
            if (str == null) str = "";
            if (addTail) len -= 3;
            if (str.Length > len)
            {
                str = str.Substring(0, len) + (addTail ? "..." : "");
            }
            return str;
        }

	}
}
