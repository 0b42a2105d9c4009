// Stand-in for the maker's online update server, the SOAP web service behind ZentaVia's
// DravarelUpdaterService_port_typeClient: an HttpListener on loopback that serves update packages
// from a folder, one folder per application: <folder>/<ApplicationID>/<yyyy.MM.dd>-<version>-<name>;
// a package's mail text, if any, is the file <package>.mail beside it.
//   getNewVersionApp: the address /<prefix's path>packages/<ApplicationID>/<package> of the asking
//                     application's newest package newer than its CurrentVersion (empty when there
//                     is none), and its mail text;
//   downloadNewVersionApp: for such an address, the package's bytes as base64 rows, each
//                     ns1:file_data_row on its own line.
// Everything is computed from the folder. Not part of the product.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace UpdateServerSoap
{
    public class SoapServer
    {
        private const string Ns = "urn:DravarelUpdaterService";
        private readonly string folder;
        private readonly string packagesPath;
        private readonly HttpListener listener = new HttpListener();

        /// <param name="prefix">e.g. http://localhost:10080/DravarelUpdaterService/</param>
        public SoapServer(string folder, string prefix)
        {
            this.folder = folder;
            packagesPath = new Uri(prefix).AbsolutePath + "packages/";
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (listener.IsListening)
                        Answer(listener.GetContext());
                }
                catch (HttpListenerException) { } // stopped
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            string body;
            try
            {
                XElement request = XDocument.Load(context.Request.InputStream).Descendants().First(e => e.Name.LocalName.EndsWith("_Request"));
                Func<string, string> field = name => (string)request.Elements().FirstOrDefault(e => e.Name.LocalName == name);
                if (request.Name.LocalName == "New_Version_Request")
                    body = NewVersion(field("ApplicationID"), new Version(field("CurrentVersion")));
                else if (request.Name.LocalName == "Download_Version_Request")
                    body = Download(field("url_new_version"));
                else
                    throw new InvalidOperationException("not served: " + request.Name.LocalName);
                context.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                body = "<SOAP-ENV:Fault><faultcode>SOAP-ENV:Server</faultcode><faultstring>" + SecurityElement.Escape(ex.Message) + "</faultstring></SOAP-ENV:Fault>";
                context.Response.StatusCode = 500;
            }
            byte[] reply = Encoding.UTF8.GetBytes(
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:ns1=\"" + Ns + "\">\n"
                + "<SOAP-ENV:Body>\n" + body + "\n</SOAP-ENV:Body>\n</SOAP-ENV:Envelope>\n");
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        // <date>-<version>-<name>: the version, or null for other files
        private static Version PackageVersion(string fileName)
        {
            string[] parts = fileName.Split('-');
            Version version;
            DateTime date;
            return !fileName.EndsWith(".mail") && parts.Length >= 3 && DateTime.TryParse(parts[0], out date) && Version.TryParse(parts[1], out version) ? version : null;
        }

        private string NewVersion(string applicationId, Version current)
        {
            string applicationFolder = Path.Combine(folder, applicationId);
            string newest = !Directory.Exists(applicationFolder) ? null : Directory.GetFiles(applicationFolder).Select(Path.GetFileName)
                .Where(f => PackageVersion(f) != null && PackageVersion(f) > current)
                .OrderByDescending(PackageVersion).FirstOrDefault();
            string mail = newest != null && File.Exists(Path.Combine(applicationFolder, newest + ".mail")) ? File.ReadAllText(Path.Combine(applicationFolder, newest + ".mail")) : "";
            return "<ns1:New_Version_Response>\n<ns1:UrlNewVersion>" + (newest == null ? "" : SecurityElement.Escape(packagesPath + applicationId + "/" + newest))
                   + "</ns1:UrlNewVersion>\n<ns1:Mail_text>" + SecurityElement.Escape(mail) + "</ns1:Mail_text>\n</ns1:New_Version_Response>";
        }

        // url: packages/<ApplicationID>/<package> under the prefix's path, as NewVersion gives it
        private string Download(string url)
        {
            string[] parts = url.StartsWith(packagesPath) ? url.Substring(packagesPath.Length).Split('/') : new string[0];
            if (parts.Length != 2 || PackageVersion(parts[1]) == null || !File.Exists(Path.Combine(folder, parts[0], parts[1])))
                throw new FileNotFoundException("no package " + url);
            byte[] package = File.ReadAllBytes(Path.Combine(folder, parts[0], parts[1]));
            var rows = new StringBuilder("<ns1:Download_Version_Response>\n");
            for (int offset = 0; offset < package.Length; offset += 57)
                rows.Append("<ns1:file_data_row>").Append(Convert.ToBase64String(package, offset, Math.Min(57, package.Length - offset))).Append("</ns1:file_data_row>\n");
            return rows.Append("</ns1:Download_Version_Response>").ToString();
        }
    }

    public static class Program
    {
        // Usage: UpdateServerSoap.exe <folder> [prefix]   (packages in <folder>/<ApplicationID>/; prefix http://localhost:10080/DravarelUpdaterService/ by default)
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: UpdateServerSoap.exe <folder> [http://localhost:10080/DravarelUpdaterService/]");
                return 2;
            }
            var server = new SoapServer(args[0], args.Length > 1 ? args[1] : "http://localhost:10080/DravarelUpdaterService/");
            server.Start();
            Console.WriteLine("online update server stand-in serving " + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
