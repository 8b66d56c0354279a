/*
 * Binds one SurveyItem's response to an entry field and picks the field's keyboard and return key
 * from the item.
 */
using Microsoft.MobCAT.MVVM;
using BrineRio.Models;
using Xamarin.Forms;
using System;

namespace BrineRio.ViewModels
{
    public class SurveyItemViewModel : BaseViewModel
    {
        private SurveyItem surveyItem;

        public SurveyItemViewModel(SurveyItem surveyItem) : base()
        {
            this.surveyItem = surveyItem;
            // Every item defaults to a Next return key; ReturnType and Keyboard are virtual, so a
            // subclass can override either.
            ReturnType = ReturnType.Next;
        }

        public SurveyItem SurveyItem
        {
            get
            {
                return surveyItem;
            }
            set
            {
                RaiseAndUpdate(ref surveyItem, value);
            }
        }

        public string Response
        {
            get => this.SurveyItem.Response;
            set {
                // Writes through to the wrapped SurveyItem, so the response is kept on the model,
                // not in this view model.
                this.SurveyItem.Response = value;
                Raise("Response");
            }
        }

        public virtual ReturnType ReturnType { get; set; }

        public virtual Keyboard Keyboard {
            get
            {
                // Type is matched case-insensitively: "Phone" and "telephone" both give Telephone,
                // an empty or null type gives Text, and an unrecognised one gives Plain.
                if (string.IsNullOrEmpty(surveyItem.Type)) return Keyboard.Text;
                else
                {
                    switch (surveyItem.Type.ToLower())
                    {
                        case "num": return Keyboard.Numeric;
                        case "text": return Keyboard.Plain;
                        case "email": return Keyboard.Email;
                        case "url": return Keyboard.Url;
                        case "telephone": return Keyboard.Telephone;
                        case "phone": return Keyboard.Telephone;
                    }
                    return Keyboard.Plain;
                }
            }
        }
    }
}
