/*
 * Keeps LoginInfo entries in two structures: a dictionary keyed by ShopType joined to ShopIdent
 * for direct lookup, and an observable list that gives the order callers see and enumerate.
 * PushOne inserts or replaces an entry in both, and RemoveOne removes it from both. Lookups by
 * type and identifier use the dictionary, while searches by shop id, identifier alone, type or
 * seller scan the list. Adding a new entry or calling OrderBy rebuilds the list as a new instance
 * sorted by OrderByNo, so List returns a different object afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Zenmetra.ViewModels
{
    public class LoginInfoCollection
    {
        /// <summary>
        /// The key is ShopType + ShopIdent with no separator; for example, type "A" and identifier
        /// "1" give "A1".
        /// </summary>
        private Dictionary<string, LoginInfo> Dictionary;
        private ObservableCollection<LoginInfo> ObservableCollection;

        /// <summary>
        /// LINQ OrderBy is stable, so entries with equal OrderByNo keep their relative order. A
        /// reference taken from List before this call still points at the old instance.
        /// </summary>
        public void OrderBy()
        {
            var list = ObservableCollection;

            var list1 = new ObservableCollection<LoginInfo>(list.OrderBy(c => c.OrderByNo));

            ObservableCollection = list1;
        }

        public LoginInfoCollection()
        {
            this.Dictionary = new Dictionary<string, LoginInfo>();
            this.ObservableCollection = new ObservableCollection<LoginInfo>();
        }
   
        /// <summary>
        /// Returns null rather than throwing when no entry has the key.
        /// </summary>
        public LoginInfo this[string shopType, string shopIdent]
        {
            get
            {
                LoginInfo retVal;
                string key = shopType + shopIdent;
                if (this.Dictionary.ContainsKey(key))
                {
                    retVal = this.Dictionary[key];
                }
                else
                {
                    retVal = null;
                }

                return retVal;
            }          
        }

        /// <summary>
        /// An index outside the list returns null; for example, index 3 on a three-item list.
        /// </summary>
        public LoginInfo this[int index]
        {
            get
            {
                LoginInfo retVal;
                if (index >= 0 && index < this.ObservableCollection.Count)
                {                 
                    retVal = ObservableCollection[index];
                }
                else
                {
                    retVal = null;
                }

                return retVal;
            }
        }

        /// <summary>
        /// Counts dictionary entries, which matches the list length while changes go through
        /// PushOne and RemoveOne.
        /// </summary>
        public int Count
        {
            get
            {
                return this.Dictionary.Count;
            }
        }

        public ObservableCollection<LoginInfo> List
        {
            get
            {
                return this.ObservableCollection;
            }
        }

        public bool Exists(LoginInfo loginInfo)
        {
            return this.Exists(loginInfo.ShopType, loginInfo.ShopIdent);
        }

        public bool Exists(string shopType, string shopIdent)
        {
            return this.Dictionary.ContainsKey(shopType + shopIdent);
        }

        public LoginInfo Get(string shopType, string shopIdent)
        {
            return this[shopType, shopIdent];
        }

        /// <summary>
        /// string.Equals is ordinal and case-sensitive here.
        /// </summary>
        public List<LoginInfo> GetList(string shopType)
        {
            return this.List.Where(o => o.ShopType.Equals(shopType)).ToList();
        }

        /// <summary>
        /// 通过SellerId获取ShopInfoS
        /// </summary>
        /// <param name="SellerId"></param>
        /// <returns></returns>
        public List<LoginInfo> GetListBySellerId(long SellerId)
        {
            List<LoginInfo> retVal;

            // A zero or negative seller id gives null instead of an empty list, so callers must
            // check for null.
            if (SellerId <= 0)
            {
                retVal = null;
            }
            else
            {
                retVal = this.List.Where(o => o.SellerId.Equals(SellerId)).ToList();
            }
      
            return retVal;
        }

        public LoginInfo Get(int shopId)
        {
            // Returns the first match in list order, or null if there is none.
            return this.ObservableCollection.FirstOrDefault(o => o.ShopId == shopId);
        }

        public LoginInfo Get(string shopIdent)
        {
            return this.ObservableCollection.FirstOrDefault(o => o.ShopIdent.Equals(shopIdent));
        }

        public bool PushOne(LoginInfo loginInfo)
        {
            LoginInfo curLoginInfo= this.Get(loginInfo.ShopType, loginInfo.ShopIdent);
            bool retVal;
            if (curLoginInfo != null)
            {
                // Replaces the entry at its old position without re-sorting, even if OrderByNo
                // changed; false signals a replacement.
                var index = this.ObservableCollection.IndexOf(curLoginInfo);
                this.ObservableCollection[index] = loginInfo;
                retVal = false;
            }
            else
            {
                this.ObservableCollection.Add(loginInfo);
                // Only a newly added entry causes the list to be rebuilt in OrderByNo order.
                this.ObservableCollection=new ObservableCollection<LoginInfo>(this.ObservableCollection.OrderBy(c => c.OrderByNo));
                retVal = true;
            }

            // Runs in both branches, so the dictionary always holds the latest instance for the
            // key.
            this.Dictionary[loginInfo.ShopType + loginInfo.ShopIdent] = loginInfo;

            return retVal;
        }

        public bool RemoveOne(LoginInfo loginInfo)
        {
            bool retVal;
            // Presence is checked by key, so another instance with the same type and identifier
            // counts as existing.
            if (!this.Exists(loginInfo))
            {
                retVal = false;
            }
            else
            {
                this.ObservableCollection.Remove(loginInfo);
                this.Dictionary.Remove(loginInfo.ShopType + loginInfo.ShopIdent);
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Lets foreach walk whichever list instance is current when enumeration begins.
        /// </summary>
        public IEnumerator<LoginInfo> GetEnumerator()
        {
            foreach(LoginInfo loginInfo in this.ObservableCollection)
            {
                yield return loginInfo;
            }
        }
    }
}
