/*
 * Adds nothing to ViewModelBase except an empty parameterless constructor. Having no access
 * modifier, the class is internal to its assembly.
 */
using MemoSpace.Core;
using MemoSpace.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CustomControlLibrary.Control;
using System.Windows;

namespace MemoSpace.ViewModels.Setting
{
    class UCRenameSyncDiskPathViewModel : ViewModelBase
    {
        public UCRenameSyncDiskPathViewModel()
        {

        }
    }
}
