/*
 * Business-layer pass-through for invoices: each method forwards to one private DAL instance and
 * returns its result unchanged.
 */
using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
    public class Invoice
    {
        private readonly Zenmetra.DAL.Invoice _invoiceDal=new Zenmetra.DAL.Invoice();
        public int Insert(InvoiceInfo model)
        {
            return _invoiceDal.Insert(model);
        }

        public int Update(InvoiceInfo model)
        {
            return _invoiceDal.Update(model);
        }

        public InvoiceInfo GetModel(string serialNo)
        {
            return _invoiceDal.GetModel(serialNo);
        }
        /// <summary>
        /// Returns the DAL's invoice list for one platform trade id.
        /// </summary>
        public List<InvoiceInfo> GetLists(string platformTid)
        {
            return _invoiceDal.GetLists(platformTid);
        }
    }
}
