/*
 * Business-layer pass-through for per-shop invoice settings, keyed by shop identifier: every
 * method forwards to a private DAL instance and returns its result as is.
 */
using Zenmetra.DAL;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
    public class InvoiceSetting
    {
        /// <summary>
        /// Created per instance, not shared.
        /// </summary>
        private readonly Zenmetra.DAL.InvoiceSetting _invoiceSettingDal=new Zenmetra.DAL.InvoiceSetting();

        public int Insert(InvoiceSettingInfo model)
        {
            return _invoiceSettingDal.Insert(model);
        }

        public InvoiceSettingInfo GetModel(string shopIdent)
        {
            return _invoiceSettingDal.GetModel(shopIdent);
        }

        public int Update(InvoiceSettingInfo model)
        {
            return _invoiceSettingDal.Update(model);
        }

        public bool Exists(string shopIdent)
        {
            return _invoiceSettingDal.Exists(shopIdent);
        }
    }
}
