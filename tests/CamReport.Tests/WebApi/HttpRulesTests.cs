/*
 * Checks how the program's HTTP services map unusual answers to results, exceptions and error
 * messages, and which requests they repeat. Each test replaces the network of both named clients
 * with FixedAnswers, whose function picks a status and a body from the request path, so no request
 * reaches the hosted API. Outcomes differ by service: some return failed results, while others
 * throw HttpServiceException or OTPVerificationException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using WeldaTix.ApplicationLayer.UseCases;
using WeldaTix.Exceptions;
using WeldaTix.Languages;
using WeldaTix.Model.AI;
using WeldaTix.Model.Analysis;
using WeldaTix.Services;
using Xunit;
using static CamReport.Tests.WebApi.WebApiServices;

namespace CamReport.Tests.WebApi
{
    [Collection(WebApiCollection.Name)]
    public class HttpRulesTests
    {
        /// <summary>
        /// A minimal analysis request with a random card id, one image and default influence
        /// parameters.
        /// </summary>
        private static readonly AnalysisRequest Analysis = new AnalysisRequest
        {
            CardId = Guid.NewGuid(),
            Images = new List<AnalysisImage> { new AnalysisImage { ContentType = "image/png", ContentInBase64 = "iVBORw==" } },
            Influences = new InfluenceParameters(),
        };

        private static HttpResponseMessage Answer(HttpStatusCode status, string body = "") =>
            new HttpResponseMessage(status) { Content = new StringContent(body) };

        [Fact]
        public async Task Reponse2xxSansCorps_CarteIntrouvableEtEchecs()
        {
            // Every request gets 200 with an empty body.
            IServiceProvider services = Provider(new FixedAnswers(request => Answer(HttpStatusCode.OK)));
            var cards = services.Get<ICardStoreManager>();
            int notFound = 0;
            cards.OnCardNotFound += () => notFound++;

            // An empty 2xx answer counts as card not found: the card lookup and the freemium
            // lookup each raise OnCardNotFound once, two in all.
            Assert.Equal(Resources.CardNotFound, (await cards.GetCard(Guid.NewGuid())).Message);
            Assert.False((await cards.GetFreemiumByCameraId("123456ABH")).IsSuccess);
            Assert.Equal(2, notFound);
            // Analysis and history also fail on the empty answer, returning failed results without
            // throwing.
            Assert.False((await services.Get<IAnalysisProvider>().Analyze(Analysis)).IsSuccess);
            Assert.False((await services.Get<IAnalisisHistoryService>().GetAnalysisHistoryByCard(Guid.NewGuid(), 0)).IsSuccess);
        }

        [Fact]
        public async Task RefusSansTitre_CodeSelonLeStatutEtLeChemin()
        {
            // The path chooses the answer: 404 for verifications, 503 for freemium lookups, and
            // 429 with a JSON title for the analysis POST. Any other path ending in /analyses gets
            // 400 with text that is not JSON, and the rest, including the card lookup, gets 409.
            var answers = new FixedAnswers(request =>
            {
                string path = request.RequestUri.AbsolutePath;
                if (path.StartsWith("/api/v1/verifications/"))
                    return Answer(HttpStatusCode.NotFound);
                if (path.StartsWith("/api/v1/freemiums/"))
                    return Answer(HttpStatusCode.ServiceUnavailable);
                if (path == "/api/v1/analyses")
                    return Answer((HttpStatusCode)429, "{\"title\":\"CODE_INVALID\"}");
                if (path.EndsWith("/analyses"))
                    return Answer(HttpStatusCode.BadRequest, "pas du JSON");
                return Answer(HttpStatusCode.Conflict);
            });
            IServiceProvider services = Provider(answers);

            var unknownCode = await Assert.ThrowsAsync<OTPVerificationException>(
                () => services.Get<IOTPVerificationUseCase>().VerifyOTPAsync("abc", "123456"));
            // A 404 on a verification path maps to NOT_FOUND_verification.
            Assert.Equal(Errors.NOT_FOUND_verification, unknownCode.Message);

            var conflict = await Assert.ThrowsAsync<HttpServiceException>(() => services.Get<ICardStoreManager>().GetCard(Guid.NewGuid()));
            Assert.Equal("CONFLICT", conflict.ErrorCode);
            Assert.Equal(Errors.CONFLICT, conflict.Message);

            Assert.Equal(Errors.SERVICE_UNAVAILABLE, (await services.Get<ICardStoreManager>().GetFreemiumByCameraId("123456ABH")).Message);
            // The 429 maps to MaxAttempts even though the body's title is CODE_INVALID, so the
            // status decides here.
            Assert.Equal(Errors.MaxAttempts, (await services.Get<IAnalysisProvider>().Analyze(Analysis)).Message);

            var notJson = await Assert.ThrowsAsync<HttpServiceException>(
                () => services.Get<IAnalisisHistoryService>().GetAnalysisHistoryByCard(Guid.NewGuid(), 0));
            // The history request is expected to get the 400 whose body is not JSON, and it throws
            // with HTTP_ERROR and SomethingWrongTryLater.
            Assert.Equal("HTTP_ERROR", notJson.ErrorCode);
            Assert.Equal(Errors.SomethingWrongTryLater, notJson.Message);
        }
    

        [Fact]
        public async Task Relance_Sur5xxSeulement_EtJamaisPourLAnalyse()
        {
            // Counts requests per path; the lock guards the dictionary in case the handler is
            // called from several threads at once.
            var calls = new Dictionary<string, int>();
            var answers = new FixedAnswers(request =>
            {
                string path = request.RequestUri.AbsolutePath;
                lock (calls)
                    calls[path] = calls.TryGetValue(path, out int n) ? n + 1 : 1;
                // Freemium lookups get 400, and every other path gets 503.
                return Answer(path.StartsWith("/api/v1/freemiums/") ? HttpStatusCode.BadRequest : HttpStatusCode.ServiceUnavailable);
            });
            IServiceProvider services = Provider(answers);
            Guid card = Guid.NewGuid();

            await Assert.ThrowsAsync<HttpServiceException>(() => services.Get<ICardStoreManager>().GetCard(card));
            Assert.Equal(Errors.BAD_REQUEST, (await services.Get<ICardStoreManager>().GetFreemiumByCameraId("123456ABH")).Message);
            Assert.False((await services.Get<IAnalysisProvider>().Analyze(Analysis)).IsSuccess);

            // On 503 the card lookup is sent four times, the first try plus three repeats, before
            // it throws. The freemium 400 and the analysis POST are each sent only once. The D
            // format writes the card id as it appears in the path.
            Assert.Equal(4, calls["/api/v1/cards/" + card.ToString("D")]);
            Assert.Equal(1, calls["/api/v1/freemiums/123456ABH"]);
            Assert.Equal(1, calls["/api/v1/analyses"]);
        }
    }
}
