// PhoebeServer: a stand-in for the product's servers (the photo.example album API, upload.photo.example,
// photoprint.example print service and the statistics calls), for running and testing the program on
// one machine. It is not the real service: a small HttpListener program on 127.0.0.1 that keeps
// accounts, albums, photos and print projects in memory and the uploaded files in a temp folder.
// Start:  PhoebeServer.exe <port> [update=<folder>] [user:password ...]
// Then point the program at it with the appSettings key "PhoebeServer" in Phoebe.exe.config:
//   <add key="PhoebeServer" value="http://127.0.0.1:<port>/" />
// NetLink then sends the requests for every *.example host here, path and query kept.
// Publishing an update (update.photo.example/phoebe/program.root.xml): put in the update folder
// (default <data folder>\update, or "update=<folder>" on the command line) a version.txt whose first
// line is the new version and whose further lines are what is new, an empty file ForceUpdate when
// the update is required, and one zip package per install path, named after it: Phoebe.exe.zip
// replaces Phoebe.exe, theme\Phoebe.xaml.zip replaces theme\Phoebe.xaml; the zip's entries are
// unpacked beside that path. The version document is made from the folder on each request.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml;

namespace PhoebeServer
{
    public class PhoebeServer
    {
        private const int Success = 999;
        private const long s_nTotalSpace = 1024L * 1024 * 1024;
        private static readonly TimeSpan s_tokenLife = TimeSpan.FromHours(24);

        private class User
        {
            public long Id;
            public string Name;
            public string PasswordMd5;
            public string IndexKey;
            public int SeqType = 6;
            public string Sort = "";
        }

        private class Album
        {
            public long Id;
            public string Owner;
            public string Name;
            public string Desc;
            public int Au;
            public string Password;
            public long Cover;
            public long T;
            public long Ut;
            public int St;
            public string Sort = "";
        }

        private class Photo
        {
            public long Id;
            public long Album;
            public string Desc = "";
            public string Md5;
            public int W;
            public int H;
            public long T;
        }

        private class PrintProject
        {
            public string Owner;
            public string Xml;
            public int State = -1;
            public string OrderId = "";
        }

        private readonly object m_lock = new object();
        private readonly Dictionary<string, User> m_users = new Dictionary<string, User>();
        private readonly Dictionary<string, KeyValuePair<string, DateTime>> m_tokens = new Dictionary<string, KeyValuePair<string, DateTime>>();
        private readonly Dictionary<long, Album> m_albums = new Dictionary<long, Album>();
        private readonly Dictionary<long, Photo> m_photos = new Dictionary<long, Photo>();
        private readonly Dictionary<string, long> m_blobs = new Dictionary<string, long>();
        private readonly HashSet<string> m_anonymous = new HashSet<string>();
        private readonly Dictionary<string, PrintProject> m_projects = new Dictionary<string, PrintProject>();
        private readonly Dictionary<string, int> m_drops = new Dictionary<string, int>();
        private readonly List<string> m_events = new List<string>();
        private long m_nNextId = 1;

        private readonly HttpListener m_listener = new HttpListener();
        private readonly string m_sDataDir;
        private readonly int m_nPort;
        private Thread m_thread;

        public PhoebeServer(int nPort, string sDataDir)
        {
            m_nPort = nPort;
            m_sDataDir = sDataDir;
            Directory.CreateDirectory(m_sDataDir);
            UpdateFolder = Path.Combine(sDataDir, "update");
            m_listener.Prefixes.Add("http://127.0.0.1:" + nPort + "/");
        }

        /// <summary>
        /// The folder the published update is read from (see the top of this file).
        /// </summary>
        public string UpdateFolder;

        public int Port
        {
            get { return m_nPort; }
        }

        /// <summary>
        /// The statistics, footprint and clear-session calls received, as "path".
        /// </summary>
        public List<string> Events
        {
            get { lock (m_lock) { return new List<string>(m_events); } }
        }

