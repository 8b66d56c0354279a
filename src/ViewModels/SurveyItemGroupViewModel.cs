/*
 * Wraps each SurveyItem of a group in a SurveyItemViewModel at construction; the copy is taken
 * once, so items added to the group later do not appear.
 */
using System.Collections.ObjectModel;
using BrineRio.Models;

namespace BrineRio.ViewModels
{
    public class SurveyItemGroupViewModel : ObservableCollection<SurveyItemViewModel>
    {
        public SurveyItemGroup SurveyItemGroup { get; }

        public SurveyItemGroupViewModel(SurveyItemGroup surveyItemGroup) : base(new ObservableCollection<SurveyItemViewModel>(surveyItemGroup.SurveyItems.ConvertAll((i) => new SurveyItemViewModel(i))))
        {
            this.SurveyItemGroup = surveyItemGroup;
        }
    }

    
}
