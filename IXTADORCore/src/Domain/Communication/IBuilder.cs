/*
 * Declares a builder that takes messages through Receive, raises BuildingCompleteEvent with built
 * tests, and keeps LastBuilt.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorCore.Domain.Communication
{
    public interface IBuilder<out TTest> where TTest : ITest
    {
        event Action<IEnumerable<TTest>> BuildingCompleteEvent;
        IEnumerable<TTest> LastBuilt { get; }

        bool Receive(IMessage message);
    }
}