        public void Start()
        {
            m_listener.Start();
            m_thread = new Thread(Listen);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public void Stop()
        {
            m_listener.Close();
        }

        public void AddUser(string sName, string sPassword)
        {
            lock (m_lock)
            {
                User user = new User();
                user.Id = m_nNextId++;
                user.Name = sName;
                user.PasswordMd5 = Md5Hex(Encoding.UTF8.GetBytes(sPassword));
                user.IndexKey = Guid.NewGuid().ToString("N");
                m_users[sName] = user;
            }
        }

        /// <summary>
        /// For an error-path test: the next nCount requests to this path get their connection closed
        /// half way through the reply.
        /// </summary>
        public void DropConnections(string sPath, int nCount)
        {
            lock (m_lock)
            {
                m_drops[sPath] = nCount;
            }
        }

        public static void Main(string[] args)
        {
            int nPort;
            if (args.Length < 1 || !int.TryParse(args[0], out nPort))
            {
                Console.WriteLine("usage: PhoebeServer <port> [update=<folder>] [user:password ...]");
                return;
            }
            PhoebeServer server = new PhoebeServer(nPort, Path.Combine(Path.GetTempPath(), "PhoebeServer" + nPort));
            for (int i = 1; i < args.Length; i++)
            {
                int nColon = args[i].IndexOf(':');
                if (args[i].StartsWith("update="))
                {
                    server.UpdateFolder = args[i].Substring(7);
                }
                else if (nColon > 0)
                {
                    server.AddUser(args[i].Substring(0, nColon), args[i].Substring(nColon + 1));
                }
            }
            server.Start();
            Console.WriteLine("PhoebeServer listening on http://127.0.0.1:" + nPort + "/ ; Enter stops it.");
            Console.ReadLine();
            server.Stop();
        }

        private void Listen()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(Handle, context);
            }
        }

        private void Handle(object state)
        {
            HttpListenerContext context = (HttpListenerContext)state;
            string sPath = context.Request.Url.AbsolutePath;
            lock (m_lock)
            {
                int nDrops;
                if (m_drops.TryGetValue(sPath, out nDrops) && nDrops > 0)
                {
                    m_drops[sPath] = nDrops - 1;
                    context.Response.ContentLength64 = 1024;
                    context.Response.OutputStream.Write(new byte[512], 0, 512);
                    context.Response.OutputStream.Flush();
                    context.Response.Abort();
                    return;
                }
            }
            try
            {
                Route(context, sPath);
            }
            catch (Exception ex)
            {
                try
                {
                    Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
                }
                catch (Exception)
                {
                }
            }
        }

        private void Route(HttpListenerContext context, string sPath)
        {
            HttpListenerRequest request = context.Request;
            byte[] body = ReadAll(request.InputStream);
            NameValueCollection form = new NameValueCollection();
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
            string sContentType = request.ContentType ?? "";
            if (sContentType.StartsWith("multipart/form-data"))
            {
                ParseMultipart(body, sContentType, form, files);
            }
            else if (sContentType.StartsWith("application/x-www-form-urlencoded"))
            {
                form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
            }
            NameValueCollection query = request.QueryString;

            if (sPath.StartsWith("/papi/") && !sPath.EndsWith(".js"))
            {
                Dictionary<string, object> reply = new Dictionary<string, object>();
                lock (m_lock)
                {
                    reply["status"] = Api(sPath.Substring(6), form, reply);
                }
                ReplyJson(context, reply);
            }
            else if (sPath.StartsWith("/upload/"))
            {
                Dictionary<string, object> reply = new Dictionary<string, object>();
                lock (m_lock)
                {
                    reply["status"] = Upload(sPath.Substring(8), form, files, reply);
                }
                ReplyJson(context, reply);
            }
            else if (sPath.StartsWith("/js/"))
            {
                IndexFile(context, sPath, query);
            }
            else if (sPath == "/files/print.xml")
            {
                byte[] xml = Encoding.UTF8.GetBytes(s_sPriceTable);
                string sEncoding = request.Headers["Accept-Encoding"] ?? "";
                if (sEncoding.Contains("gzip"))
                {
                    MemoryStream ms = new MemoryStream();
                    using (System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress))
                    {
                        gz.Write(xml, 0, xml.Length);
                    }
                    context.Response.AddHeader("Content-Encoding", "gzip");
                    xml = ms.ToArray();
                }
                Reply(context, 200, "text/xml", xml);
            }
            else if (sPath.StartsWith("/files/"))
            {
                // <md5>_<size>.jpg: every size is the stored file.
                string sName = sPath.Substring(7);
                int nUnderscore = sName.IndexOf('_');
                string sFile = nUnderscore > 0 ? Path.Combine(m_sDataDir, sName.Substring(0, nUnderscore) + ".jpg") : null;
                if (sFile == null || !File.Exists(sFile))
                {
                    Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                }
                else
                {
                    Reply(context, 200, "image/jpeg", File.ReadAllBytes(sFile));
                }
            }
            else if (sPath.StartsWith("/print/") || sPath == "/csmypurchase.do")
            {
                string sReply;
                lock (m_lock)
                {
                    sReply = Print(sPath, query, body, files);
                }
                Reply(context, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(sReply));
            }
            else if (sPath.StartsWith("/phoebestat/") || sPath.EndsWith("/clearsession.js"))
            {
                lock (m_lock)
                {
                    m_events.Add(sPath);
                }
                Reply(context, 200, "text/plain", new byte[0]);
            }
            else if (sPath.StartsWith("/phoebe/"))
            {
                UpdateFile(context, Uri.UnescapeDataString(sPath.Substring(8)));
            }
            else
            {
                Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
        }

