/*
 * Tests the UnityThreading extensions: running actions, functions, enumerators and named methods
 * as tasks, parallel and sequential for-each, and the dispatcher that defers work to the frame
 * thread. Ended polls the tasks every 10 ms for up to ten seconds instead of blocking on them.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityThreading;
using Xunit;

namespace Tests
{
    public class ThreadingTests
    {
        static ThreadingTests()
        {
            // Tests block pool threads on a barrier and on sleeps, so at least eight workers are
            // kept ready instead of waiting for the pool to add threads.
            ThreadPool.GetMinThreads(out int workers, out int ports);
            ThreadPool.SetMinThreads(Math.Max(workers, 8), ports);
        }

        public class Calculator
        {
            public string Join(string text, int number)
            {
                return text + number;
            }
        }

        private static bool Ended(IEnumerable<UnityThreading.Task> tasks)
        {
            var clock = Stopwatch.StartNew();
            while (!tasks.All(t => t.HasEnded) && clock.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(10);
            }
            return tasks.All(t => t.HasEnded);
        }

        private static IEnumerator Count(List<int> steps)
        {
            for (int i = 1; i <= 3; i++)
            {
                steps.Add(i);
                yield return null;
            }
        }

        [Fact]
        public void RunAsyncRunsActionsFunctionsEnumeratorsAndMethodsByName()
        {
            int actionThread = 0;
            var steps = new List<int>();
            var action = ((Action)(() => actionThread = Environment.CurrentManagedThreadId)).RunAsync();
            var function = ((Func<int>)(() => 6 * 7)).RunAsync();
            var enumerator = Count(steps).RunAsync();
            // Join is found by name and called with the arguments that follow.
            var byName = new Calculator().RunAsync<string>("Join", "a", 1);

            Assert.True(Ended(new[] { action, function, enumerator, byName }));
            Assert.NotEqual(0, actionThread);
            Assert.NotEqual(Environment.CurrentManagedThreadId, actionThread);
            Assert.Equal(42, function.Result);
            Assert.Equal(new[] { 1, 2, 3 }, steps);
            Assert.Equal("a1", byName.Result);
        }

        [Fact]
        public void ParallelForEachRunsTheElementsAtTheSameTime()
        {
            var barrier = new Barrier(2);
            // A barrier of two only releases when both elements wait on it together; run one after
            // the other, the first would time out after ten seconds and yield -1.
            var tasks = new[] { 1, 2 }.ParallelForEach<int, int>(x => barrier.SignalAndWait(10000) ? x * 10 : -1).ToList();

            Assert.True(Ended(tasks));
            Assert.Equal(new[] { 10, 20 }, tasks.Select(t => t.Result));
        }

        [Fact]
        public void SequentialForEachRunsOneAfterAnotherInOrder()
        {
            var order = new ConcurrentQueue<int>();
            var tasks = new[] { 1, 2, 3, 4 }.SequentialForEach(x =>
            {
                // Earlier elements sleep longer, 80 ms for 1 down to 20 ms for 4, so running them
                // at once would enqueue them in reverse.
                Thread.Sleep((5 - x) * 20);
                order.Enqueue(x);
            }).ToList();

            Assert.True(Ended(tasks));
            Assert.Equal(new[] { 1, 2, 3, 4 }, order);
        }

        [Fact]
        public void DispatcherRunsOnTheFrameThreadWhenAFrameRuns()
        {
            var dispatcher = UnityThreadHelper.Dispatcher;
            int ranOn = 0;
            var worker = ((Action)(() => dispatcher.Dispatch(() => ranOn = Environment.CurrentManagedThreadId))).RunAsync();

            Assert.True(Ended(new[] { worker }));
            // Dispatching from the worker only queues the action; it has not run until
            // Host.RunFrame, which runs it on the test thread.
            Assert.Equal(0, ranOn);
            Host.RunFrame();
            Assert.Equal(Environment.CurrentManagedThreadId, ranOn);
        }
    }
}
