/*
 * Builds the query for a paged list of deal evaluations. Callers set the seller, deal, flag and
 * paging properties, then call GetParameters, which clamps the paging values and packs every
 * field, along with the endpoint from GetApiName, into a TopDictionary.
 */
using System.Collections.Generic;
using DalvaVio;
using DalvaVio.Response;

namespace DalvaVio.Request
{
    /// <summary>
    /// TOP API: ralsavel.dealevallist.get request
    /// </summary>
    public class DealEvalListGetRequest : ITopRequest<DealEvalListGetResponse>
    {
        public DealEvalListGetRequest()
        {
        }

        public string SellerUin
        {
            get { return this.sellerUin; }
            set { this.sellerUin = value; }
        }
        private string sellerUin;

        public string DealCode
        {
            get { return this.dealCode; }
            set { this.dealCode = value; }
        }
        private string dealCode;

        public int NeedReply
        {
            get { return this.needReply; }
            set { this.needReply = value; }
        }
        private int needReply;

        public int History
        {
            get { return this.history; }
            set { this.history = value; }
        }
        private int history;

        public int PageIndex
        {
            get { return this.pageIndex; }
            set { this.pageIndex = value; }
        }
        private int pageIndex;

        public int PageSize
        {
            get { return this.pageSize; }
            set { this.pageSize = value; }
        }
        private int pageSize;


        #region ITopRequest Members

        public string GetApiName()
        {
            // The query string of the endpoint fixes the charset to UTF-8 and the response format
            // to XML.
            return "http://api.ralsavel.com/evaluation/getDealEvalList.xhtml?charset=utf-8&format=xml";
        }

        public IDictionary<string, string> GetParameters()
        {
            // The clamping writes back through the setters, so calling this changes the request
            // itself: PageIndex -3 becomes 1, PageSize 0 becomes 10, and PageSize 35 becomes 20.
            if (PageIndex < 1) PageIndex = 1; 
            if (PageSize < 1) PageSize = 10;
            else if (PageSize > 20) PageSize = 20;

            TopDictionary parameters = new TopDictionary();
            // The endpoint is passed as an ordinary parameter under the key "url".
            parameters.Add("url",               GetApiName());
            parameters.Add("sellerUin",         this.SellerUin);
            parameters.Add("dealCode",          this.DealCode);
            // NeedReply and History are passed as they are, with no range check, unlike the paging
            // values.
            parameters.Add("needReply",         this.NeedReply);
            parameters.Add("history",           this.History);
            parameters.Add("pageIndex",         this.PageIndex);
            parameters.Add("pageSize",          this.PageSize);


            return parameters;
        }

        #endregion

    }
}