        #region update

        /// <summary>
        /// program.root.xml made from the update folder, or one of its packages.
        /// </summary>
        private void UpdateFile(HttpListenerContext context, string sName)
        {
            string sVersionFile = Path.Combine(UpdateFolder, "version.txt");
            if (sName == "program.root.xml" && File.Exists(sVersionFile))
            {
                string[] lines = File.ReadAllLines(sVersionFile);
                XmlDocument doc = new XmlDocument();
                XmlElement program = doc.CreateElement("Program");
                doc.AppendChild(doc.CreateElement("Phoebe")).AppendChild(program);
                string sVersion = lines.Length > 0 ? lines[0].Trim() : "";
                program.AppendChild(doc.CreateElement("Version")).InnerText = sVersion;
                program.AppendChild(doc.CreateElement("ForceUpdate")).InnerText = File.Exists(Path.Combine(UpdateFolder, "ForceUpdate")) ? "yes" : "no";
                XmlNode descs = program.AppendChild(doc.CreateElement("Descs"));
                for (int i = 1; i < lines.Length; i++)
                {
                    if (lines[i].Trim().Length > 0)
                    {
                        descs.AppendChild(doc.CreateElement("Desc")).InnerText = lines[i].Trim();
                    }
                }
                XmlNode files = program.AppendChild(doc.CreateElement("Files"));
                string sRoot = Path.GetFullPath(UpdateFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string[] packages = Directory.GetFiles(UpdateFolder, "*.zip", SearchOption.AllDirectories);
                Array.Sort(packages, StringComparer.Ordinal);
                foreach (string sPackage in packages)
                {
                    string sRelative = Path.GetFullPath(sPackage).Substring(sRoot.Length).Replace(Path.DirectorySeparatorChar, '/');
                    XmlNode file = files.AppendChild(doc.CreateElement("File"));
                    file.AppendChild(doc.CreateElement("Path")).InnerText = sRelative.Substring(0, sRelative.Length - 4).Replace('/', '\\');
                    file.AppendChild(doc.CreateElement("Url")).InnerText = "update.photo.example/phoebe/packages/" + string.Join("/", Array.ConvertAll(sRelative.Split('/'), Uri.EscapeDataString));
                    file.AppendChild(doc.CreateElement("Version")).InnerText = sVersion;
                }
                Reply(context, 200, "text/xml", Encoding.UTF8.GetBytes(doc.OuterXml));
                return;
            }
            string sFile = sName.StartsWith("packages/") ? Path.Combine(UpdateFolder, sName.Substring(9).Replace('/', Path.DirectorySeparatorChar)) : "";
            if (sFile.EndsWith(".zip") && File.Exists(sFile))
            {
                Reply(context, 200, "application/zip", File.ReadAllBytes(sFile));
                return;
            }
            Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }

        #endregion

        #region album API

        private User CheckToken(NameValueCollection form)
        {
            KeyValuePair<string, DateTime> entry;
            string sToken = form["token"] ?? "";
            if (sToken.StartsWith("token=\""))
            {
                sToken = sToken.Substring(7).TrimEnd('"');
            }
            if (!m_tokens.TryGetValue(sToken, out entry) || entry.Value < DateTime.UtcNow)
            {
                return null;
            }
            string sUser = form["user"];
            if (!string.IsNullOrEmpty(sUser) && sUser != entry.Key)
            {
                return null;
            }
            return m_users[entry.Key];
        }

        private Album OwnAlbum(User user, string sId)
        {
            Album album;
            long nId;
            if (long.TryParse(sId, out nId) && m_albums.TryGetValue(nId, out album) && album.Owner == user.Name)
            {
                return album;
            }
            return null;
        }

        private int Api(string sAction, NameValueCollection form, Dictionary<string, object> reply)
        {
            if (sAction == "login")
            {
                User loginUser;
                if (!m_users.TryGetValue(form["user"] ?? "", out loginUser))
                {
                    return 420;
                }
                string sPassword = form["password"] ?? "";
                // The client sends the MD5 hex; some mail accounts send the password itself.
                if (sPassword.ToLowerInvariant() != loginUser.PasswordMd5 && Md5Hex(Encoding.UTF8.GetBytes(sPassword)) != loginUser.PasswordMd5)
                {
                    return 460;
                }
                string sToken = Guid.NewGuid().ToString("N");
                m_tokens[sToken] = new KeyValuePair<string, DateTime>(loginUser.Name, DateTime.UtcNow + s_tokenLife);
                reply["token"] = sToken;
                return Success;
            }
            if (sAction == "otherindex")
            {
                User friend;
                if (!m_users.TryGetValue(form["friend"] ?? "", out friend))
                {
                    return 903;
                }
                reply["url"] = "photo.example/js/albums/" + friend.Name + ".js?k=public";
                reply["seq"] = 100;
                return Success;
            }
            if (sAction == "pp/groupindex" || sAction == "pp/picindex")
            {
                return PaiPai(sAction, form, reply);
            }
            User user = CheckToken(form);
            if (sAction == "logout")
            {
                m_tokens.Remove(form["token"] ?? "");
                return Success;
            }
            if (user == null)
            {
                return 506;
            }
            Album album;
            switch (sAction)
            {
                case "space":
                    long nUsed = 0;
                    foreach (Photo photo in m_photos.Values)
                    {
                        if (m_albums[photo.Album].Owner == user.Name)
                        {
                            nUsed += m_blobs[photo.Md5];
                        }
                    }
                    reply["total"] = s_nTotalSpace;
                    reply["used"] = nUsed;
                    reply["remaining"] = s_nTotalSpace - nUsed;
                    reply["newuser"] = 0;
                    reply["exceeduser"] = 0;
                    return Success;
                case "albumindex":
                    reply["url"] = "photo.example/js/albums/" + user.Name + ".js?k=" + user.IndexKey;
                    reply["seq"] = user.SeqType;
                    return Success;
                case "photoindex":
                    if (OwnAlbum(user, form["aid"]) == null)
                    {
                        return 953;
                    }
                    reply["url"] = "photo.example/js/photos/" + form["aid"] + ".js?k=" + user.IndexKey;
                    return Success;
                case "album/add":
                    if (string.IsNullOrEmpty(form["name"]))
                    {
                        return 510;
                    }
                    album = new Album();
                    album.Id = m_nNextId++;
                    album.Owner = user.Name;
                    album.Name = form["name"];
                    album.Desc = form["desc"] ?? "";
                    album.Au = ParseInt(form["au"]);
                    album.Password = form["password"] ?? "";
                    album.T = Now();
                    album.Ut = album.T;
                    m_albums[album.Id] = album;
                    user.Sort += album.Id + ";";
                    reply["id"] = album.Id;
                    return Success;
                case "album/delete":
                    album = OwnAlbum(user, form["aid"]);
                    if (album == null)
                    {
                        return 953;
                    }
                    foreach (Photo photo in new List<Photo>(m_photos.Values))
                    {
                        if (photo.Album == album.Id)
                        {
                            m_photos.Remove(photo.Id);
                        }
                    }
                    m_albums.Remove(album.Id);
                    user.Sort = RemoveIds(user.Sort, album.Id.ToString());
                    return Success;
                case "album/modify":
                    album = OwnAlbum(user, form["aid"]);
                    if (album == null)
                    {
                        return 953;
                    }
                    int nEdit = ParseInt(form["edit"]);
                    if (nEdit == 0 || nEdit == 3)
                    {
                        if (string.IsNullOrEmpty(form["name"]))
                        {
                            return 510;
                        }
                        album.Name = form["name"];
                    }
                    if (nEdit == 1 || nEdit == 3)
                    {
                        album.Desc = form["desc"] ?? "";
                    }
                    if ((nEdit == 2 || nEdit == 3) && ParseInt(form["au"]) >= 0)
                    {
                        album.Au = ParseInt(form["au"]);
                        album.Password = form["password"] ?? "";
                    }
                    if (ParseLong(form["cover"]) > 0)
                    {
                        album.Cover = ParseLong(form["cover"]);
                    }
                    return Success;
                case "album/cover":
                    album = OwnAlbum(user, form["aid"]);
                    Photo cover;
                    if (album == null || !m_photos.TryGetValue(ParseLong(form["pid"]), out cover) || cover.Album != album.Id)
                    {
                        return 953;
                    }
                    album.Cover = cover.Id;
                    return Success;
                case "album/photoseq":
                    album = OwnAlbum(user, form["aid"]);
                    if (album == null)
                    {
                        return 953;
                    }
                    album.St = ParseInt(form["st"]);
                    album.Sort = form["ids"] ?? "";
                    return Success;
                case "photo/move":
                case "photo/copy":
                case "photo/delete":
                    return PhotoOperation(user, sAction, form, reply);
                case "blog/footprint":
                    m_events.Add("/papi/blog/footprint");
                    return Success;
            }
            return 404;
        }

        private int PhotoOperation(User user, string sAction, NameValueCollection form, Dictionary<string, object> reply)
        {
            Album src = OwnAlbum(user, sAction == "photo/delete" ? form["aid"] : form["src"]);
            Album dst = sAction == "photo/delete" ? src : OwnAlbum(user, form["dst"]);
            if (src == null || dst == null)
            {
                return 953;
            }
            foreach (string sId in (form["ids"] ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Photo photo;
                if (!m_photos.TryGetValue(ParseLong(sId), out photo) || photo.Album != src.Id)
                {
                    return 903;
                }
                if (sAction == "photo/delete")
                {
                    m_photos.Remove(photo.Id);
                    src.Sort = RemoveIds(src.Sort, sId);
                }
                else if (sAction == "photo/move")
                {
                    photo.Album = dst.Id;
                    src.Sort = RemoveIds(src.Sort, sId);
                    dst.Sort += sId + ";";
                }
                else
                {
                    Photo copy = new Photo();
                    copy.Id = m_nNextId++;
                    copy.Album = dst.Id;
                    copy.Desc = photo.Desc;
                    copy.Md5 = photo.Md5;
                    copy.W = photo.W;
                    copy.H = photo.H;
                    copy.T = Now();
                    m_photos[copy.Id] = copy;
                    dst.Sort += copy.Id + ";";
                }
            }
            reply["src"] = src.Id.ToString();
            reply["dst"] = dst.Id.ToString();
            reply["url"] = "photo.example/js/photos/" + dst.Id + ".js?k=" + user.IndexKey;
            return Success;
        }

        #endregion

        #region PaiPai

        /// <summary>
        /// The photo community: its picture groups are the public albums (access 0) of all users,
        /// newest first, its pictures their photos. No account needed.
        /// </summary>
        private int PaiPai(string sAction, NameValueCollection form, Dictionary<string, object> reply)
        {
            if (sAction == "pp/picindex")
            {
                Album group;
                if (!m_albums.TryGetValue(ParseLong(form["gid"]), out group) || group.Au != 0)
                {
                    return 953;
                }
                List<object> pics = new List<object>();
                foreach (Photo photo in AlbumPhotos(group))
                {
                    Dictionary<string, object> pic = new Dictionary<string, object>();
                    pic["id"] = photo.Id;
                    pic["gid"] = group.Id;
                    pic["pic75"] = FileUrl(photo.Md5, "t");
                    pic["pic240"] = FileUrl(photo.Md5, "s");
                    pic["pic480"] = FileUrl(photo.Md5, "m");
                    pics.Add(pic);
                }
                reply["pics"] = pics;
                return Success;
            }
            int nPage = ParseInt(form["page"]);
            int nPerPage = ParseInt(form["per"]);
            if (nPage < 1 || nPerPage < 1)
            {
                return 404;
            }
            // Nothing sets an album's subject (album/add carries none), so a public album belongs
            // to every requested type and "types" narrows nothing here.
            List<Album> publicAlbums = new List<Album>();
            foreach (Album album in m_albums.Values)
            {
                if (album.Au == 0)
                {
                    publicAlbums.Add(album);
                }
            }
            publicAlbums.Sort(delegate (Album a, Album b) { return b.Id.CompareTo(a.Id); });
            List<object> groups = new List<object>();
            for (int i = (nPage - 1) * nPerPage; i < publicAlbums.Count && i < nPage * nPerPage; i++)
            {
                Album album = publicAlbums[i];
                List<Photo> photos = AlbumPhotos(album);
                Photo cover;
                if (!m_photos.TryGetValue(album.Cover, out cover) || cover.Album != album.Id)
                {
                    cover = photos.Count > 0 ? photos[0] : null;
                }
                User owner = m_users[album.Owner];
                Dictionary<string, object> json = new Dictionary<string, object>();
                json["id"] = album.Id;
                json["title"] = album.Name;
                json["t"] = album.T;
                json["size"] = photos.Count;
                json["pic75"] = cover == null ? "" : FileUrl(cover.Md5, "t");
                json["pic240"] = cover == null ? "" : FileUrl(cover.Md5, "s");
                json["pic480"] = cover == null ? "" : FileUrl(cover.Md5, "m");
                // No nick names are kept; the account name stands for it.
                json["nick"] = owner.Name;
                json["user"] = owner.Name;
                json["uid"] = owner.Id;
                groups.Add(json);
            }
            reply["groups"] = groups;
            return Success;
        }

        /// <summary>
        /// An album's photos in its own order.
        /// </summary>
        private List<Photo> AlbumPhotos(Album album)
        {
            List<Photo> photos = new List<Photo>();
            foreach (string sId in album.Sort.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Photo photo;
                if (m_photos.TryGetValue(ParseLong(sId), out photo) && photo.Album == album.Id)
                {
                    photos.Add(photo);
                }
            }
            return photos;
        }

        #endregion

        #region index files

        private void IndexFile(HttpListenerContext context, string sPath, NameValueCollection query)
        {
            string sKey = query["k"] ?? "";
            Dictionary<string, object> index = new Dictionary<string, object>();
            int nStatus = 200;
            lock (m_lock)
            {
                string sName = Path.GetFileNameWithoutExtension(sPath);
                User user;
                Album album;
                if (sPath.StartsWith("/js/albums/") && m_users.TryGetValue(sName, out user) && (sKey == user.IndexKey || sKey == "public"))
                {
                    List<object> albums = new List<object>();
                    foreach (Album a in m_albums.Values)
                    {
                        if (a.Owner == user.Name && (sKey != "public" || a.Au == 0))
                        {
                            albums.Add(AlbumJson(a));
                        }
                    }
                    index["sort"] = user.Sort;
                    index["albums"] = albums;
                }
                else if (sPath.StartsWith("/js/photos/") && m_albums.TryGetValue(ParseLong(sName), out album)
                    && (sKey == m_users[album.Owner].IndexKey || (sKey == "public" && album.Au == 0)))
                {
                    List<object> photos = new List<object>();
                    foreach (Photo p in m_photos.Values)
                    {
                        if (p.Album == album.Id)
                        {
                            photos.Add(PhotoJson(p));
                        }
                    }
                    index["sort"] = album.Sort;
                    index["photos"] = photos;
                }
                else
                {
                    // An index URL whose key no longer holds.
                    nStatus = 410;
                }
            }
            Reply(context, nStatus, "application/json", Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(index)));
        }

        private Dictionary<string, object> AlbumJson(Album album)
        {
            int nCount = 0;
            foreach (Photo p in m_photos.Values)
            {
                if (p.Album == album.Id)
                {
                    nCount++;
                }
            }
            Photo cover;
            Dictionary<string, object> json = new Dictionary<string, object>();
            json["id"] = album.Id;
            json["name"] = album.Name;
            json["desc"] = album.Desc;
            json["au"] = album.Au;
            json["count"] = nCount;
            json["curl"] = m_photos.TryGetValue(album.Cover, out cover) ? FileUrl(cover.Md5, "s") : "";
            json["purl"] = album.Au == 0 ? "photo.example/js/photos/" + album.Id + ".js?k=public" : "";
            json["t"] = album.T;
            json["ut"] = album.Ut;
            json["st"] = album.St;
            return json;
        }

        private static Dictionary<string, object> PhotoJson(Photo photo)
        {
            Dictionary<string, object> json = new Dictionary<string, object>();
            json["id"] = photo.Id;
            json["desc"] = photo.Desc;
            json["ourl"] = FileUrl(photo.Md5, "o");
            json["murl"] = FileUrl(photo.Md5, "m");
            json["surl"] = FileUrl(photo.Md5, "s");
            json["turl"] = FileUrl(photo.Md5, "t");
            json["qurl"] = FileUrl(photo.Md5, "q");
            json["ow"] = photo.W;
            json["oh"] = photo.H;
            json["t"] = photo.T;
            json["exif"] = "";
            return json;
        }

        private static string FileUrl(string sMd5, string sSize)
        {
            return "photo.example/files/" + sMd5 + "_" + sSize + ".jpg";
        }

        #endregion

        #region upload

        private string StoreBlob(byte[] data)
        {
            string sMd5 = Md5Hex(data);
            if (!m_blobs.ContainsKey(sMd5))
            {
                File.WriteAllBytes(Path.Combine(m_sDataDir, sMd5 + ".jpg"), data);
                m_blobs[sMd5] = data.Length;
            }
            return sMd5;
        }

        private int Upload(string sAction, NameValueCollection form, Dictionary<string, byte[]> files, Dictionary<string, object> reply)
        {
            if (sAction == "md5check")
            {
                List<string> known = new List<string>();
                foreach (string sMd5 in (form["md5s"] ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (m_blobs.ContainsKey(sMd5.ToLowerInvariant()))
                    {
                        known.Add(sMd5);
                    }
                }
                reply["md5s"] = string.Join(";", known.ToArray());
                return Success;
            }
            byte[] data;
            files.TryGetValue("of", out data);
            if (sAction == "anonymous")
            {
                if (data == null || data.Length == 0)
                {
                    return 802;
                }
                string sAnonMd5 = StoreBlob(data);
                reply["ourl"] = FileUrl(sAnonMd5, "o");
                reply["murl"] = FileUrl(sAnonMd5, "m");
                reply["turl"] = FileUrl(sAnonMd5, "t");
                return Success;
            }
            if (sAction != "photo")
            {
                return 404;
            }
            User user = CheckToken(form);
            if (user == null)
            {
                return 506;
            }
            Album album = OwnAlbum(user, form["aid"]);
            if (album == null)
            {
                return 953;
            }
            string sFileMd5;
            if (data != null)
            {
                sFileMd5 = StoreBlob(data);
            }
            else
            {
                // A quick upload: only the MD5 of a file the server already has.
                sFileMd5 = (form["md5"] ?? "").ToLowerInvariant();
                if (!m_blobs.ContainsKey(sFileMd5))
                {
                    return 803;
                }
            }
            Photo photo = null;
            if (form["sync"] == "1")
            {
                m_photos.TryGetValue(ParseLong(form["pid"]), out photo);
            }
            if (photo == null)
            {
                photo = new Photo();
                photo.Id = m_nNextId++;
                photo.Album = album.Id;
                photo.T = Now();
                m_photos[photo.Id] = photo;
                album.Sort += photo.Id + ";";
            }
            photo.Md5 = sFileMd5;
            photo.W = ParseInt(form["w"]);
            photo.H = ParseInt(form["h"]);
            if (photo.W <= 0 || photo.H <= 0)
            {
                ReadImageSize(sFileMd5, photo);
            }
            album.Ut = Now();
            Dictionary<string, object> json = PhotoJson(photo);
            foreach (KeyValuePair<string, object> item in json)
            {
                reply[item.Key] = item.Value;
            }
            return Success;
        }

        private void ReadImageSize(string sMd5, Photo photo)
        {
            try
            {
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(Path.Combine(m_sDataDir, sMd5 + ".jpg")))
                {
                    photo.W = image.Width;
                    photo.H = image.Height;
                }
            }
            catch (Exception)
            {
                photo.W = 0;
                photo.H = 0;
            }
        }

        #endregion

        #region print service

        private const string s_sPriceTable = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<list>\r\n"
            + "<product type=\"0\" dpi=\"150\" priceFuji=\"0.60\" priceKodak=\"0.70\" width=\"1800\" height=\"1200\" sizePercent=\"90\" cropPercent=\"70\" cmWidth=\"15.2\" cmHeight=\"10.2\" desc=\"6\" />\r\n"
            + "<product type=\"1\" dpi=\"150\" priceFuji=\"0.80\" priceKodak=\"0.90\" width=\"1800\" height=\"1350\" sizePercent=\"90\" cropPercent=\"70\" cmWidth=\"15.2\" cmHeight=\"11.4\" desc=\"6F\" />\r\n"
            + "<product type=\"2\" dpi=\"150\" priceFuji=\"1.20\" priceKodak=\"1.30\" width=\"2100\" height=\"1500\" sizePercent=\"90\" cropPercent=\"70\" cmWidth=\"17.8\" cmHeight=\"12.7\" desc=\"7\" />\r\n"
            + "<product type=\"3\" dpi=\"150\" priceFuji=\"2.00\" priceKodak=\"2.20\" width=\"2400\" height=\"1800\" sizePercent=\"90\" cropPercent=\"70\" cmWidth=\"20.3\" cmHeight=\"15.2\" desc=\"8\" />\r\n"
            + "<product type=\"4\" dpi=\"150\" priceFuji=\"5.00\" priceKodak=\"5.50\" width=\"3000\" height=\"2400\" sizePercent=\"90\" cropPercent=\"70\" cmWidth=\"25.4\" cmHeight=\"20.3\" desc=\"10\" />\r\n"
            + "</list>\r\n";

        /// <summary>
        /// The caller's identity: an anonymous cookie, or a user with 'token="..."'; null when neither holds.
        /// </summary>
        private string PrintOwner(NameValueCollection query)
        {
            string sCookie = query["cookie"] ?? "";
            if (m_anonymous.Contains(sCookie))
            {
                return "anonymous:" + sCookie;
            }
            NameValueCollection form = new NameValueCollection();
            form["user"] = query["user"];
            form["token"] = sCookie;
            User user = CheckToken(form);
            return user == null ? null : user.Name;
        }

        private string Print(string sPath, NameValueCollection query, byte[] body, Dictionary<string, byte[]> files)
        {
            if (sPath == "/print/anonuser")
            {
                string sCookie = Guid.NewGuid().ToString("N");
                m_anonymous.Add(sCookie);
                return sCookie;
            }
            PrintProject project;
            if (sPath == "/csmypurchase.do")
            {
                // The purchase page: opening it pays the project.
                if (m_projects.TryGetValue(query["pphoto"] ?? "", out project) && project.State == -1)
                {
                    project.State = 0;
                    project.OrderId = "O" + (m_nNextId++);
                }
                return project == null ? "no such project" : "paid";
            }
            string sOwner = PrintOwner(query);
            if (sOwner == null)
            {
                return "0";
            }
            switch (sPath)
            {
                case "/print/preview":
                    byte[] data;
                    if (!files.TryGetValue("file", out data))
                    {
                        return "";
                    }
                    return "photoprint.example/files/" + StoreBlob(data) + "_p.jpg";
                case "/print/project":
                    string sXml = Encoding.UTF8.GetString(body);
                    if (sXml.Trim().Length == 0)
                    {
                        return "0";
                    }
                    project = new PrintProject();
                    project.Owner = sOwner;
                    project.Xml = sXml;
                    string sId = "P" + (m_nNextId++);
                    m_projects[sId] = project;
                    return "pphoto=" + sId;
                case "/print/orderstatus":
                    if (!m_projects.TryGetValue(query["pphoto"] ?? "", out project) || project.Owner != sOwner)
                    {
                        return "17###0";
                    }
                    return project.State + "###" + project.OrderId;
                case "/print/checkproducts":
                    return m_projects.TryGetValue(query["pphoto"] ?? "", out project) && project.Owner == sOwner ? "1" : "0";
            }
            return "0";
        }

        #endregion

        #region helpers

        private static long Now()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        private static int ParseInt(string s)
        {
            int n;
            return int.TryParse(s, out n) ? n : 0;
        }

        private static long ParseLong(string s)
        {
            long n;
            return long.TryParse(s, out n) ? n : 0;
        }

        private static string RemoveIds(string sSort, string sId)
        {
            return (";" + sSort).Replace(";" + sId + ";", ";").TrimStart(';');
        }

        private static string Md5Hex(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
            }
        }

