// Stand-in for the unserved desktop program's side of "Sync with PC" (the desktop program cannot
// be had): it answers the app's UDP discovery (BroadcastService) on port 8766 and serves
// ICommunicationService (SynchronizationDesktopManager through LANDAVIKCommunicationService,
// BasicHttpBinding) as SOAP 1.1 at http://<address>:8767/LANDAVIKService/. The SOAP messages are
// read and written with DataContractSerializer in the shape the WCF client uses: the body holds
// <Op xmlns="http://tempuri.org/"> with one element per parameter, the reply
// <OpResponse xmlns="http://tempuri.org/"><OpResult>..</OpResult></OpResponse>.
// It keeps what it is pushed (by family database, per record list, newest Updated wins) plus the
// records of the data file it was started with, and answers from that.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using evsaNor.Sync;
using evsaNor.Sync.Communication;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;

namespace DesktopSync
{
    /// <summary>
    /// The data file (JSON, Newtonsoft): a SyncObjectContainer whose lists are the records the
    /// desktop holds (FAMILY_DB empty: the user's database, i.e. the first one the app names), and
    /// Files, the document files it holds (Content = the JSON of the file's bytes, as the app sends
    /// them; ContentHash is computed when missing).
    /// </summary>
    public class DesktopData : SyncObjectContainer
    {
        public List<DocumentContent> Files { get; set; } = new List<DocumentContent>();
    }

    public sealed class DesktopServer : ICommunicationService, IDisposable
    {
        /// <summary>SynchVer the app sends (SynchronizationBaseManager.GetInitData).</summary>
        public const int SyncVersion = 11;
        public const int ErrorVersion = 1203;
        public const int ErrorPrimaryCurrency = 1204;
        /// <summary>Name of the primary-currency setting on the wire (ParamManager.Fill).</summary>
        public const string PrimaryCurrencyParam = "WalutaPodstawowa";
        public const string ServicePath = "/LANDAVIKService/";
        public const int UdpPort = 8766;
        public const int HttpPort = 8767;
        public const string DiscoveryRequest = "LANDAVIK-TokenMobile;";
        public const string DiscoveryAnswer = "LANDAVIK-TokenWin";
        public const string DiscoveryBadUser = "LANDAVIK-TokenWin-BadUser";

        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        const string ServiceNs = "http://tempuri.org/";
        const string ActionPrefix = ServiceNs + "ICommunicationService/";

        static readonly PropertyInfo[] RecordLists = typeof(SyncObjectContainer).GetProperties()
            .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(List<>)
                && typeof(BaseItem).IsAssignableFrom(p.PropertyType.GetGenericArguments()[0]))
            .ToArray();

        static readonly Dictionary<string, MethodInfo> Operations = typeof(ICommunicationService).GetMethods()
            .Where(m => m.GetCustomAttribute<OperationContractAttribute>() != null && !m.Name.StartsWith("Begin", StringComparison.Ordinal))
            .ToDictionary(m => m.Name);

        readonly object sync = new object();
        readonly Dictionary<Guid, SyncObjectContainer> databases = new Dictionary<Guid, SyncObjectContainer>();
        readonly Dictionary<Guid, DocumentContent> files = new Dictionary<Guid, DocumentContent>();
        readonly HashSet<Guid> dataFileIds = new HashSet<Guid>();
        readonly Dictionary<Guid, BaseItem> pushedThisRun = new Dictionary<Guid, BaseItem>();
        readonly HashSet<Guid> docsToUpload = new HashSet<Guid>();
        readonly CancellationTokenSource stop = new CancellationTokenSource();
        SyncObjectContainer pendingData;
        bool docsCheckDue;
        Guid runDb;
        SyncStatus status = SyncStatus.NotExecuted;
        UdpClient udp;
        WebApplication web;

        public Guid User { get; }
        /// <summary>One line per request handled, when set.</summary>
        public TextWriter Log { get; set; }

