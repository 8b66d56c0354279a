/*
 * Builds an upload package for one Sub and returns the package's path.
 */
using BrineRio.Models;
using System;
using System.Threading.Tasks;

namespace BrineRio.Services
{
    public interface ISubmissionPackagingService
    {
        Task<String> CreatePackageAsync(Sub Submission);
    }
}
