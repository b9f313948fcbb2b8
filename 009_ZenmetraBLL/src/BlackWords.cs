/*
 * Manages the blocked-word list through one DAL object shared by all instances and created in the
 * static constructor. Calls are forwarded to the DAL. GetModelList maps the first table of the
 * DAL's DataSet to BlackWordsInfo models through DataTableToList. ResetBlackWords hands a plain
 * list of strings to the DAL.
 */
using System.Data;
using System.Collections.Generic;
using Zenmetra.Utility;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
    /// <summary>
	/// 黑名单
	/// </summary>
	public class BlackWords
	{
		/// <summary>
		/// Because the field is static, every BlackWords object works through this same DAL object.
		/// </summary>
		private static readonly Zenmetra.DAL.BlackWords dal;
        static BlackWords()
		{
			dal=null;			
			dal=new Zenmetra.DAL.BlackWords();;
		}
		

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int ID)
		{
			return dal.Exists(ID);
		}
		
		
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public bool Add(Zenmetra.Models.BlackWordsInfo model)
		{
			return dal.Add(model);
		}
		
		
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public bool Update(Zenmetra.Models.BlackWordsInfo model)
		{
			return dal.Update(model);
		}

	    /// <summary>
	    /// 删除重复的黑名单,更新或添加时处理）
	    /// </summary>
		public bool ResetBlackWords(List<string> list )
		{
			return dal.ResetBlackWords(list);
		}

		
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public bool Delete(int ID)
		{
			return dal.Delete(ID);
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
		public List<Zenmetra.Models.BlackWordsInfo> GetModelList(string strWhere)
		{
			DataSet ds = dal.GetList(strWhere);
			// Reads only the first table, so the DAL must return a DataSet holding at least one
			// table.
			return DataTableToList(ds.Tables[0]);
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<BlackWordsInfo> DataTableToList(DataTable dt)
		{
            List<Zenmetra.Models.BlackWordsInfo> modelList = new List<Zenmetra.Models.BlackWordsInfo>();
			int rowsCount=dt.Rows.Count;
			if (rowsCount>0)
			{
                Zenmetra.Models.BlackWordsInfo model;
				for (int n=0;n<rowsCount;n++)
				{
					model=new Zenmetra.Models.BlackWordsInfo();
					// A column is copied only when it is neither null nor empty text, so a row
					// with an empty BlackWord keeps the model's default value; a non-numeric ID
					// makes int.Parse throw.
					if(dt.Rows[n]["ID"]!=null && dt.Rows[n]["ID"].ToString()!="")
					{
						model.ID=int.Parse(dt.Rows[n]["ID"].ToString());
					}
					if(dt.Rows[n]["BlackWord"]!=null && dt.Rows[n]["BlackWord"].ToString()!="")
					{
						model.BlackWord=dt.Rows[n]["BlackWord"].ToString();
					}
					modelList.Add(model);
				}
			}
			return modelList;
		}

	    /// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Zenmetra.Models.BlackWordsInfo> GetAll()
		{
			return dal.GetAll();
		}

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetAllList()
        {
            return GetList("");
        }
	}
}
