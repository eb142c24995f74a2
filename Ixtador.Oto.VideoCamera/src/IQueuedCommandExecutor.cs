/*
 * Work item contract for ThreadedQueue: an identifier, a run step and a droppability flag.
 */
using System;

namespace Ixtador.Oto.VideoCamera
{
    public interface IQueuedCommandExecutor
    {
        void Execute();

        Guid Guid { get; }

        bool MayDropFrame { get; set; }
    }
}
