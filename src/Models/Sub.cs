/*
 * One survey submission, kept by SubmissionDataStore and packaged for upload by
 * SubmissionPackagingService. Id names its folder and files under the app data directory. The
 * JsonIgnore members are never written to the store file. For that reason, Thumbnail is rebuilt
 * from a file path at load. UploadStatus, FileUploadErrorMessage and FileUploadStatusCode are
 * persisted, so a load can mark an interrupted upload as an error.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BrineRio.Models
{
    public class Sub
    {
        public string Id { get; set; }
        public int Sequence { get; set; }
        public List<SurveyItemGroup> SurveyItemGroups { get; set; }
        public SubUploadStatus UploadStatus { get; set; }

        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public bool Locked { get; set; }
        
        public String Comment1 { get; set; }
        public string IsPollTapeMissing { get; set; }
        public string VideoPath { get; set; }

        [JsonIgnore]
        public ImageSource Thumbnail { get; set; }
        public Address Address { get; set; }
        public Coordinates Location { get; set; }

        [JsonIgnore]
        public PollingPlace PollingPlace { get; set; }
        public string ZipPath { get; set; }
        public string FileUploadErrorMessage { get; set; }
        public int FileUploadStatusCode { get; set; }

        [JsonIgnore]
        public bool IsNew { get; set; }

        [JsonIgnore]
        public Exception Error { get; set; }
    }
}
