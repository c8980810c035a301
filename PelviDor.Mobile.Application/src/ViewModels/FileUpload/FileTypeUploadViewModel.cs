/*
 * Lists the files of one upload type for multiple selection and tells the parent to refresh its
 * context options when the selection changes. The file list is filled once in the constructor, and
 * select-all and unselect-all change the selection on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Sync;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Storage.Core;

namespace PelviDor.Mobile.Application.ViewModels.FileUpload
{
    public class FileTypeUploadViewModel : PelviDorChildViewModel<FileUploadViewModel>
    {
        #region Members

        private ObservableCollection<IFileInfo> _fileList = new ObservableCollection<IFileInfo>();
        private ObservableCollection<IFileInfo> _selectedFiles = new ObservableCollection<IFileInfo>();

        #endregion

        #region Properties

        /// <summary>
        /// The enum's name is appended to the resource key, so each upload type needs its own title
        /// text.
        /// </summary>
        public override string PageTitle => TextSource.GetText("Label_Item_FileUpload_FileType" + FileType);

        /// <summary>
        /// Fixed to false, so selection is always multiple.
        /// </summary>
        public bool SingleSelection => false;

        public FileUploadTypeEnum FileType { get; private set; }

        public ObservableCollection<IFileInfo> FileList
        {
            get => _fileList;
            set
            {
                if (_fileList != value)
                {
                    _fileList = value;
                    RaisePropertyChanged(() => FileList);
                }
            }
        }

        [PropagateCollectionChange]
        public ObservableCollection<IFileInfo> SelectedFiles
        {
            get => _selectedFiles;
            set
            {
                if (_selectedFiles != value)
                {
                    _selectedFiles = value;
                    RaisePropertyChanged(() => SelectedFiles);
                }
            }
        }

        /// <summary>
        /// Only the counts are compared: 3 selected of 3 listed gives true, and a null collection
        /// on either side gives false.
        /// </summary>
        public bool AllFilesSelected => SelectedFiles != null && FileList != null && SelectedFiles.Count == FileList.Count;

        #endregion

        #region Constructors

        public FileTypeUploadViewModel(FileUploadViewModel parent, FileUploadTypeEnum fileType, IList<IFileInfo> fileList) : base(parent)
        {
            FileType = fileType;
            // The list starts empty from its initializer and receives the given files here.
            FileList.SafeAddRange(fileList);
        }

        #endregion

        #region Public methods

        public void SelectAll()
        {
            InvokeOnMainThread(() => SelectedFiles.SafeAddMissing(FileList));
        }

        public void UnselectAll()
        {
            InvokeOnMainThread(() =>
            {
                SelectedFiles?.Clear();
            });
        }

        /// <summary>
        /// Marked as dependent on SelectedFiles; it awaits the parent's context option refresh.
        /// </summary>
        [DependsOn(nameof(SelectedFiles))]
        public async Task OnSelectedFilesChanged()
        {
            await Parent.UpdateContextOptionsAsync();
        }

        #endregion
    }
}
