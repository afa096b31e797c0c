/*
 * Registers the application's services with the dependency injection container: environment and
 * message providers, the HTTP layer, use cases, and domain services. Two named HttpClients get the
 * same setup, a base address taken from the current API environment and a JSON Accept header, but
 * different policies: "HttpClientWithRetry" retries transient failures under a 10-second
 * per-attempt timeout, and "HttpClientWithoutRetry" makes one attempt under a 60-second timeout.
 * The transient remote-client wrappers create a client by name, and each domain service picks the
 * retry or non-retry wrapper through the interface it resolves.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using WeldaTix;
using WeldaTix.ApplicationLayer.Services.HttpService;
using WeldaTix.ApplicationLayer.UseCases;
using WeldaTix.Model.AI;
using WeldaTix.Model.Helpers.ResourceLoader;
using WeldaTix.Model.Utilities;
using WeldaTix.Services.ApiEnvironment;
using WeldaTix.Services.FriendlyMessage;
using WeldaTix.Services.CodeVerifier;
using WeldaTix.Services.ImageLoader;
using Polly;
using Polly.Extensions.Http;
using Polly.Retry;
using Polly.Timeout;
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace WeldaTix.Services
{
    /// <summary>
    /// Centralizes dependency injection registration for application services and HTTP infrastructure.
    /// </summary>
    public static class ServiceRegistration
    {
        /// <summary>
        /// Registers application, HTTP, use case, and domain services in the service collection.
        /// </summary>
        /// <param name="services">The service collection to configure.</param>
        /// <returns>The same <see cref="IServiceCollection"/> instance for fluent registration.</returns>
        public static IServiceCollection AddApplicationServices(this IServiceCollection services)
        {
            // Each helper only adds descriptors and nothing is constructed here, so call order
            // matters only if the same service type were registered twice, in which case the last
            // registration wins.
            AddApiEnvironmentService(services);
            AddFriendlyMessageService(services);

            AddHttpServices(services);

            AddUseCases(services);

            AddDomainServices(services);

            return services;
        }

        private static void AddApiEnvironmentService(IServiceCollection services)
        {
            services.AddSingleton<IApiEnvironmentManager,
                ApiEnvironmentManager>();
        }

        private static void AddFriendlyMessageService(IServiceCollection services)
        {
            // Registered under its concrete type, so consumers must request ErrorMessageProvider
            // itself.
            services.AddSingleton<ErrorMessageProvider>();

            services.AddSingleton<IFriendlyMessageService,
                FriendlyMessageService>();
        }

        /// <summary>
        /// Registers shared HTTP executors and retry or non-retry API clients.
        /// </summary>
        /// <param name="services">The service collection to configure.</param>
        /// <returns>The same <see cref="IServiceCollection"/> instance for fluent registration.</returns>
        public static IServiceCollection AddHttpServices(this IServiceCollection services)
        {
            AddHttpRequestExecutor(services);

            AddHttpClientWithRetry(services);
            AddHttpClientWithoutRetry(services);

            AddRemoteClients(services);
            return services;
        }

        private static IServiceCollection AddHttpRequestExecutor(this IServiceCollection services)
        {
            // A singleton is possible because its only dependency, IFriendlyMessageService, is a
            // singleton as well.
            services.AddSingleton<IHttpRequestExecutor, HttpRequestExecutor>();
            return services;
        }

        /// <summary>
        /// Registers the API client configured with retry and timeout policies.
        /// </summary>
        /// <param name="services">The service collection to configure.</param>
        /// <returns>The same <see cref="IServiceCollection"/> instance for fluent registration.</returns>
        private static IServiceCollection AddHttpClientWithRetry(this IServiceCollection services)
        {
            services.AddHttpClient("HttpClientWithRetry", (sp, client) =>
                    {
                        // The configure callback runs on every CreateClient call, so each new
                        // client takes the base URL of whatever environment is current at that
                        // moment.
                        var apiEnvironmentManager = sp.GetRequiredService<IApiEnvironmentManager>();
                        client.BaseAddress = apiEnvironmentManager.Current.BaseUrl;
                        client.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json"));
                    })
                    .AddPolicyHandler(GetRetryPolicy())
                    .AddPolicyHandler(GetTimeoutPolicy(10));

            return services;
        }
        private static IAsyncPolicy<HttpResponseMessage> GetRetryPolicy()
        {
            // HandleTransientHttpError matches HttpRequestException, 5xx and 408 responses; with
            // the timeout exception added, up to three retries follow the first attempt.
            return HttpPolicyExtensions
                .HandleTransientHttpError()
                .Or<TimeoutRejectedException>()
                .WaitAndRetryAsync(
                    new[]
                    {
                TimeSpan.FromMilliseconds(200), // Initial retry delay
                TimeSpan.FromMilliseconds(300), // Second retry delay
                TimeSpan.FromMilliseconds(600)  // Third retry delay
                    },
                    (outcome, timespan, attempt, context) =>
                    {
                        // Outcome.Result is null when an exception occurred, so the status code is
                        // used only for failed responses, for example "Retry 2 after 300ms due to
                        // ServiceUnavailable".
                        Console.WriteLine(
                            $"Retry {attempt} after {timespan.TotalMilliseconds}ms " +
                            $"due to {outcome.Exception?.Message ?? outcome.Result.StatusCode.ToString()}");


                    });
        }
        private static IAsyncPolicy<HttpResponseMessage> GetTimeoutPolicy(int timeSpan)
        {
            // Optimistic timeout cancels through the token that HttpClient passes down the handler
            // chain and then throws TimeoutRejectedException, which HttpRequestExecutor maps to
            // the TIMEOUT code.
            return Policy.TimeoutAsync<HttpResponseMessage>(
                TimeSpan.FromSeconds(timeSpan), // Set the timeout duration
                TimeoutStrategy.Optimistic    // Cancels requests through their cancellation token
            );
        }

        /// <summary>
        /// Registers the API client configured with a long timeout and no retry policy.
        /// </summary>
        /// <param name="services">The service collection to configure.</param>
        /// <returns>The same <see cref="IServiceCollection"/> instance for fluent registration.</returns>
        private static IServiceCollection AddHttpClientWithoutRetry(this IServiceCollection services)
        {
            services.AddHttpClient("HttpClientWithoutRetry", (sp, client) =>
            {
                var apiEnvironmentManager = sp.GetRequiredService<IApiEnvironmentManager>();
                client.BaseAddress = apiEnvironmentManager.Current.BaseUrl;
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
            })
             .AddPolicyHandler(GetTimeoutPolicy(60)); // Timeout policy (60 seconds)

            return services;
        }

        private static IServiceCollection AddRemoteClients(this IServiceCollection services)
        {
            // Transient, so each resolution builds a new wrapper and calls CreateClient again,
            // while the factory pools the underlying handlers.
            services.AddTransient<IRemoteClientWithRetry, HttpServiceWithRetry>();
            services.AddTransient<IRemoteClientWithoutRetry, HttpServiceWithoutRetry>();
            return services;
        }

        private static IServiceCollection AddUseCases(this IServiceCollection services)
        {
            AddOTPVerificationUseCase(services);

            return services;
        }

        private static void AddOTPVerificationUseCase(IServiceCollection services)
        {
            services.AddSingleton<IOTPVerificationUseCase, OTPVerificationUseCase>();
        }

        private static IServiceCollection AddDomainServices(this IServiceCollection services)
        {
            AddCardStoreService(services);
            AddCardStoreManager(services);
            AddActiveCardService(services);
            AddAnalysisProvider(services);
            AddAnalysisHistoryService(services);
            AddCodeVerifyer(services);
            AddActiveCardManager(services);
            AddDispatcherAccess(services);
            AddUserInteraction(services);
            AddImageLoader(services);
            return services;
        }

        /// <summary>
        /// Registers the image loader with its typed HTTP client.
        /// </summary>
        /// <param name="services">The service collection to configure.</param>
        private static void AddImageLoader(IServiceCollection services)
        {
            // A typed client is registered as transient and gets its own HttpClient, without the
            // base address, Accept header or policies of the named clients.
            services.AddHttpClient<IImageLoader, AnalysisImageLoader>();
        }
        private static void AddCardStoreService(IServiceCollection services)
        {
            services.AddTransient<ICardStoreService>(sp =>
            {
                // Singletons that depend on this service keep the instance resolved first,
                // together with the client and base address it captured.
                return new CardStoreService(sp.GetRequiredService<IRemoteClientWithRetry>());
            });
        }

        private static void AddCardStoreManager(IServiceCollection services)
        {
            services.AddSingleton<ICardStoreManager>(sp =>
            {
                // The manager is a singleton, so the ICardStoreService it receives lives for the
                // lifetime of the container.
                return new CardStoreManager(sp.GetRequiredService<ICardStoreService>());
            });
        }
        private static void AddActiveCardService(IServiceCollection services)
        {
            services.AddSingleton<IActiveCardService>(sp =>
            {
                return new ActiveCardService(sp.GetRequiredService<IApiEnvironmentManager>());
            });
        }
        private static void AddActiveCardManager(IServiceCollection services)
        {
            services.AddSingleton<IActiveCardManager>(sp =>
            {
                // Both dependencies are singletons, so every resolution of the manager shares the
                // same store and active-card state.
                return new ActiveCardManager(
                    sp.GetRequiredService<IActiveCardService>(),
                    sp.GetRequiredService<ICardStoreManager>());
            });
        }
        private static void AddCodeVerifyer(IServiceCollection services)
        {
            // IVerificationService resolves to EmailVerificationService.
            services.AddSingleton<IVerificationService, EmailVerificationService>();
        }
        private static void AddUserInteraction(IServiceCollection services)
        {
            services.AddSingleton<IUserInteraction>(sp =>
            {
                // This runs on the first resolution, so Application.Current.MainWindow must
                // already be set by then. If it is a different window type, the cast throws
                // InvalidCastException.
                var mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                return new UserInteraction(
                    sp.GetRequiredService<IDispatcherAccess>(),
                    mainWindow);
            });
        }
        private static void AddDispatcherAccess(IServiceCollection services)
        {
            services.AddSingleton<IDispatcherAccess, DispatcherAccess>();
        }
        private static void AddAnalysisHistoryService(IServiceCollection services)
        {
            services.AddTransient<IAnalisisHistoryService>(sp =>
            {
                // History lookups use the retry client, so a GET can be attempted up to four times
                // before an exception reaches the caller.
                return new AnalysisHistoryService(sp.GetRequiredService<IRemoteClientWithRetry>());
            });
        }

        private static void AddAnalysisProvider(IServiceCollection services)
        {
            services.AddTransient<IAnalysisProvider>(sp =>
            {
                // Analysis calls use the non-retry client, so each call gets a single attempt of
                // up to 60 seconds.
                return new AnalysisProvider(sp.GetRequiredService<IRemoteClientWithoutRetry>());
            });
        }
    }

}
