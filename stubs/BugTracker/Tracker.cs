// Stand-in for the bug tracker that the game's bug report is sent to (BugReport.URL): its issue-adding call
// (mc_issue_add, a SOAP request), taken over HTTP on this machine. Each issue is kept as a file in the tracker's folder.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace BugTracker
{
    /// <summary>
    /// Listens on 127.0.0.1 at a port; a POST whose SOAP body calls mc_issue_add is kept as
    /// issue-N.txt (summary, description, additional information with the attached log) and
    /// answered with the new issue's number; anything else is answered with a SOAP fault.
    /// </summary>
    public sealed class Tracker : IDisposable
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;
        private readonly Thread thread;
        private readonly object fileLock = new object();

        public Tracker(string folder, int port)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            Address = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Address);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "BugTracker" };
            thread.Start();
        }

        /// <summary>The address the tracker listens on.</summary>
        public string Address { get; private set; }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status = 200;
            string body;
            try
            {
                if (context.Request.HttpMethod != "POST")
                {
                    throw new InvalidDataException("The tracker takes a POST with a SOAP request.");
                }
                XmlDocument request = new XmlDocument();
                using (Stream input = context.Request.InputStream)
                {
                    request.Load(input);
                }
                body = Envelope("<ns1:mc_issue_addResponse xmlns:ns1=\"http://futureware.biz/mantisconnect\"><return xsi:type=\"xsd:integer\">"
                    + Store(request) + "</return></ns1:mc_issue_addResponse>");
            }
            catch (Exception e) when (e is XmlException || e is InvalidDataException)
            {
                status = 500;
                body = Envelope("<SOAP-ENV:Fault><faultcode>SOAP-ENV:Client</faultcode><faultstring>" + System.Security.SecurityElement.Escape(e.Message) + "</faultstring></SOAP-ENV:Fault>");
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>Keeps the issue of an mc_issue_add call as the next numbered file; gives its number.</summary>
        private int Store(XmlDocument request)
        {
            XmlElement call = request.GetElementsByTagName("mc_issue_add", "*").OfType<XmlElement>().FirstOrDefault();
            XmlElement issue = call == null ? null : Child(call, "issue");
            if (issue == null)
            {
                throw new InvalidDataException("No mc_issue_add call with an issue.");
            }
            // Only the issue element is read: the call's user name and password are never looked
            // at here, so any login is accepted, unlike the tracker's own mc_issue_add, which
            // checks them.
            string summary = Text(issue, "summary");
            string description = Text(issue, "description");
            // Summary and description are the only checks here; the project is written down as
            // given, even empty, where the tracker's own call refuses a project it does not know.
            if (summary.Length == 0 || description.Length == 0)
            {
                throw new InvalidDataException("An issue needs a summary and a description.");
            }
            StringBuilder file = new StringBuilder();
            file.Append("Project: ").AppendLine(Text(Child(issue, "project"), "name"));
            file.Append("Category: ").AppendLine(Text(issue, "category"));
            file.Append("Severity: ").AppendLine(Text(Child(issue, "severity"), "name"));
            file.Append("Platform: ").Append(Text(issue, "platform")).Append(", ").AppendLine(Text(issue, "os"));
            file.Append("Summary: ").AppendLine(summary);
            file.AppendLine().AppendLine("Description:").AppendLine(description);
            file.AppendLine().AppendLine("Additional information:").AppendLine(Text(issue, "additional_information"));
            lock (fileLock)
            {
                int number = Directory.GetFiles(folder, "issue-*.txt").Length + 1;
                File.WriteAllText(Path.Combine(folder, "issue-" + number + ".txt"), file.ToString());
                Console.WriteLine("Issue " + number + ": " + summary);
                return number;
            }
        }

        private static XmlElement Child(XmlElement parent, string name)
        {
            return parent == null ? null : parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);
        }

        private static string Text(XmlElement parent, string name)
        {
            XmlElement child = Child(parent, name);
            return child == null ? string.Empty : child.InnerText;
        }

        private static string Envelope(string content)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><SOAP-ENV:Envelope xmlns:SOAP-ENV=\"" + SoapNamespace
                + "\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><SOAP-ENV:Body>"
                + content + "</SOAP-ENV:Body></SOAP-ENV:Envelope>";
        }

        /// <summary>Stops listening; a request after that finds nobody.</summary>
        public void Dispose()
        {
            listener.Close();
            thread.Join();
        }
    }
}