        DesktopServer(Guid user)
        {
            User = user;
        }

        /// <summary>
        /// Starts the stand-in on all addresses (UDP UdpPort, HTTP HttpPort) holding the records
        /// of data.
        /// </summary>
        public static DesktopServer Start(Guid user, DesktopData data, TextWriter log)
        {
            var server = new DesktopServer(user) { Log = log };
            if (data != null)
            {
                server.Load(data);
            }

            try
            {
                server.udp = new UdpClient(new IPEndPoint(IPAddress.Any, UdpPort));
                _ = server.DiscoveryLoop();

                var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = Array.Empty<string>(), ContentRootPath = AppContext.BaseDirectory });
                builder.Logging.ClearProviders();
                builder.WebHost.ConfigureKestrel(o =>
                {
                    o.Listen(IPAddress.Any, HttpPort);
                    o.Limits.MaxRequestBodySize = null;
                });
                server.web = builder.Build();
                ((IApplicationBuilder)server.web).Run(server.Handle);
                server.web.StartAsync().GetAwaiter().GetResult();
            }
            catch
            {
                server.Dispose();
                throw;
            }

            return server;
        }

        public static DesktopData LoadData(string path)
        {
            return JsonConvert.DeserializeObject<DesktopData>(File.ReadAllText(path));
        }

        /// <summary>Blocks until the process is told to stop (Ctrl+C, SIGTERM).</summary>
        public void WaitForShutdown()
        {
            web.WaitForShutdown();
        }

        public void Dispose()
        {
            stop.Cancel();
            udp?.Dispose();
            if (web != null)
            {
                web.StopAsync().GetAwaiter().GetResult();
                ((IDisposable)web).Dispose();
                web = null;
            }
        }

        void Load(DesktopData data)
        {
            lock (sync)
            {
                foreach (var p in RecordLists)
                {
                    foreach (BaseItem item in (IList)p.GetValue(data) ?? new List<BaseItem>())
                    {
                        dataFileIds.Add(item.Id);
                    }
                }

                foreach (var f in data.Files ?? new List<DocumentContent>())
                {
                    if (string.IsNullOrEmpty(f.ContentHash))
                    {
                        f.ContentHash = StringHashing.GetHash(JsonConvert.DeserializeObject<byte[]>(f.Content));
                    }

                    files[f.Id] = f;
                }

                if (data.FAMILY_DB != Guid.Empty)
                {
                    Merge(Database(data.FAMILY_DB, data.FamilyDbName), data, null);
                }
                else
                {
                    pendingData = data;
                }
            }
        }

        /// <summary>The records of familyDb; the data file's records without a database go to the
        /// first database named.</summary>
        SyncObjectContainer Database(Guid familyDb, string name = null)
        {
            if (!databases.TryGetValue(familyDb, out var db))
            {
                db = new SyncObjectContainer { FAMILY_DB = familyDb, DeviceName = "PC", Status = SyncStatus.Ok };
                databases[familyDb] = db;
                if (pendingData != null && familyDb != Guid.Empty)
                {
                    db.FamilyDbName = pendingData.FamilyDbName;
                    Merge(db, pendingData, null);
                    pendingData = null;
                }
            }

            if (!string.IsNullOrEmpty(name))
            {
                db.FamilyDbName = name;
            }

            return db;
        }

        /// <summary>Adds or replaces by Id in each record list, keeping the newer by Updated.</summary>
        static void Merge(SyncObjectContainer into, SyncObjectContainer from, Dictionary<Guid, BaseItem> taken)
        {
            foreach (var p in RecordLists)
            {
                var src = (IList)p.GetValue(from);
                if (src == null)
                {
                    continue;
                }

                var dst = (IList)p.GetValue(into);
                foreach (BaseItem item in src)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    if (item.FamilyDB == Guid.Empty)
                    {
                        item.FamilyDB = into.FAMILY_DB;
                    }

                    var i = 0;
                    while (i < dst.Count && ((BaseItem)dst[i]).Id != item.Id)
                    {
                        i++;
                    }

                    if (i == dst.Count)
                    {
                        dst.Add(item);
                    }
                    else if (item.Updated >= ((BaseItem)dst[i]).Updated)
                    {
                        dst[i] = item;
                    }
                    else
                    {
                        continue;
                    }

                    if (taken != null)
                    {
                        taken[item.Id] = item;
                    }
                }
            }
        }

        void Called(string op)
        {
            Log?.WriteLine("DesktopSync: " + op);
        }

        #region UDP discovery

        async Task DiscoveryLoop()
        {
            while (!stop.IsCancellationRequested)
            {
                UdpReceiveResult r;
                try
                {
                    r = await udp.ReceiveAsync(stop.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (SocketException)
                {
                    continue;
                }

                var text = Encoding.ASCII.GetString(r.Buffer);
                if (!text.StartsWith(DiscoveryRequest, StringComparison.Ordinal))
                {
                    continue;
                }

                var mine = Guid.TryParse(text.Substring(DiscoveryRequest.Length).Trim(), out var id) && id == User;
                Called(mine ? "Discovery" : "Discovery-BadUser");
                var answer = Encoding.ASCII.GetBytes(mine ? DiscoveryAnswer : DiscoveryBadUser);
                try
                {
                    await udp.SendAsync(answer, answer.Length, r.RemoteEndPoint).ConfigureAwait(false);
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
            }
        }

        #endregion

        #region SOAP

        async Task Handle(HttpContext ctx)
        {
            if (!string.Equals(ctx.Request.Path.Value?.TrimEnd('/'), ServicePath.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
            {
                ctx.Response.StatusCode = 404;
                return;
            }

            var body = new MemoryStream();
            await ctx.Request.Body.CopyToAsync(body);
            body.Position = 0;
            var action = ctx.Request.Headers["SOAPAction"].ToString().Trim().Trim('"');

            byte[] reply;
            try
            {
                reply = Dispatch(action, body);
                ctx.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                var inner = ex is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : ex;
                Log?.WriteLine("DesktopSync: fault " + inner.Message);
                reply = Fault(inner is SoapRequestException ? "s:Client" : "s:Server", inner.Message);
                ctx.Response.StatusCode = 500;
            }

            ctx.Response.ContentType = "text/xml; charset=utf-8";
            await ctx.Response.Body.WriteAsync(reply);
        }

        class SoapRequestException : Exception
        {
            public SoapRequestException(string message) : base(message) { }
        }

        byte[] Dispatch(string action, Stream body)
        {
            MethodInfo op;
            object[] args;
            using (var reader = XmlDictionaryReader.CreateTextReader(body, XmlDictionaryReaderQuotas.Max))
            {
                try
                {
                    reader.MoveToContent();
                    reader.ReadStartElement("Envelope", SoapNs);
                    reader.MoveToContent();
                    if (reader.IsStartElement("Header", SoapNs))
                    {
                        reader.Skip();
                        reader.MoveToContent();
                    }

                    reader.ReadStartElement("Body", SoapNs);
                    reader.MoveToContent();
                }
                catch (XmlException ex)
                {
                    throw new SoapRequestException("Not a SOAP 1.1 envelope: " + ex.Message);
                }

                var name = action.Length > 0 ? (action.StartsWith(ActionPrefix, StringComparison.Ordinal) ? action.Substring(ActionPrefix.Length) : null) : reader.LocalName;
                if (name == null || !Operations.TryGetValue(name, out op))
                {
                    throw new SoapRequestException("Unknown action '" + action + "'");
                }

                if (!reader.IsStartElement(name, ServiceNs))
                {
                    throw new SoapRequestException("Body element {" + reader.NamespaceURI + "}" + reader.LocalName + " does not match the action " + action);
                }

                var pars = op.GetParameters();
                args = new object[pars.Length];
                var empty = reader.IsEmptyElement;
                reader.ReadStartElement();
                if (!empty)
                {
                    reader.MoveToContent();
                    while (reader.IsStartElement())
                    {
                        var i = reader.NamespaceURI == ServiceNs ? Array.FindIndex(pars, p => p.Name == reader.LocalName) : -1;
                        if (i < 0)
                        {
                            reader.Skip();
                        }
                        else
                        {
                            args[i] = new DataContractSerializer(pars[i].ParameterType, pars[i].Name, ServiceNs).ReadObject(reader);
                        }

                        reader.MoveToContent();
                    }
                }
            }

            Called(op.Name);
            var result = op.Invoke(this, args);

            var ms = new MemoryStream();
            using (var w = XmlDictionaryWriter.CreateTextWriter(ms, new UTF8Encoding(false), false))
            {
                w.WriteStartElement("s", "Envelope", SoapNs);
                w.WriteStartElement("s", "Body", SoapNs);
                w.WriteStartElement(op.Name + "Response", ServiceNs);
                if (op.ReturnType != typeof(void))
                {
                    new DataContractSerializer(op.ReturnType, op.Name + "Result", ServiceNs).WriteObject(w, result);
                }

                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
            }

            return ms.ToArray();
        }

        static byte[] Fault(string code, string message)
        {
            var ms = new MemoryStream();
            using (var w = XmlDictionaryWriter.CreateTextWriter(ms, new UTF8Encoding(false), false))
            {
                w.WriteStartElement("s", "Envelope", SoapNs);
                w.WriteStartElement("s", "Body", SoapNs);
                w.WriteStartElement("s", "Fault", SoapNs);
                w.WriteElementString("faultcode", "", code);
                w.WriteStartElement("faultstring", "");
                w.WriteAttributeString("xml", "lang", null, "en-US");
                w.WriteString(message ?? string.Empty);
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
            }

            return ms.ToArray();
        }

        #endregion

        #region ICommunicationService

        /// <summary>
        /// 0 opens a run; 1203 for another SynchVer; 1204 when the app's primary currency differs
        /// from the one this side holds for the database.
        /// </summary>
        public int StartSync(SyncInitData data)
        {
            lock (sync)
            {
                if (data == null || data.SynchVer != SyncVersion)
                {
                    return ErrorVersion;
                }

                if (data.FamilyDb != Guid.Empty)
                {
                    var db = Database(data.FamilyDb, data.DatabaseName);
                    var held = db.Params.Where(p => p.Name == PrimaryCurrencyParam && !p.RecordDeleted).OrderByDescending(p => p.Updated).FirstOrDefault()?.StrVal;
                    if (!string.IsNullOrEmpty(held) && !string.IsNullOrEmpty(data.PrimaryCurrency) && !string.Equals(held, data.PrimaryCurrency, StringComparison.OrdinalIgnoreCase))
                    {
                        return ErrorPrimaryCurrency;
                    }
                }

                runDb = data.FamilyDb;
                status = SyncStatus.NotExecuted;
                pushedThisRun.Clear();
                docsToUpload.Clear();
                docsCheckDue = false;
                return 0;
            }
        }

        public void EndSync()
        {
            lock (sync)
            {
                pushedThisRun.Clear();
                docsToUpload.Clear();
                docsCheckDue = false;
            }
        }

        /// <summary>
        /// SendToSync from a push with documents until their files are checked and uploaded (the
        /// app pushes them only while this is SendToSync), Ok once the push is processed.
        /// </summary>
        public SyncStatus GetSyncStatus()
        {
            lock (sync)
            {
                return status;
            }
        }

        public void PushData(SyncObjectContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            lock (sync)
            {
                var db = Database(container.FAMILY_DB != Guid.Empty ? container.FAMILY_DB : runDb, container.FamilyDbName);
                Merge(db, container, pushedThisRun);
                db.LastSync = container.LastSync;
                docsCheckDue = container.Documents != null && container.Documents.Count > 0;
                docsToUpload.Clear();
                status = docsCheckDue ? SyncStatus.SendToSync : SyncStatus.Ok;
            }
        }

        /// <summary>
        /// Records changed after lastSyncDate plus the data file's records, without those the app
        /// pushed in this run; documents carry the hash of the file held for them.
        /// </summary>
        public SyncObjectContainer GetData(SyncGetData syncData)
        {
            if (syncData == null)
            {
                throw new ArgumentNullException(nameof(syncData));
            }

            lock (sync)
            {
                var db = Database(syncData.FamilyDb);
                var since = syncData.lastSyncDate;
                var container = new SyncObjectContainer
                {
                    FAMILY_DB = syncData.FamilyDb,
                    FamilyDbName = db.FamilyDbName,
                    DeviceName = db.DeviceName,
                    LastSync = DateTime.Now,
                    Status = SyncStatus.Ok,
                };

                foreach (var p in RecordLists)
                {
                    var dst = (IList)p.GetValue(container);
                    foreach (BaseItem item in (IList)p.GetValue(db))
                    {
                        if (pushedThisRun.TryGetValue(item.Id, out var pushed) && ReferenceEquals(pushed, item))
                        {
                            continue;
                        }

                        if (item.Updated > since || item.Created > since || dataFileIds.Contains(item.Id))
                        {
                            if (item is Document doc && files.TryGetValue(doc.Id, out var file))
                            {
                                doc.ContentHash = file.ContentHash;
                            }

                            dst.Add(item);
                        }
                    }
                }

                return container;
            }
        }

        /// <summary>Marks Status 1 on each document whose file (by hash) this side lacks.</summary>
        public DocumentContentList CheckDocumentsToCopy(DocumentContentList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            lock (sync)
            {
                if (list.ListDoc == null)
                {
                    list.ListDoc = new List<DocumentContent>();
                }

                foreach (var doc in list.ListDoc)
                {
                    files.TryGetValue(doc.Id, out var held);
                    var need = doc.TransactionId != null && !string.IsNullOrEmpty(doc.ContentHash)
                        && (held == null || !string.Equals(held.ContentHash, doc.ContentHash, StringComparison.OrdinalIgnoreCase));
                    doc.Status = need ? 1 : 0;
                    if (need)
                    {
                        docsToUpload.Add(doc.Id);
                    }
                }

                docsCheckDue = false;
                DocumentsDone();
                return list;
            }
        }

        public string GetDocContent(DocumentContent doc)
        {
            lock (sync)
            {
                return doc != null && files.TryGetValue(doc.Id, out var f) ? f.Content : null;
            }
        }

        /// <summary>Keeps the file when its bytes match its hash; false otherwise.</summary>
        public bool UpdateDocContent(DocumentContent doc)
        {
            if (doc == null || string.IsNullOrEmpty(doc.Content))
            {
                return false;
            }

            byte[] data;
            try
            {
                data = JsonConvert.DeserializeObject<byte[]>(doc.Content);
            }
            catch (JsonException)
            {
                return false;
            }

            if (data == null || !StringHashing.VerifyHash(data, doc.ContentHash))
            {
                return false;
            }

            lock (sync)
            {
                files[doc.Id] = new DocumentContent
                {
                    Id = doc.Id,
                    TransactionId = doc.TransactionId,
                    Name = doc.Name,
                    FamilyDB = doc.FamilyDB,
                    ContentHash = doc.ContentHash,
                    Content = doc.Content,
                };
                docsToUpload.Remove(doc.Id);
                DocumentsDone();
                return true;
            }
        }

        void DocumentsDone()
        {
            if (status == SyncStatus.SendToSync && !docsCheckDue && docsToUpload.Count == 0)
            {
                status = SyncStatus.Ok;
            }
        }

        #endregion
    }
}
