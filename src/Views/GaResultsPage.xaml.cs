/*
 * A Xamarin.Forms page for filling in or reviewing grouped survey items, used as a dialog whose
 * outcome the caller reads from DialogResult through the assigned handler. Both constructors feed
 * the SurveyItemGroups setter, which wraps each group in a SurveyItemGroupViewModel and replaces
 * the view model's collection. The Sub constructor also sets the new/existing flags and adds a
 * Delete toolbar item. The two buttons that close the page set Ok before popping, and each entry's
 * text change passes through its item's Filter before it is stored as the response.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BrineRio.Models;
using BrineRio.Utils;
using BrineRio.ViewModels;
using BrineRio.Views;
using Microsoft.MobCAT.Forms.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GaResultsPage : BaseContentPage<SurveyItemCollectionViewModel>, DialogResultPage<GaResultsPage>
    {
        protected List<SurveyItemGroup> surveyItemGroups;

        public List<SurveyItemGroup> SurveyItemGroups
        {
            get { return surveyItemGroups; }
            // Each non-null assignment rebuilds the whole view-model collection. Assigning null
            // clears the field but leaves the view model's existing collection in place.
            set
            {
                surveyItemGroups = value;
                if (surveyItemGroups != null)
                {
                    ViewModel.SurveyItemGroupViewModelGroups = new ObservableCollection<SurveyItemGroupViewModel>(surveyItemGroups.ConvertAll<SurveyItemGroupViewModel>(m => new SurveyItemGroupViewModel(m)));
                    // Gives the last item of the last group ReturnType.Done so the final entry
                    // ends input. The Count guard is needed because Last() throws on an empty
                    // list.
                    if (surveyItemGroups.Count > 0)
                    {
                        ViewModel.SurveyItemGroupViewModelGroups.Last().Last().ReturnType = ReturnType.Done;
                    }
                }
            }
        }

        public Sub Sub
        {
            get { return sub; }
            // A null Sub sends null into SurveyItemGroups through ?., so the view model keeps its
            // old groups while IsNew becomes true. IsNotNew is always set as the inverse of IsNew.
            set
            {
                sub = value;
                SurveyItemGroups = sub?.SurveyItemGroups;
                ViewModel.IsNew = sub == null;
                ViewModel.IsNotNew = !ViewModel.IsNew;
            }
        }
        protected Sub sub;

        public SubCollectionViewModel SubCollectionViewModel { get; set; }

        public DialogResult DialogResult { get; set; }
        public Action<GaResultsPage> DialogResultHandler { get; set; }

        public void HandleResult()
        {
            // With no handler assigned, nothing happens. A handler receives the page and can read
            // DialogResult from it.
            DialogResultHandler?.Invoke(this);
        }

        /// <summary>
        /// When no groups are passed, this builds a default form of four groups. The first has two
        /// text fields with MaxLen 100. The other three each hold two "Num" fields with MinVal "0"
        /// and MaxVal "999999". Group and item Ids both count up from 1000.
        /// </summary>
        public GaResultsPage(List<SurveyItemGroup> sigs = null)
        {
            InitializeComponent();
            // Cancel stays the result unless a button handler replaces it with Ok, so leaving the
            // page any other way reports Cancel.
            DialogResult = DialogResult.Cancel;
            if (sigs == null)
            {
                sigs = new List<SurveyItemGroup>();
                sigs.Add(new SurveyItemGroup
                {
                    Id = 1000,
                    Sequence = 0,
                    Title = "Poll Tape Details",
                    SurveyItems = new List<SurveyItem>
                    {
                        new SurveyItem { Id = 1000, Type = "text", MaxLen = 100, Sequence = 0, Prompt = "Tabulator ID", Placeholder = "tab id" },
                        new SurveyItem { Id = 1001, Type = "text", MaxLen = 100, Sequence = 1, Prompt = "Voting Loc.", Placeholder = "voting loc" }
                    }
                });
                sigs.Add(new SurveyItemGroup
                {
                    Id = 1001,
                    Sequence = 1,
                    Title = "US Senate (Perdue)",
                    SurveyItems = new List<SurveyItem>
                    {
                        new SurveyItem { Id = 1002, Type = "Num", MinVal = "0", MaxVal = "999999", Sequence = 0, Prompt = "David Perdue (R)", Placeholder = "# of votes" },
                        new SurveyItem { Id = 1003, Type = "Num", MinVal = "0", MaxVal = "999999", Sequence = 1, Prompt = "Jon Ossoff (D)", Placeholder = "# of votes" }
                    }
                });
                sigs.Add(new SurveyItemGroup
                {
                    Id = 1002,
                    Sequence = 2,
                    Title = "US Senate (Loeffler) - Special",
                    SurveyItems = new List<SurveyItem>
                    {
                        new SurveyItem { Id = 1004, Type = "Num", MinVal = "0", MaxVal = "999999", Sequence = 0, Prompt = "Kelly Loeffler (R)", Placeholder = "# of votes" },
                        new SurveyItem { Id = 1005, Type = "Num", MinVal = "0", MaxVal = "999999", Sequence = 1, Prompt = "Raphael Warnock (D)", Placeholder = "# of votes" }
                    }
                });
                sigs.Add(new SurveyItemGroup
                {
                    Id = 1003,
                    Sequence = 3,
                    Title = "GA Public Service Commission District 4",
                    SurveyItems = new List<SurveyItem>
                    {
                        new SurveyItem { Id = 1006, Type = "Num", MinVal = "0", MaxVal = "999999", Sequence = 0, Prompt = "Daniel Blackman (D)", Placeholder = "# of votes" },
                        new SurveyItem { Id = 1007, Type = "Num", MinVal = "0", MaxVal = "999999", Sequence = 1, Prompt = "Bubba McDonald (R)", Placeholder = "# of votes" }
                    }
                });
            }
            // Going through the property rather than the field is what turns the supplied or
            // default groups into view models.
            SurveyItemGroups = sigs;
        }

        public GaResultsPage(Sub sub)
        {
            InitializeComponent();
            Sub = sub;
            // Only pages built from a Sub get this toolbar item. It passes null sender and args,
            // which OnDeleteTapped never reads.
            ToolbarItems.Add(new ToolbarItem("Delete", null, () => OnDeleteTapped(null, null), ToolbarItemOrder.Default, 0));
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Has the same effect as RecordPollTapeButtonClicked: it sets Ok and closes the page.
        /// </summary>
        private void PollTapeNotPresentButtonClicked(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Ok;
            Navigation.PopAsync();
        }

        private void RecordPollTapeButtonClicked(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Ok;
            Navigation.PopAsync();
        }

        private void ViewRecordingButtonClicked(object sender, EventArgs e)
        {
            var page = new PlayVideoResourcePage();
            page.Sub = Sub;
            page.SubCollectionViewModel = SubCollectionViewModel;
            // The playback page is built first, but it is pushed only when the Sub has a non-empty
            // VideoPath. Otherwise the tap does nothing.
            if (ExtensionMethods.IsNullOrEmpty(page.Sub.VideoPath))
                return;
            Navigation.PushAsync(page, true);
        }

        protected async void OnDeleteTapped(object sender, EventArgs e)
        {
            // Deletion is offered only after the upload has completed. Any other status shows an
            // alert and keeps both the recording and the page.
            if (Sub.UploadStatus == SubUploadStatus.Completed)
            {
                if (await DisplayAlert("Delete recording?", "This will only delete the copy of the recording on this device. The uploaded copy of this recording will not be affected.", "Yes", "No"))
                {
                    // DeleteSub is awaited before the pop, so the page closes only after the
                    // deletion finishes.
                    await SubCollectionViewModel.DeleteSub(Sub);
                    await Navigation.PopAsync(true);
                }
            }
            else
            {
                await DisplayAlert("Upload Incomplete", "Please retry after the recording has been successfully uploaded.", "OK");
            }
        }

        private void SurveyItemResponseChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = ((Entry)sender).BindingContext as SurveyItemViewModel;
            // Entries whose binding context is not a SurveyItemViewModel are ignored.
            if (viewModel == null)
                return;
            // The response stores whatever Filter returns from the old and new text, which need
            // not match the text typed into the entry.
            viewModel.Response = viewModel.SurveyItem.Filter(e.OldTextValue, e.NewTextValue);
        }
    }
}
