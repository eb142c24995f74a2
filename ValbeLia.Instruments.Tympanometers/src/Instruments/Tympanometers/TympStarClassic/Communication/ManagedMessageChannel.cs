/*
 * Sits between a tympanometer's message channel and its callers, routing incoming messages and
 * pacing outgoing ones. Each received message refreshes a shared activity timestamp, then goes to
 * the error event or to the first test builder that accepts it; anything no builder accepts goes
 * to the unknown-message event. Outgoing messages are queued by SendMessage and sent one at a time
 * by a background thread, only after 3 seconds with no activity. The queue doubles as the lock and
 * wait/pulse object for the timestamp and the thread field, which Dispose clears to stop the
 * worker.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Legacy.Communication;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;

using NLog;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Communication
{
    public class ManagedMessageChannel: IDisposable
    {
        private readonly IMessageChannel messageChannel;

        private const string ManagedMessageChannelName = "Managed Message Channel";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Despite its name this is a TimeSpan of 3 seconds, the quiet gap required before each
        /// queued send.
        /// </summary>
        private static readonly TimeSpan minimumQuiescentPeriodInMilliseconds = TimeSpan.FromMilliseconds(3000);

        public event Action <IEnumerable<Tympanometry>> NewTestEvent;

        public event Action <ErrorOutputMessage> ErrorMessageEvent;

        public event Action <IMessage> UnknownMessageEvent;

        public ManagedMessageChannel(IMessageChannel tympStarMessageChannel)
        {
            messageChannel = tympStarMessageChannel.VerifyMandatoryArgument(nameof(tympStarMessageChannel));
            tympStarMessageChannel.MessageReceivedEvent += OnMessageReceivedEvent;

            // Create the test builders.
            var builders = new IBuilder <Tympanometry>[]
            {
                new DiagnosticTympanometryBuilder(),
                new ScreeningTympanometryBuilder(),
                new ReflexGrowthBuilder(),
                new ReflexDecayTympanometryBuilder(),
                new ArltBuilder(),
                new EtfTympanometryBuilder(),
                new EtfPerforatedBuilder()
            };

            // Builders are tried in this array order, so an earlier builder that accepts a message
            // keeps it from later ones.
            foreach (var builder in builders)
            {
                builder.BuildingCompleteEvent += OnBuildingCompleteEvent;
                this.testBuilders.Add(builder.Receive);
            }

            // A background thread does not keep the process alive on its own.
            thread = new Thread(ThreadExecute)
            {
                IsBackground = true,
                Name = ManagedMessageChannelName
            };

            thread.Start();
        }

        private readonly List <Func <IMessage, bool>> testBuilders = new List <Func <IMessage, bool>>();
        /// <summary>
        /// MinValue makes the first queued message eligible at once if nothing has been received
        /// yet.
        /// </summary>
        private DateTime lastMessageActivityTime = DateTime.MinValue;
        private readonly Queue <IMessage> messagesToSend = new Queue <IMessage>();
        private Thread thread;


        /// <summary>
        /// Loops forever, waiting under the queue lock until a message is ready and the channel has
        /// been quiet long enough, then sends outside the lock so receivers and SendMessage are not
        /// blocked during the send.
        /// </summary>
        private void ThreadExecute()
        {
            while (true)
            {
                try
                {
                    IMessage message = null;

                    lock (messagesToSend)
                    {
                        while (message == null)
                        {
                            if (messagesToSend.Count == 0) //queue is empty - nothing to do
                            {
                                // Woken by the pulse in SendMessage or Dispose.
                                Monitor.Wait(messagesToSend);
                            }
                            else //there are messages waiting, and nothing else is happening
                            {
                                var timeSinceLastActivity = DateTime.Now.Subtract(lastMessageActivityTime);

                                // For example, with last activity 1.2 s ago the thread waits 1.8 s
                                // and recomputes; if a message arrived meanwhile the timestamp has
                                // moved and it waits again.
                                if (timeSinceLastActivity.CompareTo(minimumQuiescentPeriodInMilliseconds) < 0)
                                {
                                    var sleep = minimumQuiescentPeriodInMilliseconds.Subtract(timeSinceLastActivity);

                                    Monitor.Wait(messagesToSend, sleep);
                                }
                                else //timer has completed within monitor. reset timer to current time
                                {
                                    message = messagesToSend.Dequeue();
                                }
                            }

                            // Dispose clears this field under the same lock, so the check sees it
                            // after any wake-up.
                            if (thread == null)
                            {
                                return;
                            }
                        }

                        // Stamped when the message leaves the queue, so the next send waits 3
                        // seconds from here or from any later receive.
                        lastMessageActivityTime = DateTime.Now;
                    }

                    messageChannel.SendMessage(message);
                }
                catch (Exception ex)
                {
                    // The message is already dequeued, so a failed send is logged and not retried,
                    // and the loop keeps running.
                    Logger.Debug(ex, "unexpected failure within ThreadExecute");
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path pulses the worker; a second call returns early because the field
        /// is already null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (thread == null)
            {
                return;
            }

            if (disposing)
            {
                lock (messagesToSend)
                {
                    thread = null;
                    Monitor.PulseAll(messagesToSend);
                }
            }

            thread = null;
        }

        private void OnBuildingCompleteEvent(IEnumerable <Tympanometry> tympanometries)
        {
            NewTestEvent?.Invoke(tympanometries);
        }

        /// <summary>
        /// Runs on whatever thread the underlying channel raises its event on.
        /// </summary>
        private void OnMessageReceivedEvent(IMessage message)
        {
            if (message == null)
            {
                return;
            }

            lock (messagesToSend)
            {
                // Locked because the worker thread reads this timestamp under the same lock.
                lastMessageActivityTime = DateTime.Now;
            }

            //special handling of these messages - don't need to pass them along
            if (message is ErrorOutputMessage error)
            {
                ErrorMessageEvent?.Invoke(error);
                return;
            }

            // Each builder's Receive returns true when it takes the message, which ends the
            // search.
            foreach (var processNewTest in this.testBuilders)
            {
                if (processNewTest(message))
                {
                    return;
                }
            }

            UnknownMessageEvent?.Invoke(message);
            Logger.Debug($"received unknown message '{message}'");
        }

        /// <summary>
        /// Only enqueues and wakes the worker; the actual send happens later on the background
        /// thread, and null is ignored.
        /// </summary>
        public void SendMessage(IMessage message)
        {
            if (message == null)
            {
                return;
            }

            lock (messagesToSend)
            {
                messagesToSend.Enqueue(message);
                Monitor.PulseAll(messagesToSend);
            }
        }
    }
}
