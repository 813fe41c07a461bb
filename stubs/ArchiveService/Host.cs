// Stand-in for the web server (xsp4/IIS) that would run the archive web service: a small HttpListener on
// 127.0.0.1 that answers SOAP 1.1 posts to /CallRecorder/ArchiveServices/ArchiveWS.asmx (where the installers
// put the service) with ArchiveWS's methods and serves the media files that the records' download links name.
// Not the real host.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace ArchiveService
{
    public sealed class Host : IDisposable
    {
        public const string ServiceNamespace = "http://archiveservice.example/SmartRecord/ArchiveService";
        public const string ServicePath = "/CallRecorder/ArchiveServices/ArchiveWS.asmx";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly HttpListener _listener = new HttpListener();
        private readonly ArchiveWS _service;
        private readonly Dictionary<string, XmlSerializer[]> _serializers = new Dictionary<string, XmlSerializer[]>();

        public Host(int port, string dataFolder, string baseUrl)
        {
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _service = new ArchiveWS(dataFolder, baseUrl);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath.Equals(ServicePath, StringComparison.OrdinalIgnoreCase))
                    Soap(context);
                else
                    Download(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                context.Response.StatusCode = 500;
            }
            finally
            {
                context.Response.Close();
            }
        }

        private void Soap(HttpListenerContext context)
        {
            var reader = XmlReader.Create(context.Request.InputStream, new XmlReaderSettings { IgnoreWhitespace = true });
            reader.ReadToFollowing("Body", SoapNamespace);
            reader.Read();
            // The web method is chosen by the local name of the Body's first element in the
            // service namespace. The SOAPAction header, which ASP.NET web services route by by
            // default, is never read.
            var method = reader.NamespaceURI == ServiceNamespace ? typeof(ArchiveWS).GetMethod(reader.LocalName) : null;
            object result = null;
            string fault = null;
            XmlSerializer[] serializers = null;
            if (method == null)
                fault = "Unknown web method " + reader.LocalName;
            else
            {
                serializers = Serializers(method);
                var args = (object[])serializers[0].Deserialize(reader);
                try
                {
                    // One ArchiveWS instance serves every request, and calls run one at a time
                    // under its lock, whereas ASP.NET creates a service instance per request.
                    lock (_service)
                        result = method.Invoke(_service, args);
                }
                catch (TargetInvocationException e)
                {
                    // The fault string is the bare exception message, where ASP.NET prefixes it
                    // with "Server was unable to process request. --->".
                    fault = e.InnerException.Message;
                }
            }

            context.Response.StatusCode = fault == null ? 200 : 500;
            context.Response.ContentType = "text/xml; charset=utf-8";
            using (var writer = XmlWriter.Create(context.Response.OutputStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartElement("soap", "Envelope", SoapNamespace);
                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                writer.WriteStartElement("soap", "Body", SoapNamespace);
                if (fault != null)
                {
                    writer.WriteStartElement("soap", "Fault", SoapNamespace);
                    writer.WriteElementString("faultcode", "soap:Server");
                    writer.WriteElementString("faultstring", fault);
                    writer.WriteElementString("detail", "");
                    writer.WriteEndElement();
                }
                else
                    serializers[1].Serialize(writer, method.ReturnType == typeof(void) ? new object[0] : new[] { result });
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        // Document/literal, wrapped: <Method><param/>...</Method> in, <MethodResponse><MethodResult/></MethodResponse> out.
        private XmlSerializer[] Serializers(MethodInfo method)
        {
            lock (_serializers)
            {
                if (!_serializers.TryGetValue(method.Name, out var serializers))
                {
                    var importer = new XmlReflectionImporter(ServiceNamespace);
                    var request = importer.ImportMembersMapping(method.Name, ServiceNamespace,
                        method.GetParameters().Select(p => new XmlReflectionMember { MemberName = p.Name, MemberType = p.ParameterType }).ToArray(), true);
                    var response = importer.ImportMembersMapping(method.Name + "Response", ServiceNamespace, method.ReturnType == typeof(void)
                        ? new XmlReflectionMember[0]
                        : new[] { new XmlReflectionMember { MemberName = method.Name + "Result", MemberType = method.ReturnType } }, true);
                    serializers = _serializers[method.Name] = XmlSerializer.FromMappings(new XmlMapping[] { request, response });
                }
                return serializers;
            }
        }

        private void Download(HttpListenerContext context)
        {
            string file;
            bool zip;
            lock (_service)
                file = _service.MediaFile(context.Request.QueryString, out zip);
            if (file == null)
            {
                context.Response.StatusCode = 404;
                return;
            }

            var bytes = File.ReadAllBytes(file);
            if (zip)
            {
                using (var zipped = new MemoryStream())
                {
                    using (var archive = new ZipArchive(zipped, ZipArchiveMode.Create))
                    using (var entry = archive.CreateEntry(Path.GetFileName(file)).Open())
                        entry.Write(bytes, 0, bytes.Length);
                    bytes = zipped.ToArray();
                }
            }
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
