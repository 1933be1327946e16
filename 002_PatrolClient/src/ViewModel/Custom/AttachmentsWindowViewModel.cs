/*
 * Builds the view model for a window that shows one patrol check-in's place, time and employee,
 * plus plan and route when built from a result, and one item per attachment. Instances come only
 * from the two static factories; InitFromResult runs InitFromRecord first and then adds the duty
 * fields. Each attachment item loads itself as soon as it is added. Photos already on disk at
 * ExternalMethodUtil.GetLocalFilePath are used at once, and other photos are downloaded in the
 * background. The item's State drives its IsBusy and ShowStateIcon flags, and its two commands
 * retry a failed download or open the content.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Utils;
using PatrolClient.View.Custom;
using PatrolModel.Records;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;

namespace PatrolClient.ViewModel.Custom
{
    /// <summary>
    /// 附件窗口VM
    /// </summary>
    public class AttachmentsWindowViewModel : BindableBase
    {
        public string PlaceName { get => _PlaceName; set => SetProperty(ref _PlaceName, value); }
        public string Time { get => _Time; set => SetProperty(ref _Time, value); }
        public string EmployeeName { get => _EmployeeName; set => SetProperty(ref _EmployeeName, value); }
        public string PlanName { get => _PlanName; set => SetProperty(ref _PlanName, value); }
        public string RouteName { get => _RouteName; set => SetProperty(ref _RouteName, value); }

        private string _PlaceName;
        private string _Time;
        private string _EmployeeName;
        private string _PlanName;
        private string _RouteName;

        public static AttachmentsWindowViewModel InitFromRecord(PatrolRecord patrolRecord)
        {
            // Time is formatted with Chinese year, month and day markers and a 24-hour clock, so
            // it is display text rather than a parsable value.
            AttachmentsWindowViewModel windowVM = new AttachmentsWindowViewModel()
            {
                PlaceName = patrolRecord.PlaceName,
                Time = patrolRecord.PlaceTime.ToString("yyyy年MM月dd日 HH:mm:ss"),
                EmployeeName = patrolRecord.EmployeeName
            };

            // Header fields are set first; loading the attachments then starts any photo downloads
            // right away.
            windowVM.LoadAttachments(patrolRecord.Attachments);

            return windowVM;
        }

        /// <summary>
        /// 从巡检结果中加载窗口VM
        /// </summary>
        public static AttachmentsWindowViewModel InitFromResult(PatrolResult patrolResult)
        {
            // Reuses the record path so the header and attachments are filled. A result whose Duty
            // is null leaves PlanName and RouteName null.
            AttachmentsWindowViewModel windowVM = InitFromRecord(patrolResult.PatrolRecord);

            windowVM.PlanName = patrolResult.Duty?.PlanName;
            windowVM.RouteName = patrolResult.Duty?.RouteName;

            return windowVM;
        }

        /// <summary>
        /// Items keep the same order as the record's attachment list.
        /// </summary>
        public ObservableCollection<AttachmentItemVM> Attachments { get; set; } = new ObservableCollection<AttachmentItemVM>();

        /// <summary>
        /// Private, so the static factories are the only way to create the window model.
        /// </summary>
        private AttachmentsWindowViewModel()
        {

        }

        /// <summary>
        /// 加载附件
        /// </summary>
        private void LoadAttachments(List<Attachment> attachments)
        {
            // Clearing first means a second load replaces the items instead of appending to them.
            Attachments.Clear();
            foreach (Attachment attachmentData in attachments)
            {
                AttachmentItemVM attachmentItemVM = new AttachmentItemVM()
                {
                    Attachment = attachmentData
                };
                // The item is added before LoadContent, so it is already in the list, marked as
                // loading, while its download runs.
                Attachments.Add(attachmentItemVM);
                attachmentItemVM.LoadContent();
            }
        }

        /// <summary>
        /// One attachment row. State is one of the three STATE_ codes, and LocalFilePath is set
        /// once a photo is on disk.
        /// </summary>
        public class AttachmentItemVM : BindableBase
        {
            /// <summary>
            /// One invoker is shared by every item for background downloads.
            /// </summary>
            private readonly static PatrolWebApi.AttachmentInvoker Invoker = new PatrolWebApi.AttachmentInvoker();

            public readonly static int STATE_LOADING = 1;
            public readonly static int STATE_LOADED = 2;
            public readonly static int STATE_FAILED = 3;

            public DelegateCommand CStateClick { get; set; }
            public DelegateCommand CContentClick { get; set; }

            public Attachment Attachment { get => _Attachment; set => SetProperty(ref _Attachment, value); }
            public string Error { get => _Error; set => SetProperty(ref _Error, value); }
            public bool IsBusy { get => _IsBusy; set => SetProperty(ref _IsBusy, value); }
            public string LocalFilePath { get => _LocalFilePath; set => SetProperty(ref _LocalFilePath, value); }
            /// <summary>
            /// Setting State also recomputes IsBusy (true only while loading) and ShowStateIcon
            /// (true only on failure), and raises a change for Attachment so bindings on it
            /// refresh.
            /// </summary>
            public int State
            {
                get => _State;
                set
                {
                    SetProperty(ref _State, value);
                    IsBusy = State == STATE_LOADING;
                    ShowStateIcon = State == STATE_FAILED;
                    Error = "文件下载失败";
                    OnPropertyChanged(nameof(Attachment));
                }
            }
            public bool ShowStateIcon { get => _ShowStateIcon; set => SetProperty(ref _ShowStateIcon, value); }

            private Attachment _Attachment;
            private string _Error;
            private bool _IsBusy;
            private string _LocalFilePath;
            private int _State;
            private bool _ShowStateIcon;

            /// <summary>
            /// Marks the item as loading, then awaits the download before setting loaded (with
            /// LocalFilePath, as LoadContent does) or failed.
            /// </summary>
            public async void Retry()
            {
                PatrolWebApi.AttachmentInvoker invoker = new PatrolWebApi.AttachmentInvoker();
                State = STATE_LOADING;
                bool loaded = await invoker.DownloadAttachment(Attachment.Content, ExternalMethodUtil.GetLocalFilePath(Attachment));
                if (loaded)
                {
                    LocalFilePath = ExternalMethodUtil.GetLocalFilePath(Attachment);
                }
                State = loaded ? STATE_LOADED : STATE_FAILED;
            }

            /// <summary>
            /// Chooses how to get the content: skip the download, reuse a cached file, or download
            /// in the background.
            /// </summary>
            public void LoadContent()
            {
                // Only photos are downloaded. Speech and other types go straight to loaded, and so
                // does a null Attachment, because null never equals the photo type.
                if (Attachment?.Type != Attachment.AttachmentType_Photo)
                {
                    State = STATE_LOADED;
                    return;
                }
                // A file already at the local path counts as loaded with no network call.
                if (File.Exists(ExternalMethodUtil.GetLocalFilePath(Attachment)))
                {
                    State = STATE_LOADED;
                    LocalFilePath = ExternalMethodUtil.GetLocalFilePath(Attachment);
                    return;
                }
                State = STATE_LOADING;
                // The download runs off the calling thread. On success LocalFilePath is set before
                // State becomes loaded.
                Task.Factory.StartNew(async () =>
                {
                    bool result = await Invoker.DownloadAttachment(Attachment.Content, ExternalMethodUtil.GetLocalFilePath(Attachment));
                    if (result)
                    {
                        LocalFilePath = ExternalMethodUtil.GetLocalFilePath(Attachment);
                        State = STATE_LOADED;
                    }
                    else
                    {
                        State = STATE_FAILED;
                    }
                });
            }

            public AttachmentItemVM()
            {
                // A click on the state icon acts only after a failure; in any other state it does
                // nothing.
                CStateClick = new DelegateCommand(() =>
                {
                    if (State == STATE_FAILED)
                    {
                        Retry();
                    }
                });
                // Photos open in the image window and speech is played from Attachment.Content;
                // other types do nothing.
                CContentClick = new DelegateCommand(() =>
                {
                    if (Attachment.Type == Attachment.AttachmentType_Photo)
                    {
                        ImageWindow.ShowPhotoWindow(Attachment);
                        return;
                    }
                    if (Attachment.Type == Attachment.AttachmentType_Speech)
                    {
                        VoiceUtil.PlayAMRFile(Attachment.Content);
                    }
                });
            }
        }
    }
}
