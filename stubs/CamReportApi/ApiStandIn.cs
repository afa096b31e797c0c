// Stand-in for CamReport's web API (cards, e-mail codes, AI analyses, feedback, history, images), which cannot be
// reached here. It listens on http://127.0.0.1:<port>/ only and answers from its own in-memory state, computed from
// what it receives. No route or option creates a card: a card or a free-trial offer exists only when a test's own
// C# call registers it, so a program run against it finds no card and gets every free-trial claim refused.
// Refusals are 4xx with a JSON body whose "title" is the code the client maps to a message.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CamReportApi
{
    public sealed class ApiStandIn : IDisposable
    {
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static readonly Regex CameraPattern = new Regex(@"^\d{6}[A-Z]{2}H$");
        private static readonly string[] ImageTypes = { "image/png", "image/jpeg", "image/gif", "image/webp", "image/bmp" };
        private static readonly string[] CustomerFields =
            { "firstName", "lastName", "company", "activity", "email", "phone", "address", "consents" };
        private static readonly Dictionary<string, string> Recommendations = new Dictionary<string, string>
        {
            ["Minor"] = "No action needed; keep the usual inspection schedule.",
            ["Low"] = "Check this point again at the next planned inspection.",
            ["Medium"] = "Plan a repair and inspect this point again soon.",
            ["High"] = "Repair quickly and reduce the load until then.",
            ["Critical"] = "Stop and make safe now, then repair before any further use.",
        };
        private static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(10);
        private const int MaxSendsPerLifetime = 5;
        private const int MaxWrongCodes = 5;
        private const int MaxReasonLength = 1000;
        private const int PageSize = 10;

        private readonly object gate = new object();
        private readonly HttpListener listener = new HttpListener();
        private readonly Random random = new Random();
        private readonly Dictionary<Guid, Card> cards = new Dictionary<Guid, Card>();
        private readonly Dictionary<string, Freemium> freemiums = new Dictionary<string, Freemium>();
        private readonly Dictionary<string, Verification> verifications = new Dictionary<string, Verification>();
        private readonly Dictionary<string, List<DateTime>> sends = new Dictionary<string, List<DateTime>>();
        private readonly Dictionary<string, DateTime> confirmedAddresses = new Dictionary<string, DateTime>();
        private readonly Dictionary<Guid, Analysis> analyses = new Dictionary<Guid, Analysis>();
        private readonly List<RecordedRequest> requests = new List<RecordedRequest>();
        private DateTime lastAnalysisAt;

        public ApiStandIn(int port)
        {
            BaseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseUrl);
        }

        /// <summary>
        /// http://127.0.0.1:port/ : the program's CAMREPORTAI_CENTRAL_API_URL.
        /// </summary>
        public string BaseUrl { get; }

        public void Start()
        {
            listener.Start();
            Task.Run(ListenAsync);
        }

        public void Dispose()
        {
            listener.Close();
        }

        #region Test calls

        /// <summary>
        /// Puts a card in the store. With a customer the card counts as assigned (activated now).
        /// </summary>
        public void RegisterCard(Guid id, string type, int total, int remaining, DateTime? expiresAtUtc, JObject customer = null)
        {
            lock (gate)
            {
                cards[id] = new Card
                {
                    Id = id,
                    Type = type,
                    Total = total,
                    Remaining = remaining,
                    ExpiresAtUtc = ToUtc(expiresAtUtc),
                    Customer = customer,
                    ActivatedAtUtc = customer != null ? DateTime.UtcNow : (DateTime?)null,
                };
            }
        }

        /// <summary>
        /// Offers a free-trial card (type Freemium, no customer) to the camera, to be claimed once.
        /// </summary>
        public void RegisterFreemiumCard(string cameraId, Guid id, int total, DateTime? expiresAtUtc)
        {
            RegisterCard(id, "Freemium", total, total, expiresAtUtc);
            lock (gate)
            {
                freemiums[cameraId] = new Freemium { CameraId = cameraId, CardId = id };
            }
        }

        /// <summary>
        /// "Suspended" or "Revoked" blocks the card; null lifts the block.
        /// </summary>
        public void SetBlocked(Guid id, string block)
        {
            lock (gate)
            {
                cards[id].Block = block;
            }
        }

        public void SetExpiry(Guid id, DateTime? expiresAtUtc)
        {
            lock (gate)
            {
                cards[id].ExpiresAtUtc = ToUtc(expiresAtUtc);
            }
        }

        /// <summary>
        /// The code of the last send to the recipient, or null.
        /// </summary>
        public string LatestCode(string recipient)
        {
            lock (gate)
            {
                string key = recipient.ToLowerInvariant();
                return verifications.Values.Where(v => v.Recipient == key).OrderBy(v => v.SentAt).LastOrDefault()?.Code;
            }
        }

        /// <summary>
        /// Every request received, in order.
        /// </summary>
        public IReadOnlyList<RecordedRequest> Requests
        {
            get
            {
                lock (gate)
                {
                    return requests.ToList();
                }
            }
        }

        #endregion

        private async Task ListenAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // closed
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            Reply reply;
            lock (gate)
            {
                requests.Add(new RecordedRequest(request.HttpMethod, request.RawUrl, body));
                string path = request.RawUrl.Split('?')[0];
                string[] segments = path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                reply = Route(request.HttpMethod, segments, request.QueryString, ParseObject(body), DateTime.UtcNow);
            }

            HttpListenerResponse response = context.Response;
            response.StatusCode = reply.Status;
            if (reply.Body != null)
            {
                response.ContentType = reply.ContentType;
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            }
            response.Close();
        }

        private Reply Route(string method, string[] s, NameValueCollection query, JObject body, DateTime now)
        {
            if (method == "GET" && s.Length == 3 && s[0] == "images")
                return Image(s[1], s[2]);
            if (s.Length < 3 || s[0] != "api" || s[1] != "v1")
                return Refuse(404, "NOT_FOUND", "No such route.");

            switch (s[2])
            {
                case "verifications" when method == "POST" && s.Length == 4 && s[3] == "send":
                    return Send(body, now);
                case "verifications" when method == "POST" && s.Length == 5 && s[4] == "confirm":
                    return Confirm(s[3], body, now);
                case "cards" when method == "GET" && s.Length == 4:
                    return GetCard(s[3], now);
                case "cards" when method == "POST" && s.Length == 4 && s[3].EndsWith(":assign"):
                    return Assign(s[3].Substring(0, s[3].Length - ":assign".Length), body, now);
                case "cards" when method == "GET" && s.Length == 5 && s[4] == "analyses":
                    return History(s[3], query["offset"]);
                case "freemiums" when method == "GET" && s.Length == 4:
                    return GetFreemium(s[3]);
                case "freemiums" when method == "POST" && s.Length == 3:
                    return Claim(body, now);
                case "analyses" when method == "POST" && s.Length == 3:
                    return Analyze(body, now);
                case "analyses" when method == "PUT" && s.Length == 5 && s[4] == "feedback":
                    return SetFeedback(s[3], body);
                case "analyses" when method == "GET" && s.Length == 4:
                    return GetAnalysis(s[3]);
                default:
                    return Refuse(404, "NOT_FOUND", "No such route.");
            }
        }

        #region E-mail codes

        private Reply Send(JObject body, DateTime now)
        {
            string recipient = Text(body?["recipient"]);
            if (recipient == null || !EmailPattern.IsMatch(recipient))
                return Refuse(400, "INVALID_EMAIL", "The recipient is not an e-mail address.");
            if (Text(body["channel"]) != "email")
                return Refuse(400, "BAD_REQUEST", "Only the channel \"email\" is served.");

            string key = recipient.ToLowerInvariant();
            if (!sends.TryGetValue(key, out List<DateTime> times))
                sends[key] = times = new List<DateTime>();
            times.RemoveAll(t => now - t >= CodeLifetime);
            if (times.Count >= MaxSendsPerLifetime)
                return Refuse(429, "RATE_LIMIT", "Too many codes sent to this address.");
            times.Add(now);

            // A pending verification keeps its id; each send gets a new code and voids the older one.
            Verification verification = verifications.Values.FirstOrDefault(v => v.Recipient == key && v.IsPending(now));
            if (verification == null)
            {
                verification = new Verification { Id = Guid.NewGuid().ToString("N"), Recipient = key };
                verifications.Add(verification.Id, verification);
            }
            verification.Code = random.Next(1000000).ToString("D6", CultureInfo.InvariantCulture);
            verification.SentAt = now;
            verification.ExpiresAt = now + CodeLifetime;
            Console.WriteLine($"[otp] to={key} id={verification.Id} code={verification.Code}");

            return Json(200, new JObject { ["id"] = verification.Id });
        }

        private Reply Confirm(string id, JObject body, DateTime now)
        {
            if (!verifications.TryGetValue(id, out Verification verification))
                return Refuse(404, "NOT_FOUND_verification", "Unknown verification.");
            string code = Text(body?["code"]);

            if (verification.ConfirmedAt != null)
                return code == verification.Code ? Json(200, new JObject()) : Refuse(400, "CODE_INVALID", "Wrong code.");
            if (verification.Cancelled)
                return Refuse(400, "CODE_CANCELED", "This verification was cancelled.");
            if (verification.ExpiresAt <= now)
                return Refuse(400, "CODE_EXPIRED", "The code has expired.");
            if (code != verification.Code)
            {
                verification.WrongCodes++;
                if (verification.WrongCodes < MaxWrongCodes)
                    return Refuse(400, "CODE_INVALID", "Wrong code.");
                verification.Cancelled = true;
                return Refuse(400, "TOO_MANY_ATTEMPTS", "Too many wrong codes; the verification is cancelled.");
            }

            verification.ConfirmedAt = now;
            confirmedAddresses[verification.Recipient] = now;
            return Json(200, new JObject());
        }

        #endregion

        #region Cards

        private Reply GetCard(string id, DateTime now)
        {
            Reply refusal = FindCard(id, out Card card);
            return refusal ?? Json(200, CardJson(card, now));
        }

        private Reply Assign(string id, JObject body, DateTime now)
        {
            Reply refusal = FindCard(id, out Card card);
            if (refusal != null)
                return refusal;
            string status = StatusOf(card, now);
            if (status == "Suspended" || status == "Revoked")
                return Refuse(403, "CARD_SUSPENDED", "The card is blocked.");
            if (status == "Expired")
                return Refuse(403, "FORBIDDEN", "The card has expired.");

            JObject user = body?["user"] as JObject;
            string email = Text(user?["email"]);
            if (email == null || !(user["address"] is JObject) || user["consents"]?["privacyPolicy"]?.Type != JTokenType.Boolean
                || !(bool)user["consents"]["privacyPolicy"])
                return Refuse(400, "BAD_REQUEST", "A user with e-mail, address and accepted privacy policy is required.");
            if (!EmailPattern.IsMatch(email))
                return Refuse(400, "INVALID_EMAIL", "The e-mail is not an e-mail address.");

            // Only the card holder's own address, or an address just confirmed by code, may be set.
            bool sameAddress = string.Equals(Text(card.Customer?["email"]), email, StringComparison.OrdinalIgnoreCase);
            bool confirmed = confirmedAddresses.TryGetValue(email.ToLowerInvariant(), out DateTime confirmedAt)
                && now - confirmedAt < CodeLifetime;
            if (!sameAddress && !confirmed)
                return Refuse(403, "FORBIDDEN", "This e-mail address is not verified.");

            var customer = new JObject();
            foreach (string field in CustomerFields)
                customer[field] = user[field]?.DeepClone() ?? JValue.CreateNull();
            card.Customer = customer;
            card.ActivatedAtUtc = card.ActivatedAtUtc ?? now;
            foreach (Freemium freemium in freemiums.Values.Where(f => f.CardId == card.Id && f.ClaimedAt != null))
                freemium.ClaimerEmail = freemium.ClaimerEmail ?? email;

            return Json(200, new JObject());
        }

        private Reply GetFreemium(string cameraId)
        {
            if (!freemiums.TryGetValue(cameraId, out Freemium freemium) || freemium.ClaimedAt == null)
                return Refuse(404, "NOT_FOUND", "No claimed free trial for this camera.");

            return Json(200, new JObject
            {
                ["cameraIdentifier"] = freemium.CameraId,
                ["cardId"] = freemium.CardId.ToString("D"),
                ["createdAt"] = freemium.ClaimedAt,
                ["claimer"] = new JObject { ["email"] = Mask(freemium.ClaimerEmail) },
            });
        }

        private Reply Claim(JObject body, DateTime now)
        {
            string cameraId = Text(body?["cameraId"]);
            if (cameraId == null || !CameraPattern.IsMatch(cameraId))
                return Refuse(400, "BAD_REQUEST", "A camera identifier such as 123456ABH is required.");
            if (!freemiums.TryGetValue(cameraId, out Freemium freemium))
                return Refuse(403, "FORBIDDEN", "No free trial is offered to this camera.");
            if (freemium.ClaimedAt != null)
                return Refuse(409, "CARD_ALREADY_ASSIGNED", "The free trial of this camera was already claimed.");

            freemium.ClaimedAt = now;
            return Json(200, CardJson(cards[freemium.CardId], now));
        }

        private Reply FindCard(string id, out Card card)
        {
            card = null;
            if (!Guid.TryParse(id, out Guid cardId))
                return Refuse(400, "BAD_REQUEST", "The card id is not a GUID.");
            if (!cards.TryGetValue(cardId, out card))
                return Refuse(404, "NOT_FOUND", "Unknown card.");
            return null;
        }

        private static string StatusOf(Card card, DateTime now)
        {
            if (card.Block != null)
                return card.Block;
            if (card.ExpiresAtUtc <= now)
                return "Expired";
            if (card.Customer == null)
                return "New";
            return card.Remaining <= 0 ? "Empty" : "Active";
        }

        private static JObject CardJson(Card card, DateTime now)
        {
            string hex = card.Id.ToString("N").ToUpperInvariant();
            return new JObject
            {
                ["id"] = card.Id.ToString("D"),
                ["serialNumber"] = string.Join("-", Enumerable.Range(0, 8).Select(i => hex.Substring(i * 4, 4))),
                ["type"] = card.Type,
                ["credit"] = new JObject { ["remaining"] = card.Remaining, ["total"] = card.Total },
                ["status"] = StatusOf(card, now),
                ["activatedAtUTC"] = card.ActivatedAtUtc,
                ["expiresAtUTC"] = card.ExpiresAtUtc,
                ["customer"] = card.Customer?.DeepClone() ?? JValue.CreateNull(),
            };
        }

        /// <summary>
        /// john@example.com gives j***@e******.com; empty stays empty.
        /// </summary>
        private static string Mask(string email)
        {
            if (string.IsNullOrEmpty(email))
                return string.Empty;
            string[] parts = email.Split('@');
            string domain = parts[1];
            int dot = domain.LastIndexOf('.');
            string name = dot > 0 ? domain.Substring(0, dot) : domain;
            string extension = dot > 0 ? domain.Substring(dot) : string.Empty;
            return Hide(parts[0]) + "@" + Hide(name) + extension;
        }

        private static string Hide(string text)
        {
            return text.Substring(0, 1) + new string('*', text.Length - 1);
        }

        #endregion

        #region Analyses

        private Reply Analyze(JObject body, DateTime now)
        {
            JArray images = body?["images"] as JArray;
            JObject influences = body?["influences"] as JObject;
            if (!Guid.TryParse(Text(body?["cardId"]), out Guid cardId) || images == null || images.Count < 1 || images.Count > 2
                || influences == null)
                return Refuse(400, "BAD_REQUEST", "cardId, 1 or 2 images and influences are required.");

            var stored = new List<StoredImage>();
            foreach (JObject image in images.OfType<JObject>())
            {
                string contentType = Text(image["contentType"]);
                byte[] bytes = FromBase64(Text(image["contentInBase64"]));
                if (!ImageTypes.Contains(contentType) || bytes == null)
                    return Refuse(400, "BAD_REQUEST", "Each image needs a png, jpeg, gif, webp or bmp type and base64 content.");
                stored.Add(new StoredImage { ContentType = contentType, Bytes = bytes });
            }
            if (stored.Count != images.Count)
                return Refuse(400, "BAD_REQUEST", "Each image must be an object.");

            Reply refusal = FindCard(cardId.ToString(), out Card card);
            if (refusal != null)
                return refusal;
            string status = StatusOf(card, now);
            if (status == "Suspended" || status == "Revoked")
                return Refuse(403, "CARD_SUSPENDED", "The card is blocked.");
            if (status != "Active")
                return Refuse(403, "FORBIDDEN", "The card is not active or has no credit left.");

            var analysis = new Analysis
            {
                Id = Guid.NewGuid(),
                CardId = card.Id,
                AnalyzedAtUtc = now > lastAnalysisAt ? now : lastAnalysisAt.AddTicks(1),
                Label = Text(body["label"]) ?? string.Empty,
                Images = stored,
            };
            lastAnalysisAt = analysis.AnalyzedAtUtc;

            string priority;
            string observations;
            if (IsImage(stored[0].Bytes))
            {
                double max = Number(influences["maxTemperatureInCelsius"]);
                double ambient = Number(influences["ambientTemperatureInCelsius"]);
                double dT = max - ambient;
                priority = dT < 1 ? "Minor" : dT < 10 ? "Low" : dT < 20 ? "Medium" : dT < 40 ? "High" : "Critical";
                observations = string.Format(CultureInfo.InvariantCulture,
                    "Max {0:0.0} °C, min {1:0.0} °C, ambient {2:0.0} °C, ΔT {3:0.0} °C; emissivity {4:0.00}, humidity {5} %, distance {6:0.0} m.",
                    max, Number(influences["minTemperatureInCelsius"]), ambient, dT, Number(influences["emissivity"]),
                    Number(influences["humidityInPercent"]), Number(influences["effectiveDistanceInMeters"]));
                card.Remaining -= 1;
                analysis.LastCharge = 1;
            }
            else
            {
                priority = "Minor";
                observations = "[FILTER_ERROR] unreadable image";
            }
            analysis.Assessment = new JObject
            {
                ["observations"] = observations,
                ["recommendations"] = analysis.LastCharge == 0 ? string.Empty : Recommendations[priority],
                ["repairPriority"] = priority,
                ["culture"] = Text(body["culture"]),
            };
            analysis.Remaining = card.Remaining;
            analysis.Total = card.Total;
            analyses.Add(analysis.Id, analysis);

            JObject result = AnalysisJson(analysis);
            result["feedback"] = analysis.Feedback?.DeepClone() ?? JValue.CreateNull();
            return Json(200, result);
        }

        private Reply SetFeedback(string id, JObject body)
        {
            if (!Guid.TryParse(id, out Guid analysisId) || !analyses.TryGetValue(analysisId, out Analysis analysis))
                return Refuse(404, "NOT_FOUND", "Unknown analysis.");

            string kind = Text(body?["kind"]);
            var feedback = new JObject { ["kind"] = kind };
            if (kind == "Contested")
            {
                string reason = Text(body["reason"]);
                if (string.IsNullOrWhiteSpace(reason) || reason.Length > MaxReasonLength)
                    return Refuse(400, "BAD_REQUEST", "A contested analysis needs a reason of at most 1000 characters.");
                feedback["reason"] = reason;
            }
            else if (kind == "Adjusted")
            {
                JObject assessment = body["assessment"] as JObject;
                if (assessment == null || !Recommendations.ContainsKey(Text(assessment["repairPriority"]) ?? string.Empty))
                    return Refuse(400, "BAD_REQUEST", "An adjusted analysis needs an assessment with a known repair priority.");
                feedback["assessment"] = new JObject
                {
                    ["observations"] = Text(assessment["observations"]) ?? string.Empty,
                    ["recommendations"] = Text(assessment["recommendations"]) ?? string.Empty,
                    ["repairPriority"] = Text(assessment["repairPriority"]),
                };
            }
            else if (kind != "Retained")
            {
                return Refuse(400, "BAD_REQUEST", "kind must be Retained, Adjusted or Contested.");
            }

            analysis.Feedback = feedback;
            return new Reply { Status = 204 };
        }

        private Reply History(string id, string offsetText)
        {
            Reply refusal = FindCard(id, out Card card);
            if (refusal != null)
                return refusal;
            if (!int.TryParse(offsetText, NumberStyles.None, CultureInfo.InvariantCulture, out int offset))
                return Refuse(400, "BAD_REQUEST", "offset must be a whole number, 0 or more.");

            List<Analysis> all = analyses.Values.Where(a => a.CardId == card.Id).OrderByDescending(a => a.AnalyzedAtUtc).ToList();
            List<Analysis> page = all.Skip(offset).Take(PageSize).ToList();
            return Json(200, new JObject
            {
                ["items"] = new JArray(page.Select(HistoryItemJson)),
                ["totalAnalysisCount"] = all.Count,
                ["itemCount"] = page.Count,
            });
        }

        private Reply GetAnalysis(string id)
        {
            if (!Guid.TryParse(id, out Guid analysisId) || !analyses.TryGetValue(analysisId, out Analysis analysis))
                return Refuse(404, "NOT_FOUND", "Unknown analysis.");
            return Json(200, HistoryItemJson(analysis));
        }

        private Reply Image(string id, string number)
        {
            if (!Guid.TryParse(id, out Guid analysisId) || !analyses.TryGetValue(analysisId, out Analysis analysis)
                || !int.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out int n) || n >= analysis.Images.Count)
                return Refuse(404, "NOT_FOUND", "Unknown image.");
            StoredImage image = analysis.Images[n];
            return new Reply { Status = 200, ContentType = image.ContentType, Body = image.Bytes };
        }

        private static JObject AnalysisJson(Analysis analysis)
        {
            return new JObject
            {
                ["id"] = analysis.Id.ToString("D"),
                ["analyzedAtUTC"] = analysis.AnalyzedAtUtc,
                ["label"] = analysis.Label,
                ["assessment"] = analysis.Assessment.DeepClone(),
                ["credit"] = new JObject
                {
                    ["lastCharge"] = analysis.LastCharge,
                    ["remaining"] = analysis.Remaining,
                    ["total"] = analysis.Total,
                },
            };
        }

        private JObject HistoryItemJson(Analysis analysis)
        {
            JObject item = AnalysisJson(analysis);
            item.Remove("analyzedAtUTC");
            item["analyzedAtUtc"] = analysis.AnalyzedAtUtc;
            item["feedback"] = analysis.Feedback?.DeepClone() ?? new JObject { ["kind"] = "Retained" };
            item["images"] = new JArray(analysis.Images.Select((image, n) => new JObject
            {
                ["contentType"] = image.ContentType,
                ["url"] = $"{BaseUrl}images/{analysis.Id:D}/{n}",
            }));
            return item;
        }

        /// <summary>
        /// PNG, JPEG, GIF, BMP or WEBP by the first bytes.
        /// </summary>
        private static bool IsImage(byte[] b)
        {
            bool StartsWith(params byte[] signature) => b.Length >= signature.Length && signature.Select((x, i) => b[i] == x).All(x => x);
            return StartsWith(0x89, 0x50, 0x4E, 0x47) || StartsWith(0xFF, 0xD8, 0xFF) || StartsWith(0x47, 0x49, 0x46, 0x38)
                || StartsWith(0x42, 0x4D)
                || (StartsWith(0x52, 0x49, 0x46, 0x46) && b.Length >= 12 && Encoding.ASCII.GetString(b, 8, 4) == "WEBP");
        }

        #endregion

        #region Replies and reading

        private static Reply Json(int status, JToken json)
        {
            return new Reply
            {
                Status = status,
                ContentType = "application/json; charset=utf-8",
                Body = Encoding.UTF8.GetBytes(json.ToString(Formatting.None)),
            };
        }

        private static Reply Refuse(int status, string code, string detail)
        {
            return Json(status, new JObject { ["title"] = code, ["status"] = status, ["detail"] = detail });
        }

        /// <summary>
        /// Null unless the body is a JSON object.
        /// </summary>
        private static JObject ParseObject(string body)
        {
            try
            {
                var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
                return JsonConvert.DeserializeObject<JToken>(body, settings) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string Text(JToken token)
        {
            return token?.Type == JTokenType.String ? (string)token : null;
        }

        private static double Number(JToken token)
        {
            return token?.Type == JTokenType.Float || token?.Type == JTokenType.Integer ? (double)token : 0;
        }

        private static byte[] FromBase64(string text)
        {
            try
            {
                return text == null ? null : Convert.FromBase64String(text);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static DateTime? ToUtc(DateTime? value)
        {
            if (value == null)
                return null;
            return value.Value.Kind == DateTimeKind.Unspecified
                ? DateTime.SpecifyKind(value.Value, DateTimeKind.Utc)
                : value.Value.ToUniversalTime();
        }

        #endregion

        #region State

        private sealed class Reply
        {
            public int Status;
            public string ContentType;
            public byte[] Body;
        }

        private sealed class Card
        {
            public Guid Id;
            public string Type;
            public int Total;
            public int Remaining;
            public DateTime? ExpiresAtUtc;
            public DateTime? ActivatedAtUtc;
            public JObject Customer;
            public string Block;
        }

        private sealed class Freemium
        {
            public string CameraId;
            public Guid CardId;
            public DateTime? ClaimedAt;
            public string ClaimerEmail;
        }

        private sealed class Verification
        {
            public string Id;
            public string Recipient;
            public string Code;
            public DateTime SentAt;
            public DateTime ExpiresAt;
            public int WrongCodes;
            public bool Cancelled;
            public DateTime? ConfirmedAt;

            public bool IsPending(DateTime now) => ConfirmedAt == null && !Cancelled && ExpiresAt > now;
        }

        private sealed class Analysis
        {
            public Guid Id;
            public Guid CardId;
            public DateTime AnalyzedAtUtc;
            public string Label;
            public JObject Assessment;
            public int LastCharge;
            public int Remaining;
            public int Total;
            public JObject Feedback;
            public List<StoredImage> Images;
        }

        private sealed class StoredImage
        {
            public string ContentType;
            public byte[] Bytes;
        }

        #endregion
    }

    /// <summary>
    /// One request as received: method, path with query, body text.
    /// </summary>
    public sealed class RecordedRequest
    {
        public RecordedRequest(string method, string pathAndQuery, string body)
        {
            Method = method;
            PathAndQuery = pathAndQuery;
            Body = body;
        }

        public string Method { get; }
        public string PathAndQuery { get; }
        public string Body { get; }
    }
}
