/*
 * Pairs a string key with a handler that takes a string and an EventInfoBase.
 */
using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public struct KeyedAction
    {
        public string Key { get; set; }
        public Action<string, EventInfoBase> Handler { get; set; }
    }
}
