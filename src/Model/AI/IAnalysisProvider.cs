/*
 * Contract for submitting analysis requests and sending feedback tied to a history id, with a
 * parameterless event for change requests.
 */
using System;
using System.Threading.Tasks;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Card;
using WeldaTix.Model.Searchable;

namespace WeldaTix.Model.AI;

public interface IAnalysisProvider 
{
    event Action OnChangeRequest;

    Task<Result<AnalysisResult>> Analyze(AnalysisRequest request);
    
    Task <Result> SendFeedback(Guid historyId, FeedbackBase feedback);
}
