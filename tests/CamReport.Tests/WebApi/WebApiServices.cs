using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using CamReportApi;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using WeldaTix.ApplicationLayer.Services.HttpService;
using WeldaTix.ApplicationLayer.UseCases;
using WeldaTix.Model.AI;
using WeldaTix.Model.Card;
using WeldaTix.Model.Helpers.ResourceLoader;
using WeldaTix.Model.Utilities;
using WeldaTix.Services;
using WeldaTix.Services.ApiEnvironment;
using WeldaTix.Services.CodeVerifier;
using WeldaTix.Services.FriendlyMessage;
using WeldaTix.ViewModel.PopupDialogs;
using Xunit;

namespace CamReport.Tests.WebApi
{
    /// <summary>
    /// The web API tests share one stand-in, the process environment and the active card file: one after the other.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class WebApiCollection
    {
        public const string Name = "Web API";
    }

    /// <summary>
    /// The stand-in of the web API hosted in this process, and the program's services pointed at it.
    /// </summary>
    internal static class WebApiServices
    {
        private static readonly Lazy<ApiStandIn> api = new Lazy<ApiStandIn>(Start);

        public static ApiStandIn Api => api.Value;

        private static ApiStandIn Start()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int freePort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var standIn = new ApiStandIn(freePort);
            standIn.Start();
            Environment.SetEnvironmentVariable("CAMREPORTAI_CENTRAL_API_URL", standIn.BaseUrl);
            Environment.SetEnvironmentVariable("CAMREPORTAI_CONNECTIVITY_HOST", "127.0.0.1");
            // A key for this run only, set before CryptoHelper's first use.
            using (var aes = Aes.Create())
            {
                Environment.SetEnvironmentVariable("AES_KEY", Convert.ToBase64String(aes.Key));
                Environment.SetEnvironmentVariable("AES_IV", Convert.ToBase64String(aes.IV));
            }
            return standIn;
        }

        /// <summary>
        /// The program's services (ServiceRegistration.AddApplicationServices), pointed at the stand-in.
        /// With answers, both named clients get them instead of the network.
        /// </summary>
        public static IServiceProvider Provider(HttpMessageHandler answers = null)
        {
            _ = Api;
            IServiceCollection services = new ServiceCollection().AddApplicationServices();
            if (answers != null)
            {
                foreach (string name in new[] { "HttpClientWithRetry", "HttpClientWithoutRetry" })
                    services.AddHttpClient(name).ConfigurePrimaryHttpMessageHandler(() => answers);
            }
            return services.BuildServiceProvider();
        }

        public static T Get<T>(this IServiceProvider provider) => provider.GetRequiredService<T>();

        public static string NewEmail() => $"u{Guid.NewGuid():N}@exemple.fr";

        /// <summary>
        /// A card holder as the stand-in stores it after an assignment.
        /// </summary>
        public static JObject Customer(string email)
        {
            return JObject.FromObject(new
            {
                firstName = "Ada",
                lastName = "Martin",
                company = "Atelier",
                activity = "Maintenance",
                email,
                phone = "+33612345678",
                address = new { street = "1 rue Haute", city = "Lyon", postalCode = "69001", country = "FR" },
                consents = new { privacyPolicy = true, termsOfUse = false },
            });
        }

        public static UserFormModel User(string email, string city = "Lyon")
        {
            var address = new AddressModel { Street = "1 rue Haute", City = city, PostalCode = "69001", Country = "FR" };
            return new UserFormModel("Martin", "Ada", "Atelier", "Maintenance", address, "+33612345678", email,
                new ConsentsModel { PrivacyPolicy = true });
        }

        /// <summary>
        /// Registers an active card (a holder, credit left, no expiry) and returns its id.
        /// </summary>
        public static Guid ActiveCard(int remaining = 3, int total = 10)
        {
            Guid id = Guid.NewGuid();
            Api.RegisterCard(id, "Pro", total, remaining, null, Customer(NewEmail()));
            return id;
        }

        /// <summary>
        /// The requests the stand-in received with this method and path, in order.
        /// </summary>
        public static List<RecordedRequest> Sent(string method, string pathAndQuery) =>
            Api.Requests.Where(r => r.Method == method && r.PathAndQuery == pathAndQuery).ToList();

        /// <summary>
        /// The provider's active card manager once its start is over: a card restored from the file has been
        /// refreshed from the server (its constructor does not wait for that).
        /// </summary>
        public static async Task<IActiveCardManager> Started(IServiceProvider services)
        {
            var active = services.Get<IActiveCardManager>();
            if (active.CurrentCard != null)
            {
                var refreshed = new TaskCompletionSource<bool>();
                active.CurrentCardWasUpdated += () => refreshed.TrySetResult(true);
                Assert.Same(refreshed.Task, await Task.WhenAny(refreshed.Task, Task.Delay(5000)));
            }
            return active;
        }

        /// <summary>
        /// Waits for a condition set by code the program does not await.
        /// </summary>
        public static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition());
        }
    }

    /// <summary>
    /// Runs a test body on the calling thread alone, its continuations queued back to it, as the program's code runs
    /// on the WPF dispatcher thread: handlers the program does not await then run one after the other.
    /// </summary>
    internal sealed class DispatcherThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public static void Run(Func<Task> body)
        {
            SynchronizationContext previous = Current;
            var thread = new DispatcherThread();
            SetSynchronizationContext(thread);
            try
            {
                Task test = body();
                test.ContinueWith(_ =>
                {
                    lock (thread.queue)
                        thread.queue.CompleteAdding();
                }, TaskScheduler.Default);
                foreach (Action action in thread.queue.GetConsumingEnumerable())
                    action();
                test.GetAwaiter().GetResult();
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            // Once the test is over, what is still running finishes on the thread pool.
            lock (queue)
            {
                if (!queue.IsAddingCompleted)
                {
                    queue.Add(() => d(state));
                    return;
                }
            }
            ThreadPool.QueueUserWorkItem(_ => d(state));
        }
    }

    /// <summary>
    /// Answers every request itself, in place of the network.
    /// </summary>
    internal sealed class FixedAnswers : HttpMessageHandler
    {
        private readonly Func<HttpRequestMessage, HttpResponseMessage> answer;

        public FixedAnswers(Func<HttpRequestMessage, HttpResponseMessage> answer)
        {
            this.answer = answer;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return Task.FromResult(answer(request));
        }
    }

    /// <summary>
    /// Dialogs without a screen: messages go nowhere, questions are answered no.
    /// </summary>
    internal sealed class SilentUserInteraction : IUserInteraction
    {
        public void CloseWaitingDialogIfOpened() { }
        public void ShowMessageDialog(string title, string message, string yesText) { }
        public void ShowPopup(DialogViewModel dialogViewModel) { }
        public void DispatcherInvoke(Action action) => action();
        public void DispatcherRefreshUI() { }
        public void Confirm(string title, string message, string yesText, string noText, Action<bool> onConfirm) => onConfirm(false);
        public bool Confirm(string title, string message, string yesText, string noText) => false;
        public void Warning(string title, string message, string yesText, string noText, Action<bool> onConfirm) => onConfirm(false);
        public bool Warning(string title, string message, string yesText, string noText) => false;
        public void OpenPopup(DialogViewModel dialogViewModel) { }
    }
}
