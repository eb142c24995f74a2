/*
 * Tests ThreadedQueue, which passes queued commands to an OnDequeue handler on its own worker
 * thread. The first test never starts the thread and reads BaseQueue to see what is waiting.
 * Nothing is taken before Enable, and items with MayDropFrame set are thinned once a third one
 * arrives. The second test starts the worker with StartThread, disposes the queue at the end, and
 * waits on an event until all three items are handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace Ixtador.Oto.VideoCamera.Tests
{
    public class ThreadedQueueTests
    {
        /// <summary>
        /// A command whose Execute does nothing; MayDropFrame marks an item the queue may discard.
        /// </summary>
        private class Item : IQueuedCommandExecutor
        {
            public Item(string name, bool mayDropFrame)
            {
                Name = name;
                MayDropFrame = mayDropFrame;
            }

            public string Name { get; }
            public Guid Guid { get; } = Guid.NewGuid();
            public bool MayDropFrame { get; set; }
            public void Execute() { }
        }

        /// <summary>
        /// Names of the waiting items in queue order, read without taking them off the queue.
        /// </summary>
        private static string[] Waiting(ThreadedQueue<Item> queue) => queue.BaseQueue.Select(i => i.Name).ToArray();

        /// <summary>
        /// At most two droppable frames wait: a third drops them, and the items that may not be
        /// dropped stay ahead of it in their order. A disabled queue takes nothing.
        /// </summary>
        [Fact]
        public void DroppableFramesBeyondTwoWaitingAreDropped()
        {
            var queue = new ThreadedQueue<Item>();
            // The queue is not enabled yet, so this item is discarded.
            queue.Enqueue(new Item("ignored", false));
            Assert.Empty(Waiting(queue));

            queue.Enable();
            queue.Enqueue(new Item("A", true));
            queue.Enqueue(new Item("B", false));
            queue.Enqueue(new Item("C", true));
            Assert.Equal(new[] { "A", "B", "C" }, Waiting(queue));

            // D is the third droppable frame waiting, after A and C, so A and C are removed. B
            // cannot be dropped and keeps its place before D, and E then joins behind: B, D, E.
            queue.Enqueue(new Item("D", true));
            queue.Enqueue(new Item("E", false));
            Assert.Equal(new[] { "B", "D", "E" }, Waiting(queue));

            queue.Clear();
            queue.Enqueue(new Item("X", true));
            queue.Enqueue(new Item("Y", true));
            queue.Enqueue(new Item("Z", true));
            // The third droppable frame drops both earlier ones, leaving only Z.
            Assert.Equal(new[] { "Z" }, Waiting(queue));
        }

        /// <summary>
        /// The worker hands each item on in order, and a failing handler does not stop it.
        /// </summary>
        [Fact]
        public void WorkerHandsItemsOnInOrderPastAFailingHandler()
        {
            var handled = new List<string>();
            var allHandled = new ManualResetEventSlim();
            using (var queue = new ThreadedQueue<Item>("test queue"))
            {
                // The handler runs on the worker thread, so the list is changed under a lock; the
                // event is set once three names are in.
                queue.OnDequeue += item =>
                {
                    lock (handled)
                    {
                        handled.Add(item.Name);
                        if (handled.Count == 3) allHandled.Set();
                    }
                    // Throwing after the first item is recorded checks that the worker carries on
                    // with the next one.
                    if (item.Name == "first") throw new InvalidOperationException();
                };
                queue.StartThread();
                queue.Enqueue(new Item("first", false));
                queue.Enqueue(new Item("second", true));
                queue.Enqueue(new Item("third", false));

                // The ten-second limit stops the test from hanging if the worker stalls; a timeout
                // returns false and fails the assertion.
                Assert.True(allHandled.Wait(TimeSpan.FromSeconds(10)));
            }
            // The list is read after the queue is disposed. "second" is droppable but is the only
            // droppable frame waiting, so it is still handled, in enqueue order.
            Assert.Equal(new[] { "first", "second", "third" }, handled);
        }
    }
}
