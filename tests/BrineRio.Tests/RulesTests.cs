/*
 * Exercises survey-item input filtering and validation, and the submission store's startup and
 * save behaviour. Filter takes the previous value and the new raw text, and returns either a
 * cleaned value, the previous value kept, or null. Validate returns pass or fail and sets an out
 * message. The store test seeds JSON through Harness, resolves the store and awaits Initialization
 * before any read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrineRio.Models;
using BrineRio.Services;
using Xunit;

namespace BrineRio.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Bounds are strings that default to 0 and 999999, so each case overrides only the bound
        /// it tests.
        /// </summary>
        static SurveyItem Num(string min = "0", string max = "999999") => new SurveyItem { Type = "Num", MinVal = min, MaxVal = max };

        [Fact]
        public void NumFilterCleansKeystrokesAndKeepsOldValueOnBadInput()
        {
            Assert.Null(Num().Filter("12", "  "));
            Assert.Equal("1234", Num().Filter("123", " 1,234 "));
            // The decimal point is stripped rather than rejected, so "1.5" becomes 15.
            Assert.Equal("15", Num().Filter("1", "1.5"));
            // A letter rejects the whole input, and the previous value "12" is returned.
            Assert.Equal("12", Num().Filter("12", "12a"));
            Assert.Equal("99", Num(max: "100").Filter("99", "101"));
            // With 101 kept out on the line above, accepting 100 shows that the max bound is
            // inclusive.
            Assert.Equal("100", Num(max: "100").Filter("10", "100"));
            Assert.Equal("-5", Num(min: "-10").Filter("-", "-5"));
            // Stripping the point turns "-1.5" into -15, which is below -10, so the previous "-1"
            // is kept.
            Assert.Equal("-1", Num(min: "-10").Filter("-1", "-1.5"));
            // Eleven digits exceed the default max of 999999, so "7" stays.
            Assert.Equal("7", Num(min: "0").Filter("7", "99999999999"));
        }

        [Fact]
        public void TextFilterRejectsTooLongTextWhole()
        {
            var item = new SurveyItem { Type = "text", MaxLen = 5 };
            Assert.Null(item.Filter("a", ""));
            Assert.Equal("abcde", item.Filter("abcd", "abcde"));
            // Too-long text is refused whole, not truncated to five characters.
            Assert.Equal("abcde", item.Filter("abcde", "abcdef"));
        }

        [Fact]
        public void ValidateChecksRequiredNumberAndRange()
        {
            string message;
            Assert.False(new SurveyItem { Type = "text", Required = true }.Validate("", out message));
            Assert.Equal("Required", message);
            Assert.True(new SurveyItem { Type = "num" }.Validate(null, out message));
            // Validate accepts text longer than MaxLen, so length is held by Filter while typing.
            Assert.True(new SurveyItem { Type = "text", MaxLen = 1 }.Validate("longer text", out message));

            Assert.False(Num().Validate("x1", out message));
            Assert.Equal("Value x1 is not a number.", message);
            Assert.False(Num(min: "5").Validate("4", out message));
            Assert.Equal("Value 4 must be greater than or equal to 5", message);
            Assert.False(Num(max: "10").Validate("11", out message));
            Assert.Equal("Value 11 must be less than or equal to 10", message);
            // Both bounds are inclusive, and a pass leaves the message null.
            Assert.True(Num(min: "5", max: "10").Validate("10", out message));
            Assert.Null(message);
        }

        [Fact]
        public async Task StoreMarksInterruptedUploadsForRetryAndSavesEveryChange()
        {
            // Two records share stored status 4. Only "failed" carries an earlier upload error.
            Harness.Start(@"[{""Id"":""run"",""UploadStatus"":4,""Address"":{""Address1"":""1 A St""}},
                             {""Id"":""failed"",""UploadStatus"":4,""FileUploadErrorMessage"":""Bad Gateway"",""FileUploadStatusCode"":502},
                             {""Id"":""done"",""UploadStatus"":3}]");
            var store = Harness.Resolve<IDataStore<Sub>>();
            // Reads must wait for Initialization, because the startup rewrite of statuses happens
            // there.
            await store.Initialization;

            var interrupted = await store.GetItemAsync("run");
            Assert.Equal(SubUploadStatus.Error, interrupted.UploadStatus);
            Assert.Equal("Interrupted.  Please retry.", interrupted.FileUploadErrorMessage);
            Assert.Equal(-1, interrupted.FileUploadStatusCode);
            // The thumbnail path is built from the Id as a folder plus Id-thumb.jpg.
            Assert.EndsWith("/run/run-thumb.jpg", ((Xamarin.Forms.FileImageSource)interrupted.Thumbnail).File);
            Assert.Equal(SubUploadStatus.InProgress, (await store.GetItemAsync("failed")).UploadStatus);
            Assert.Equal(SubUploadStatus.Completed, (await store.GetItemAsync("done")).UploadStatus);
            Assert.Equal(3, (await store.GetItemsAsync()).Count());

            var saves = new List<Task<bool>>();
            // Task.Yield between calls lets the 200 adds overlap instead of running one after
            // another.
            for (var i = 0; i < 200; i++)
            {
                saves.Add(store.AddItemAsync(new Sub { Id = "new" + i }));
                await Task.Yield();
            }
            Assert.All(await Task.WhenAll(saves), Assert.True);
            // 3 seeded plus 200 added gives 203 persisted records, so no concurrent save may be
            // lost.
            Assert.Equal(203, Harness.Stored(subs => true).Length);
        }
    }
}
