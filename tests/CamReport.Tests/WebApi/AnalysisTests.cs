/*
 * Drives the program's analysis and history services against the API hosted in the test process,
 * checking both the returned values and the requests that API logged. Each test builds its own
 * service provider and registers fresh cards through the Api helper, so tests share only the
 * hosted API and its log. Sent filters that log by method and path, and counts taken before and
 * after a call show whether a request went out at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WeldaTix.Languages;
using WeldaTix.Model.AI;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Card;
using WeldaTix.Model.Rapport;
using WeldaTix.Model.Utilities;
using WeldaTix.Services;
using Xunit;
using static CamReport.Tests.WebApi.WebApiServices;

namespace CamReport.Tests.WebApi
{
    [Collection(WebApiCollection.Name)]
    public class AnalysisTests
    {
        /// <summary>
        /// Fixed image bytes: results are compared with them byte for byte, and the history test
        /// appends one more byte per analysis so each image differs.
        /// </summary>
        private static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13 };

        /// <summary>
        /// A request as RessourceTabViewModel.BuildAnalysisRequest makes it, for one IR image.
        /// </summary>
        private static AnalysisRequest Request(Guid card, byte[] image, string label = "Mur", float max = 60, float ambient = 20)
        {
            // With the defaults, max 60 and ambient 20 give the ΔT of 40.0 expected in the first
            // test's observations, and min stays at 15.
            return new AnalysisRequest
            {
                CardId = card,
                Label = label,
                Culture = "fr-FR",
                Images = new List<AnalysisImage>
                {
                    new AnalysisImage { ContentType = "image/png", ContentInBase64 = Convert.ToBase64String(image) },
                },
                Influences = new InfluenceParameters
                {
                    Emissivity = 0.95f,
                    HumidityInPercent = 40,
                    AmbientTemperatureInCelsius = ambient,
                    EffectiveDistanceInMeters = 1.5f,
                    MinTemperatureInCelsius = 15,
                    MaxTemperatureInCelsius = max,
                },
            };
        }

        [Fact]
        public async Task AnalyseIA_EnvoieLesMesuresEtDebiteUnCreditRefuseeSansCredit()
        {
            IServiceProvider services = Provider();
            var analyses = services.Get<IAnalysisProvider>();
            // Three uses left, so one successful analysis must leave two, both in the returned
            // credit and on the card read again.
            Guid card = ActiveCard(remaining: 3);

            Result<AnalysisResult> result = await analyses.Analyze(Request(card, Png));
            Assert.True(result.IsSuccess);
            Assert.Equal(Priorite.Urgente, result.Value.RepairPriority);
            Assert.StartsWith("Max 60.0 °C, min 15.0 °C, ambient 20.0 °C, ΔT 40.0 °C", result.Value.Observations);
            Assert.Equal("fr-FR", result.Value.Culture);
            Assert.Equal(2, result.Value.Credit.Remaining);
            Assert.Equal(2, (await services.Get<ICardStoreManager>().GetCard(card)).Value.UsesRemaining);
            // The last POST body is parsed to check that the card id, the maximum temperature and
            // the image's Base64 text reach the API unchanged.
            JObject sent = JObject.Parse(Sent("POST", "/api/v1/analyses").Last().Body);
            Assert.Equal(card.ToString(), (string)sent["cardId"]);
            Assert.Equal(60, (double)sent["influences"]["maxTemperatureInCelsius"]);
            Assert.Equal(Convert.ToBase64String(Png), (string)sent["images"][0]["contentInBase64"]);

            // Refusals come back as failed results, not exceptions: no uses left gives FORBIDDEN,
            // a blocked card CardBlocked and an unknown id CardNotFound.
            Guid noCredit = ActiveCard(remaining: 0);
            Assert.Equal(Errors.FORBIDDEN, (await analyses.Analyze(Request(noCredit, Png))).Message);
            Guid blocked = ActiveCard();
            Api.SetBlocked(blocked, "Suspended");
            Assert.Equal(Resources.CardBlocked, (await analyses.Analyze(Request(blocked, Png))).Message);
            Assert.Equal(Resources.CardNotFound, (await analyses.Analyze(Request(Guid.NewGuid(), Png))).Message);

            // A request without influence parameters must fail before any POST, so the number of
            // analysis POSTs must stay the same.
            int analysesSent = Sent("POST", "/api/v1/analyses").Count;
            AnalysisRequest withoutMeasures = Request(card, Png);
            withoutMeasures.Influences = null;
            Assert.False((await analyses.Analyze(withoutMeasures)).IsSuccess);
            Assert.Equal(analysesSent, Sent("POST", "/api/v1/analyses").Count);
        }

        [Fact]
        public async Task AvisSurUneAnalyse_AjusteOuConteste()
        {
            IServiceProvider services = Provider();
            var analyses = services.Get<IAnalysisProvider>();
            Guid card = ActiveCard();
            Guid analysis = (await analyses.Analyze(Request(card, Png))).Value.Id;

            string feedback = $"/api/v1/analyses/{analysis}/feedback";
            // The PUT body is compared as exact text: Faible goes out as Low, and the null fourth
            // argument leaves no field in the JSON.
            await analyses.SendFeedback(analysis, new AdjustedFeedback(new Assessment("o", "r", Priorite.Faible, null)));
            Assert.Equal("{\"kind\":\"Adjusted\",\"assessment\":{\"observations\":\"o\",\"recommendations\":\"r\",\"repairPriority\":\"Low\"}}",
                Sent("PUT", feedback).Single().Body);
            AnalysisHistoryItem adjusted = await Item(services, card);
            Assert.Equal(FeedbackKind.Adjusted, adjusted.Feedback.Kind);
            Assert.Equal(Priorite.Faible, adjusted.Feedback.Assessment.RepairPriority);

            await analyses.SendFeedback(analysis, new ContestedFeedback("Le point chaud est un reflet du soleil."));
            Assert.Equal("{\"kind\":\"Contested\",\"reason\":\"Le point chaud est un reflet du soleil.\"}", Sent("PUT", feedback).Last().Body);
            AnalysisHistoryItem contested = await Item(services, card);
            Assert.Equal(FeedbackKind.Contested, contested.Feedback.Kind);
            Assert.Equal("Le point chaud est un reflet du soleil.", contested.Feedback.Reason);

            // A retained feedback throws InvalidOperationException before sending, so only the
            // adjusted and contested PUTs were made.
            await Assert.ThrowsAsync<InvalidOperationException>(() => analyses.SendFeedback(analysis, new RetainedFeedback()));
            Assert.Equal(2, Sent("PUT", feedback).Count);
        }

        /// <summary>
        /// Reads the first history page of a card that has exactly one analysis; Single throws
        /// otherwise.
        /// </summary>
        private static async Task<AnalysisHistoryItem> Item(IServiceProvider services, Guid card)
        {
            return (await services.Get<IAnalisisHistoryService>().GetAnalysisHistoryByCard(card, 0)).Value.Items.Single();
        }

        [Fact]
        public async Task Historique_ParPagesDeDixLesPlusRecentesDAbordAvecSesImages()
        {
            IServiceProvider services = Provider();
            var analyses = services.Get<IAnalysisProvider>();
            // Twenty uses cover twelve analyses labelled a01 to a12, and each image ends with its
            // own number as an extra byte.
            Guid card = ActiveCard(remaining: 20, total: 20);
            for (int i = 1; i <= 12; i++)
                await analyses.Analyze(Request(card, Png.Concat(new[] { (byte)i }).ToArray(), $"a{i:D2}"));

            var history = services.Get<IAnalisisHistoryService>();
            AnalysisHistory first = (await history.GetAnalysisHistoryByCard(card, 0)).Value;
            Assert.Equal(12, first.TotalAnalysisCount);
            // Offset 0 gives ten items, newest first: Range(3, 10) is 3 to 12, reversed to run
            // from a12 down to a03.
            Assert.Equal(Enumerable.Range(3, 10).Reverse().Select(i => $"a{i:D2}"), first.Items.Select(item => item.Label));
            // The next page starts after the ten already read and holds the two oldest, a02 then
            // a01.
            AnalysisHistory rest = (await history.GetAnalysisHistoryByCard(card, first.Items.Count)).Value;
            Assert.Equal(new[] { "a02", "a01" }, rest.Items.Select(item => item.Label));
            Assert.Equal(2, rest.ItemCount);

            // Items[1] of that page is a01, so its absolute URL must download the fixed bytes
            // followed by the byte 1.
            Uri image = rest.Items[1].Images[0].Url;
            Assert.True(image.IsAbsoluteUri);
            using (var client = new HttpClient())
                Assert.Equal(Png.Concat(new byte[] { 1 }), await client.GetByteArrayAsync(image));
        }
    }
}
