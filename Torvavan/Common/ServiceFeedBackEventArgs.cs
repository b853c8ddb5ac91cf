/*
 * Event data carrying one untyped server feedback object.
 */
using System;

namespace Torvavan.Common.Scms.WCFScmsSerivce
{
    /// <summary>
    /// 服务端反馈
    /// </summary>
    public class ServiceFeedBackEventArgs : EventArgs
    {
        public object FeedBack { get; set; }
    }
}
