/*
 * A titled, ordered group of survey questions. SurveyItems is a public field that starts as an
 * empty list.
 */
using System;
using System.Collections.Generic;

namespace BrineRio.Models
{
    public class SurveyItemGroup
    {
        public int Id { get; set; }
        public int Sequence { get; set; }
        public String Title { get; set; }
        public List<SurveyItem> SurveyItems = new List<SurveyItem>();
    }
}
