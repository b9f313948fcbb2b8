/*
 * Publishes a trade's trace-status steps as messages and stores the newest status sent. It handles
 * only trades whose shop type matches a looked-up string. ProcessTradeTrace reads the stored
 * status and calls SendTradeTrace once for each status above it, up to the requested one.
 * SendTradeTrace finds the shop's login and the trade's order ids, builds a JSON payload and sends
 * it with the login's session key. Only the final step saves the status, adding a row or updating
 * the existing one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TradeTraceService {
   internal partial class TradeTraceProcessor {
       // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
       private static void CallBaseConstructor(object instance) { }
      private static readonly log4net.ILog logger;
      private static readonly Zenmetra.BLL.Order orderBll;
      private static readonly Zenmetra.BLL.TradeTraceStatus tradeTraceStatusBll;

      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      internal void ProcessTradeTrace( Zenmetra.Models.TradeInfo trade, Zenmetra.ViewModels.EnumsHelper.TradeTraceStatus status ) {
         try {
            // Trades of any other shop type return here without reading or writing a status.
            if( trade.ShopType != GetString( 92730 ) ) {
               return;
            }

            DateTime now = Clock.SyncSession.GetLocalNow();
            Zenmetra.Models.TradeTraceStatusInfo info = tradeTraceStatusBll.GetModel( trade );
            // A value of -1 means no row is stored, so the loop below starts at status 0.
            int currentStatus = -1;
            bool exists = false;
            if( info != null ) {
               currentStatus = info.Status;
               exists = true;
            }

            // A target at or below the stored status sends nothing, so steps are never repeated
            // and the status never goes backwards.
            if( (int)status <= currentStatus ) {
               return;
            }

            bool isLast = false;
            // For example, with stored status 1 and target 3, statuses 2 and 3 are sent, and
            // isLast is true only for 3.
            for( int next = currentStatus + 1; next <= (int)status; next++ ) {
               if( next == (int)status ) {
                  isLast = true;
               }

               // A failed send that returns normally does not stop the loop. If the last step
               // fails, the stored status stays as it was.
               SendTradeTrace( trade, now, Zenmetra.ViewModels.EnumsHelper.GetEnunTradeTraceStatus( next ), exists, isLast );
            }
         }
         catch( Exception ex ) {
            // An exception ends the remaining steps and is only logged, so the caller gets no sign
            // of the failure.
            string message = string.Format( GetString( 218396 ) ) + ex.Message;
            logger.Error( message );
         }
      }

      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private void SendTradeTrace( Zenmetra.Models.TradeInfo trade, DateTime time, Zenmetra.ViewModels.EnumsHelper.TradeTraceStatus status, bool exists, bool isLast ) {
         // A shop with no login skips this step quietly. If this is the last step, nothing is
         // saved.
         Zenmetra.ViewModels.LoginInfo login = ( LoginSupport.ShopLoader.LoadShopCollection() ).Get( trade.ShopId );
         if( login == null ) {
            return;
         }

         Zenmetra.Utility.TopUseLogParams logParams = new Zenmetra.Utility.TopUseLogParams();
         logParams.UserID = login.SubTaobaoUserNick;
         logParams.UserIP = Clock.SyncSession.FetchResponseBody();
         logParams.Ati = (string)TradeSync4.TradeSyncService.GetSessionKey();

         List<long> orderIds = orderBll.GetBy( trade.TradeId );
         // Every id is preceded by the separator, so the result starts with one, and the
         // Substring(1) below drops that first character. An empty result means the trade has no
         // orders.
         string joinedIds = orderIds.Aggregate( string.Empty, ( current, id ) => current + GetString( 20680 ) + id.ToString() );
         if( joinedIds.Length == 0 ) {
            return;
         }

         Top.Api.Request.TmcMessageProduceRequest request = new Top.Api.Request.TmcMessageProduceRequest();
         Dictionary<string, object> content = new Dictionary<string, object>();
         content.Add( GetString( 218490 ), time.ToString( GetString( 20976 ) ) );
         content.Add( GetString( 218516 ), trade.ShopIdent );
         content.Add( GetString( 218536 ), joinedIds.Substring( 1 ) );
         content.Add( GetString( 218558 ), Zenmetra.ViewModels.EnumsHelper.GetTradeTraceStatusName( status ) );
         // ShopIdent is written a second time, under a different key.
         content.Add( GetString( 218574 ), trade.ShopIdent );
         content.Add( GetString( 134764 ), status.ToString() );
         // A TradeNo that is not numeric throws here, and the catch in ProcessTradeTrace handles
         // it.
         content.Add( GetString( 90212 ), Convert.ToInt64( trade.TradeNo ) );
         string json = Newtonsoft.Json.JsonConvert.SerializeObject( content );
         request.Topic = GetString( 218600 );
         request.Content = json;

         Top.Api.Response.TmcMessageProduceResponse response = ( AppState.ShopSyncService.SharedStore ).ExecuteWithSession<Top.Api.Response.TmcMessageProduceResponse>( request, login.SessionKey, logParams );
         // A rejected message is logged with its sub-error text and returns before the status is
         // saved.
         if( !response.IsSuccess ) {
            string message = string.Format( GetString( 218646 ) + response.SubErrMsg );
            logger.Error( message );
            return;
         }

         if( !isLast ) {
            return;
         }

         Zenmetra.Models.TradeTraceStatusInfo info = new Zenmetra.Models.TradeTraceStatusInfo();
         info.TradeNo = trade.TradeNo;
         info.CreateTime = time;
         info.Status = (int)status;
         // The exists flag reflects whether a row existed when ProcessTradeTrace read it. It was
         // not checked again after that.
         if( exists ) {
            tradeTraceStatusBll.Update( info );
         }
         else {
            tradeTraceStatusBll.Add( info );
         }
      }

      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public TradeTraceProcessor() {
         Startup.Initializer.Warmup();
         CallBaseConstructor( this );
      }

      private static string GetString( int id ) {
         return Resources2.ResourceLookup.GetString2( id );
      }

      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      static TradeTraceProcessor() {
         Startup.Initializer.Warmup();
         logger = log4net.LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );
         orderBll = new Zenmetra.BLL.Order();
         tradeTraceStatusBll = new Zenmetra.BLL.TradeTraceStatus();
      }
   }
}
