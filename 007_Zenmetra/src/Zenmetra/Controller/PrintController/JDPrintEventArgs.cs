/*
 * Two event-argument types carry a print outcome for one trade: a failure flag, a text and the
 * related TradeInfo. The error type starts flagged as failed and the other as not failed, but both
 * flags stay settable.
 */
using System;
using Zenmetra.Models;

namespace Zenmetra.Controller.PrintController
{
    public class JDPrintErrEventArgs : EventArgs
    {
        private bool isErr;

        private string errMessage;

        private TradeInfo tradeInfo;
        public bool IsErr
        {
			get	{	return this.isErr;		}
			set	{	this.isErr = value;	}
        }

        public string ErrMessage
        {
			get	{	return this.errMessage;		}
			set	{	this.errMessage = value;	}
        }

        public TradeInfo TradeInfo
        {
			get	{	return this.tradeInfo;		}
			set	{	this.tradeInfo = value;	}
        }

        public JDPrintErrEventArgs()
        {
            // Starts as failed, so a new error argument reports failure unless the caller clears
            // the flag.
            this.IsErr = true;
        }
    }

    public class JDPrintEventArgs : EventArgs
    {
        private bool isErr;

        private string message;

        private TradeInfo tradeInfo;

        public bool IsErr
        {
			get	{	return this.isErr;		}
			set	{	this.isErr = value;	}
        }

        public string Message
        {
			get	{	return this.message;		}
			set	{	this.message = value;	}
        }

        public TradeInfo TradeInfo
        {
			get	{	return this.tradeInfo;		}
			set	{	this.tradeInfo = value;	}
        }

        public JDPrintEventArgs()
        {
            // Starts as not failed; a raiser may still set the flag later.
            this.IsErr = false;
        }
    }
}
