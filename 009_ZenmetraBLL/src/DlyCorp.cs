using System.Collections.Generic;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
	/// <summary>
	/// 物流公司信息
	/// </summary>
	public class DlyCorp
	{
        /// <summary>
        /// Every method forwards unchanged to the DAL, so matching by id, by name or by TB code
        /// follows the DAL's rules.
        /// </summary>
        private readonly Zenmetra.DAL.DlyCorp dal = new Zenmetra.DAL.DlyCorp();
		public DlyCorp()
		{}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(DlyCorpInfo model)
		{
			return dal.Add(model);
		}
		
		
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public bool Update(DlyCorpInfo model)
		{
			return dal.Update(model);
		}


		/// <summary>
		/// Checks by company name, not by id.
		/// </summary>
		public bool Exists(string name)
		{
			return dal.Exists(name);
		}

		
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public bool Delete(int corpId)
		{
			
			return dal.Delete(corpId);
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public DlyCorpInfo GetBy(int corpId)
		{
			
			return dal.GetBy(corpId);
			
		}

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public DlyCorpInfo GetBy(string corpName)
        {
            return dal.GetBy(corpName);
        }
        /// <summary>
        /// 根据淘宝编码得到对象实体
        /// </summary>
        public DlyCorpInfo GetByTBCode(string TBCode)
        {
            return dal.GetByTBCode(TBCode);
        }

		/// <summary>
		/// 加载全部快递
		/// </summary>
		public List<DlyCorpInfo> GetAll()
		{
			return dal.GetAll();
		}

	}
}
