/*
 * Lists log files as directory listings and exposes a Changed event.
 */
using System;
using DALLETRA.LoggingApplicationBlockHelper;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ILogFileProvider
    {
        DirectoryListing[] GetLogFiles();
        event EventHandler Changed;
    }
}
