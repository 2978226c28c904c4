/*
 * Publishes runtime output text: each appended string is carried in the event args, and
 * TextCleared has no payload.
 */
using System;
using DALLETRA.Events;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IRuntimeOutputTextSource
    {
        event EventHandler<EventArgs<string>> TextAppended;
        event EventHandler TextCleared;
    }
}
