/*
 * Holds survey item groups for a survey screen, with new and not-new flags for binding and a
 * lookup of a group by its title.
 */
using Microsoft.MobCAT.MVVM;
using BrineRio.Models;
using Microsoft.MobCAT;
using System.Threading.Tasks;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace BrineRio.ViewModels
{
    public class SurveyItemCollectionViewModel : BaseNavigationViewModel
    {
        protected bool isNew = true;
        /// <summary>
        /// IsNew and IsNotNew are separate fields; setting one does not update the other.
        /// </summary>
        public bool IsNew { get => isNew; set => RaiseAndUpdate(ref isNew, value); }

        protected bool isNotNew = false;
        public bool IsNotNew { get => isNotNew; set => RaiseAndUpdate(ref isNotNew, value); }
        

        private ObservableCollection<SurveyItemGroupViewModel> surveyItemGroupViewModelGroups;

        public ObservableCollection<SurveyItemGroupViewModel> SurveyItemGroupViewModelGroups
        {
            get => surveyItemGroupViewModelGroups;
            set => RaiseAndUpdate(ref surveyItemGroupViewModelGroups, value);
        }



        public Command LoadItemsCommand { get; set; }
        public Command CreateDeleteCommand { get; set; }

        public override async Task InitAsync()
        {
            

            await base.InitAsync();
        }

        public SurveyItemViewModel FindSurveyItemViewModel(SurveyItem surveyItem)
        {
            return null;
        }

        public SurveyItemGroupViewModel FindSurveyItemViewModelGroup(SurveyItemViewModel svm)
        {
            return null;
        }

        /// <summary>
        /// Matches on the wrapped SurveyItemGroup's Title with case-sensitive string equality and
        /// returns null when no group matches.
        /// </summary>
        public SurveyItemGroupViewModel FindSurveyItemViewModelGroup(String title)
        {
            return SurveyItemGroupViewModelGroups.FirstOrDefault(group => group.SurveyItemGroup.Title.Equals(title));
        }
    }
}
