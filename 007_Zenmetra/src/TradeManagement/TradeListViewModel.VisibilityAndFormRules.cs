/*
 * Holds the trade list's bindable popup flag, address-sync flag and Visibility values, and two
 * passes that fill in data on a list of trades. ApplyDeliveryForms sets an empty DlyForm on each
 * trade. It first tries keyword forms against the seller remark, then region rules narrowed from
 * province+city+district to province+city to province alone. TryApplyRegionRule takes the first
 * rule row whose forbid list has no match in the receiver address. AssignTotalPostFee writes each
 * buyer group's summed PostFee onto every trade in that group. Both passes change the passed
 * TradeInfo objects in place.
 */
namespace TradeManagement
{
    internal partial class TradeListViewModel : Zenmetra.ViewModels.ZenmetraViewModel, 
        Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, 
        Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, 
        Zenmetra.ViewModels.NavigationEvents.INavigationListener, 
        Zenmetra.ViewModels.TradeEditing.ITradeEditor, 
        ReportExport.IReportExporter
    {
		/// <summary>
		/// Built on the first ApplyDeliveryForms call that finds it null, from HasMatchKeyword. It
		/// is static, so every later call on any instance reuses the same delegate.
		/// </summary>
		private static System.Predicate<Zenmetra.Models.UserDlyFormsInfo> dlyFormMatcher;
        public bool PopupIsOpen
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return popupIsOpen;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                
		    // Every setter here returns early when the value is unchanged, so bindings get a
		    // PropertyChanged notice only on a real change.
		    if(popupIsOpen == value)
		        return;
		    
                popupIsOpen = value;
                
		    // The notice name must match the property name exactly, or bound controls will not
		    // refresh.
		    RaisePropertyChangedByName(this, "PopupIsOpen");
		
            }
        }

        public bool SyncDeliveryAddrIsEnabled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                // Backed by syncDeliveryAddrIsEnabled; code that writes that field directly raises no notice for
                // this property.
                return syncDeliveryAddrIsEnabled;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                
		    if(syncDeliveryAddrIsEnabled == value)
		        return;
		    
                syncDeliveryAddrIsEnabled = value;
                
		    RaisePropertyChangedByName(this, "SyncDeliveryAddrIsEnabled");
		
            }
        }

        public System.Windows.Visibility MarkDeliveryVisibility
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return markDeliveryVisibility;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                
		    if(markDeliveryVisibility == value)
		        return;
		    
                markDeliveryVisibility = value;
                
		    RaisePropertyChangedByName(this, "MarkDeliveryVisibility");
		
            }
        }

        public System.Windows.Visibility NoPayVisibility
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return noPayVisibility;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                
		    if(noPayVisibility == value)
		        return;
		    
                noPayVisibility = value;
                
		    RaisePropertyChangedByName(this, "NoPayVisibility");
		
            }
        }

        public System.Windows.Visibility DelayDeliveryVisibility
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return delayDeliveryVisibility;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                
		    if(delayDeliveryVisibility == value)
		        return;
		    
                delayDeliveryVisibility = value;
                
		    RaisePropertyChangedByName(this, "DelayDeliveryVisibility");
		
            }
        }

        public System.Windows.Visibility TradeComplateVisibility
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                // Backed by tradeComplateVisibility.
                return tradeComplateVisibility;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                
		    if(tradeComplateVisibility == value)
		        return;
		    
                tradeComplateVisibility = value;
                
		    RaisePropertyChangedByName(this, "TradeComplateVisibility");
		
            }
        }

        public System.Windows.Visibility SendMsgVisibility
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return sendMsgVisibility;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                
		    if(sendMsgVisibility == value)
		        return;
		    
                sendMsgVisibility = value;
                
		    RaisePropertyChangedByName(this, "SendMsgVisibility");
		
            }
        }

        public System.Windows.Visibility MsgRechargeVisibility
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return msgRechargeVisibility;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                
		    if(msgRechargeVisibility == value)
		        return;
		    
                msgRechargeVisibility = value;
                
		    RaisePropertyChangedByName(this, "MsgRechargeVisibility");
		
            }
        }

        public System.Windows.Visibility DlyMsgVisibility
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return dlyMsgVisibility;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                
		    if(dlyMsgVisibility == value)
		        return;
		    
                dlyMsgVisibility = value;
                
		    RaisePropertyChangedByName(this, "DlyMsgVisibility");
		
            }
        }

        public System.Windows.Visibility OrtherVisibility
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return otherVisibility;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                
		    if(otherVisibility == value)
		        return;
		    
                otherVisibility = value;
                
		    // The notice uses the property's spelling "OrtherVisibility", not the field name
		    // otherVisibility; a binding must use that spelling too.
		    RaisePropertyChangedByName(this, "OrtherVisibility");
		
            }
        }

        public System.Windows.Visibility DlyBillNoCancelVisibility
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return dlyBillNoCancelVisibility;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                
		    if(dlyBillNoCancelVisibility == value)
		        return;
		    
                dlyBillNoCancelVisibility = value;
                
		    RaisePropertyChangedByName(this, "DlyBillNoCancelVisibility");
		
            }
        }

        /// <summary>
        /// Fills DlyForm in place on each trade that has none and returns the same list instance.
        /// Trades that match no keyword form and no region rule keep an empty DlyForm.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private System.Collections.Generic.List<Zenmetra.Models.TradeInfo> ApplyDeliveryForms(System.Collections.Generic.List<Zenmetra.Models.TradeInfo> tradeInfos)
        {
            Zenmetra.BLL.Rules ruleBll = new Zenmetra.BLL.Rules();
            Zenmetra.BLL.UserDlyForms userDlyFormsBll = new Zenmetra.BLL.UserDlyForms();
            
			// The rule table may come back null; the check below treats null the same as a table
			// with no rows.
			System.Data.DataTable rulesTable = ruleBll.GetDataTable();					   //获得所有规则的datatable
																							
			System.Collections.Generic.List<Zenmetra.Models.UserDlyFormsInfo> userDlyformList = userDlyFormsBll.GetList();				// 派单设置的集合

			if (dlyFormMatcher == null)
			{
				dlyFormMatcher = new System.Predicate<Zenmetra.Models.UserDlyFormsInfo>(HasMatchKeyword);
			}
			// Only the forms the predicate accepts take part in keyword matching. Their list order
			// decides which keyword wins.
			System.Collections.Generic.List<Zenmetra.Models.UserDlyFormsInfo> _userDlyformList = userDlyformList.FindAll(dlyFormMatcher);	// 筛选出来物流的属性
																												   
			bool noUserDlyFrom = _userDlyformList.Count == 0; 				// 没有启用用户自定义。

			bool noRulesTable = rulesTable == null || rulesTable.Rows.Count == 0; 				  //没有启用自动派单

			// With neither rules nor keyword forms, the list is returned untouched, even for
			// trades whose DlyForm is empty.
			if (noRulesTable && noUserDlyFrom)							   //2个派单设置都没有启用，直接返回订单信息
			{
				return tradeInfos; 
			}

			foreach (Zenmetra.Models.TradeInfo _tradeInfo in tradeInfos) 
			{
				// A form already set on a trade is never overwritten by keyword or region
				// matching.
				if (!string.IsNullOrEmpty(_tradeInfo.DlyForm)) 
				{
					continue;	// 如果有手动设置 那么就continue
				}

				bool isSetuserDlyFormbyKeyword = false;
																				
				// Keyword matching runs only when the trade has a non-empty seller remark.
				if (!noUserDlyFrom && !string.IsNullOrEmpty(_tradeInfo.SellerRemark)) 
				{
					foreach (Zenmetra.Models.UserDlyFormsInfo userDlyForm in _userDlyformList)		//循环
					{
						// Ordinal, case-sensitive substring test. The first form in list order
						// whose keyword appears in the remark wins, and the loop stops there.
						if (_tradeInfo.SellerRemark.Contains(userDlyForm.MatchKeyword))						// 订单的备忘录是否含有那个关键词。
						{
							_tradeInfo.DlyForm = userDlyForm.FormName;							// 如果有  直接赋物流值，
							isSetuserDlyFormbyKeyword = true; 						// 里面通过key word的方式设置物流。
							break; 
						}
					}
				}

				// Region rules are consulted only when no keyword form matched.
				if (!isSetuserDlyFormbyKeyword && !noRulesTable)				// 根据地区是否能设置这个物流。
				{
					// Without a receiver state no region tier can match, so the trade is left as
					// it is and the loop moves on to the next trade.
					if (string.IsNullOrEmpty(_tradeInfo.ReceiverState))  
					{
						continue;
					}

					// The state code is translated before it is compared with the prov column.
					// Values are spliced into a DataTable filter string inside single quotes, so
					// quotes are doubled first. A null city or district becomes an empty string.
					string _state = EscapeFilterValue(RegionLookup.RegionResolver.TranslateRegionCode(_tradeInfo.ReceiverState));
					string _city = EscapeFilterValue(_tradeInfo.ReceiverCity ?? string.Empty);
					string _district = EscapeFilterValue(_tradeInfo.ReceiverDistrict ?? string.Empty);

					System.Data.DataRow[] dataRows;
					// Most specific tier: province, city and district must all be equal. The sort
					// puts the highest Priority row first, and TryApplyRegionRule takes the first
					// row it accepts.
					dataRows = rulesTable.Select(string.Format("prov='{0}' and city='{1}' and dist='{2}'", _state, _city, _district), "Priority desc");			// 获取出来的全部，根据物流优先级排下顺序。
					isSetuserDlyFormbyKeyword = TryApplyRegionRule(_tradeInfo, dataRows); 										// 首先 匹配省、市、区 3 个的地区 如果有匹配到 就 跳到forNext

					if (!isSetuserDlyFormbyKeyword)       // 如果省市区没有匹配到那么 只匹配省 市  如果还没有匹配 就只匹配省
					{
						// Second tier only matches rules that leave the district null or empty. A
						// rule naming some other district never applies to this trade.
						dataRows = rulesTable.Select(string.Format("prov='{0}' and city='{1}' and (dist is null or dist='')", _state, _city), "Priority desc");		//只匹配 省 市
						isSetuserDlyFormbyKeyword = TryApplyRegionRule(_tradeInfo, dataRows); 
					}
					if (!isSetuserDlyFormbyKeyword)		// 如果省市近没有匹配到那么 就只匹配省
					{
						// Last tier: province-wide rules with both city and district empty. If
						// this also fails, DlyForm stays empty.
						dataRows = rulesTable.Select(string.Format("prov='{0}' and (city is null or city='') and (dist is null or dist='')", _state), "Priority desc");	// 只匹配省
						isSetuserDlyFormbyKeyword = TryApplyRegionRule(_tradeInfo, dataRows); 
					}
				}
			}

            // Same list object as the argument, now with DlyForm filled where a match was found.
            return tradeInfos;
        }

        private static string EscapeFilterValue(string value)
        {
            // Doubles each single quote so the value stays one string literal in a DataTable
            // filter. For example, the text a'b becomes a''b. A null input is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }
        
        /// <summary>
        /// 匹配的派单规则 设置计算每个订单的匹配的派单规则。
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private bool TryApplyRegionRule(Zenmetra.Models.TradeInfo _tradeInfo, System.Data.DataRow[] dataRow)
        {
            // No rows means no match at this tier, so the caller falls through to the next,
            // broader tier.
            if (dataRow == null || dataRow.Length == 0)
                return false;
            // The receiver address is compared against each row's forbid list. A null or
            // non-string result counts as an empty address.
            string address = GetReceiverAddress(_tradeInfo) as string ?? "";
            foreach (System.Data.DataRow result in dataRow) 
            { 
                // A DBNull or empty forbid column means the rule has no exclusions, and it is
                // applied at once.
                string forbidden = result["forbid"] == System.DBNull.Value ? "" : result["forbid"].ToString();
                if (string.IsNullOrEmpty(forbidden)) 
                {
                    _tradeInfo.DlyForm = result["DlyForm"].ToString();
                    return true; 
                } 
                // The forbid list is split on commas and on the separator text from resource
                // 190106. Empty pieces are dropped.
                string[] forbids = forbidden.Split(new string[] { ",", GetResourceText(190106) as string }, System.StringSplitOptions.RemoveEmptyEntries); 
                // If splitting leaves nothing, as with a forbid value of ",,", the row is skipped
                // rather than applied.
                if (forbids == null || forbids.Length <= 0) 
                    continue; 
                bool isfound = false; 
                for (int i = 0; i < forbids.Length; i++) 
                {
                    string forbid = forbids[i];
                    // Entries that are only blank text are ignored instead of being matched
                    // against the address.
                    if (IsBlankText(forbid))
                        continue;
                    // Both sides are trimmed before the containment test. If any forbidden entry
                    // appears in the address, this row is rejected.
                    if (ContainsText(TrimText(address), TrimText(forbid))) 
                    {
                        isfound = true; 
                        break;
                    } 
                }
                // A rejected row moves on to the next row in priority order.
                if (isfound) 
                    continue; 

                {
                    // None of the forbidden entries appear in the address, so this row's form is
                    // assigned.
                    _tradeInfo.DlyForm = result["DlyForm"].ToString();
                    return true; 
                } 
            } 
            // Every row was rejected by its forbid list, so the caller tries the broader tier.
            return false;
        }
        
        /// <summary>
        /// 相同买家合并总邮费到每个订单上
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void AssignTotalPostFee(System.Collections.Generic.List<Zenmetra.Models.TradeInfo> tradeInfos)
        {
            // Orders are grouped by the key from Filtering.TradeMerger.BuildGroupKey. Each group
            // keeps the input order.
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Zenmetra.Models.TradeInfo>> mergerOrders = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Zenmetra.Models.TradeInfo>>();
            // Trades that produce the same key share one group list. Reusing the list found in the
            // dictionary keeps all of them together.
            foreach (Zenmetra.Models.TradeInfo info in tradeInfos) 
            {
                string key = Filtering.TradeMerger.BuildGroupKey(info);
                System.Collections.Generic.List<Zenmetra.Models.TradeInfo> list;
                if (mergerOrders.ContainsKey(key))
                {
                    list = mergerOrders[key];
                } 
                else 
                {
                    list = new System.Collections.Generic.List<Zenmetra.Models.TradeInfo>();
                    mergerOrders.Add(key, list);
                }
                list.Add(info);
            }
            // Sums PostFee per group. For example, two grouped trades with fees 10 and 5 give a
            // total of 15, and a lone trade's total equals its own fee.
            foreach (System.Collections.Generic.List<Zenmetra.Models.TradeInfo> list in mergerOrders.Values) {
                double merPostFee = 0d;
                foreach (Zenmetra.Models.TradeInfo info in list)
                {
                    merPostFee += info.PostFee;
                }
                // A second pass is needed because the group total is known only after every member
                // has been summed. Each member then gets the same TotalPostFee.
                foreach (Zenmetra.Models.TradeInfo info in list)
                {
                    info.TotalPostFee = merPostFee;
                }
            }
        }
    }
}
