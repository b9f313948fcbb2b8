/*
 * Passes reads of all product positions, lookups by bn, and bulk resets of the list to a
 * DAL.ProductPos object created for each instance.
 */
using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;
using MySql.Data.MySqlClient;
namespace Zenmetra.BLL
{
    /// <summary>
    /// 货位表
    /// </summary>
    public class ProductPos
    {
        private readonly Zenmetra.DAL.ProductPos dal = new Zenmetra.DAL.ProductPos();
        public ProductPos()
        { }

        #region BasicMethod


        public List<ProductPosInfo> GetList()
        {
            return dal.GetList();
        }

        public ProductPosInfo GetModelByBn(string bn)
        {
            return dal.GetModelByBn(bn);
        }

        /// <summary>
        /// The whole list goes to the DAL in one call, and its bool result is returned unchanged.
        /// </summary>
        public bool Reset(List<ProductPosInfo> list)
        {
            return dal.Reset(list);
        }

        #endregion  BasicMethod
    }
}
