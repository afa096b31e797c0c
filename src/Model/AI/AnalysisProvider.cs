/*
 * Sends card analysis requests and feedback to a remote API through an injected IRemoteClient and
 * turns analysis replies into Result objects. Analyze posts the request and deserializes the JSON
 * body with Newtonsoft. Only when a non-null result comes back does it raise OnChangeRequest and
 * return success. SendFeedback converts a feedback subclass into an anonymous payload and sends it
 * with PUT. It catches nothing, so client and payload exceptions reach the caller.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using WeldaTix.Exceptions;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Card;
using WeldaTix.Services;

namespace WeldaTix.Model.AI
{
    public class AnalysisProvider : IAnalysisProvider
    {
        private readonly IRemoteClient httpService;

        /// <summary>
        /// Raised after each successful analysis. With no subscribers, the null-conditional call
        /// does nothing.
        /// </summary>
        public event Action? OnChangeRequest;

        public AnalysisProvider(IRemoteClient httpService)
        {
            this.httpService = httpService ?? throw new ArgumentNullException(nameof(httpService)); ;
        }

        public async Task<Result<AnalysisResult>> Analyze(AnalysisRequest request)
        {
            try
            {
                HttpResponseMessage response = await httpService.PostAsync("/api/v1/analyses", request);
                // The status code is not checked here, so any body that deserializes to a non-null
                // object counts as success.
                string str = await response.Content.ReadAsStringAsync();
                AnalysisResult? result = Newtonsoft.Json.JsonConvert.DeserializeObject<AnalysisResult>(str);

                // A null result, as Newtonsoft returns for an empty body, is turned into an
                // HttpServiceException so it joins the same Fail path as client errors. The card
                // id and code travel with the exception, but only its message reaches the Result.
                if (result == null)
                    throw new HttpServiceException("Empty or invalid response from analysis API.", request.CardId.ToString(), "ANALYSIS_NULL");

                OnChange();
                return Result<AnalysisResult>.Success(result);
            }
            catch (HttpServiceException ex)
            {
                // Only HttpServiceException becomes a failed Result; every other exception is
                // rethrown unchanged.
                return Result<AnalysisResult>.Fail(ex.Message);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result> SendFeedback(Guid historyId, FeedbackBase feedback)
        {
            object payload = BuildFeedbackPayload(feedback);
            // The response is not read; success is reported as soon as the call completes without
            // throwing.
            await httpService.PutAsync($"/api/v1/analyses/{historyId}/feedback", payload);
            return Result.Success();
        }

        private object BuildFeedbackPayload(FeedbackBase feedback)
        {
            // Only ContestedFeedback and AdjustedFeedback have a payload shape. RetainedFeedback,
            // or any other subclass, reaches the default branch and throws.
            switch (feedback)
            {
                case ContestedFeedback contested:
                    return new { Kind = "Contested", contested.Reason };
                case AdjustedFeedback adjusted:
                    // The assessment is flattened so the priority goes out as whatever ToApiValue
                    // returns. Culture is not sent.
                    return new
                    {
                        Kind = "Adjusted",
                        // Transformation de l'objet Assessment en objet anonyme
                        Assessment = new
                        {
                            adjusted.Assessment.Observations,
                            adjusted.Assessment.Recommendations,
                            RepairPriority = adjusted.Assessment.RepairPriority.ToApiValue()
                        }
                    };
                default:
                    throw new InvalidOperationException("Unknown feedback type");
            }
        }

        private void OnChange()
        {
            OnChangeRequest?.Invoke();
        }
    }

}
