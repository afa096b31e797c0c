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
}
