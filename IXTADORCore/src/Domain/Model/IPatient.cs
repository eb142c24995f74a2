/*
 * Extends patient demographics with the patient's sessions: adding a session and finding one of a
 * requested Session subtype that matches a predicate.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public interface IPatient : IPatientDemographics
    {
        /// <summary>
        /// Patient sessions.
        /// </summary>
        IEnumerable<Session> Sessions { get; }

        void Add(Session session);

        T FindSession<T>(Predicate<T> match) where T : Session;
    }
}
