/*
 * Wraps a Sub for display, reading most values straight from it and raising change notifications
 * for properties derived from its upload status and thumbnail. SubViewModelGroup is a named
 * collection of these rows, used to group them by address.
 */
using Microsoft.MobCAT.MVVM;
using BrineRio.Models;
using Xamarin.Forms;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace BrineRio.ViewModels
{
    public class SubViewModelGroup : ObservableCollection<SubViewModel>
    {
        public string Name { get; set; }

        /// <summary>
        /// The base constructor copies the given items, so later changes to subs do not reach the
        /// group.
        /// </summary>
        public SubViewModelGroup(string name, ObservableCollection<SubViewModel> subs) : base(subs)
        {
            this.Name = name;
        }
    }

    public class SubViewModel : BaseViewModel
    {
        public SubViewModel(Sub sub) : base()
        {
            this._sub = sub;
        }

        private Sub _sub;

        public Sub Sub
        {
            get { return _sub; }
            set { RaiseAndUpdate(ref _sub, value); }
        }

        public String Id
        {
            get { return this.Sub.Id; }
        }

        public String Header
        {
            get
            {
                // With survey data the header is the first response of the first survey group;
                // otherwise it is Comment1. Either way the sequence follows in brackets, e.g.
                // Comment1 "abc" and Sequence 3 give "abc (3)".
                if (Sub.SurveyItemGroups != null && Sub.SurveyItemGroups.Count > 0)
                {
                    return $"{Sub.SurveyItemGroups.FirstOrDefault().SurveyItems.FirstOrDefault().Response} ({Sub.Sequence})";
                }
                else
                    return $"{Sub.Comment1} ({Sub.Sequence})";
            }
        }

        public String Comment1
        {
            get { return this.Sub.Comment1; }
        }

        public DateTime CreatedDate
        {
            get { return this.Sub.CreatedDate; }
        }

        public SubUploadStatus UploadStatus
        {
            set { 
                Sub.UploadStatus = value;
                // The status lives on the Sub, so it and everything derived from it are raised.
                Raise("UploadStatus");
                Raise("StatusIcon");
                Raise("IsDeleteVisible");
                Raise("UploadProgress");
            }
            get { return this.Sub.UploadStatus; }
        }

        private double _uploadProgress;
        public double UploadProgress
        {
            set { RaiseAndUpdate(ref _uploadProgress, value); }
            // A Completed status always reads as 1.0, whatever was stored, e.g. a stored 0.4 still
            // shows full.
            get { return Sub.UploadStatus == SubUploadStatus.Completed ? 1.0 : _uploadProgress; }
        }

        public ImageSource Thumbnail
        {
            set { 
                Sub.Thumbnail = value;
                // ShowActivity and ShowThumbnail are computed from the Sub's thumbnail, so they
                // are raised with it; a null thumbnail shows the activity indicator.
                Raise("ShowActivity");
                Raise("ShowThumbnail");
                Raise("Thumbnail");
            }
            get { return this.Sub.Thumbnail; }
        }

        public bool ShowThumbnail
        {
            get => Sub.Thumbnail != null;
        }

        public bool ShowActivity
        {
            get => !ShowThumbnail;
        }

        public bool IsDeleteVisible
        {
            get => Sub.UploadStatus == SubUploadStatus.Completed;
        }

        public string StatusIcon
        {
            // Each known status maps to an icon glyph string; any other value gives an empty
            // string.
            get => Sub.UploadStatus switch {
                SubUploadStatus.Completed => "\uF2ED",
                SubUploadStatus.Error => "\uF06A",
                SubUploadStatus.InProgress => "\uF382",
                _ => "",
            };
        }
    }
}
