using WeldaTix.ApplicationLayer.Services.HttpService;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Card;
using System;
using System.Threading.Tasks;

namespace WeldaTix.Services
{
    /// <summary>
    /// Service responsible for the analysis history
    /// </summary>
    public class AnalysisHistoryService : IAnalisisHistoryService
    {
        private readonly IRemoteClientWithRetry httpService;

        public AnalysisHistoryService(IRemoteClientWithRetry httpService)
        {
            this.httpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
        }

        /// <summary>
        /// Gets the analysis history of a card by its serialNumber, starting at the given offset.
        /// </summary>
        public async Task<Result<AnalysisHistory>> GetAnalysisHistoryByCard(Guid serialNumber, int offset)
        {
            // Offset is passed as a query parameter for paging through the history.
            AnalysisHistory history =
                await httpService.GetAsync<AnalysisHistory>($"/api/v1/cards/{serialNumber}/analyses?offset={offset}");
            // A null result means an empty body; HTTP and network failures throw
            // HttpServiceException instead of returning Fail.
            return history != null
                ? Result<AnalysisHistory>.Success(history)
                : Result<AnalysisHistory>.Fail("Failed to deserialize card data.");
        }

        /// <summary>
        /// Gets a single analysis history by the serialNumber.
        /// </summary>
        public async Task<Result<AnalysisHistoryItem>> GetAnalysisHistoryById(Guid serialNumber)
        {
            AnalysisHistoryItem history =
                await httpService.GetAsync<AnalysisHistoryItem>($"/api/v1/analyses/{serialNumber}");
            return history != null
                ? Result<AnalysisHistoryItem>.Success(history)
                : Result<AnalysisHistoryItem>.Fail("Failed to deserialize card data.");
        }
    }
}
