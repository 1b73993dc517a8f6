// Stand-in for the web API the app talks to, and for the exchange-rate
// table of api.nbp.pl that CurrencyManager reads: an ASP.NET Core server on 127.0.0.1. Point the
// app at it with LANDAVIK_WEBAPI=http://127.0.0.1:<port> (and LANDAVIK_NBPAPI, same value).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.GoogleApi.Places;
using evsaNor.Sync.Types.LANDAVIKDb;
using evsaNor.Sync.Types.UserAccount;
using evsaNor.Sync.Types.UserTable;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebApi
{
    public static class WebApiServer
    {
        /// <summary>
        /// Search radius of api/nearbysearch when the client sends radius=0, as it always does
        /// (GooglePlacesMenager): places within walking distance of where the entry is made.
        /// </summary>
        public const double DefaultRadiusMeters = 1000;

        /// <summary>
        /// Starts a server on 127.0.0.1:port (0 picks a free port; see AddressOf) and returns it
        /// started. dataFile: JSON file the data is loaded from and saved to (null: memory only).
        /// activateAll: accounts are active from registration.
        /// </summary>
        public static WebApplication Start(int port, string dataFile = null, bool activateAll = false)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                ApplicationName = typeof(WebApiServer).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.Logging.ClearProviders();
            builder.WebHost.UseKestrel(o =>
            {
                // Documents travel inside JSON bodies.
                o.Limits.MaxRequestBodySize = null;
                o.Listen(IPAddress.Loopback, port);
            });

            var store = new WebApiStore(dataFile) { ActivateAll = activateAll };
            var jobs = new JobQueue();
            builder.Services.AddSingleton(store);
            builder.Services.AddSingleton(jobs);

            var app = builder.Build();
            MapRoutes(app, store, jobs, LoadResource<List<Place>>("places.json"), LoadResource<JObject>("rates.json"));
            app.StartAsync().GetAwaiter().GetResult();
            store.BaseAddress = AddressOf(app);
            return app;
        }

        public static WebApiStore StoreOf(WebApplication app)
        {
            return app.Services.GetRequiredService<WebApiStore>();
        }

        public static string AddressOf(WebApplication app)
        {
            var addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
            return addresses.Addresses.First().TrimEnd('/');
        }

        private static T LoadResource<T>(string name)
        {
            using (Stream s = typeof(WebApiServer).Assembly.GetManifestResourceStream("WebApi." + name))
            using (var r = new StreamReader(s, Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<T>(r.ReadToEnd());
            }
        }

        #region replies

        private static IResult Json(object o, int status = 200)
        {
            return Results.Content(JsonConvert.SerializeObject(o), "application/json; charset=utf-8", Encoding.UTF8, status);
        }

        private static IResult Error(ApiException e)
        {
            return Results.Content(e.Body(), "application/json; charset=utf-8", Encoding.UTF8, e.StatusCode);
        }

        private static async Task<T> Body<T>(HttpContext ctx)
        {
            string text;
            using (var r = new StreamReader(ctx.Request.Body, Encoding.UTF8))
            {
                text = await r.ReadToEndAsync();
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(text);
            }
            catch (JsonException e)
            {
                throw ApiException.BadRequest("Niepoprawne dane JSON " + e.Message);
            }
        }

        private static Guid RouteGuid(HttpContext ctx, string name)
        {
            if (Guid.TryParse(ctx.Request.RouteValues[name]?.ToString(), out Guid id))
            {
                return id;
            }

            throw ApiException.BadRequest("Niepoprawny identyfikator");
        }

        /// <summary>
        /// Runs a handler; an ApiException becomes the error reply the client parses.
        /// </summary>
        private static RequestDelegate H(Func<HttpContext, Task<IResult>> handler)
        {
            return async ctx =>
            {
                IResult result;
                try
                {
                    result = await handler(ctx);
                }
                catch (ApiException e)
                {
                    result = Error(e);
                }

                await result.ExecuteAsync(ctx);
            };
        }

        /// <summary>
        /// The reply of a call run as a job: 202 with the header JobId (WebApiHttpClient reads it).
        /// </summary>
        private static IResult JobStarted(HttpContext ctx, JobQueue.Job job)
        {
            ctx.Response.Headers["JobId"] = job.Id.ToString();
            return Json(new { JobId = job.Id }, 202);
        }

        #endregion replies

        private static void MapRoutes(WebApplication app, WebApiStore store, JobQueue jobs, List<Place> places, JObject rates)
        {
            UserRecord User(HttpContext ctx) => store.Authenticate(ctx.Request.Headers.Authorization);

            // ---- login (base address, not /api) ----
            app.MapPost("/token", H(async ctx =>
            {
                if (!ctx.Request.HasFormContentType)
                {
                    throw ApiException.BadRequest("Oczekiwano application/x-www-form-urlencoded");
                }

                var form = await ctx.Request.ReadFormAsync();
                string token = store.IssueToken(form["grant_type"], form["username"], form["password"]);
                return Json(new { access_token = token, token_type = "bearer", expires_in = (int)WebApiStore.TokenLifetime.TotalSeconds });
            }));

            // ---- account ----
            app.MapGet("/api/GetUser/{id}", H(ctx =>
            {
                var user = User(ctx);
                Guid id = RouteGuid(ctx, "id");
                if (id != Guid.Empty && id != user.Id)
                {
                    throw new ApiException(404, "unknown_user", "Nieznany użytkownik " + id);
                }

                return Task.FromResult(Json(new B2BGetAccountToUpdate { DeleteRequest = user.DeleteRequest }));
            }));

            app.MapPost("/api/ClientRegister", H(async ctx =>
            {
                var req = await Body<AccountRequest>(ctx) ?? new AccountRequest();
                store.Register(req.login, req.mail, req.pass, req.idApp, req.appServiceType);
                return Json(true);
            }));

            app.MapPost("/api/ResendMailActivity", H(async ctx =>
            {
                var req = await Body<AccountRequest>(ctx) ?? new AccountRequest();
                store.ResendMailActivity(req.login, req.mail);
                return Json(true);
            }));

            app.MapPost("/api/ResetPassword", H(ctx =>
            {
                store.RequestPasswordReset(User(ctx));
                return Task.FromResult(Json(true));
            }));

            // ---- family databases ----
            app.MapGet("/api/GetMyFamilyDbsMobile", H(ctx => Task.FromResult(Json(store.GetFamilyDbs(User(ctx))))));

            app.MapPut("/api/UpdateFamilyDb", H(async ctx =>
            {
                var user = User(ctx);
                store.UpdateFamilyDb(user, await Body<UpdateFamilyDb>(ctx));
                return Json(true);
            }));

            app.MapPost("/api/DeleteFamilyDbsMobile", H(async ctx =>
            {
                var user = User(ctx);
                return Json(store.DeleteFamilyDb(user, await Body<Guid>(ctx)));
            }));

            app.MapPost("/api/RegisterDevice", H(async ctx =>
            {
                // A trial needs no account: no token is asked for. Nothing is kept (no job reads it).
                var dto = await Body<TrialDeviceToRegistry>(ctx);
                if (dto == null || string.IsNullOrWhiteSpace(dto.idDevice))
                {
                    throw ApiException.BadRequest("Brak identyfikatora urządzenia");
                }

                return Json(true);
            }));

            // ---- logs, places ----
            app.MapPost("/api/mobileapplogs", H(async ctx =>
            {
                var user = User(ctx);
                store.AddLogs(user, await Body<AppLogData[]>(ctx));
                return Json(true);
            }));

            app.MapGet("/api/nearbysearch", H(ctx =>
            {
                User(ctx);
                var q = ctx.Request.Query;
                if (!double.TryParse(q["latitude"], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                    || !double.TryParse(q["longitude"], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
                {
                    throw ApiException.BadRequest("Brak lub niepoprawne latitude/longitude");
                }

                double.TryParse(q["radius"], NumberStyles.Float, CultureInfo.InvariantCulture, out double radius);
                if (radius <= 0)
                {
                    radius = DefaultRadiusMeters;
                }

                // lang is ignored: the data file has one name per place.
                var found = places
                    .Select(p => new { Place = p, Distance = Haversine(lat, lon, p.Geo.Location.Latitude, p.Geo.Location.Longitude) })
                    .Where(x => x.Distance <= radius)
                    .OrderBy(x => x.Distance)
                    .Select(x => x.Place)
                    .ToList();
                return Task.FromResult(Json(found));
            }));

            // ---- cloud synchronization ----
            app.MapPost("/api/SyncStart", H(async ctx =>
            {
                var user = User(ctx);
                store.StartSync(user, await Body<SyncInitData>(ctx));
                return Json(true);
            }));

            app.MapPost("/api/SyncPushData", H(async ctx =>
            {
                var user = store.Authenticate(ctx.Request.Headers.Authorization, out string session);
                var container = await Body<SyncObjectContainer>(ctx) ?? throw ApiException.BadRequest("Brak danych synchronizacji");
                store.CheckFamilyDb(user, container.FAMILY_DB, container.FamilyDbName ?? string.Empty);
                return JobStarted(ctx, jobs.Start(user.Id, "SyncPushData", (job, ct) => store.PushSyncData(user, session, container, job)));
            }));

            app.MapPost("/api/SyncGetData", H(async ctx =>
            {
                var user = store.Authenticate(ctx.Request.Headers.Authorization, out string session);
                var req = await Body<SyncGetData>(ctx) ?? throw ApiException.BadRequest("Brak danych synchronizacji");
                store.CheckFamilyDb(user, req.FamilyDb);
                return JobStarted(ctx, jobs.Start(user.Id, "SyncGetData", (job, ct) => store.GetSyncData(user, session, req, job)));
            }));

            app.MapPost("/api/CheckDocumentsToCopy", H(async ctx =>
            {
                var user = User(ctx);
                return Json(store.CheckDocumentsToCopy(user, await Body<DocumentContentList>(ctx)));
            }));

            app.MapPost("/api/UpdateDocContent", H(async ctx =>
            {
                var user = store.Authenticate(ctx.Request.Headers.Authorization, out string session);
                var doc = await Body<DocumentContent>(ctx);
                store.CheckDocument(user, doc);
                return JobStarted(ctx, jobs.Start(user.Id, "UpdateDocContent", (job, ct) => store.UpdateDocContent(user, session, doc)));
            }));

            app.MapPost("/api/GetDocContent", H(async ctx =>
            {
                var user = User(ctx);
                var doc = await Body<DocumentContent>(ctx);
                store.CheckDocument(user, doc);
                return JobStarted(ctx, jobs.Start(user.Id, "GetDocContent", (job, ct) => store.GetDocContent(user, doc)));
            }));

            // ---- jobs ----
            app.MapPost("/api/jobs/{id}", H(ctx => Task.FromResult(Json(jobs.Get(User(ctx).Id, RouteGuid(ctx, "id")).Context()))));

            app.MapGet("/api/jobresult/{id}", H(ctx => Task.FromResult(Json(jobs.TakeResult(User(ctx).Id, RouteGuid(ctx, "id"))))));

            app.MapPut("/api/KillJob/{id}", H(ctx =>
            {
                jobs.Kill(User(ctx).Id, RouteGuid(ctx, "id"));
                return Task.FromResult(Json(true));
            }));

            // ---- exchange rates, in the form of api.nbp.pl (CurrencyManager.UpdateDbExchangeRate) ----
            app.MapGet("/api/exchangerates/tables/{table}", H(ctx =>
            {
                if (!string.Equals(ctx.Request.RouteValues["table"]?.ToString(), rates.Value<string>("table"), StringComparison.OrdinalIgnoreCase))
                {
                    return Task.FromResult(Results.Text("404 NotFound - Not Found - Brak danych", "text/plain", Encoding.UTF8, 404));
                }

                return Task.FromResult(Json(new JArray(rates)));
            }));

            // ---- links of the mails the real service sends ----
            app.MapGet("/activate", H(ctx =>
            {
                string email = ctx.Request.Query["email"];
                return Task.FromResult(store.Activate(email)
                    ? Results.Text("Konto " + WebApiStore.NormalizeEmail(email) + " zostało aktywowane.", "text/plain", Encoding.UTF8)
                    : Results.Text("Nieznany adres " + email, "text/plain", Encoding.UTF8, 404));
            }));

            app.MapGet("/resetpassword", H(ctx =>
            {
                store.ResetPassword(ctx.Request.Query["code"], ctx.Request.Query["password"]);
                return Task.FromResult(Results.Text("Hasło zostało zmienione.", "text/plain", Encoding.UTF8));
            }));

            // ---- test routes: what the server was sent ----
            app.MapGet("/test/users", H(ctx => Task.FromResult(Json(store.Users().Select(u => new { u.Id, u.Email, u.Activated, u.DeleteRequest, u.Registered })))));
            app.MapGet("/test/mails", H(ctx => Task.FromResult(Json(store.Mails(ctx.Request.Query["email"])))));
            app.MapGet("/test/passwordresets", H(ctx => Task.FromResult(Json(store.PasswordResets(ctx.Request.Query["email"])))));
            app.MapGet("/test/logs", H(ctx => Task.FromResult(Json(store.Logs(ctx.Request.Query["email"])))));
            app.MapGet("/test/familydbs", H(ctx => Task.FromResult(Json(store.FamilyDbs(ctx.Request.Query["email"])))));
            app.MapGet("/test/syncruns", H(ctx => Task.FromResult(Json(store.SyncRuns(Guid.TryParse(ctx.Request.Query["db"], out Guid db) ? db : (Guid?)null)))));
        }

        /// <summary>
        /// Great-circle distance in meters.
        /// </summary>
        public static double Haversine(double lat1, double lon1, double lat2, double lon2)
        {
            const double R = 6371000;
            double dLat = (lat2 - lat1) * Math.PI / 180;
            double dLon = (lon2 - lon1) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * R * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        /// <summary>
        /// Body of api/ClientRegister and api/ResendMailActivity (anonymous objects in
        /// UsersApiManager).
        /// </summary>
        private class AccountRequest
        {
            public string login { get; set; }
            public string mail { get; set; }
            public string pass { get; set; }
            public Guid idApp { get; set; }
            public int appServiceType { get; set; }
        }
    }
}
