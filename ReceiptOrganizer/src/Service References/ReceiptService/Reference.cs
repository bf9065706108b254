//------------------------------------------------------------------------------
// The service reference to ReceiptService's Service1, in the shape that "Add Service Reference" gives a phone app:
// asynchronous calls whose Completed events are raised through the SynchronizationContext of the call.
//------------------------------------------------------------------------------
namespace ReceiptOrganizer.ReceiptService
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.ServiceModel;

    [DataContract(Name = "ReceiptDataToSend", Namespace = "http://schemas.datacontract.org/2004/07/ReceiptService")]
    public partial class ReceiptDataToSend
    {
        /// <summary>
        /// The four members are all strings, so the amount and the date reach the service already
        /// formatted; the member names and the contract's name and namespace must match the
        /// service's data contract, or the DataContractSerializer leaves the fields empty.
        /// </summary>
        [DataMember]
        public string Amount { get; set; }

        [DataMember]
        public string CategoryName { get; set; }

        [DataMember]
        public string CreateDate { get; set; }

        [DataMember]
        public string StoreName { get; set; }
    }

    /// <summary>
    /// ConfigurationName is the name a client config file would use; Service1Client sets its
    /// binding and address in code instead.
    /// </summary>
    [ServiceContract(ConfigurationName = "ReceiptService.IService1")]
    public interface IService1
    {
        /// <summary>
        /// AsyncPattern makes the Begin/End pair one operation, SendEmail, and its Action and
        /// ReplyAction must match the SOAP actions the service answers; End gives the service's
        /// bool reply.
        /// </summary>
        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IService1/SendEmail", ReplyAction = "http://tempuri.org/IService1/SendEmailResponse")]
        IAsyncResult BeginSendEmail(byte[] bytes, string toAddress, string fileName, AsyncCallback callback, object asyncState);

        bool EndSendEmail(IAsyncResult result);

        /// <summary>
        /// The same pattern for SendSummary, whose dates travel as strings alongside the receipt
        /// array.
        /// </summary>
        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IService1/SendSummary", ReplyAction = "http://tempuri.org/IService1/SendSummaryResponse")]
        IAsyncResult BeginSendSummary(string toAddress, ReceiptDataToSend[] receipts, string fromDate, string toDate, AsyncCallback callback, object asyncState);

        bool EndSendSummary(IAsyncResult result);
    }

    public partial class SendEmailCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// The values unpacked by the End call: here a single bool at index 0.
        /// </summary>
        private object[] results;

        public SendEmailCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public bool Result
        {
            get
            {
                // This throws the call's error (wrapped in TargetInvocationException), or
                // InvalidOperationException if the call was cancelled; results is null after a
                // failed call, so the check has to come before the cast.
                base.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    public partial class SendSummaryCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        public SendSummaryCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public bool Result
        {
            get
            {
                // This follows the same rule as SendEmailCompletedEventArgs.Result: reading it
                // after a failed call throws instead of returning false.
                base.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    public partial class Service1Client : ClientBase<IService1>, IService1
    {
        /// <summary>The service's address is the setting RECEIPTSERVICE_URL, by default ReceiptService on this machine.</summary>
        public Service1Client() :
                base(new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue },
                    new EndpointAddress(Environment.GetEnvironmentVariable("RECEIPTSERVICE_URL") ?? "http://localhost:5080/Service1.svc"))
        {
        }

        /// <summary>
        /// Raised once for each SendEmailAsync call; if no handler is attached, the outcome,
        /// including any error, is dropped.
        /// </summary>
        public event EventHandler<SendEmailCompletedEventArgs> SendEmailCompleted;

        public event EventHandler<SendSummaryCompletedEventArgs> SendSummaryCompleted;

        /// <summary>
        /// The explicit implementations forward to the WCF channel; the async wrappers below reach
        /// them through IService1.
        /// </summary>
        IAsyncResult IService1.BeginSendEmail(byte[] bytes, string toAddress, string fileName, AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSendEmail(bytes, toAddress, fileName, callback, asyncState);
        }

        bool IService1.EndSendEmail(IAsyncResult result)
        {
            return base.Channel.EndSendEmail(result);
        }

        IAsyncResult IService1.BeginSendSummary(string toAddress, ReceiptDataToSend[] receipts, string fromDate, string toDate, AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSendSummary(toAddress, receipts, fromDate, toDate, callback, asyncState);
        }

        bool IService1.EndSendSummary(IAsyncResult result)
        {
            return base.Channel.EndSendSummary(result);
        }

        public void SendEmailAsync(byte[] bytes, string toAddress, string fileName)
        {
            // InvokeAsync takes a begin delegate fed with the packed arguments, an end delegate
            // that wraps the bool in an object array, and a completion run on the caller's
            // context; the final null is the user state, so e.UserState is always null here.
            base.InvokeAsync(
                (inValues, callback, state) => ((IService1)this).BeginSendEmail((byte[])inValues[0], (string)inValues[1], (string)inValues[2], callback, state),
                new object[] { bytes, toAddress, fileName },
                result => new object[] { ((IService1)this).EndSendEmail(result) },
                state =>
                {
                    // The state is the InvokeAsyncCompletedEventArgs that ClientBase builds,
                    // holding either the unpacked results or the error.
                    var e = (InvokeAsyncCompletedEventArgs)state;
                    // ?.Invoke reads the event once, so a handler removed at this moment can't
                    // turn into a call on null.
                    this.SendEmailCompleted?.Invoke(this, new SendEmailCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
                },
                null);
        }

        public void SendSummaryAsync(string toAddress, ReceiptDataToSend[] receipts, string fromDate, string toDate)
        {
            // The four arguments are packed in the order the begin delegate unpacks them; if the
            // order differed, it would only show up as an InvalidCastException at run time.
            base.InvokeAsync(
                (inValues, callback, state) => ((IService1)this).BeginSendSummary((string)inValues[0], (ReceiptDataToSend[])inValues[1], (string)inValues[2], (string)inValues[3], callback, state),
                new object[] { toAddress, receipts, fromDate, toDate },
                result => new object[] { ((IService1)this).EndSendSummary(result) },
                state =>
                {
                    var e = (InvokeAsyncCompletedEventArgs)state;
                    this.SendSummaryCompleted?.Invoke(this, new SendSummaryCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
                },
                null);
        }
    }
}
