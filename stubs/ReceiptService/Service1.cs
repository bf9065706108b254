// Stand-in for the ReceiptService web service that the app mails through: Service1 over SOAP (SoapCore) on this
// machine. Each mail is delivered as a .eml file into a pickup folder (System.Net.Mail). Settings, from the
// environment or the command line (--Port 5080): Port, From, PickupFolder.
using System;
using System.IO;
using System.Net.Mail;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SoapCore;

namespace ReceiptService
{
    [DataContract]
    public class ReceiptDataToSend
    {
        [DataMember]
        public string Amount { get; set; }

        [DataMember]
        public string CategoryName { get; set; }

        [DataMember]
        public string CreateDate { get; set; }

        [DataMember]
        public string StoreName { get; set; }
    }

    [ServiceContract]
    public interface IService1
    {
        [OperationContract]
        bool SendEmail(byte[] bytes, string toAddress, string fileName);

        [OperationContract]
        bool SendSummary(string toAddress, ReceiptDataToSend[] receipts, string fromDate, string toDate);
    }

    public class Service1 : IService1
    {
        private readonly IConfiguration settings;

        public Service1(IConfiguration settings)
        {
            this.settings = settings;
        }

        public bool SendEmail(byte[] bytes, string toAddress, string fileName)
        {
            var message = new MailMessage(settings["From"] ?? "receipts@localhost", toAddress, "Receipt " + fileName, "Your receipt is attached.");
            var attachment = new Attachment(new MemoryStream(bytes), fileName, "image/jpeg");
            attachment.ContentDisposition.FileName = fileName;
            message.Attachments.Add(attachment);
            return Deliver(message);
        }

        public bool SendSummary(string toAddress, ReceiptDataToSend[] receipts, string fromDate, string toDate)
        {
            var body = new StringBuilder("Receipts from " + fromDate + " to " + toDate + "\r\n\r\nDate\tStore\tCategory\tAmount\r\n");
            foreach (ReceiptDataToSend receipt in receipts)
            {
                body.Append(receipt.CreateDate + "\t" + receipt.StoreName + "\t" + receipt.CategoryName + "\t" + receipt.Amount + "\r\n");
            }
            return Deliver(new MailMessage(settings["From"] ?? "receipts@localhost", toAddress, "Receipts from " + fromDate + " to " + toDate, body.ToString()));
        }

        private bool Deliver(MailMessage message)
        {
            string folder = Path.GetFullPath(settings["PickupFolder"] ?? "mail");
            Directory.CreateDirectory(folder);
            message.BodyEncoding = Encoding.UTF8;
            message.BodyTransferEncoding = System.Net.Mime.TransferEncoding.EightBit;
            using (message)
            using (var smtp = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = folder })
            {
                smtp.Send(message);
            }
            return true;
        }
    }

    public static class Program
    {
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls("http://localhost:" + (builder.Configuration["Port"] ?? "5080"));
            builder.Services.AddSoapCore();
            builder.Services.AddSingleton<Service1>();
            WebApplication app = builder.Build();
            ((IApplicationBuilder)app).UseSoapEndpoint<Service1>("/Service1.svc", new SoapEncoderOptions(), SoapSerializer.DataContractSerializer);
            return app;
        }

        public static void Main(string[] args)
        {
            Build(args).Run();
        }
    }
}
