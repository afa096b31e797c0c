/*
 * Shows the active card's analysis history as a paged list. LoadHistory cancels any earlier load,
 * resets the state and fetches the first page, and LoadMoreCommand fetches later pages starting at
 * CurrentOffset. Each page is sorted newest first and numbered after the items already shown. Its
 * images are loaded in batches, the items are appended to DisplayItems, and a single load-more
 * entry follows while HasMore holds. Every step shares LoadingCts: a load whose captured source no
 * longer matches it stops appending and leaves IsBusy to the newer load. The hovered item, which
 * defaults to the first entry, drives the image preview.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Infralution.Localization.Wpf;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Analysis.History;
using WeldaTix.Model.Card;
using WeldaTix.Model.Utilities;
using WeldaTix.Languages;
using WeldaTix.Model.Extensions;
using WeldaTix.ViewModel.UserControls;
using WeldaTix.Services;
using WeldaTix.Services.ImageLoader;

namespace WeldaTix.ViewModel.History;

public class AnalysisHistoryViewModel : WeldaTix.ViewModel.ViewModelBase
{
    private readonly IAnalisisHistoryService analisisHistoryService;
    private readonly IActiveCardManager activeCardManager;
    private readonly IUserInteraction userInteraction;
    private readonly IImageLoader imageLoader;

    /// <summary>
    /// Item whose ImageSet fills ImagesPreviewViewModel; after each page it falls back to the first
    /// loaded item if it is still null.
    /// </summary>
    private AnalysisHistoryItem hoveredItem;
    private ImagesPreviewViewModel imagesPreviewViewModel;

    private bool hasNumericImage;
    private string date;
    private string image;
    private string imagePreviewHeader;
    private string lastCharge;
    private string historyTitle;
    private bool isBusy;
    private bool hasMore;
    private bool isEmpty;
    /// <summary>
    /// Only InitializeState sets this, and CanLoadNextPage requires it, so LoadNextPageAsync does
    /// nothing until LoadHistory has run once.
    /// </summary>
    private bool isFirstLoad;
    private bool isLoadMoreVisible;

    /// <summary>
    /// Holds AnalysisHistoryItem entries plus a single AnalysisLoadMoreItem kept last while HasMore
    /// holds; counts and lookups filter by type so that the load-more entry is never counted as an
    /// analysis.
    /// </summary>
    public ObservableCollection<object> DisplayItems { get; set; }

    public ICommand LoadMoreCommand { get; }
    public ICommand OpenDetailsCommand { get; }
    public ICommand ScrollToTopCommand { get; }

    /// <summary>
    /// Identifies the current load: LoadHistory replaces it, and each running load compares the
    /// instance it captured with this one to find out whether it has been superseded.
    /// </summary>
    public CancellationTokenSource LoadingCts { get; set; }

    public bool HasNumericImage
    {
        get => hasNumericImage;
        set
        {
            hasNumericImage = value;
            OnPropertyChanged(nameof(HasNumericImage));
        }
    }

    public string HistoryTitle
    {
        get => historyTitle;
        set
        {
            historyTitle = value;
            OnPropertyChanged(nameof(HistoryTitle));
        }
    }

    public string DateHeader
    {
        get => date;
        set
        {
            date = value;
            OnPropertyChanged(nameof(DateHeader));
        }
    }

    public string ImageHeader
    {
        get => image;
        set
        {
            image = value;
            OnPropertyChanged(nameof(ImageHeader));
        }
    }
    public string ImagePreviewHeader
    {
        get => imagePreviewHeader;
        set
        {
            imagePreviewHeader = value;
            OnPropertyChanged(nameof(ImagePreviewHeader));
        }
    }

    public string LastChargeHeader
    {
        get => lastCharge;
        set
        {
            lastCharge = value;
            OnPropertyChanged(nameof(LastChargeHeader));
        }
    }
    public AnalysisHistoryItem HoveredItem
    {
        get => hoveredItem;
        set
        {
            if (hoveredItem != value)
            {
                hoveredItem = value;
                OnPropertyChanged(nameof(HoveredItem));
                UpdateImagesPreview();
            }
        }
    }

    public ImagesPreviewViewModel ImagesPreviewViewModel
    {
        get => imagesPreviewViewModel;
        set
        {
            if (imagesPreviewViewModel != value)
            {
                imagesPreviewViewModel = value;
                OnPropertyChanged(nameof(ImagesPreviewViewModel));
            }
        }
    }

    /// <summary>
    /// The setter also re-evaluates LoadMoreCommand, whose CanExecute needs HasMore and not IsBusy.
    /// </summary>
    public bool IsBusy
    {
        get => isBusy;
        set
        {
            isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
            (LoadMoreCommand as IRelayCommand)?.NotifyCanExecuteChanged();
        }
    }

    public bool IsEmpty
    {
        get => isEmpty;
        set
        {
            isEmpty = value;
            OnPropertyChanged(nameof(IsEmpty));
        }
    }
    /// <summary>
    /// Like IsBusy, a change here re-evaluates LoadMoreCommand's CanExecute.
    /// </summary>
    public bool HasMore
    {
        get => hasMore;
        set
        {
            hasMore = value;
            OnPropertyChanged(nameof(HasMore));
            (LoadMoreCommand as IRelayCommand)?.NotifyCanExecuteChanged();
        }
    }
    public bool IsLoadMoreVisible
    {
        get => isLoadMoreVisible;
        set
        {
            isLoadMoreVisible = value;
            OnPropertyChanged(nameof(IsLoadMoreVisible));
        }
    }


    private int totalAnalysisCount;
    public int TotalAnalysisCount
    {
        get => totalAnalysisCount;
        set
        {
            totalAnalysisCount = value;
            OnPropertyChanged(nameof(TotalAnalysisCount));
        }
    }

    /// <summary>
    /// Count of items received so far, sent as the offset of the next request; e.g. after pages of
    /// 10 and 10 it is 20.
    /// </summary>
    private int currentOffset;
    public int CurrentOffset
    {
        get => currentOffset;
        set
        {
            currentOffset = value;
            OnPropertyChanged(nameof(CurrentOffset));
        }
    }
    /// <summary>
    /// A counter rather than a flag: each request changes the value, so PropertyChanged fires even
    /// when requests repeat.
    /// </summary>
    private int scrollToTopRequested;
    public int ScrollToTopRequested
    {
        get => scrollToTopRequested;
        set
        {
            scrollToTopRequested = value;
            OnPropertyChanged(nameof(ScrollToTopRequested));
        }
    }

    public AnalysisHistoryViewModel(IActiveCardManager activeCardManager, IAnalisisHistoryService analisisHistoryService, IImageLoader imageLoader, IUserInteraction userInteraction)
    {
        this.imageLoader = imageLoader;
        this.userInteraction = userInteraction;
        this.activeCardManager = activeCardManager;
        this.analisisHistoryService = analisisHistoryService;

        DisplayItems = new ObservableCollection<object>();

        ImagesPreviewViewModel = new ImagesPreviewViewModel(maxWidth: 330, maxHeight: 280);
        OpenDetailsCommand = new RelayCommand<AnalysisHistoryItem>(OpenHistoryDetails);



        // Load more reuses LoadNextPageAsync, which continues from CurrentOffset instead of
        // resetting the list.
        LoadMoreCommand = new AsyncRelayCommand(LoadNextPageAsync, () => HasMore && !IsBusy);
        ScrollToTopCommand = new WeldaTix.ViewModel.RelayCommand(() =>
        {
            ScrollToTopRequested++;
        });

        // Headers are read again from Resources on every UI culture change.
        CultureManager.UICultureChanged += OnLanguageChanged;
        UpdateResourceStrings();
    }

    void OpenHistoryDetails(AnalysisHistoryItem item)
    {
        var popup = new HistoryDetailsPopupViewModel(item);
        userInteraction.OpenPopup(popup);
    }

    private void OnLanguageChanged(object sender, EventArgs e)
    {
        UpdateResourceStrings();
    }

    private void UpdateResourceStrings()
    {
        HistoryTitle = Resources.HistoryTitle;
        DateHeader = Resources.Date;
        ImageHeader = Resources.Image;
        LastChargeHeader = Resources.LastCharge;
        ImagePreviewHeader = Resources.Preview;
    }

    public async Task LoadHistory()
    {
        // Without a logged-in card nothing is reset, so the list shown before stays as it is.
        if (!activeCardManager.IsLoggedIn)
            return;

        // Cancelling trips the token checks in a running LoadBatch, and replacing the source makes
        // that load see cts != LoadingCts, so it neither appends nor clears IsBusy.
        LoadingCts?.Cancel();
        LoadingCts?.Dispose();
        LoadingCts = new CancellationTokenSource();

        InitializeState();
        await LoadNextPageAsync();
    }

    private void InitializeState()
    {
        DisplayItems.Clear();
        HoveredItem = null;
        // Cleared here because a superseded load no longer clears it; left set, CanLoadNextPage
        // would block the new first page.
        IsBusy = false;

        isFirstLoad = true;
        HasMore = false;
        CurrentOffset = 0;
        TotalAnalysisCount = 0;
    }

    /// <summary>
    /// Errors are written to the console and swallowed; EndLoading runs unless a newer load has
    /// taken over, so IsBusy never stays set.
    /// </summary>
    private async Task LoadNextPageAsync()
    {
        if (!CanLoadNextPage())
            return;

        // Captured before any await, so the later comparisons detect a LoadHistory call made in
        // the meantime.
        var cts = LoadingCts;
        BeginLoading();

        try
        {
            var result = await LoadHistoryAsync();

            // A failed result adds nothing, and IsEmpty stays false as BeginLoading set it.
            if (result.IsSuccess && cts == LoadingCts)
                await AppendHistoryAsync(result.Value);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
        finally
        {
            if (cts == LoadingCts)
                EndLoading();
        }
    }

    private bool CanLoadNextPage()
    {
        // Before the first LoadHistory, isFirstLoad is false, so neither the command nor a direct
        // call loads anything; IsBusy blocks a second page while one is running.
        return isFirstLoad && !IsBusy;
    }

    private void BeginLoading()
    {
        IsBusy = true;
        IsEmpty = false;
    }

    private void EndLoading()
    {
        IsBusy = false;
    }

    /// <summary>
    /// Order matters. The old load-more entry is removed first so the new one lands last, and
    /// pagination runs before the items load so HasMore is known by the time AppendLoadMoreIfNeeded
    /// runs. If LoadItemsAsync throws because the load was superseded, the last two steps are
    /// skipped.
    /// </summary>
    private async Task AppendHistoryAsync(AnalysisHistory analysisHistory)
    {
        if (HasNoItems(analysisHistory))
            return;

        RemoveExistingLoadMoreItem();
        UpdatePagination(analysisHistory);
        await LoadSortedItemsAsync(analysisHistory.Items);
        AppendLoadMoreIfNeeded(analysisHistory);
        UpdateUiState(analysisHistory);
    }

    private static bool HasNoItems(AnalysisHistory analysisHistory)
    {
        // Only a null history or a null Items counts as nothing; an empty list still updates
        // pagination and UI state, so an empty history ends with IsEmpty true.
        return analysisHistory?.Items == null;
    }

    private void RemoveExistingLoadMoreItem()
    {
        var loadMore = DisplayItems
            .OfType<AnalysisLoadMoreItem>()
            .FirstOrDefault();

        if (loadMore != null)
            DisplayItems.Remove(loadMore);
    }

    /// <summary>
    /// Sorting applies to this page only; pages shown earlier keep their place above it.
    /// </summary>
    private async Task LoadSortedItemsAsync(IEnumerable<AnalysisHistoryItem> items)
    {
        var sorted = SortAnalysisHistory(items);

        AssignOrderNumbers(sorted);

        await LoadItemsAsync(sorted);
    }

    private static IOrderedEnumerable<AnalysisHistoryItem> SortAnalysisHistory(IEnumerable<AnalysisHistoryItem> items)
    {
        // Deferred and stable: equal timestamps keep the order the service returned. The query is
        // enumerated again in LoadItemsAsync and yields the same item objects in the same order,
        // so the numbers assigned first still apply.
        var sorted = items.OrderByDescending(item => item.AnalyzedAtUtc);

        return sorted;
    }

    private void AssignOrderNumbers(IOrderedEnumerable<AnalysisHistoryItem> items)
    {
        // Counts only analyses, so with 10 shown a new page is numbered 11, 12 and so on.
        var count = DisplayItems.OfType<AnalysisHistoryItem>().Count();

        var order = 1;

        foreach (var item in items)
        {
            item.Order = count + order;
            order++;
        }
    }

    private async Task LoadItemsAsync(IEnumerable<AnalysisHistoryItem> items)
    {
        // Items appear batch by batch rather than after every image has loaded; each batch is
        // appended only once all of its image loads finish.
        var batches = items.Batch(10).ToList();
        var cts = LoadingCts;

        foreach (var batch in batches)
        {
            await LoadBatch(batch);

            // A newer LoadHistory has replaced the source, so the remaining batches must not reach
            // the fresh list. The exception reaches LoadNextPageAsync's catch, which skips the
            // load-more entry and the UI update.
            if (cts != LoadingCts)
                throw new OperationCanceledException();
        }
    }

    private async Task LoadBatch(List<AnalysisHistoryItem> batch)
    {
        try
        {
            // Any exception in this block, whether a cancellation or a failing image load, is
            // printed and drops the whole batch, while LoadItemsAsync goes on with the next batch.
            if (LoadingCts == null)
                return;

            var token = LoadingCts.Token;
            token.ThrowIfCancellationRequested();

            // The images of all items in the batch load concurrently, and each item stores its own
            // ImageSet.
            var loadImageObj = batch.Select(item => LoadItemAsync(item, token));

            await Task.WhenAll(loadImageObj);

            // Checked again so that a batch cancelled while its images were loading is not
            // appended.
            token.ThrowIfCancellationRequested();

            AppendItems(batch);

        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
    }





    private async Task<AnalysisHistoryItem> LoadItemAsync(AnalysisHistoryItem item, CancellationToken token)
    {
        item.ImageSet = await item.LoadImagesAsync(imageLoader, token);
        return item;
    }

    private void AppendItems(IEnumerable<AnalysisHistoryItem> batch)
    {
        DisplayItems.AddRange(batch);
    }

    private void AppendLoadMoreIfNeeded(AnalysisHistory analysisHistory)
    {
        // Relies on UpdatePagination having already set HasMore for this page.
        if (HasMore)
            DisplayItems.Add(AnalysisLoadMoreItem.Instance);
    }
    /// <summary>
    /// Example: with a total of 25 and pages of 10, 10 and 5, CurrentOffset moves to 10, 20 and 25,
    /// and HasMore turns false only after the third page. The total is read from every response, so
    /// a changed total takes effect on the next page.
    /// </summary>
    private void UpdatePagination(AnalysisHistory analysisHistory)
    {
        UpdateTotalAnalysisCount(analysisHistory);
        UpdateCurrentOffset(analysisHistory);
        UpdateHasMore(analysisHistory);
    }
    private void UpdateCurrentOffset(AnalysisHistory analysisHistory)
    {
        CurrentOffset += analysisHistory.Items?.Count ?? 0;
    }

    private void UpdateHasMore(AnalysisHistory analysisHistory)
    {
        HasMore = CurrentOffset < analysisHistory.TotalAnalysisCount;
    }

    private void UpdateTotalAnalysisCount(AnalysisHistory analysisHistory)
    {
        TotalAnalysisCount = analysisHistory.TotalAnalysisCount;
    }
    private void UpdateUiState(AnalysisHistory analysisHistory)
    {
        UpdateIsEmpty();
        UpdateHoveredItemIfNull();
        // Called even when HoveredItem did not change, because its setter refreshes the preview
        // only on a change.
        UpdateImagesPreview();
    }

    private void UpdateIsEmpty()
    {
        // The load-more entry counts here, so a list that holds only that entry is not reported as
        // empty.
        IsEmpty = DisplayItems.Count == 0;
    }

    private void UpdateHoveredItemIfNull()
    {
        // A hovered item kept from an earlier page is left as it is.
        if (HoveredItem != null)
            return;

        var firstItem = DisplayItems
            .OfType<AnalysisHistoryItem>()
            .FirstOrDefault();

        HoveredItem = firstItem;
    }
    private void UpdateImagesPreview()
    {
        // With no hovered item, as after InitializeState or with an empty history, the preview is
        // cleared.
        if (HoveredItem == null)
        {
            ImagesPreviewViewModel.Clear();
            return;
        }

        ImagesPreviewViewModel.Update(HoveredItem.ImageSet);
    }

    private async Task<Result<AnalysisHistory>> LoadHistoryAsync()
    {
        // CurrentOffset has already been advanced by the earlier pages, so each call asks for the
        // page that follows them.
        var cardId = activeCardManager.CurrentCard.Id;
        return await analisisHistoryService.GetAnalysisHistoryByCard(cardId, CurrentOffset);
    }

}
