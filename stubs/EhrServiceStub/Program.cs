// Stand-in for the EHR server's "bridge" and "device" SOAP 1.1 web services, which the 007
// BridgeServiceHelper, DeviceServiceHelper and SessionManager call and which can't be had here.
// Serves POST /bridge and POST /device on 127.0.0.1 only; every operation has Action="", so a
// request is dispatched on the local name of the SOAP Body's first element. Answers come from
// the JSON data file named on the command line (see EhrServices.cs); uploads go to a folder.
//
// Usage: mono EhrServiceStub.exe [port] [data.json] [uploadFolder]
//   defaults: 18731, sample-data.json beside the exe, ./uploads
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace EhrServiceStub
{
    public static class Program
    {
        public const int DEFAULT_PORT = 18731;
        public static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : DEFAULT_PORT;
            string dataFile = args.Length > 1 ? args[1]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.json");
            string uploadFolder = args.Length > 2 ? args[2] : Path.Combine(Environment.CurrentDirectory, "uploads");

            EhrServices services = new EhrServices(EhrData.Load(dataFile), uploadFolder);

            string prefix = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("listening on " + prefix);
            Console.Out.Flush();

            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context, services);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("request failed: " + ex.Message);
                }
                finally
                {
                    context.Response.Close();
                }
            }
            return 0;
        }

        private static void Handle(HttpListenerContext context, EhrServices services)
        {
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            XNamespace ns;
            if (path == "/bridge")
                ns = EhrServices.BridgeNs;
            else if (path == "/device")
                ns = EhrServices.DeviceNs;
            else
            {
                context.Response.StatusCode = 404;
                return;
            }
            if (context.Request.HttpMethod != "POST")
            {
                context.Response.StatusCode = 405;
                return;
            }

            XElement operation = null;
            XElement reply;
            try
            {
                XDocument request = XDocument.Load(context.Request.InputStream);
                XElement body = request.Root == null ? null : request.Root.Element(SoapNs + "Body");
                operation = body == null ? null : body.Elements().FirstOrDefault();
                if (operation == null)
                    throw new ServiceFault("No SOAP Body operation in the request");
                reply = services.Dispatch(ns, operation);
                Console.WriteLine(path + " " + operation.Name.LocalName + " -> OK");
            }
            catch (Exception ex)
            {
                // ServiceFault carries the service's own message; anything else (bad XML, bad number) is
                // reported the same way the service reports a server-side error.
                Console.WriteLine(path + " " + (operation == null ? "?" : operation.Name.LocalName) + " -> fault: " + ex.Message);
                context.Response.StatusCode = 500;
                reply = new XElement(SoapNs + "Fault",
                    new XElement("faultcode", "s:Server"),
                    new XElement("faultstring", ex.Message),
                    new XElement("detail",
                        new XElement(ns + "WebServiceException", new XElement(ns + "message", ex.Message))));
            }

            XElement envelope = new XElement(SoapNs + "Envelope", new XAttribute(XNamespace.Xmlns + "s", SoapNs),
                new XElement(SoapNs + "Body", reply));
            byte[] bytes = new UTF8Encoding(false).GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
