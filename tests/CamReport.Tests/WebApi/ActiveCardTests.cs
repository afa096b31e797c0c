/*
 * Runs an active card's lifecycle on the dispatcher thread against the web API test services. A
 * card is set and then restored by a fresh provider from the saved file. Its credit is updated,
 * and it is then expired on the server, so the next refresh logs it out and no saved card is left.
 */
using System;
using WeldaTix.Model.Analysis;
using WeldaTix.Services;
using WeldaTix.Services.ApiEnvironment;
using Xunit;
using static CamReport.Tests.WebApi.WebApiServices;

namespace CamReport.Tests.WebApi
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so the shared web API state is not
    /// touched by two tests at once.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class ActiveCardTests
    {
        [Fact]
        public void CarteActive_EnregistreeRestaureePuisDeconnecteeQuandElleExpire() => DispatcherThread.Run(async () =>
        {
            Guid id = ActiveCard(remaining: 5);
            Assert.True((await (await Started(Provider())).SetCardAsync(id)).IsSuccess);

            // A new start restores the card from the file, then refreshes it from the server.
            IServiceProvider restart = Provider();
            Assert.Equal(id, restart.Get<IActiveCardManager>().CurrentCard.Id);
            var active = await Started(restart);

            // Credit is only lowered locally.
            await active.UpdateCurrentCardStats(new CreditInfo(1, 4, 10));
            await active.UpdateCurrentCardStats(new CreditInfo(0, 9, 10));
            // The first update lowers the uses from 5 to 4. The second reports 9, which is higher
            // and is ignored, so 4 stays.
            Assert.Equal(4, active.CurrentCard.UsesRemaining);

            int logouts = 0;
            active.CurrentCardWasLoggedOut += () => logouts++;
            // The expiry is set one minute in the past, so the next refresh finds the card
            // expired.
            Api.SetExpiry(id, DateTime.UtcNow.AddMinutes(-1));
            await active.UpdateCurrentCardAsync();

            Assert.Equal(1, logouts);
            Assert.Null(active.CurrentCard);
            // A new service over the same environment loads no card, so logging out also cleared
            // the saved one.
            Assert.Null(new ActiveCardService(restart.Get<IApiEnvironmentManager>()).LoadCurrentCard());
        });
    }
}
