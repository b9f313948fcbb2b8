/*
 * A selectable wrapper around a Top API trade that notifies bindings when the wrapped trade object
 * is replaced.
 */
using DevExpress.Mvvm;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Top.Api.Domain;
using Zenmetra.Common;
using Top.Api.Response;

namespace Zenmetra.ViewModels
{
    public class MyTrade : Selectable
    {
        private Top.Api.Domain.Trade _trade;
        public Top.Api.Domain.Trade Trade
        {
            get { return _trade; }
            set
            {
                // Compares by reference, so assigning the same instance raises no notification,
                // while a different but equal instance does.
                if (ReferenceEquals(_trade, value))
                    return;
                _trade = value;
                RaisePropertyChanged(() => Trade);
            }
        }
    }
}
