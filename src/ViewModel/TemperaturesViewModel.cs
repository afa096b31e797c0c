/*
 * Provides the temperature tool commands for the active MDI window: one toggles the pointer flag
 * and two create the minimum and maximum markers. Each command is built lazily and enabled by
 * CanActiveTemperature, which requires an active window flagged as an IR file. DoActiveCursor
 * flips RelViewModel.AutorisePointeur, a single flag held on RelViewModel and not on the window,
 * and DoActiveMinMax has the window's FormeCanvasViewModel build its markers when one of them is
 * missing.
 */
using WeldaTix.ViewModel.Releve.FormesViewModel;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.StreamingViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace WeldaTix.ViewModel
{
    class TemperaturesViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created commands; ActiveMin and ActiveMax are distinct objects that run the same
        /// action.
        /// </summary>
        private ICommand activeCursor, activeMin, activeMax;

        private MainViewModel mainViewModel;
        public MainViewModel MainViewModel { get => mainViewModel; set => mainViewModel = value; }
        /// <summary>
        /// Built once on first read and cached; enabled by CanActiveTemperature.
        /// </summary>
        public ICommand ActiveCursor
        {
            get
            {
                if (activeCursor == null)
                {
                    activeCursor = new RelayCommand(
                        () => DoActiveCursor(),
                        () => CanActiveTemperature());
                }
                return activeCursor;
            }
        }
        /// <summary>
        /// Runs DoActiveMinMax, the same action as ActiveMax, so the two commands behave
        /// identically.
        /// </summary>
        public ICommand ActiveMin
        {
            get
            {
                if (activeMin == null)
                {
                    activeMin = new RelayCommand(
                        () => DoActiveMinMax(),
                        () => CanActiveTemperature());
                }
                return activeMin;
            }
        }
        public ICommand ActiveMax
        {
            get
            {
                if (activeMax == null)
                {
                    activeMax = new RelayCommand(
                        () => DoActiveMinMax(),
                        () => CanActiveTemperature());
                }
                return activeMax;
            }
        }



        public TemperaturesViewModel(MainViewModel mainViewModel)
        {
            this.mainViewModel = mainViewModel;
        }
        /// <summary>
        /// True only when a window is active and, for its Type, the matching model view-model has
        /// IsFichierIR set to true; no active window, an unknown Type or a class mismatch gives
        /// false.
        /// </summary>
        private bool CanActiveTemperature()
        {
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    if (mainViewModel.RelViewModel.MdiChildActive is ImageModelViewModel imageIRViewModel)
                        if (imageIRViewModel.IsFichierIR == true) return true;
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    if (mainViewModel.RelViewModel.MdiChildActive is VideoIRModelViewModel videoIRViewModel)
                        if (videoIRViewModel.IsFichierIR == true) return true;
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
                {
                    if (mainViewModel.RelViewModel.MdiChildActive is StreamingPlayerModelViewModel streamingModelViewModel)
                        if (streamingModelViewModel.IsFichierIR == true) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Every branch performs the same toggle, so running it twice restores the original value;
        /// the Type and class checks only let the flip happen when the active window's class agrees
        /// with its Type.
        /// </summary>
        private void DoActiveCursor()
        {
            if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
            {
                if (mainViewModel.RelViewModel.MdiChildActive is ImageIRViewModel imageIRViewModel)
                {
                    MainViewModel.RelViewModel.AutorisePointeur = !MainViewModel.RelViewModel.AutorisePointeur;
                }
            }
            else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
            {
                if (mainViewModel.RelViewModel.MdiChildActive is VideoIRViewModel videoIRViewModel)
                {
                    MainViewModel.RelViewModel.AutorisePointeur = !MainViewModel.RelViewModel.AutorisePointeur;
                }
            }
            else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
            {
                if (mainViewModel.RelViewModel.MdiChildActive is StreamingPlayerViewModel streamingViewModel)
                {
                    MainViewModel.RelViewModel.AutorisePointeur = !MainViewModel.RelViewModel.AutorisePointeur;
                }
            }

        }
        /// <summary>
        /// Uses direct casts, so the active window's class must match its Type or an
        /// InvalidCastException is thrown. Streaming windows fall through with no effect. On images
        /// createMinMax runs only when Min or Max is null; when both exist nothing changes.
        /// </summary>
        private void DoActiveMinMax()
        {
            if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
            {
                FormeCanvasViewModel? formeCanvasViewModel = ((ImageIRViewModel)mainViewModel.RelViewModel.MdiChildActive).FormeCanvasViewModel;
                if (formeCanvasViewModel != null)
                {
                    if (formeCanvasViewModel.Min == null || formeCanvasViewModel.Max == null)
                        ((ImageIRViewModel)mainViewModel.RelViewModel.MdiChildActive).FormeCanvasViewModel.createMinMax();
                }
            }
            else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
            {
                FormeCanvasViewModel? formeCanvasViewModel = ((VideoIRViewModel)mainViewModel.RelViewModel.MdiChildActive).FormeCanvasViewModel;
                if (formeCanvasViewModel != null)
                {
                    // The current MaxVideo and MinVideo elements are taken off the canvas before
                    // createMinMaxVideo runs, and the properties' values are added back only when
                    // the video is not playing; during playback they stay off the canvas.
                    if (formeCanvasViewModel.Min == null || formeCanvasViewModel.Max == null)
                    {
                        VideoIRViewModel videoIRViewModel = (VideoIRViewModel)mainViewModel.RelViewModel.MdiChildActive;
                        videoIRViewModel.FormeCanvasViewModel.FormeCanvas.Children.Remove(((VideoIRViewModel)mainViewModel.RelViewModel.MdiChildActive).FormeCanvasViewModel.MaxVideo);
                        videoIRViewModel.FormeCanvasViewModel.FormeCanvas.Children.Remove(((VideoIRViewModel)mainViewModel.RelViewModel.MdiChildActive).FormeCanvasViewModel.MinVideo);
                        videoIRViewModel.FormeCanvasViewModel.createMinMaxVideo();
                        if (!videoIRViewModel.IsPlaying)
                        {
                            videoIRViewModel.FormeCanvasViewModel.FormeCanvas.Children.Add(videoIRViewModel.FormeCanvasViewModel.MaxVideo);
                            videoIRViewModel.FormeCanvasViewModel.FormeCanvas.Children.Add(videoIRViewModel.FormeCanvasViewModel.MinVideo);
                        }
                    }
                }
            }
        }
    }

}