        private static byte[] ReadAll(Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            return ms.ToArray();
        }

        private static void ReplyJson(HttpListenerContext context, Dictionary<string, object> reply)
        {
            Reply(context, 200, "application/json", Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(reply)));
        }

        private static void Reply(HttpListenerContext context, int nStatus, string sContentType, byte[] data)
        {
            HttpListenerResponse response = context.Response;
            response.StatusCode = nStatus;
            response.ContentType = sContentType;
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.OutputStream.Close();
        }

        private static int IndexOf(byte[] data, byte[] pattern, int nStart)
        {
            for (int i = nStart; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        private static void ParseMultipart(byte[] body, string sContentType, NameValueCollection form, Dictionary<string, byte[]> files)
        {
            int nAt = sContentType.IndexOf("boundary=");
            if (nAt < 0)
            {
                return;
            }
            byte[] boundary = Encoding.ASCII.GetBytes("--" + sContentType.Substring(nAt + 9).Trim('"'));
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int nPos = IndexOf(body, boundary, 0);
            while (nPos >= 0)
            {
                int nHeaderStart = nPos + boundary.Length + 2;
                int nHeaderEnd = IndexOf(body, headerEnd, nHeaderStart);
                if (nHeaderEnd < 0)
                {
                    return;
                }
                int nNext = IndexOf(body, boundary, nHeaderEnd);
                if (nNext < 0)
                {
                    return;
                }
                string sHeaders = Encoding.UTF8.GetString(body, nHeaderStart, nHeaderEnd - nHeaderStart);
                int nDataStart = nHeaderEnd + 4;
                byte[] data = new byte[Math.Max(0, nNext - 2 - nDataStart)];
                Array.Copy(body, nDataStart, data, 0, data.Length);
                string sName = HeaderParam(sHeaders, "name");
                if (HeaderParam(sHeaders, "filename") != null)
                {
                    files[sName] = data;
                }
                else if (sName != null)
                {
                    form[sName] = Encoding.UTF8.GetString(data);
                }
                nPos = nNext;
            }
        }

        private static string HeaderParam(string sHeaders, string sParam)
        {
            int nAt = sHeaders.IndexOf(" " + sParam + "=\"");
            if (nAt < 0)
            {
                nAt = sHeaders.IndexOf(";" + sParam + "=\"");
            }
            if (nAt < 0)
            {
                return null;
            }
            int nStart = nAt + sParam.Length + 3;
            return sHeaders.Substring(nStart, sHeaders.IndexOf('"', nStart) - nStart);
        }

        #endregion
    }
}
