using System;
using WeldaTix.ViewModel.Releve.FormesViewModel;
using WPF.MDI;

namespace WeldaTix.ViewModel
{
    /// <summary>
    /// Base for MDI child view models; Type selects the kind of child the toolbar commands expect:
    /// 0 image, 1 video, 2 stream.
    /// </summary>
    abstract class MdiChildViewModel: ViewModelBase
    {
        public const int _IMAGENUMIR = 0;
        public const int _VIDEO = 1;
        public const int _VIDEOSTREAMING = 2;

        /// <summary>
        /// Values of Type read by the report workspace (image 0, video 1).
        /// </summary>
        public static class TypeViewModel
        {
            public const int Image = 0;
            public const int Video = 1;
        }

        private MdiChild mdiChild;
        private int _type;

        public MdiChild MdiChild { get => mdiChild; 
            set 
            {
                mdiChild = value;
                OnPropertyChanged("MdiChild");
              // When this child is a shape, GrapheAssocieOuvert mirrors whether a window is
              // attached: null marks the graph closed, any window marks it open.
              if(this is FormeViewModel formeViewModel)
                {
                    if (mdiChild == null)
                        formeViewModel.FormeModel.GrapheAssocieOuvert = false;
                    else
                        formeViewModel.FormeModel.GrapheAssocieOuvert = true;
                }
            }
        }
        /// <summary>
        /// Commands compare Type against 0, 1 and 2 before casting the child, so a value outside
        /// these makes every command do nothing.
        /// </summary>
        public int Type { get => _type;         
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            } 
        }

    }

    /// <summary>
    /// Values of MdiChildViewModel.Type under the names the readings view model uses.
    /// </summary>
    static class TypeMdiChild
    {
        public const int ImageInfrarouge = MdiChildViewModel._IMAGENUMIR;
        public const int VideoInfrarouge = MdiChildViewModel._VIDEO;
        public const int VideoInfrarougeStreaming = MdiChildViewModel._VIDEOSTREAMING;
    }

    /// <summary>
    /// Value of MdiChildViewModel.Type for image windows (IR and visible).
    /// </summary>
    static class MdiChildType
    {
        public const int IRIMAGE = MdiChildViewModel._IMAGENUMIR;
    }
}
