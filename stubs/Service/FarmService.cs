// Stand-in for the farm service: the REST resources that src/Core/Shared/SAL calls, served on
// 127.0.0.1 with HTTP Basic auth over the data in FarmData (from seed.json).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using NordeRex.Core.Shared.DAL.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;
using Version = NordeRex.Core.Shared.DAL.Model.Version;

namespace NordeRex.Service
{
    public class FarmService : IDisposable
    {
        static readonly Type[] Posted = { typeof(Death), typeof(FarmPreparation), typeof(FarmPreparationWaste), typeof(FarmTask),
            typeof(FodderUsage), typeof(Termination), typeof(Treatment), typeof(TreatmentStep), typeof(Weighing) };

        static readonly JsonSerializerSettings Json = new JsonSerializerSettings
        {
            DateFormatString = "yyyy-MM-ddTHH:mm:ss",
            ContractResolver = new SettableOnly()
        };

        readonly HttpListener _listener = new HttpListener();
        readonly string _seed;

        public FarmData Data { get; private set; }
        public string Url { get; }
        public TextWriter Log { get; set; }

        /// <summary>Serves on the port from seedJson, or from the seed.json built into this assembly.</summary>
        public FarmService(int port, string seedJson = null)
        {
            _seed = seedJson ?? new StreamReader(typeof(FarmService).Assembly.GetManifestResourceStream("seed.json")).ReadToEnd();
            Reset();
            Url = string.Format("http://127.0.0.1:{0}/v2", port);
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Drops every change and starts again from the seed.</summary>
        public void Reset()
        {
            lock (this)
                Data = JsonConvert.DeserializeObject<FarmData>(_seed);
        }

        public void Dispose() => _listener.Close();

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            object result;
            try
            {
                lock (this)
                    result = Route(context.Request);
            }
            catch (Refused refused)
            {
                response.StatusCode = refused.Status;
                if (refused.Status == 401)
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"NordeRex\"");
                result = new byte[0]; // an empty body: DownloadData hands the body on whatever the status
            }
            catch (Exception exception)
            {
                response.StatusCode = 500;
                result = new Dictionary<string, string> { { "Message", exception.Message } };
            }
            Log?.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.PathAndQuery, response.StatusCode);
            var bytes = result as byte[] ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result, Json));
            if (bytes.Length > 0)
                response.ContentType = result is byte[] ? "image/png" : "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        object Route(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
            var parts = (path.StartsWith("v2/") ? path.Substring(3) : path).Split('/');
            var query = request.QueryString;
            int Int(string name) => int.Parse(query[name] ?? throw new Refused(400), CultureInfo.InvariantCulture);

            if (parts[0] == "version")
                return new Dictionary<string, object> { { "Version", CheckVersion(Int("versionId"), Int("major"), Int("minor"), Int("build")) } };

            var user = Authenticate(request) ?? throw new Refused(401);
            Farm FarmOfUser(Func<Farm, bool> match) =>
                Data.Farms.FirstOrDefault(f => !f.Deleted && f.CustomerID == user.CustomerID && match(f)) ?? throw new Refused(404);

            if (request.HttpMethod == "POST")
            {
                var type = Posted.FirstOrDefault(t => t.Name.ToLowerInvariant() == (parts[0] == "task" ? "farmtask" : parts[0])) ?? throw new Refused(404);
                return Data.Upsert(FromForm(type, request));
            }
            switch (string.Join("/", parts.Take(2)))
            {
                case "user":
                    var farm = FarmOfUser(f => f.CHRNumber.ToString(CultureInfo.InvariantCulture) == query["CHRNumber"]);
                    var since = query["ModifiedDate"] == null ? (DateTime?)null : DateTime.Parse(query["ModifiedDate"], CultureInfo.InvariantCulture);
                    return new Dictionary<string, object> { { "LoginWrapper", Wrapper(user, farm, since) } };
                case "treatment/all":
                    var farmId = FarmOfUser(f => f.FarmID.ToString(CultureInfo.InvariantCulture) == parts[2]).FarmID;
                    return WithSteps(Data.Treatments.Where(t => Data.FarmOf(t) == farmId)).ToList();
                case "farmpreparation/all":
                    return Data.FarmPreparations.Where(p => p.FarmID == FarmOfUser(f => f.FarmID.ToString(CultureInfo.InvariantCulture) == parts[2]).FarmID).ToList();
                case "statistics/getstatistics":
                    var statisticsFarm = FarmOfUser(f => f.FarmID == Int("farmID"));
                    return Statistics.Compute(Data, statisticsFarm, DateTime.Parse(query["from"], CultureInfo.InvariantCulture), DateTime.Parse(query["to"], CultureInfo.InvariantCulture));
                case "diagnose/getimage":
                case "animaltype/getimage":
                    var media = Int("norderexMediaId");
                    if (!Data.Diagnoses.Any(d => d.MediaID == media) && !Data.AnimalTypes.Any(a => a.MediaID == media))
                        throw new Refused(404);
                    return Png.Blank(16, 16);
            }
            throw new Refused(404);
        }

        User Authenticate(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic "))
                return null;
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2);
            return pair.Length == 2 && Data.Passwords.TryGetValue(pair[0], out var password) && password == pair[1]
                ? Data.Users.FirstOrDefault(u => u.Username == pair[0] && !u.Deleted)
                : null;
        }

        /// <summary>
        /// Up to date when the version sent is at least the current one of its platform, from the
        /// seed or from NORDEREX_SERVICE_VERSION ("major.minor.build").
        /// </summary>
        Version CheckVersion(int versionId, int major, int minor, int build)
        {
            var current = Data.Versions.FirstOrDefault(v => v.VersionID == versionId) ?? throw new Refused(404);
            var numbers = (Environment.GetEnvironmentVariable("NORDEREX_SERVICE_VERSION") ?? string.Format("{0}.{1}.{2}", current.Major, current.Minor, current.Build))
                .Split('.').Select(int.Parse).ToArray();
            return new Version
            {
                VersionID = current.VersionID, Name = current.Name, ReleaseUrl = current.ReleaseUrl,
                ReleaseNote = current.ReleaseNote, ReleaseDate = current.ReleaseDate,
                Major = numbers[0], Minor = numbers[1], Build = numbers[2],
                IsUpToDate = (major, minor, build).CompareTo((numbers[0], numbers[1], numbers[2])) >= 0
            };
        }

        /// <summary>
        /// The user, the customer's farms and other users, and the farm's data; with a date, only
        /// the rows changed since then (a treatment comes when it or one of its steps changed).
        /// </summary>
        LoginWrapper Wrapper(User user, Farm farm, DateTime? since)
        {
            bool Changed(object row) => since == null || Data.ChangedOn(row) >= since;
            List<T> Rows<T>(List<T> rows, Func<T, bool> keep) => rows.Where(r => keep(r) && Changed(r)).ToList();
            bool Here(object row) => Data.FarmOf(row) == farm.FarmID;
            return new LoginWrapper
            {
                User = user,
                LatestSync = DateTime.Now,
                // The user is stored from User; the client inserts UserList into the same table.
                UserList = Rows(Data.Users, u => u.CustomerID == user.CustomerID && u.UserID != user.UserID),
                FarmList = Rows(Data.Farms, f => f.CustomerID == user.CustomerID),
                AnimalGenderList = Rows(Data.AnimalGenders, _ => true),
                AnimalTypeList = Rows(Data.AnimalTypes, _ => true),
                DiagnoseList = Rows(Data.Diagnoses, _ => true),
                DiagnoseAnimalGenderList = Rows(Data.DiagnoseAnimalGenders, _ => true),
                TreatmentOutcomeList = Rows(Data.TreatmentOutcomes, _ => true),
                DiagnosePreparationList = Rows(Data.DiagnosePreparations, Here),
                FarmPreparationList = Rows(Data.FarmPreparations, Here),
                HallList = Rows(Data.Halls, Here),
                CageRangeList = Rows(Data.CageRanges, Here),
                TaskList = Rows(Data.Tasks, Here),
                DeathList = Rows(Data.Deaths, Here),
                TerminationList = Rows(Data.Terminations, Here),
                TreatmentList = WithSteps(Data.Treatments.Where(Here)).Where(t => Changed(t) || t.TreatmentSteps.Any(Changed)).ToList()
            };
        }

        IEnumerable<Treatment> WithSteps(IEnumerable<Treatment> treatments)
        {
            foreach (var treatment in treatments)
                treatment.TreatmentSteps = Data.TreatmentSteps.Where(s => s.TreatmentGUID == treatment.TreatmentGUID).ToList();
            return treatments;
        }

        /// <summary>A row from the form fields that RestSharp's AddObject sends (invariant culture).</summary>
        static object FromForm(Type type, HttpListenerRequest request)
        {
            var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            var form = body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Unescape(p[0]), p => p.Length > 1 ? Unescape(p[1]) : "");
            var row = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties().Where(p => p.CanWrite && !p.IsDefined(typeof(IgnoreAttribute), true) && form.ContainsKey(p.Name)))
                property.SetValue(row, Convert.ChangeType(form[property.Name], Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType, CultureInfo.InvariantCulture));
            return row;
        }

        static string Unescape(string text) => Uri.UnescapeDataString(text.Replace('+', ' '));

        class Refused : Exception
        {
            public readonly int Status;
            public Refused(int status) { Status = status; }
        }

        /// <summary>Leaves out computed properties such as Treatment.DueOn, which read the app's database.</summary>
        class SettableOnly : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Ignored |= !property.Writable;
                return property;
            }
        }
    }
}
