/*
 * Contract for fetching a card's analysis history from an offset, or a single history item by id.
 */
using System;
using System.Threading.Tasks;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Card;

namespace WeldaTix.Services;

public interface IAnalisisHistoryService
{
    Task<Result<AnalysisHistory>> GetAnalysisHistoryByCard(Guid serialNumber, int offset);
    Task<Result<AnalysisHistoryItem>> GetAnalysisHistoryById(Guid serialNumber);
}
