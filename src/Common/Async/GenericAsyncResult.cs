using System;
using System.Threading;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;

namespace Talrotro.FunctionBuilder.Common.Async
{
    /// <summary>
    /// An IAsyncResult that is complete from the start and carries its result.
    /// </summary>
    public class GenericAsyncResult<T> : IAsyncResult
    {
        private GenericAsyncResult(IFunctionData functionData, T result, object currentValue, bool isCompleteSet)
        {
            AsyncState = functionData;
            Result = result;
            CurrentValue = currentValue;
            IsCompleteSet = isCompleteSet;
        }

        public static GenericAsyncResult<T> CreateImmediateResult(IFunctionData functionData, T result, object currentValue = null, bool isCompleteSet = false)
        {
            return new GenericAsyncResult<T>(functionData, result, currentValue, isCompleteSet);
        }

        public T Result { get; }

        /// <summary>
        /// The value the result was made for, when the service gives one.
        /// </summary>
        public object CurrentValue { get; }

        /// <summary>
        /// True when the result is the whole set rather than the matches of a search.
        /// </summary>
        public bool IsCompleteSet { get; }

        public object AsyncState { get; }
        public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
        public bool CompletedSynchronously => true;
        public bool IsCompleted => true;
    }
}
