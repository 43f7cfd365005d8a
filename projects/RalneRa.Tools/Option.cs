using System;
using System.Threading.Tasks;

namespace RalneRa.Tools
{
    public class Option<T>
    {
        private readonly T value;

        private Option()
        {
        }

        protected Option(T value)
        {
            this.value = value;
            HasValue = true;
        }

        public bool HasValue { get; }

        public static implicit operator Option<T>(T value)
        {
            return value == null ? new Option<T>() : new Some<T>(value);
        }

        public static implicit operator Option<T>(None none)
        {
            return new Option<T>();
        }

        public void Do(Action<T> action)
        {
            if (HasValue)
                action(value);
        }

        public void Do(Action<T> action, Action noneAction)
        {
            if (HasValue)
                action(value);
            else
                noneAction();
        }

        public Task DoAsync(Func<T, Task> action)
        {
            return HasValue ? action(value) : Task.CompletedTask;
        }

        public Option<TResult> Map<TResult>(Func<T, TResult> map)
        {
            return HasValue ? map(value) : new Option<TResult>();
        }

        public Option<TResult> MapOptional<TResult>(Func<T, Option<TResult>> map)
        {
            return HasValue ? map(value) : new Option<TResult>();
        }

        public Task<Option<TResult>> MapOptionalAsync<TResult>(Func<T, Task<Option<TResult>>> map)
        {
            return HasValue ? map(value) : Task.FromResult(new Option<TResult>());
        }

        public T Reduce()
        {
            return value;
        }

        public T Reduce(T whenNone)
        {
            return HasValue ? value : whenNone;
        }

        public T Reduce(Func<T> whenNone)
        {
            return HasValue ? value : whenNone();
        }

        public Option<T> ReduceOptional(Func<Option<T>> whenNone)
        {
            return HasValue ? this : whenNone();
        }
    }
}
